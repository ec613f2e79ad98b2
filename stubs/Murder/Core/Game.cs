// Stand-in for the engine's game loop (Murder.Game, IMurderGame, IPreloadGame, IShaderProvider), written from this
// game's calls. It runs headless: no window, and nothing is drawn on a graphics device (the one made for the textures,
// TextureDevice, only loads them). Each frame the game's drawing code runs, and the text it draws is printed; typed
// input (stdin) is the keyboard.
using System.Collections.Immutable;
using System.Diagnostics;
using System.Reflection;
using System.Text.Json;
using Bang;
using Bang.Entities;
using Microsoft.Xna.Framework.Graphics;
using Murder.Assets;
using Murder.Core;
using Murder.Assets.Save;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Murder.Data;
using Murder.Diagnostics;
using Murder.Save;
using Murder.Services;

namespace Murder
{
    /// <summary>
    /// The type of <see cref="Game.GraphicsDevice"/>, which is always null: nothing is drawn on a graphics device. It is handed on
    /// as MonoGame's (null) device, and setting a render target or clearing one on it does nothing.
    /// </summary>
    public sealed class HeadlessGraphicsDevice
    {
        private HeadlessGraphicsDevice() { }

        public GraphicsAdapter Adapter => GraphicsAdapter.DefaultAdapter;

        public static implicit operator GraphicsDevice(HeadlessGraphicsDevice? device) => null!;
    }

    public static class HeadlessGraphicsDeviceExtensions
    {
        public static void SetRenderTarget(this HeadlessGraphicsDevice? device, RenderTarget2D? target) { }

        public static void Clear(this HeadlessGraphicsDevice? device, Microsoft.Xna.Framework.Color color) { }
    }

    /// <summary>What a game built on the engine gives it.</summary>
    public interface IMurderGame
    {
        string Name { get; }
        string SaveName { get; }
        float Version { get; }
        int GameWidth { get; }
        int GameHeight { get; }
        float Scale { get; }
        bool CanSave { get; }
        bool HasCursor { get; }
        string FeedbackUrl { get; }
        JsonSerializerOptions Options { get; }
        ComponentsLookup ComponentsLookup { get; }

        WorldProcessor CreateWorldProcessor();
        IPreloadGame TryCreatePreload();
        void Initialize();
        Task LoadContentAsync();
        void OnAfterContentLoaded();
        void OnUpdate();
        void OnClose();
        void OnFatalException(Exception ex);
        SaveDataTracker CreateSaveTracker();
        SaveData CreateSaveData(int slot);
        GameProfile CreateGameProfile();
        GamePreferences CreateGamePreferences();
        ISoundPlayer CreateSoundPlayer();
        int GetDefaultFont();
        int GetLocalizedFont(int index);
        RenderContext CreateRenderContext(GraphicsDevice graphicsDevice, Camera2D camera, RenderContextFlags settings);
    }

    /// <summary>Runs before the game proper, until it is done.</summary>
    public interface IPreloadGame : IDisposable
    {
        bool IsDone { get; }
        void Update();
        void Draw(RenderContext render);
        /// <summary>True once the preload has finished closing.</summary>
        bool WrapItUp();
    }

    public interface IShaderProvider
    {
        string[] Shaders { get; }
    }

    /// <summary>The running scene: its world and its render context.</summary>
    public class Scene
    {
        public MonoWorld? World { get; internal set; }
        /// <summary>Made with the scene, with no graphics device: the passes that need one do nothing.</summary>
        public RenderContext? RenderContext { get; internal set; }
    }

    /// <summary>A stretch of time scaled by <see cref="Scale"/>, fading in over <see cref="FadeInDuration"/>.</summary>
    public class TimeScaleRegion
    {
        public float Scale { get; }
        public float FadeInDuration { get; private set; }
        public TimeScaleRegion(float scale, float fadeInDuration = 0) { Scale = scale; FadeInDuration = fadeInDuration; }
        public void CompleteFadeInDuration() => FadeInDuration = 0;
    }

    public class Game : IDisposable
    {
        public static Game Instance { get; private set; } = null!;
        public static GameDataManager Data => Instance._data;
        public static PlayerInput Input => Instance._input;
        public static ISoundPlayer Sound => Instance._sound;
        public static GameProfile Profile => Instance._profile;
        public static GamePreferences Preferences => Data.Preferences;
        public static SaveData? Save => Data.TryGetActiveSaveData();
        public static System.Random Random { get; } = new();
        /// <summary>Always null: the game draws on no graphics device (see <see cref="HeadlessGraphicsDevice"/>).</summary>
        public static HeadlessGraphicsDevice? GraphicsDevice => null;
        public static bool CanSave => Instance._game.CanSave;
        public static string FeedbackUrl => Instance._game.FeedbackUrl;

        /// <summary>Scaled game time, in seconds.</summary>
        public static float Now => Instance._now;
        public static float NowUnscaled => Instance._nowUnscaled;
        public static float FixedNow => Instance._now;
        public static float DeltaTime => Instance._delta;
        public static float UnscaledDeltaTime => Instance._unscaledDelta;
        public static float FixedDeltaTime => 1f / FixedFramesPerSecond;
        public const int FixedFramesPerSecond = 60;

        private readonly IMurderGame _game;
        private readonly GameDataManager _data;
        private readonly PlayerInput _input = new();
        private GameProfile _profile = null!;
        private GamePreferences _preferences = null!;
        private ISoundPlayer _sound = null!;
        private float _now, _nowUnscaled, _delta, _unscaledDelta;
        private volatile bool _exit;
        private Guid? _pendingWorld;
        private MonoWorld? _pendingReplace;
        private readonly List<TimeScaleRegion> _regions = new();
        private TypedInput? _typed;
        private string[] _screen = [];
        private IPreloadGame? _preload;
        private RenderContext? _preloadRender;

        public Scene? ActiveScene { get; private set; }
        public WorldProcessor WorldProcessor { get; }
        public float TimeScale { get; set; } = 1;
        public bool IsPaused { get; private set; }
        public bool IsActive => true;
        public bool Fullscreen { get; set; }
        public bool StartedSkippingCutscene { get; set; }
        public bool IsSkippingDeltaTimeOnUpdate { get; private set; }
        /// <summary>Counts the fixed frames run since <see cref="Run"/> began.</summary>
        public long FrameCount { get; private set; }
        public bool IsRunning { get; private set; }
        /// <summary>Where <see cref="Run"/> reads typed input from: the console unless set before it runs.</summary>
        public TextReader InputReader { get; set; } = System.Console.In;

        public Game(IMurderGame game)
        {
            Instance = this;
            _game = game;
            _data = new GameDataManager(game);
            WorldProcessor = game.CreateWorldProcessor();
        }

        /// <summary>
        /// Runs the game: <see cref="Begin"/>, the preload until it is done, the starting world if the data has one, fixed
        /// frames until <see cref="Exit"/> (or Ctrl+C, or the end of typed input), then <see cref="Close"/>. Exceptions
        /// reach the caller.
        /// </summary>
        public void Run()
        {
            IsRunning = true;
            _typed = new TypedInput(InputReader, InputReader == System.Console.In && !System.Console.IsInputRedirected, _game.GetType().Assembly);
            ConsoleCancelEventHandler onCancel = (_, e) => { e.Cancel = true; Exit(); };
            System.Console.CancelKeyPress += onCancel;
            try
            {
                Begin();

                // The preload is drawn each frame, as a world is, on a render context of its own that reaches no screen.
                _preload = _game.TryCreatePreload();
                _preloadRender = CreateRenderContext(new Camera2D(_game.GameWidth, _game.GameHeight));
                _preloadRender.DoNotRender = true;
                do Tick(_preload.Update); while (!_exit && !_preload.IsDone);
                while (!_exit && !_preload.WrapItUp()) Tick(null);
                _preload.Dispose();
                _preload = null;
                _preloadRender.Dispose();

                if (_profile.StartingScene != Guid.Empty && _data.TryGetAsset<WorldAsset>(_profile.StartingScene) is not null)
                    QueueWorldTransition(_profile.StartingScene);
                else
                    GameLogger.Log("No starting world in the game data: running without a world. Ctrl+C or the end of typed input stops the game.");

                while (!_exit) Tick(null);

                Close();
            }
            finally
            {
                System.Console.CancelKeyPress -= onCancel;
                IsRunning = false;
            }
        }

        /// <summary>
        /// Loads the game data, then calls the game's start hooks in order: profile (the data's, else CreateGameProfile),
        /// preferences, save tracker, language, sound player, Initialize, LoadContentAsync, OnAfterContentLoaded.
        /// </summary>
        public void Begin()
        {
            GameLogger.Log($"Starting {_game.Name} {_game.Version} (headless: no window, nothing is drawn).");
            // The textures' graphics device and the display the game reads its modes from, each started once a process.
            if (TextureDevice.Device is null)
                GameLogger.Warning("Textures are empty: there is no graphics device.");
            DisplaySdl.Start();
            _data.LoadContent();
            if (_data.FilterAllAssets(typeof(GameProfile)).Values.FirstOrDefault() is GameProfile profile)
            {
                _profile = profile;
                GameLogger.Log($"Game profile {profile.GetType().Name} '{profile.Name}' from the game data.");
            }
            else
            {
                _profile = _game.CreateGameProfile();
                GameLogger.Log("No game profile in the game data: using the game's default one.");
            }
            if (_profile.Settings.ResolutionX <= 0)
            {
                var size = GetWindowSize();
                _profile.Settings = new GameProfileSettings { ResolutionX = size.X, ResolutionY = size.Y };
            }
            _preferences = _data.Preferences = _data.TryFetchPreferences() ?? _game.CreateGamePreferences();
            Fullscreen = _preferences.Fullscreen;
            _data.Tracker = _data.LoadTracker() ?? _game.CreateSaveTracker();
            _data.ChangeLanguage(_preferences.Language);
            _sound = _game.CreateSoundPlayer();
            _sound.Initialize(_data.PackedBinDirectoryPath);

            _game.Initialize();
            _game.LoadContentAsync().GetAwaiter().GetResult();
            _game.OnAfterContentLoaded();
        }

        /// <summary>Exits the active world and calls the game's OnClose.</summary>
        public void Close()
        {
            ActiveScene?.World?.Exit();
            _game.OnClose();
            GameLogger.Log("Game closed.");
        }

        /// <summary>
        /// Reads typed input up to the next frame it asks for and runs that frame at once; with nothing typed yet, runs a
        /// frame and waits until its time has passed (no wait while skipping ahead). The end of typed input exits.
        /// </summary>
        private void Tick(Action? preloadUpdate)
        {
            long start = Stopwatch.GetTimestamp();
            bool typed = _typed?.NextFrame(() => _exit) ?? false;
            if (_typed?.Ended == true && !typed) Exit();
            if (_exit) return;
            Step(preloadUpdate);
            if (typed || IsSkippingDeltaTimeOnUpdate) return;
            TimeSpan left = TimeSpan.FromSeconds(FixedDeltaTime) - Stopwatch.GetElapsedTime(start);
            if (left > TimeSpan.Zero) Thread.Sleep(left);
        }

        /// <summary>Advances the clocks by one fixed frame and updates input, the game and the active world.</summary>
        public void Step(Action? preloadUpdate = null)
        {
            float scale = TimeScale * _regions.Aggregate(1f, (s, r) => s * r.Scale);
            _unscaledDelta = FixedDeltaTime;
            _delta = IsPaused ? 0 : FixedDeltaTime * scale;
            _nowUnscaled += _unscaledDelta;
            _now += _delta;
            FrameCount++;

            _input.Update();
            preloadUpdate?.Invoke();
            _game.OnUpdate();
            _sound?.Update();

            ApplyWorldChanges();
            if (ActiveScene?.World is MonoWorld world)
            {
                world.FixedUpdate();
                world.Update();
            }
            Draw();
        }

        /// <summary>
        /// Draws the preload while it runs (its own context, which draws nothing, ends its frame), else the active scene:
        /// its world's render systems and custom draws run. The context's End, which puts its
        /// render targets on the screen, needs the graphics device and is not called. The text drawn is printed as
        /// <c>[screen]</c> lines (a bare <c>[screen]</c> line, then one per line of text, top to bottom) when it changed.
        /// </summary>
        private void Draw()
        {
            ScreenText.Clear();
            if (_preload is not null) _preload.Draw(_preloadRender!);
            else if (ActiveScene is { World: MonoWorld world, RenderContext: RenderContext render })
            {
                render.Begin();
                world.Draw(render);
                RenderServices.DrawQueuedUi(render);
            }
            else return;

            string[] screen = ScreenText.Lines();
            if (screen.SequenceEqual(_screen)) return;
            _screen = screen;
            System.Console.WriteLine("[screen]");
            foreach (string line in screen) System.Console.WriteLine($"[screen] {line}");
        }

        /// <summary>Switches to the world queued this frame; the active save hears of the switch first.</summary>
        private void ApplyWorldChanges()
        {
            MonoWorld? next = _pendingReplace;
            _pendingReplace = null;
            if (next is null && _pendingWorld is Guid guid)
            {
                _pendingWorld = null;
                Data.TryGetActiveSaveData()?.OnBeforeMapSwitch(guid);
                Data.TryGetActiveSaveData()?.TrackCurrentWorld(guid);
                next = Data.CreateWorldInstanceFromSave(guid, new Camera2D(_game.GameWidth, _game.GameHeight));
            }
            else if (next is not null) Data.TryGetActiveSaveData()?.OnBeforeMapSwitch(next.WorldAssetGuid);
            if (next is null) return;

            ActiveScene?.World?.Exit();
            if (ActiveScene is not null && next.Camera == ActiveScene.RenderContext?.Camera)
                ActiveScene.World = next; // a world made with the scene's camera replaces it and keeps its render context
            else
            {
                ActiveScene?.RenderContext?.Dispose();
                ActiveScene = new Scene { World = next, RenderContext = CreateRenderContext(next.Camera) };
            }
            next.Start();
        }

        /// <summary>The game's render context for <paramref name="camera"/>, with no graphics device: it takes the window's
        /// size, and is not initialized (that loads shaders and makes render targets on the device).</summary>
        private RenderContext CreateRenderContext(Camera2D camera)
        {
            RenderContext render = _game.CreateRenderContext(GraphicsDevice, camera, RenderContextFlags.None);
            render.OnClientWindowChanged(GetWindowSize());
            return render;
        }

        public void QueueWorldTransition(Guid world, bool ignoreSave = false) => _pendingWorld = world;

        public void QueueReplaceWorldOnCurrentScene(MonoWorld world, bool disposeTheOldWorld = true) => _pendingReplace = world;

        public void Pause() => IsPaused = true;
        public void Resume() => IsPaused = false;

        public void SkipDeltaTimeOnUpdate() => IsSkippingDeltaTimeOnUpdate = true;

        /// <summary>Stops skipping; returns whether it was skipping.</summary>
        public bool ResumeDeltaTimeOnUpdate()
        {
            bool was = IsSkippingDeltaTimeOnUpdate;
            IsSkippingDeltaTimeOnUpdate = false;
            StartedSkippingCutscene = false;
            return was;
        }

        public TimeScaleRegion CreateTimeScaleRegion(float scale)
        {
            TimeScaleRegion region = new(scale);
            _regions.Add(region);
            return region;
        }

        public void RemoveTimeScaleRegion(TimeScaleRegion region) => _regions.Remove(region);

        internal float Scale => _game.Scale;

        /// <summary>The size the game would have on screen.</summary>
        public Microsoft.Xna.Framework.Point GetWindowSize() => new((int)(_game.GameWidth * _game.Scale), (int)(_game.GameHeight * _game.Scale));

        public static void CommitPreferences() => Data.SavePreferences();

        /// <summary>Sends <paramref name="message"/> to every active entity of the running world, if there is one.</summary>
        public static void SendMessage<T>(T message) where T : Bang.Components.IMessage
        {
            if (Instance?.ActiveScene?.World is not MonoWorld world) return;
            foreach (Entity e in world.GetEntitiesWith()) e.SendMessage(message);
        }

        /// <summary>Asks the loop to stop; <see cref="Run"/> then calls OnClose and returns.</summary>
        public void Exit() => _exit = true;

        /// <summary>Hands a crash to the game (the caller has logged it).</summary>
        public void OnUnhandledException(Exception ex) => _game.OnFatalException(ex);

        public void Dispose()
        {
            _exit = true;
            ActiveScene?.RenderContext?.Dispose();
            GameLogger.Log("Game disposed.");
        }
    }
}

namespace Murder.Core
{
    [Flags]
    public enum CreateWorldFlags { None = 0, FromSave = 1, NoWanderingEntities = 2 }

    /// <summary>The world of a scene: a world with a camera, made from a world asset.</summary>
    public class MonoWorld : World
    {
        public Camera2D Camera { get; }
        public Guid WorldAssetGuid { get; }
        /// <summary>The world asset's instance guids and the entity ids made from them.</summary>
        public Dictionary<Guid, int> InstancesToEntities { get; } = new();
        /// <summary>The world's systems by their position in the world's list.</summary>
        public System.Collections.Immutable.ImmutableDictionary<int, Bang.Systems.ISystem> IdToSystem { get; }

        /// <summary>The render systems, their contexts, and the Draw of the <see cref="IMurderRenderSystem{T}"/> they are, if any.</summary>
        private readonly (Bang.Systems.ISystem System, Bang.Contexts.Context Context, MethodInfo? DrawAs, Type? DrawsOn)[] _renderSystems;

        public MonoWorld(IList<(Bang.Systems.ISystem system, bool isActive)> systems, Camera2D camera, Guid worldAssetGuid, ComponentsLookup? lookup = null)
            : base(systems, lookup)
        {
            Camera = camera;
            WorldAssetGuid = worldAssetGuid;
            IdToSystem = systems.Select((s, i) => (i, s.system)).ToImmutableDictionary(p => p.i, p => p.system);
            _renderSystems = [.. systems.Where(s => s.system is Bang.Systems.IRenderSystem).Select(s => (s.system,
                new Bang.Contexts.Context(this, s.system.GetType().GetCustomAttributes<Bang.Systems.FilterAttribute>(true)),
                s.system.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IMurderRenderSystem<>))?.GetMethod("Draw")))
                .Select(s => (s.system, s.Item2, s.Item3, s.Item3?.GetParameters()[0].ParameterType))];
        }

        /// <summary>
        /// Draws the world into <paramref name="render"/>, paused or not: the active render systems' BeforeDraw, then their
        /// Draw (in the order the world lists them), then the custom draw of every active entity that has one.
        /// </summary>
        public void Draw(RenderContext render)
        {
            var active = _renderSystems.Where(s => IsSystemActive(s.System.GetType())).ToArray();
            foreach (var (system, context, _, _) in active) (system as IMonoPreRenderSystem)?.BeforeDraw(context);
            foreach (var (system, context, drawAs, drawsOn) in active)
            {
                (system as IMurderRenderSystem)?.Draw(render, context);
                // A draw that makes a render target of its own needs the graphics device there isn't: it draws nothing.
                try
                {
                    if (drawAs is not null && drawsOn!.IsInstanceOfType(render))
                        drawAs.Invoke(system, BindingFlags.DoNotWrapExceptions, null, [render, context], null);
                }
                catch (ArgumentNullException ex) when (ex.ParamName == "graphicsDevice") { }
            }
            foreach (Entity e in GetEntitiesWith(typeof(Murder.Components.CustomDrawComponent)))
            {
                if (e.IsActive && e.TryGetComponent(out Murder.Components.CustomDrawComponent draw)) draw.Draw(render);
            }
        }

        protected internal override float Now => Game.Now;
        protected internal override float NowUnscaled => Game.NowUnscaled;
        protected override bool RunsWhilePaused(Bang.Entities.Entity e) => e.HasDoNotPause();
    }

    /// <summary>Work done on a world after its entities are first created.</summary>
    public class WorldProcessor
    {
        /// <param name="instancesToEntities">The world asset's instance guids and the entity ids made from them.</param>
        public void PostProcessEntitiesFirstTime(World world, Dictionary<Guid, int> instancesToEntities) =>
            PostProcessEntitiesFirstTimeImpl(world, instancesToEntities);

        protected virtual void PostProcessEntitiesFirstTimeImpl(World world, Dictionary<Guid, int> instancesToEntities) { }
    }
}
