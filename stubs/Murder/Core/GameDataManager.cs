// Stand-in for the engine's data manager (Murder.Data.GameDataManager) and file helpers (Murder.Serialization.FileManager),
// written from this game's calls. Assets are read from the game data (JSON files under resources/); preferences, the save
// tracker, saves and their worlds are JSON files in a save folder, written with the game's serializer options.
// Textures are the data's images, on the stand-in's graphics device; shaders are not loaded.
using System.Collections.Immutable;
using System.Text.Json;
using Bang;
using Microsoft.Xna.Framework.Graphics;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Assets.Localization;
using Murder.Assets.Save;
using Murder.Attributes;
using Murder.Components;
using Bang.Components;
using Bang.Entities;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Save;
using Murder.Serialization;

namespace Murder.Data
{
    public class GameDataManager
    {
        private readonly IMurderGame _game;
        private readonly Dictionary<Guid, GameAsset> _assets = new();
        private readonly Dictionary<int, SaveData> _loadedSaves = new();
        private readonly List<Task> _globalTasks = new();
        private SaveData? _activeSave;

        public FileManager FileManager { get; }

        /// <summary>Where the packed game data (images, sounds, assets) is read from.</summary>
        public string PackedBinDirectoryPath { get; set; } = Path.Join(AppContext.BaseDirectory, "resources");

        /// <summary>Where preferences and saves are written.</summary>
        public string SaveBasePath { get; set; }

        public GamePreferences Preferences { get; internal set; } = null!;
        public SaveDataTracker Tracker { get; internal set; } = null!;

        public ImmutableArray<Color> CurrentPalette { get; set; } = ImmutableArray<Color>.Empty;
        public LocalizationAsset CurrentLocalization { get; private set; } = new();

        /// <summary>One slot per shader the game names (<see cref="IShaderProvider"/>); all null: no shader is loaded.</summary>
        public Effect?[] CustomGameShaders { get; }
        public Effect ShaderSprite => null!;
        public Effect ShaderSimple => null!;
        public Effect ShaderPixel => null!;
        public Dictionary<string, Texture2D> CachedUniqueTextures { get; } = new();

        public GameDataManager(IMurderGame game)
        {
            _game = game;
            FileManager = new FileManager(game.Options, game.ComponentsLookup);
            CustomGameShaders = new Effect?[(game as IShaderProvider)?.Shaders.Length ?? 0];
            string? root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            SaveBasePath = Path.Join(string.IsNullOrEmpty(root) ? Path.GetTempPath() : root, game.SaveName);
        }

        /// <summary>
        /// Loads every asset of the packed data: each .json file under <see cref="PackedBinDirectoryPath"/> holds one
        /// asset, its type named in "$type". The game starts without assets when there is none.
        /// </summary>
        public void LoadContent()
        {
            if (!Directory.Exists(PackedBinDirectoryPath) || !Directory.EnumerateFiles(PackedBinDirectoryPath, "*", SearchOption.AllDirectories).Any())
            {
                GameLogger.Warning($"No game data found at {PackedBinDirectoryPath}: starting with no assets.");
                Directory.CreateDirectory(Path.Join(PackedBinDirectoryPath, "images"));
            }
            else
            {
                foreach (string file in Directory.EnumerateFiles(PackedBinDirectoryPath, "*.json", SearchOption.AllDirectories).Order())
                {
                    if (FileManager.DeserializeGeneric(file, typeof(GameAsset)) is GameAsset asset) AddAsset(asset);
                }
            }
            GameLogger.Log($"Loaded {_assets.Count} assets from {PackedBinDirectoryPath}; saves go to {SaveBasePath}.");
        }

        // Assets
        public void AddAsset(GameAsset asset) => _assets[asset.Guid] = asset;
        public bool RemoveAsset(Guid guid) => _assets.Remove(guid);

        public GameAsset? TryGetAsset(Guid id) => _assets.GetValueOrDefault(id);
        public T? TryGetAsset<T>(Guid id) where T : GameAsset => _assets.GetValueOrDefault(id) as T;
        public T? TryGetAsset<T>(Guid? id) where T : GameAsset => id is Guid g ? TryGetAsset<T>(g) : null;

        /// <summary>The asset <paramref name="id"/>; a sprite that isn't there is a blank one (no frames).</summary>
        public T GetAsset<T>(Guid id) where T : GameAsset =>
            TryGetAsset<T>(id) ?? (typeof(T) == typeof(SpriteAsset) ? (T)(GameAsset)new SpriteAsset { Guid = id } : null)
            ?? throw new ArgumentException($"No asset {id} of type {typeof(T).Name}.");

        public PrefabAsset? TryGetPrefab(Guid id) => TryGetAsset<PrefabAsset>(id);
        public PrefabAsset GetPrefab(Guid id) => GetAsset<PrefabAsset>(id);

        public ImmutableDictionary<Guid, GameAsset> GetAllAssets() => _assets.ToImmutableDictionary();

        /// <summary>Every asset of one of <paramref name="types"/> or of a type derived from one.</summary>
        public ImmutableDictionary<Guid, GameAsset> FilterAllAssets(params Type[] types) =>
            _assets.Where(kv => types.Any(t => t.IsInstanceOfType(kv.Value))).ToImmutableDictionary();

        // Fonts
        private readonly Dictionary<int, PixelFont> _fonts = new();
        public void AddFont(PixelFont font) => _fonts[font.Index] = font;

        /// <summary>The font of <paramref name="index"/>; an empty font (no characters) when the game data has none.</summary>
        public PixelFont GetFont(int index, bool cultureInvariant = false)
        {
            if (_fonts.TryGetValue(index, out PixelFont? font)) return font;
            GameLogger.Error($"Font {index} is not in the game data.");
            return _fonts[index] = new PixelFont { Index = index };
        }

        /// <summary>The first frame of the sprite asset <paramref name="id"/>.</summary>
        public Murder.Core.Geometry.Rectangle GetAsepriteFrame(Guid id) => GetAsset<SpriteAsset>(id).GetFrame(0);

        // Textures: the images of the packed data, loaded on the graphics device (TextureDevice) the first time they are asked for.
        /// <summary>
        /// The texture of the image <c>&lt;path&gt;.png</c> of the packed data; one that isn't there (or with no graphics
        /// device) is an empty (0 by 0) texture.
        /// </summary>
        public Texture2D FetchTexture(string path)
        {
            if (CachedUniqueTextures.TryGetValue(path, out Texture2D? cached)) return cached;
            string file = Path.Join(PackedBinDirectoryPath, path + ".png");
            if (TextureDevice.Device is not GraphicsDevice device || !File.Exists(file)) return EmptyTexture;
            using FileStream stream = File.OpenRead(file);
            return CachedUniqueTextures[path] = Texture2D.FromStream(device, stream);
        }

        /// <summary>A texture of no pixels, made without a graphics device (so it is never disposed).</summary>
        private static readonly Texture2D EmptyTexture = CreateEmptyTexture();

        private static Texture2D CreateEmptyTexture()
        {
            Texture2D texture = (Texture2D)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(Texture2D));
            GC.SuppressFinalize(texture);
            return texture;
        }

        public void AddToGlobalTask(Task task)
        {
            _globalTasks.RemoveAll(t => t.IsCompleted);
            // A task handed over unstarted runs now, on the game's thread.
            if (task.Status == TaskStatus.Created) task.RunSynchronously();
            _globalTasks.Add(task);
        }

        // Localization
        public void ChangeLanguage(LanguageId id)
        {
            if (Preferences is not null) Preferences.Language = id;
            CurrentLocalization = FilterAllAssets(typeof(LocalizationAsset)).Values.Cast<LocalizationAsset>()
                .FirstOrDefault(l => l.Id == id) ?? new LocalizationAsset { Id = id };
        }

        /// <summary>The language <paramref name="direction"/> steps from <paramref name="current"/> among the loaded ones (all, when none is), wrapping, skipping <paramref name="ignoreLanguages"/>.</summary>
        public LanguageId PickLanguage(LanguageId current, int direction, LanguageId[]? ignoreLanguages = null)
        {
            IEnumerable<LanguageId> loaded = FilterAllAssets(typeof(LocalizationAsset)).Values.Cast<LocalizationAsset>().Select(l => l.Id);
            LanguageId[] all = (loaded.Any() ? loaded.Distinct().Order() : Enum.GetValues<LanguageId>().AsEnumerable())
                .Where(l => ignoreLanguages is null || !ignoreLanguages.Contains(l)).ToArray();
            if (all.Length == 0) return current;
            int index = Array.IndexOf(all, current);
            return all[((index < 0 ? 0 : index + direction) % all.Length + all.Length) % all.Length];
        }

        // Preferences
        private string PreferencesPath => Path.Join(SaveBasePath, "preferences.json");
        private string TrackerPath => Path.Join(SaveBasePath, "tracker.json");
        private string SavePath(int slot) => Path.Join(SaveDataInfo.GetFullPackedSaveDirectory(slot, null), "save.json");

        /// <summary>The preferences on disk, or null when none are saved or they can't be read.</summary>
        public GamePreferences? TryFetchPreferences()
        {
            if (Preferences is not null) return Preferences;
            return FileManager.DeserializeGeneric(PreferencesPath, _game.CreateGamePreferences().GetType()) as GamePreferences;
        }

        public void SavePreferences()
        {
            if (Preferences is not null) FileManager.SaveSerialized(Preferences, PreferencesPath);
        }

        public void ResetPreferences()
        {
            Preferences = _game.CreateGamePreferences();
            Preferences.OnPreferencesChanged();
        }

        internal SaveDataTracker? LoadTracker() =>
            FileManager.DeserializeGeneric(TrackerPath, _game.CreateSaveTracker().GetType()) as SaveDataTracker;

        // Saves
        /// <summary>The summaries of the saves, by slot (kept in the save tracker).</summary>
        public Dictionary<int, SaveDataInfo> GetAllSaves() => (Tracker ??= _game.CreateSaveTracker()).Saves;

        /// <summary>Reads the save tracker, and so the list of saves, again from disk.</summary>
        public void ReloadAllSaves() => Tracker = LoadTracker() ?? Tracker;

        public SaveData? TryGetActiveSaveData() => _activeSave;

        public bool TryGetActiveSlot(out int slot)
        {
            slot = _activeSave?.SaveSlot ?? -1;
            return _activeSave is not null;
        }

        /// <summary>Makes a new save in <paramref name="slot"/> (the first free one when -1) and makes it active.</summary>
        public SaveData CreateSave(int slot = -1)
        {
            if (slot < 0) { slot = 0; while (GetAllSaves().ContainsKey(slot)) slot++; }
            SaveData save = _game.CreateSaveData(slot);
            _loadedSaves[slot] = save;
            GetAllSaves()[slot] = new SaveDataInfo(save.SaveVersion, save.SaveName);
            _activeSave = save;
            return save;
        }

        /// <summary>Loads the save in <paramref name="slot"/> from disk and makes it active.</summary>
        public bool LoadSaveAsCurrentSave(int slot)
        {
            if (!_loadedSaves.TryGetValue(slot, out SaveData? save))
            {
                save = FileManager.DeserializeGeneric(SavePath(slot), _game.CreateSaveData(slot).GetType()) as SaveData;
                if (save is null) return false;
                foreach (Guid saved in save.SavedWorlds.Values)
                    if (FileManager.DeserializeGeneric(SavedWorldPath(slot, saved), typeof(WorldAsset)) is WorldAsset world) AddAsset(world);
                _loadedSaves[slot] = save;
            }
            _activeSave = save;
            return true;
        }

        public bool DeleteSaveAt(int slot)
        {
            _loadedSaves.Remove(slot);
            if (_activeSave?.SaveSlot == slot) _activeSave = null;
            bool removed = GetAllSaves().Remove(slot);
            string dir = SaveDataInfo.GetFullPackedSaveDirectory(slot, null);
            if (Directory.Exists(dir)) Directory.Delete(dir, recursive: true);
            SaveTracker();
            return removed;
        }

        /// <summary>Writes the active save, unless the game can't save, and the tracker.</summary>
        public bool QuickSave()
        {
            if (!_game.CanSave || _activeSave is not SaveData save) { SaveTracker(); return false; }
            save.OnBeforeSave(SaveBasePath);
            FileManager.SaveSerialized(save, SavePath(save.SaveSlot));
            foreach (Guid saved in save.SavedWorlds.Values)
                if (TryGetAsset<WorldAsset>(saved) is WorldAsset world) FileManager.SaveSerialized(world, SavedWorldPath(save.SaveSlot, saved));
            SaveTracker();
            return true;
        }

        private void SaveTracker()
        {
            if (Tracker is null) return;
            Tracker.OnBeforeSave();
            FileManager.SaveSerialized(Tracker, TrackerPath);
        }

        /// <summary>
        /// Keeps the entities of <paramref name="world"/> in the active save, to build it from when it is next loaded:
        /// each entity with no parent, its children under their names, but for entities and components that the game
        /// marks as not persisted on save or [RuntimeOnly] (unless [PersistOnSave]) and components that hold code. The
        /// save writes it with itself.
        /// </summary>
        public void SaveWorld(MonoWorld world)
        {
            if (_activeSave is null) return;
            WorldAsset source = TryGetAsset<WorldAsset>(world.WorldAssetGuid) ?? new WorldAsset();
            Dictionary<int, Guid> instances = world.InstancesToEntities.ToDictionary(kv => kv.Value, kv => kv.Key);
            WorldAsset saved = new()
            {
                Guid = _activeSave.SavedWorlds.TryGetValue(world.WorldAssetGuid, out Guid previous) ? previous : Guid.NewGuid(),
                Name = source.Name,
                Systems = source.Systems,
                Flags = source.Flags,
                LocalizedWorldName = source.LocalizedWorldName,
                Instances = world.AllEntities.Where(e => !e.IsDestroyed && e.Parent is null && Persists(e))
                    .Select(e => Persist(world, e, null, instances.GetValueOrDefault(e.EntityId, Guid.NewGuid()))).ToImmutableArray()
            };
            AddAsset(saved);
            _activeSave.SavedWorlds[world.WorldAssetGuid] = saved.Guid;
        }

        /// <summary>An entity with a component marked [OnlyPersistThisComponentForEntityOnSave] keeps only those components, and no children.</summary>
        private static PrefabAsset Persist(MonoWorld world, Entity e, string? name, Guid guid) => OnlyPersisted(e) is { Length: > 0 } only
            ? new() { Guid = guid, Name = name ?? string.Empty, Components = only.ToImmutableArray() }
            : new()
        {
            Guid = guid,
            Name = name ?? string.Empty,
            Components = e.Components.Where(c => !TypeOf(c).IsDefined(typeof(DoNotPersistOnSaveAttribute), true) && !RuntimeOnly(c) && !HoldsCode(c)).ToImmutableArray(),
            Children = e.FetchChildrenWithNames.Where(kv => world.TryGetEntity(kv.Key) is Entity c && !c.IsDestroyed && Persists(c))
                .Select(kv => Persist(world, world.GetEntity(kv.Key), kv.Value, Guid.NewGuid())).ToImmutableArray()
        };

        private static IComponent[] OnlyPersisted(Entity e) =>
            e.Components.Where(c => TypeOf(c).IsDefined(typeof(OnlyPersistThisComponentForEntityOnSaveAttribute), true)).ToArray();

        /// <summary>Whether <paramref name="c"/> is marked [RuntimeOnly] but not [PersistOnSave]: made while playing, never kept.</summary>
        private static bool RuntimeOnly(IComponent c) =>
            TypeOf(c).IsDefined(typeof(Murder.Utilities.Attributes.RuntimeOnlyAttribute), true) && !TypeOf(c).IsDefined(typeof(PersistOnSaveAttribute), true);

        /// <summary>Whether <paramref name="c"/> holds a delegate (a custom draw, a callback): code, which no save keeps.</summary>
        private static bool HoldsCode(IComponent c) =>
            c.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                .Any(f => typeof(Delegate).IsAssignableFrom(f.FieldType));

        /// <summary>An entity marked as not persisted, or holding nothing but [RuntimeOnly] components, is not kept.</summary>
        private static bool Persists(Entity e) => !e.Components.Any(c => c is DoNotPersistEntityOnSaveComponent || TypeOf(c).IsDefined(typeof(DoNotPersistEntityOnSaveAttribute), true))
            && e.Components.Any(c => !RuntimeOnly(c));

        /// <summary>The type a component's persistence attributes are read from: its state machine's for a state machine component.</summary>
        private static Type TypeOf(IComponent c) => c is Bang.StateMachines.IStateMachineComponent { Machine: not null } m ? m.Machine.GetType() : c.GetType();

        private static string SavedWorldPath(int slot, Guid world) =>
            Path.Join(SaveDataInfo.GetFullPackedSaveDirectory(slot, null), "worlds", $"{world}.json");

        /// <summary>Builds the world <paramref name="worldGuid"/>, from the active save's copy when it has one.</summary>
        public MonoWorld CreateWorldInstanceFromSave(Guid worldGuid, Camera2D camera)
        {
            Guid source = _activeSave is not null && _activeSave.SavedWorlds.TryGetValue(worldGuid, out Guid saved) ? saved : worldGuid;
            WorldAsset asset = TryGetAsset<WorldAsset>(source) ?? throw new ArgumentException($"No world asset {worldGuid}.");
            MonoWorld world = asset.CreateInstance(camera, _game.ComponentsLookup, worldGuid, _activeSave?.RemovedEntities.GetValueOrDefault(worldGuid));
            foreach (WorldEventsAsset events in FilterAllAssets(typeof(WorldEventsAsset)).Values.Cast<WorldEventsAsset>())
                events.Preprocess(world, source == worldGuid ? CreateWorldFlags.None : CreateWorldFlags.FromSave);
            string machines = string.Join(", ", world.AllEntities.SelectMany(e => e.Components).OfType<Bang.StateMachines.IStateMachineComponent>().Select(m => m.Machine.GetType().Name));
            GameLogger.Log($"World '{asset.Name}' created{(source == worldGuid ? "" : " from the save")}: {asset.Systems.Length} systems, {world.AllEntities.Count()} entities, state machines: {(machines.Length > 0 ? machines : "none")}.");
            return world;
        }
    }
}

namespace Murder.Serialization
{
    /// <summary>Reads and writes JSON files with the game's serializer options.</summary>
    public class FileManager
    {
        private readonly JsonSerializerOptions _options;
        public JsonSerializerOptions Options => _options;

        /// <summary>The game's options with what its data needs (<see cref="GameDataSerialization"/>), plus keeping the type of derived blackboard trackers and save summaries.</summary>
        public FileManager(JsonSerializerOptions options, ComponentsLookup? lookup = null)
        {
            JsonSerializerOptions plain = GameDataSerialization.WithGameData(options, lookup);
            _options = new JsonSerializerOptions(plain);
            _options.Converters.Add(new TypedConverter<BlackboardTracker>(plain));
            _options.Converters.Add(new TypedConverter<SaveDataInfo>(plain));
        }

        public static void CreateDirectoryPathIfNotExists(string filePath)
        {
            string? dir = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        }

        public static string GetOrCreateDirectory(ref string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }

        public void SaveSerialized<T>(T value, string path)
        {
            CreateDirectoryPathIfNotExists(path);
            File.WriteAllText(path, JsonSerializer.Serialize(value, value!.GetType(), _options));
        }

        public async ValueTask SaveSerializedAsync<T>(T value, string path)
        {
            CreateDirectoryPathIfNotExists(path);
            await File.WriteAllTextAsync(path, JsonSerializer.Serialize(value, value!.GetType(), _options));
        }

        public T? DeserializeGeneric<T>(string path, bool writeLock = false) => (T?)DeserializeGeneric(path, typeof(T));

        /// <summary>The object in the JSON file at <paramref name="path"/>, or null when it is missing or unreadable.</summary>
        public object? DeserializeGeneric(string path, Type type)
        {
            if (!File.Exists(path)) return null;
            try { return JsonSerializer.Deserialize(File.ReadAllText(path), type, _options); }
            catch (Exception ex) when (ex is JsonException or NotSupportedException or IOException)
            {
                GameLogger.Warning($"Unable to read {path}: {ex.Message}");
                return null;
            }
        }
    }

    public static class SerializationHelper
    {
        /// <summary>A deep copy of <paramref name="value"/>: a JSON round trip of its runtime type with the game's options.</summary>
        public static T DeepCopy<T>(this T value)
        {
            if (value is null) return value;
            JsonSerializerOptions options = Game.Instance is null ? new() { IncludeFields = true } : Game.Data.FileManager.Options;
            Type type = value.GetType();
            return (T)JsonSerializer.Deserialize(JsonSerializer.Serialize(value, type, options), type, options)!;
        }
    }

    /// <summary>Writes a <typeparamref name="T"/> with its runtime type, so a derived one reads back as itself.</summary>
    internal class TypedConverter<T> : System.Text.Json.Serialization.JsonConverter<T> where T : class
    {
        private readonly JsonSerializerOptions _plain;
        public TypedConverter(JsonSerializerOptions plain) => _plain = plain;

        public override bool CanConvert(Type t) => t == typeof(T);

        public override T? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            using JsonDocument doc = JsonDocument.ParseValue(ref reader);
            Type type = doc.RootElement.TryGetProperty("$type", out JsonElement t) && Type.GetType(t.GetString() ?? "") is Type found ? found : typeof(T);
            JsonElement value = doc.RootElement.TryGetProperty("Value", out JsonElement v) ? v : doc.RootElement;
            return (T?)value.Deserialize(type, type == typeof(T) ? _plain : options);
        }

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            writer.WriteStartObject();
            writer.WriteString("$type", value.GetType().AssemblyQualifiedName);
            writer.WritePropertyName("Value");
            JsonSerializer.Serialize(writer, value, value.GetType(), value.GetType() == typeof(T) ? _plain : options);
            writer.WriteEndObject();
        }
    }
}
