/*
 * Runs the main menu as a state machine whose coroutine states handle input while one custom draw
 * callback renders everything. The states hand control to each other with GoTo, starting from
 * PressStart. Each state sets shared fields such as _currentMode, _menuInfo, _subMenuInfo,
 * _cameraTarget and several timestamps. DrawMainMenu reads those fields every frame, turns the
 * timestamps into fades based on Game.NowUnscaled, and dispatches on _currentMode to the drawing
 * helpers. Save slots are built once into the _saveSlots cache and reused until a state sets it
 * back to null. DrawSaveSlots records where each slot was drawn, and the selected-slot animation
 * starts from those positions.
 */
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Road.Assets;
using Road.Assets.Save;
using Road.Core;
using Road.Messages.Puzzle;
using Road.Services;
using System.Numerics;
using Murder;
using Murder.Assets;
using Murder.Assets.Save;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Utilities;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Components.Graphics;
using Murder.Services;
using Murder.Services.Info;
using Murder.Assets.Input;
using Road.Core.Input;
using AnimInfo = Murder.Core.Graphics.AnimationInfo;
using Color = Murder.Core.Graphics.Color;
using Buttons = Microsoft.Xna.Framework.Input.Buttons;

namespace Road.StateMachines;

public partial class MainMenu : StateMachine
{
    /// <summary>
    /// Chooses which branch of the mode switch in DrawMainMenu runs once start has been pressed.
    /// Options has no branch there, so in that mode only the title, footnotes and press-start
    /// prompt are drawn.
    /// </summary>
    private enum MenuMode
    {
        VerticalMenu,
        ChooseSlots,
        ChooseBindings,
        /// <summary>
        /// Draws a full-screen prompt naming _editingBinding while AddToBindings waits for a key,
        /// button or mouse press.
        /// </summary>
        WaitForInput,
        /// <summary>
        /// The chosen slot animates to the centre, with its load, delete and back menu, driven by
        /// _selectedSlotTime.
        /// </summary>
        SlotSelected,
        Options
    }

    /// <summary>
    /// None is 0 and Corrupted is 1 by implicit numbering. DrawSaveSlots tests Corrupted with
    /// HasFlag to pick the highlight colour and to glitch the day text.
    /// </summary>
    [Flags]
    private enum SaveDataSlotFlags
        {
            None,

            /// <summary>
            /// This save data was corrupted.
            /// </summary>
            Corrupted
        }

    /// <summary>
    /// Nine-slice sprite that DrawChooseBindings stretches behind the highlighted submenu entry.
    /// </summary>
    [Bang.Serialize]
    [GameAssetId(typeof(SpriteAsset))]
    private readonly Guid _selector3SliceGuid = Guid.Empty;

    /// <summary>
    /// Connector sprite drawn twice per vertical menu option, once on each side, with the right
    /// copy mirrored. Its animation name follows the selection state.
    /// </summary>
    [Bang.Serialize]
    [GameAssetId(typeof(SpriteAsset))]
    private readonly Guid _connectorSelector = Guid.Empty;

    /// <summary>
    /// Portrait drawn at the eased selector position of the bindings list when no submenu is open.
    /// </summary>
    [Bang.Serialize, ShowInEditor]
    private readonly Portrait _handSelector = new();

    /// <summary>
    /// Resolved into _title on the first draw. It is also the sprite id in _titleRenderedCache,
    /// which is used to detect animation events on the title.
    /// </summary>
    [Bang.Serialize]
    [GameAssetId(typeof(SpriteAsset))]
    private readonly Guid _titleGuid = Guid.Empty;
    /// <summary>
    /// Decorative sprites, like _shine2 to _shine8 below, drawn at fixed offsets around the title
    /// once the title has fully faded in.
    /// </summary>
    [Bang.Serialize]
    [GameAssetId(typeof(SpriteAsset))]
    private readonly Guid _shine1 = Guid.Empty;
    [Bang.Serialize]
    [GameAssetId(typeof(SpriteAsset))]
    private readonly Guid _shine2 = Guid.Empty;
    [Bang.Serialize]
    [GameAssetId(typeof(SpriteAsset))]
    private readonly Guid _shine3 = Guid.Empty;
    [Bang.Serialize]
    [GameAssetId(typeof(SpriteAsset))]
    private readonly Guid _shine4 = Guid.Empty;
    [Bang.Serialize]
    [GameAssetId(typeof(SpriteAsset))]
    private readonly Guid _shine5 = Guid.Empty;
    [Bang.Serialize]
    [GameAssetId(typeof(SpriteAsset))]
    private readonly Guid _shine6 = Guid.Empty;
    [Bang.Serialize]
    [GameAssetId(typeof(SpriteAsset))]
    private readonly Guid _shine7 = Guid.Empty;
    [Bang.Serialize]
    [GameAssetId(typeof(SpriteAsset))]
    private readonly Guid _shine8 = Guid.Empty;

    /// <summary>
    /// Written by the states and read by DrawMainMenu, so changing it alone switches what is drawn
    /// on the next frame.
    /// </summary>
    private MenuMode _currentMode;
    /// <summary>
    /// Loaded lazily by DrawMainMenu and then kept for every later frame.
    /// </summary>
    private SpriteAsset? _title = null;
    /// <summary>
    /// Anchor for the intro fades and the title animation. OnStart sets it to one second in the
    /// future, so the title fades begin after a one-second delay.
    /// </summary>
    private float _startTime;
    /// <summary>
    /// Shared between the input loops, which change the selection through ref calls, and the draw
    /// helpers, which render it. A state replaces it wholesale when it switches menus.
    /// </summary>
    private MenuInfo _menuInfo = new();
    /// <summary>
    /// Starts as a non-null empty menu. While it has a value, DrawChooseBindings draws the dimmed
    /// submenu overlay instead of the hand selector. The submenu states copy their local menu into
    /// it each frame.
    /// </summary>
    private MenuInfo? _subMenuInfo = new MenuInfo();

    /// <summary>
    /// The bindings list shown behind the submenus. While it is null, DrawChooseBindings draws
    /// nothing and CheckOtherBindings clears no conflicts.
    /// </summary>
    private GenericMenuInfo<InputMenuOption>? _bindingsMenuInfo = null;

    /// <summary>
    /// The time we started moving the title off to the side, if we did.
    /// </summary>
    private float? _startHideTitleForMenu = null;


    /// <summary>
    /// Created in OnStart. Every frame DrawMainMenu eases it toward _cameraTarget, which the states
    /// change to pan the scene.
    /// </summary>
    private Entity? _cameraEntity;
    private Vector2 _cameraTarget;
    /// <summary>
    /// Time start was pressed. Zero means not yet, and DrawMainMenu then forces the menu fades to
    /// zero and skips the mode drawing.
    /// </summary>
    private float _pressStart = 0;
    /// <summary>
    /// Set when PressStart shows the unlocked demo. LoadDemoGame then preselects the second option
    /// and plays the zoom pulse once before clearing it.
    /// </summary>
    private bool _showingNewGameOption = false;

    /// <summary>
    /// Stays at -1 until a game is started. A positive value makes the title fade out over 0.9 s
    /// and drives _stretch for the selector.
    /// </summary>
    private float _gameStart = -1;

    /// <summary>
    /// Changed only through ShowTitle, so each toggle also makes the matching music call. The
    /// title-hide offset animation and DrawSaveSlots use it to pick their direction.
    /// </summary>
    private bool _showTitle = true;

    /// <summary>
    /// Recomputed from scratch at the top of every draw. It is the vertical slide applied to the
    /// menus while the title moves away or comes back.
    /// </summary>
    private Vector2 _offset;
    private Vector2 _titleBasePosition = Vector2.Zero;

    /// <summary>
    /// Updates along with the start of the game.
    /// </summary>
    private float _fxFadeDelta;
    /// <summary>
    /// Fraction of the 2 s title fade-in that starts at _startTime. The shine sprites appear only
    /// once it reaches 1.
    /// </summary>
    private float _titleFadeDelta;
    /// <summary>
    /// Four-second fade starting one second before _startTime, which is the moment OnStart ran. It
    /// drives the title alpha and its BackOut drop.
    /// </summary>
    private float _longTitleFadeDelta;
    /// <summary>
    /// Two-second fade after start is pressed, used for menu alpha and slide-in.
    /// </summary>
    private float _menuFadeDelta;
    /// <summary>
    /// One-second fade after start is pressed. It removes the title's extra 30 px drop and hides
    /// the press-start prompt.
    /// </summary>
    private float _quickMenuFadeDelta;
    /// <summary>
    /// Fade-in of the press-start prompt, beginning three seconds after _startTime.
    /// </summary>
    private float _pressStartFade;
    /// <summary>
    /// Multiplies into UiZoom as 1 + 0.1 × value. ZoomUiForAttention animates it, and LoadDemoGame
    /// resets it.
    /// </summary>
    private float _zoomEffect = 0;

    /// <summary>
    /// Subtracted from menu alpha so the menus stay hidden until the press-start prompt has
    /// cleared.
    /// </summary>
    private float _fadePressStart;

    /// <summary>
    /// Copy of the menu fade, taken while the mode drawing runs. It is the alpha of the bindings
    /// selectors.
    /// </summary>
    private float _longDelta;

    /// <summary>
    /// Zero until a game starts, then eases to 1 over 0.4 s. The submenu selector widens by 40 px
    /// and flattens to zero height as it grows.
    /// </summary>
    private float _stretch;

    /// <summary>
    /// Title render data from the previous frame, compared against the current render to find
    /// animation events.
    /// </summary>
    private RenderedSpriteCache _titleRenderedCache;

    /// <summary>
    /// When true, RegisterKeyOrButton clears the action's existing binds first, so the new input
    /// replaces them instead of being added.
    /// </summary>
    private bool _clearPreviousKeybinds;

    /// <summary>
    /// Binding being edited. Its Id and Style drive reset and registration, and its Text labels the
    /// wait-for-input prompt.
    /// </summary>
    private InputMenuOption? _editingBinding;

    /// <summary>
    /// Parallel to _gameStateInfo: option i of the debug menu starts the game state whose Guid is
    /// _gameStateInfo[i]. Both are filled once by GetDebugModeOptions.
    /// </summary>
    private MenuOption[]? _debugModes = null;
    private Guid[]? _gameStateInfo = null;

    /// <summary>
    /// Id of the last TriggeredMessage received. GoToOptions reads it after the options screen
    /// closes and resets it to 0.
    /// </summary>
    private int _triggeredId = 0;

    /// <summary>
    /// Per-option timestamps for the connector animations. DrawVerticalMenu indexes these by
    /// option, so the menu it draws must have at most three options.
    /// </summary>
    private readonly float[] _connectTimes = new float[3];
    private readonly float[] _disconnectTimes = new float[3];

    /// <summary>
    /// Index into _saveSlots of the chosen slot, kept across states so a reopened slot menu starts
    /// on it.
    /// </summary>
    private int _currentSelectedSaveSlotIndex = 0;

    /// <summary>
    /// Cache of slots shown by the slot menus. Null forces a rebuild the next time slot options are
    /// requested, which happens after a delete or an options visit.
    /// </summary>
    private SaveDataSlot[]? _saveSlots = null;

    /// <summary>
    /// Time a slot was picked. It drives the selected-slot animation and fades out the other slots.
    /// OpenSlotsMenu clears it.
    /// </summary>
    private float? _selectedSlotTime = null;
    /// <summary>
    /// Set when backing out of a selected slot. While it is set, DrawSaveSlots plays the selection
    /// animation in reverse and clears it after 0.4 s.
    /// </summary>
    private float? _backToSlotsSelection = null;

    /// <summary>
    /// Screen position of each slot portrait as last drawn, with the back entry last.
    /// DrawSelectedSlotWithDelta starts its animation from these positions.
    /// </summary>
    private Vector2[] _slotsPortraitPositions = [];

    /// <summary>
    /// The machine starts in PressStart. OnStart then attaches the drawing, music and camera.
    /// </summary>
    public MainMenu() : base()
    {
        State(PressStart);
    }

    protected override void OnStart()
    {
        // Start the title screen after the delay.
        _startTime = Game.NowUnscaled + 1f;

        // Routes every frame's drawing through DrawMainMenu. LoadNewGame later swaps this for
        // DrawBlack on one path.
        Entity.SetCustomDraw(DrawMainMenu);

        // Start the music
        SoundServices.PlayMusic(LibraryServices.GetSoundDatabase().MainSong);

        // Camera
        _cameraEntity = World.AddEntity(new IComponent[]
        {
            new PositionComponent(new Vector2(0, 0)),
            new CameraFollowComponent(true, Murder.Components.CameraStyle.Direct)
        });
    }

    /// <summary>
    /// Waits for the player to confirm the title screen, then moves to Main. Two shortcuts skip the
    /// prompt: the demo-unlock flag, after a 1.8 s pause that also sets _showingNewGameOption, and
    /// a stored preference that start was pressed before.
    /// </summary>
    private IEnumerator<Wait> PressStart()
    {
        // Reload saves available in the background
        Game.Data.ReloadAllSaves();

        if (RoadGame.ConsumeShowUnlockedDemoOnMainMenu())
        {
            yield return Wait.ForSeconds(1.8f);
            _pressStart = Game.NowUnscaled;
            _showingNewGameOption = true;
            yield return GoTo(Main);
        }

        var prefs = RoadGame.Preferences;
        // Players who already pressed start once skip the prompt. Setting _pressStart still starts
        // the menu fades.
        if (prefs.PressedStart)
        {
            _pressStart = Game.NowUnscaled;
            yield return GoTo(Main);
        }

        // Polls once per frame. Either Submit or Interface counts as a press.
        while (true)
        {
            yield return Wait.NextFrame;
            if (Game.Input.PressedAndConsume(InputButtons.Submit) || Game.Input.PressedAndConsume(InputButtons.Interface))
            {
                // Stored in preferences so later visits to the menu take the shortcut above.
                prefs.PressedStart = true;
                SoundServices.Play(LibraryServices.GetUiSoundDatabase().MainMenu.LogoClick);
                _pressStart = Game.NowUnscaled;

                yield return GoTo(Main);
            }
        }
    }

    /// <summary>
    /// Per-frame draw. It first computes the title-hide offset and all the fades from the current
    /// time, then eases the camera. Next it draws the title, its events and shines, and only then
    /// the mode-specific UI, the footnote and the prompt. This order matters because the mode
    /// helpers read _offset, the fades, _fadePressStart and _stretch computed earlier in this same
    /// call.
    /// </summary>
    private void DrawMainMenu(RenderContext render)
    {
        _offset = new(0, 0);

        ((RoadRenderContext)render).UiZoom = 1f + _zoomEffect * 0.1f;

        // Despite its name, this flag does not stop the title from drawing. It gates the
        // mode-specific UI further down, keeping menus hidden during the first half of a slide.
        bool stopDrawingTitle = false;
        if (_startHideTitleForMenu is float startHideTitleForMenu)
        {
            // The whole UI slides up by at most half the camera height. With a 360 px camera, a
            // fully hidden title gives an offset of -180.
            float screenSize = (float)render.Camera.Height / 2;

            if (!_showTitle)
            {
                // Hiding: progress goes from 0 to 1 over 0.8 s with CubeInOut easing. The menu
                // waits until the slide is halfway, for example 0.4 s in, where the eased value is
                // 0.5.
                float showDelta = Calculator.ClampTime(Game.NowUnscaled - startHideTitleForMenu, 0.8f, EaseKind.CubeInOut);
                _offset = new(0, -showDelta * screenSize);

                stopDrawingTitle = showDelta < 0.5f;
            }
            else
            {
                // Showing: the offset shrinks from full to zero over 0.5 s. Menus stay hidden
                // while more than half of it remains, except the slot row, which keeps drawing
                // while it slides away.
                float showDelta = 1 - Calculator.ClampTime(Game.NowUnscaled - startHideTitleForMenu, 0.5f, EaseKind.CubeInOut);
                _offset = new(0, -showDelta * screenSize);

                stopDrawingTitle = showDelta > 0.5f;

                if (_currentMode == MenuMode.ChooseSlots)
                {
                    stopDrawingTitle = false;
                }
            }
        }

        // These are fractions of a duration. Taking 1 s after _startTime as t = 0, the effects
        // take 4 s, and the title fade finishes at t = 1 s. The long title fade finished its first
        // 2 s before t = 0. The prompt starts at t = 2 s.
        _fxFadeDelta = Calculator.ClampTime(Game.NowUnscaled - (_startTime + 1), 4);
        _titleFadeDelta = Calculator.ClampTime(Game.NowUnscaled - (_startTime), 2);
        _longTitleFadeDelta = Calculator.ClampTime(Game.NowUnscaled - (_startTime - 1), 4);

        _menuFadeDelta = Calculator.ClampTime(Game.NowUnscaled - _pressStart, 2);
        _quickMenuFadeDelta = Calculator.ClampTime(Game.NowUnscaled - _pressStart, 1);
        _pressStartFade = Calculator.ClampTime(Game.NowUnscaled - (_startTime + 3), 1);

        // Without this, NowUnscaled minus a zero _pressStart would be large and the menu fades
        // would already read as complete before start is pressed.
        if (_pressStart == 0)
        {
            _menuFadeDelta = 0;
            _quickMenuFadeDelta = 0;
        }

        ((RoadRenderContext)render).Neverway = _fxFadeDelta;

        ((RoadRenderContext)render).NeverwayEcho = 0;

        // The camera entity is created in OnStart, so drawing requires that OnStart has run.
        GameLogger.Verify(_cameraEntity != null);
        // Eases the camera a little toward the state-chosen target each frame instead of snapping
        // to it.
        _cameraEntity.SetPosition(Vector2Helper.LerpSmooth(_cameraEntity.GetPosition().ToVector2(), _cameraTarget, Game.UnscaledDeltaTime, 0.1f));

        // Vertical Menu things
        var size = render.Camera.Size / 2f;
        
        var skin = LibraryServices.GetUiSkin();

        // Loaded on the first frame and reused afterwards.
        _title ??= Game.Data.GetAsset<SpriteAsset>(_titleGuid);
 
        // Target Y of the title, eased in with BackOut. Before start it sits 30 px lower, and that
        // extra drop fades out over one second after the press. With a 360 px camera: 110 × 1 + 30
        // = 140 before the press, then 110.
        float titleX = (float)render.Camera.Height / 2 - 70f;
        _titleBasePosition = new Vector2(render.Camera.HalfWidth, titleX * Ease.BackOut(_longTitleFadeDelta) + 30 * (1 - _quickMenuFadeDelta));
        // Adds a gentle bob: (2·sin)² ranges from 0 to 4 px downward.
        var titlePos = new Vector2(_titleBasePosition.X + _offset.X, _titleBasePosition.Y + _offset.Y + MathF.Pow(MathF.Sin(Game.NowUnscaled * 0.6f) * 2f, 2));

        // Draw title
        float showTitle1 = _titleFadeDelta * 0.95f + 0.05f * MathF.Sin(Game.NowUnscaled * 0.5f / 2f);
        float showTitle2 = _longTitleFadeDelta;

        // Stays at 1 until a game starts, then reaches 0 over 0.9 s, fading the title out during
        // the transition.
        float atmosphericIntro = 1;
        if (_gameStart > 0)
        {
            atmosphericIntro = 1 - Calculator.ClampTime(Game.NowUnscaled - _gameStart, 0.9f);
        }

        // Starting the animation at _startTime keeps its frames in step with the fades.
        AnimInfo currentAnim2 = new("title", _startTime);
        var rend2 = render.UiBatch.DrawSprite(_title, titlePos, new DrawInfo(0.1f)
        {
            Color = Color.Lerp(Palette.Colors[2], Color.White, showTitle1).FadeAlpha(showTitle2) * atmosphericIntro,
        }, currentAnim2);

        // Events are looked up only while the title is shown, so a hidden title plays no event
        // sounds.
        if (_showTitle)
        {
            // Draw title animation
            var glitchId = RenderServices.CheckForEvents(_titleRenderedCache, _titleGuid, currentAnim2, rend2);

            // A named animation event on the title plays its mapped sound, if the entity has one
            // for that event.
            if (glitchId != null)
            {
                // Play sound
                if (SoundServices.TryGetSoundForEvent(Entity, glitchId) is SoundEventId sound)
                {
                    SoundServices.Play(sound);
                }
            }
        }

        // Updated every frame, even when events are not checked, so the next comparison always
        // uses the last rendered frame index.
        _titleRenderedCache = new RenderedSpriteCache()
        {
            AnimInfo = currentAnim2,
            RenderedSprite = _titleGuid,
            LastFrameIndex = rend2.InternalFrame,
        };

        // The shines are positioned relative to a corner 200 px left and 80 px above the title.
        // Their start times differ slightly so they flash out of step.
        if (_titleFadeDelta >= 1)
        {
            var linkStart = titlePos - new Vector2(200, 80);
            render.UiBatch.DrawSprite(_shine1, linkStart + new Vector2(39, 11), new DrawInfo(0.05f),
                new AnimInfo("shine", _startTime));

            render.UiBatch.DrawSprite(_shine2, linkStart + new Vector2(207, 34), new DrawInfo(0.05f),
                new AnimInfo("shine", _startTime - 0.1f));

            render.UiBatch.DrawSprite(_shine3, linkStart + new Vector2(53, 46), new DrawInfo(0.05f),
                new AnimInfo("shine", _startTime));

            render.UiBatch.DrawSprite(_shine4, linkStart + new Vector2(91, 48), new DrawInfo(0.05f),
                new AnimInfo("shine", _startTime - 0.3f));

            render.UiBatch.DrawSprite(_shine5, linkStart + new Vector2(316, 49), new DrawInfo(0.05f),
                new AnimInfo("shine", _startTime));
            render.UiBatch.DrawSprite(_shine6, linkStart + new Vector2(366, 62), new DrawInfo(0.05f),
                new AnimInfo("shine", _startTime - 0.2f));

            render.UiBatch.DrawSprite(_shine7, linkStart + new Vector2(216, 69), new DrawInfo(0.05f),
                new AnimInfo("shine", _startTime - 1f));

            render.UiBatch.DrawSprite(_shine8, linkStart + new Vector2(34, 129), new DrawInfo(0.05f),
                new AnimInfo("shine", _startTime - 0.8f));
        }

        ((RoadRenderContext)render).Zoom = 1.01f + MathF.Sin(Game.NowUnscaled * 1f) * 0.01f + 0.1f * (1 - _titleFadeDelta);

        // Stays high before the press and drops to zero within 0.25 s after it, because 4 × the
        // one-second quick fade reaches 1 at 0.25 s. For example, long fade 1 and quick fade 0.1
        // give 1 − 0.4 = 0.6.
        _fadePressStart = Calculator.Clamp01(Ease.QuadOut(_longTitleFadeDelta) - _quickMenuFadeDelta * 4f);

        // Mode UI is drawn only after start has been pressed, and not during the first half of a
        // title slide.
        if (_pressStart > 0 && !stopDrawingTitle)
        {
            _longDelta = _menuFadeDelta;
            if (_gameStart > 0)
            {
                // Eases from 0 to 1 over 0.4 s after a game starts, and is 0 otherwise.
                _stretch = (Calculator.ClampTime(Game.NowUnscaled - _gameStart, 0.4f, EaseKind.ExpoOut));
            }
            else
            {
                _stretch = 0;
            }

            switch (_currentMode)
            {
                case MenuMode.VerticalMenu:

                    DrawVerticalMenu(render);
                    break;

                case MenuMode.ChooseSlots:
                    DrawSaveSlots(render);
                    break;

                case MenuMode.SlotSelected:
                    DrawSlotSelected(render);
                    break;

                case MenuMode.ChooseBindings:
                    DrawChooseBindings(render);
                    break;

                // No state of its own: it only shows which action is being rebound while
                // AddToBindings listens for input.
                case MenuMode.WaitForInput:
                    render.UiBatch.DrawText(11, $"<c=#{Palette.Colors[6]}>{_editingBinding?.Text ?? string.Empty}</c><nl>" +
                        $"Press any button, key or mouse button you wish to bind",
                        size, new DrawInfo(0f)
                    {
                        Color = Palette.Colors[4],
                        Origin = Vector2Helper.Center
                    });
                    break;

                default:
                    break;
            }
        }

        // Always drawn. Its alpha follows _menuFadeDelta, so it stays invisible until start is
        // pressed.
        DrawFootnotes(render);

        if (_pressStartFade > 0)
        {
            DrawPressStart(render);
        }
    }

    /// <summary>
    /// Draws _menuInfo centred on screen with the skin's main style. Then it places two connector
    /// sprites beside each option at the menu's widest selection.
    /// </summary>
    private void DrawVerticalMenu(RenderContext render)
    {
        var size = render.Camera.Size / 2f;
        var skin = LibraryServices.GetUiSkin();

        // Draw the menu text

        float fade = _menuFadeDelta;

        // The menu rises 20 px into place as its fade goes from 0 to 1, and it also follows the
        // title-hide offset.
        Point menuPosition = size + _offset.Point() + new Point(0f, 20f * Ease.CubeIn(1 - fade));
        // Alpha is the menu fade minus _fadePressStart, so text appears only once the press-start
        // prompt has faded away.
        DrawMenuStyle style = skin.MainMenuStyle with
        {
            Color = skin.MainMenuStyle.Color * (fade - _fadePressStart),
            SelectedColor = skin.MainMenuStyle.SelectedColor * (fade - _fadePressStart),
            Shadow = skin.MainMenuStyle.Shadow * (fade - _fadePressStart),
        };
        var selectionSize = RenderServices.DrawVerticalMenu(render.UiBatch, ref menuPosition, ref style, ref _menuInfo, 0.1f);

        // Connectors appear one second after the press and take one more second to fade in.
        float showVertical = Ease.CubeOut(Calculator.ClampTime(Game.NowUnscaled - (_pressStart + 1), 1));

        float stretch = Ease.Envelope(Calculator.ClampTime(Game.NowUnscaled - _menuInfo.LastMovedSucessfully, 0.2f), 0.1f, 0, EaseKind.CubeIn, EaseKind.CubeOut);

        // Draw the menu items with connections
        for (int i = 0; i < _menuInfo.Length; i++)
        {
            // Length of the connect and disconnect animations. After it, the looping-free held
            // poses "connected" or "disconnected" are used.
            float connectAnimationTime = 0.54f;

            string anim = "disconnect";
            float disconnectTime = _disconnectTimes[i];

            // When an option becomes selected, the first frame stamps its connect time and clears
            // its disconnect time. When it is deselected, the first frame does the reverse.
            // Because a zero timestamp means "not yet stamped", each transition is recorded only
            // once.
            if (_menuInfo.Selection == i)
            {
                if (_connectTimes[i] == 0)
                {
                    _connectTimes[i] = Game.NowUnscaled;
                    _disconnectTimes[i] = 0;
                }

                anim = "connect";

                if (_connectTimes[i] != 0 && Game.NowUnscaled - _connectTimes[i] >= connectAnimationTime)
                {
                    anim = "connected";
                }

                // This variable is just the animation start time, and holds the connect time for
                // the selected option.
                disconnectTime = _connectTimes[i];
            }
            else
            {
                if (_connectTimes[i] != 0)
                {
                    _disconnectTimes[i] = Game.NowUnscaled;
                    _connectTimes[i] = 0;
                }

                if (_disconnectTimes[i] != 0 && Game.NowUnscaled - _disconnectTimes[i] >= connectAnimationTime)
                {
                    anim = "disconnected";
                }

                disconnectTime = _disconnectTimes[i];
            }
           

            // Each option's row sits 24 px plus i line heights, including the style's extra
            // spacing, below the menu's final position. The connectors are 7 px outside the widest
            // entry on each side.
            render.UiBatch.DrawSprite(_connectorSelector,
                (Vector2)(selectionSize.FinalPosition + new Point(-selectionSize.MaximumSelectionWidth - 7f, 24f + i * (MurderFontServices.GetLineHeight(skin.MainMenuStyle.Font, _menuInfo.Options[i].Text) + skin.MainMenuStyle.ExtraVerticalSpace))), 
                new DrawInfo(0.15f)
                {
                    Color = Color.White.FadeAlpha(showVertical) * showVertical,
                    Origin = Vector2Helper.Center
                },
                new AnimInfo(anim, disconnectTime) { Loop = false });

            render.UiBatch.DrawSprite(_connectorSelector,
                (Vector2)(selectionSize.FinalPosition + new Point(selectionSize.MaximumSelectionWidth + 7f, 24f + i * (MurderFontServices.GetLineHeight(skin.MainMenuStyle.Font, _menuInfo.Options[i].Text) + skin.MainMenuStyle.ExtraVerticalSpace))),
                new DrawInfo(0.15f)
                {
                    Color = Color.White.FadeAlpha(showVertical) * showVertical,
                    Origin = Vector2Helper.Center,
                    ImageFlip = ImageFlip.Horizontal
                },
                new AnimInfo(anim, disconnectTime) { Loop = false });
        }
    }

    /// <summary>
    /// Acts only when the requested visibility differs from the current one, so the music call is
    /// made once per change. It passes 1 when showing and 2 when hiding.
    /// </summary>
    private void ShowTitle(bool show)
    {
        if (show && !_showTitle)
        {
            _showTitle = true;
            RoadSoundServices.Music(null, 1, -1, true);
        }
        else if (!show && _showTitle)
        {
            _showTitle = false;
            RoadSoundServices.Music(null, 2, -1, true);
        }
    }

    /// <summary>
    /// Draws the press-start text 70 px below the title. Its scale eases from (3, 0) to (1, 1), so
    /// it grows from a flat wide line into normal text. It disappears as the quick menu fade rises
    /// after the press.
    /// </summary>
    private void DrawPressStart(RenderContext render)
    {
        var size = render.Camera.Size / 2f;

        float fade = Ease.CubeOut(_pressStartFade);
        float titleFade = Calculator.Clamp01(_longTitleFadeDelta - _quickMenuFadeDelta);

        if (titleFade > 0)
        {
            render.UiBatch.DrawText(11, RoadGame.Resources.Menu.PressStart, new Vector2((float)size.X, _titleBasePosition.Y + 70),
                new DrawInfo(Palette.Colors[2] * titleFade, 0.06f)
                {
                    Scale = new Vector2(1 + 2 * (1 - fade), 1 * fade),
                    Origin = Vector2Helper.Center
                });
        }
    }

    /// <summary>
    /// The version text is drawn 11 px above the bottom edge, culture-invariant so its formatting
    /// does not depend on locale.
    /// </summary>
    private void DrawFootnotes(RenderContext render)
    {
        var size = render.Camera.Size / 2f;
        render.UiBatch.DrawText(11, "Neverway Prologue (2026)",
            new Vector2((float)size.X, render.Camera.Size.Y - 11),
            new DrawInfo(Palette.Colors[2] * _menuFadeDelta, 0.6f)
            {
                Origin = Vector2Helper.Center,
                CultureInvariant = true // This is a version number, avoid formatting it weird.
            });
    }

    /// <summary>
    /// The three entries define the selection indices that the main menu state reads: play,
    /// options, exit.
    /// </summary>
    private MenuInfo GetMainMenuOptions()
    {
        var options = new MenuOption[]
        {
            new(RoadGame.Resources.Menu.Play),
            new(RoadGame.Resources.Menu.Options),
            new(RoadGame.Resources.Menu.Exit),
        };
        return new MenuInfo(options)
        {
            Sounds = LibraryServices.GetUiSoundDatabase().MainMenu.Menu,
        };
    }

    /// <summary>
    /// Order must match the switch in SelectSlot: 0 load, 1 delete, 2 back. Load and back turn off
    /// the click sound because SelectSlot plays its own continue and back sounds.
    /// </summary>
    private MenuInfo GetSaveSlotOptions()
    {
        var options = new MenuOption[]
        {
            new(RoadGame.Resources.Menu.Load) { SoundOnClick = false },
            new(RoadGame.Resources.Menu.Delete),
            new(RoadGame.Resources.Menu.GoBack) { SoundOnClick = false },
        };
        return new MenuInfo(options)
        {
            Sounds = LibraryServices.GetUiSoundDatabase().BaseMenu,
        };
    }

    /// <summary>
    /// Shows a two-entry submenu. Confirming either entry, or pressing Cancel, plays the back sound
    /// and returns to CustomizeControls. The menu is published to _subMenuInfo every frame so the
    /// bindings screen draws it.
    /// </summary>
    private IEnumerator<Wait> NotImplementedYet()
    {
        _currentMode = MenuMode.ChooseBindings;
        MenuInfo menuInfo = MenuServices.CreateMenuInfo(new MenuOption("Not implemented yet!"), new MenuOption(RoadGame.Resources.Menu.GoBack));

        while (true)
        {
            bool exitMenu = false;
            if (Game.Input.VerticalMenu(ref menuInfo))
            {
                exitMenu = true;
            }

            if (exitMenu || Game.Input.PressedAndConsume(InputButtons.Cancel))
            {
                SoundServices.Play(LibraryServices.GetUiSoundDatabase().Back);
                yield return GoTo(CustomizeControls);
            }

            _subMenuInfo = menuInfo;
            yield return Wait.NextFrame;
        }
    }

    /// <summary>
    /// Selections 0 to 4 choose a keyboard template. Any other selection, meaning the last entry,
    /// returns without changes. Cancel also returns and plays the back sound.
    /// </summary>
    private IEnumerator<Wait> ChooseKeyboardTemplate()
    {
        _currentMode = MenuMode.ChooseBindings;
        MenuInfo menuInfo = MenuServices.CreateMenuInfo(
            new MenuOption("QWERTY"), 
            new MenuOption("AZERTY"), 
            new MenuOption("Colemac"), 
            new MenuOption("Dvorak"),
            new MenuOption("QWERTY (IJKL)"),
            new MenuOption(RoadGame.Resources.Menu.GoBack)
        );


        while (true)
        {
            if (Game.Input.VerticalMenu(ref menuInfo))
            {
                switch (menuInfo.Selection)
                {
                    case 0:
                        RoadGame.Preferences.SetKeyboardTemplate(KeyboardTemplate.QWERTY);
                        break;
                    case 1:
                        RoadGame.Preferences.SetKeyboardTemplate(KeyboardTemplate.AZERTY);
                        break;
                    case 2:
                        RoadGame.Preferences.SetKeyboardTemplate(KeyboardTemplate.Colemac);
                        break;
                    case 3:
                        RoadGame.Preferences.SetKeyboardTemplate(KeyboardTemplate.Dvorak);
                        break;
                    case 4:
                        RoadGame.Preferences.SetKeyboardTemplate(KeyboardTemplate.QWERTY_IJKL);
                        break;
                    default:
                        // The back entry leaves here, so the axis registration below runs only
                        // after a real template is chosen.
                        yield return GoTo(CustomizeControls);
                        break;
                }

                // Axes are re-registered from the template just stored, so directional input
                // follows the new layout.
                RoadInputServices.RegisterAxis(RoadGame.Preferences.KeyboardTemplate);

                yield return GoTo(CustomizeControls);
            }

            if (Game.Input.PressedAndConsume(InputButtons.Cancel))
            {
                SoundServices.Play(LibraryServices.GetUiSoundDatabase().Back);
                yield return GoTo(CustomizeControls);
            }

            // MenuInfo is a value type, so the copy must be refreshed every frame for the draw
            // pass to see the current selection.
            _subMenuInfo = menuInfo;
            yield return Wait.NextFrame;
        }
    }
        
    /// <summary>
    /// Submenu for the chosen binding. Entry 0 replaces its binds, entry 1 adds a bind, entry 2
    /// restores its defaults, and entry 3 or Cancel returns to the controls list.
    /// </summary>
    private IEnumerator<Wait> BindButtonMenu()
    {
        _currentMode = MenuMode.ChooseBindings;
        MenuInfo menuInfo = MenuServices.CreateMenuInfo(
            new MenuOption("Change to...", true), 
            new MenuOption("Add keybind...", true), 
            new MenuOption("Reset", true), 
            new MenuOption(RoadGame.Resources.Menu.GoBack, true)
        );
        bool exitMenu;

        while (true)
        {
            exitMenu = false;
            if (Game.Input.VerticalMenu(ref menuInfo))
            {
                int sel = menuInfo.Selection;

                switch (sel)
                {
                    case 0: // AddToBindings
                    {
                        // Replace mode: RegisterKeyOrButton will clear the action's existing binds
                        // before adding the captured input.
                        _clearPreviousKeybinds = true;
                        yield return GoTo(AddToBindings);
                        break;
                    }
                    case 1: // AddToBindings
                    {
                        // Add mode: the captured input is kept alongside the existing binds.
                        _clearPreviousKeybinds = false;
                        yield return GoTo(AddToBindings);
                        break;
                    }
                    case 2: // Reset binding
                    {

                        // Axis-direction bindings restore axis defaults, and every other style
                        // restores button defaults. The result is then saved. Nothing happens when
                        // no binding or id is set.
                        var style = _editingBinding?.Style;
                        if (style != null)
                        {
                            int? id = _editingBinding?.Id;

                            if (id.HasValue)
                            {
                                switch (style)
                                {
                                    case InputMenuOption.InputStyle.PositiveAxis:
                                    case InputMenuOption.InputStyle.NegativeAxis:
                                        Game.Input.RestoreAxisDefaults(id.Value);
                                        break;
                                    default:
                                        Game.Input.RestoreDefaults(id.Value);
                                        break;
                                }
                                Game.Input.SaveBindings();

                                SoundServices.Play(LibraryServices.GetUiSoundDatabase().UseItem);
                            }
                        }
                        yield return GoTo(CustomizeControls);
                        break;
                    }
                    case 3: // Go back
                        exitMenu = true;
                        break;
                }

                if (_menuInfo.Selection == _menuInfo.Length - 1)
                {
                    exitMenu = true;
                }
            }

            // Both the back entry and Cancel leave through here with the back sound.
            if (exitMenu || Game.Input.PressedAndConsume(InputButtons.Cancel))
            {
                SoundServices.Play(LibraryServices.GetUiSoundDatabase().Back);
                yield return GoTo(CustomizeControls);
            }

            _subMenuInfo = menuInfo;
            yield return Wait.NextFrame;
        }
    }

    /// <summary>
    /// Listens for the next key, gamepad button or mouse button and binds it to _editingBinding.
    /// Escape returns to the submenu without binding.
    /// </summary>
    private IEnumerator<Wait> AddToBindings()
    {
        _currentMode = MenuMode.WaitForInput;

        // Waits for the Submit used to choose this option to be released; otherwise it would be
        // captured as the new binding.
        while (Game.Input.GetOrCreateButton(InputButtons.Submit).Down)
        {
            yield return Wait.NextFrame;
        }

        // One more frame passes before all pending input is consumed, so stale presses from the
        // menu are not captured.
        yield return Wait.NextFrame;

        Game.Input.ConsumeAll();

        while (true)
        {
            // Escape is checked before any capture, so it always cancels and cannot be bound here.
            if (Game.Input.Pressed(Microsoft.Xna.Framework.Input.Keys.Escape))
            {
                SoundServices.Play(LibraryServices.GetUiSoundDatabase().Back);
                yield return GoTo(BindButtonMenu);
            }

            // Without an id there is nothing to bind to. The error is logged and control returns
            // to the controls list.
            int? bindingId = _editingBinding?.Id;
            if (bindingId is null)
            {
                GameLogger.Error("Editing binding is null or has no ID");
                yield return GoTo(CustomizeControls);
                yield break;
            }

            int id = bindingId.Value;
                
            var input = Game.Input;
            // Only the first key reported pressed is bound, so holding two keys binds just one of
            // them.
            var pressedKeys = input.CurrentKeyboardState.GetPressedKeys();
            Buttons? pressedButtons = input.GetAnyGamepadButton();

            MouseButtons? _mouseButtons = input.GetAnyMouseButton();

            bool successfullyRegistered = false;
            if (pressedKeys != null && pressedKeys.Length > 0)
            {
                successfullyRegistered = RegisterKeyOrButton(id, pressedKeys[0], null, null);
            }

            // Each source present this frame is registered in turn. In replace mode a later call
            // clears the earlier one, so a key and a gamepad button pressed together leave only
            // the button bound.
            if (pressedButtons != null)
            {
                successfullyRegistered = RegisterKeyOrButton(id, null, pressedButtons, null);
            }

            if (_mouseButtons != null)
            {
                successfullyRegistered = RegisterKeyOrButton(id, null, null, _mouseButtons);
            }

            // After saving, one frame passes and all input is consumed, so the bound press does
            // not also act on the controls list.
            if (successfullyRegistered)
            {
                Game.Input.SaveBindings();
                SoundServices.Play(LibraryServices.GetUiSoundDatabase().UseItem);
                yield return Wait.NextFrame;
                Game.Input.ConsumeAll();
                yield return GoTo(CustomizeControls);
            }
            
            yield return Wait.NextFrame;
        }
    }

    /// <summary>
    /// Clears the action first in replace mode, then registers the first non-null input, in the
    /// order key, button, mouse, logging it. Afterwards it removes the same key or button from
    /// other actions. It returns true in every case.
    /// </summary>
    private bool RegisterKeyOrButton(int id, Microsoft.Xna.Framework.Input.Keys? key, Buttons? button, MouseButtons? mouseButtons)
    {
        if (_clearPreviousKeybinds)
        {
            Game.Input.ClearBinds(id);
        }

        if (key != null)
        {
            Game.Input.RegisterButton(id, key.Value);
            GameLogger.Log($"Registered {id} to {key.Value}");
        }
        else if (button != null)
        {
            Game.Input.RegisterButton(id, button.Value);
            GameLogger.Log($"Registered {id} to {button.Value}");
        }
        else if (mouseButtons != null)
        {
            Game.Input.RegisterButton(id, mouseButtons.Value);
            GameLogger.Log($"Registered {id} to {mouseButtons.Value}");
        }

        // Only the key and button are passed on, so a mouse press is not removed from other
        // actions.
        CheckOtherBindings(id, key, button);

        return true;
    }

    /// <summary>
    /// Walks every listed action that has an Id other than the source and asks the input system to
    /// clear binds matching the new key or button. This keeps one physical input from staying on
    /// two listed actions.
    /// </summary>
    private void CheckOtherBindings(int source, Microsoft.Xna.Framework.Input.Keys? key, Buttons? button)
    {
        if (_bindingsMenuInfo == null)
        {
            return;
        }

        for (int i = 0; i < _bindingsMenuInfo.Value.Length; i++)
        {
            var option = _bindingsMenuInfo.Value.Options[i];
            if (option.Id is int id)
            {
                if (id != source)
                {
                    Game.Input.ClearBindsForButtonWith(id, key, button);
                }
            }
        }
    }

    /// <summary>
    /// Draws the bindings list at camera width minus 90. With a submenu set, it dims the screen and
    /// draws the submenu over a solid strip behind a stretched selector; otherwise it puts the hand
    /// portrait on the list's selection.
    /// </summary>
    private void DrawChooseBindings(RenderContext render)
    {
        if (_bindingsMenuInfo == null)
            return;

        var skin = LibraryServices.GetUiSkin();

        var size = render.Camera.Size / 2f;
        var selectionSize = UiServices.DrawBindingsMenu(render.UiBatch, size + _offset.Point(), _bindingsMenuInfo.Value, render.Camera.Width - 90, 0.25f);

        if (_subMenuInfo != null)
        {
            // The submenu sits three quarters of the way down the screen, since half the camera
            // plus a quarter gives 270 px on a 360 px camera. It rises 20 px as the menu fades in.
            var submenuSize = size + _offset.Point() + new Point(0f, 
                size.Y * 0.5f + 20f * Ease.CubeIn(1 - _menuFadeDelta));

            render.UiBatch.DrawRectangle(new Rectangle(Point.Zero, render.Camera.Size), 
                new DrawInfo(0.2f)
                {
                    Color = Palette.Colors[1].FadeAlpha(0.5f)
                });

            DrawMenuStyle style = skin.MainMenuStyle with
            {
                Color = skin.MainMenuStyle.Color.FadeAlpha(_menuFadeDelta - _fadePressStart),
                SelectedColor = skin.MainMenuStyle.SelectedColor.FadeAlpha(_menuFadeDelta - _fadePressStart),
                Shadow = skin.MainMenuStyle.Shadow.FadeAlpha(_menuFadeDelta - _fadePressStart),
            };
            MenuInfo subMenu = _subMenuInfo.Value;
            var menuSize = RenderServices.DrawVerticalMenu(render.UiBatch, ref submenuSize, ref style, ref subMenu, 0.1f);

            var selectorTop = new Rectangle(0, submenuSize.Y + 4, render.Camera.Width, _subMenuInfo.Value.Length * 18); //18 gap between the line text height and vertical space of menu
            render.UiBatch.DrawRectangle(selectorTop, new DrawInfo(0.19f)
            {
                Color = Palette.Colors[1]
            });
            // The selector is 60 px wider than the widest entry and 16 px high. As _stretch grows
            // it widens by up to 40 px and flattens to nothing.
            render.UiBatch.Draw9Slice(_selector3SliceGuid, new Rectangle(menuSize.SelectorEasedPosition,
            new Vector2(menuSize.MaximumSelectionWidth + 60 + 40 * _stretch, 16 * (1 - _stretch))), new DrawInfo(0.15f)
            {
                Color = Color.White.FadeAlpha(_longDelta),
                Origin = Vector2Helper.Center
            }, new AnimInfo("2"));
        }
        else
        {
            render.UiBatch.DrawPortrait(_handSelector, selectionSize.SelectorEasedPosition, new DrawInfo(0.25f)
            {
                Color = Color.White.FadeAlpha(_longDelta),
                Origin = Vector2Helper.Center
            });
        }
    }

    /// <summary>
    /// Builds the debug game-state list once, keeping only assets marked ShowOnMenu, and keeps
    /// names and Guids at the same index. Each call returns a new menu with a back entry appended
    /// last.
    /// </summary>
    [MemberNotNull(nameof(_debugModes), nameof(_gameStateInfo))]
    private MenuInfo GetDebugModeOptions()
    {
        if (_debugModes == null || _gameStateInfo == null)
        {
            var assets = Game.Data.FilterAllAssets(typeof(GameStateAsset));

            var modes = new List<MenuOption>();
            var ids = new List<Guid>();

            foreach (var (_, gameAsset) in assets)
            {
                var asset = (GameStateAsset)gameAsset;
                if (asset.ShowOnMenu)
                {
                    modes.Add(new MenuOption($"New game: '{asset.Identifier}'"));
                    ids.Add(asset.Guid);
                }
            }
            _debugModes = modes.ToArray();
            _gameStateInfo = ids.ToArray();
        }

        return new MenuInfo([.. _debugModes, new MenuOption(RoadGame.Resources.Menu.GoBack) { SoundOnClick = false }]) {
            Sounds = LibraryServices.GetUiSoundDatabase().MainMenu.Menu,
        };
    }

    /// <summary>
    /// Lists debug game states. The last entry or Cancel returns to Main. Any other entry creates a
    /// save at slot -1, fades out, queues that state to apply, and transitions to the state's start
    /// world.
    /// </summary>
    private IEnumerator<Wait> DebugMode()
    {
        _cameraTarget = new Vector2(0,50);
        _menuInfo = GetDebugModeOptions();
        _menuInfo.Select(_menuInfo.NextAvailableOption());


        var skin = LibraryServices.GetUiSoundDatabase();
        bool pressedBack = false;
        while (true)
        {
            if (Game.Input.VerticalMenu(ref _menuInfo))
            {
                int sel = _menuInfo.Selection;

                if (sel == _menuInfo.Length - 1)
                {
                    pressedBack = true;
                }
                else
                {
                    SoundServices.StopAll(true);
                    SoundServices.Play(skin.StartGame);
                    // The save is created before the fade, and the pending game state is attached
                    // after the one-second wait.
                    RoadSaveData data = (RoadSaveData)Game.Data.CreateSave(-1);

                    EffectsServices.FadeIn(World, 0.5f, Palette.Colors[1]);
                    yield return Wait.ForSeconds(1f);

                    GameLogger.Verify(_gameStateInfo != null);
                    // The selection indexes _gameStateInfo directly; this works because the back
                    // entry is last and every earlier index has a matching Guid.
                    data.PendingGameStateToApply = _gameStateInfo[sel];
                    var gameState = Game.Data.GetAsset<GameStateAsset>(_gameStateInfo[sel]);
                    
                    var info = gameState.Info;
                    Game.Instance.QueueWorldTransition(info.StartAtWorld);
                    // Leaves the loop, ending the coroutine once the world transition is queued.
                    break;
                }
            }

            if (pressedBack || Game.Input.PressedAndConsume(InputButtons.Cancel))
            {
                SoundServices.Play(skin.MainMenu.Back);
                yield return GoTo(Main);
                yield break;
            }

            yield return Wait.NextFrame;
        }
    }

    /// <summary>
    /// Opens the options screen as a child UI and waits until its state machine is gone. Coming
    /// from the bindings screen, it reopens at tab 3, option 1 instead of the first tab.
    /// </summary>
    private IEnumerator<Wait> GoToOptions()
    {
        int tab = 0;
        int option = 0;

        if (_currentMode == MenuMode.ChooseBindings)
        {
            tab = 3;
            option = 1;
        }

        _currentMode = MenuMode.Options;
        _cameraTarget = new Vector2(0, 200);

        var options = new OptionsStateMachine(false) { StartAtTab = tab, StartAtOption = option };
        var helper = UiServices.CreateOptionsUi(World, Entity, options);
        while (helper.HasStateMachine())
        {
            yield return Wait.NextFrame;
        }

        // Forces the slot list to be rebuilt the next time a slot menu opens.
        _saveSlots = null;

        // A TriggeredMessage with id 1, received while options were open, sends control to
        // CustomizeControls instead of Main.
        if (_triggeredId == 1)
        {
            // Clear the event
            _triggeredId = 0;
            // Close the options & finish
            _startHideTitleForMenu = Game.NowUnscaled;
            yield return GoTo(CustomizeControls);
        }

        // Back. Remake this screen.
        yield return GoTo(Main);
    }

    /// <summary>
    /// Records only the id of a TriggeredMessage; GoToOptions acts on it later.
    /// </summary>
    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        if (message is TriggeredMessage triggeredMessage)
        {
            _triggeredId = triggeredMessage.Id;
        }
    }

    /// <summary>
    /// Horizontal slot menu for the demo, with the title hidden and the camera lowered. Its last
    /// entry or Cancel restores the title and returns to Main. Any other entry becomes the selected
    /// slot index and starts LoadNewGame.
    /// </summary>
    private IEnumerator<Wait> LoadDemoGame()
    {
        _currentMode = MenuMode.ChooseSlots;
        ShowTitle(false);
        _cameraTarget = new Vector2(0, 50);
        _menuInfo = GetDemoSlotOptions();
        _menuInfo.Select(_showingNewGameOption ? 1 : 0);

        var skin = LibraryServices.GetUiSoundDatabase();
        // An empty coroutine stands in here, so the Stop call on back is always valid even when no
        // zoom was started.
        var coroutine = new Coroutine();

        if (_showingNewGameOption)
        {
            coroutine = CoroutineServices.RunCoroutine(World, ZoomUiForAttention());
            _showingNewGameOption = false;
        }

        bool pressedBack = false;
        while (true)
        {
            if (Game.Input.HorizontalMenu(ref _menuInfo))
            {
                // Back button
                if (_menuInfo.Selection == _menuInfo.Length - 1)
                {
                    pressedBack = true;
                }
                else
                {
                    // Slot in confirmation
                    _currentSelectedSaveSlotIndex = _menuInfo.Selection;
                    yield return GoTo(LoadNewGame);
                }
            }

            // The title-hide timestamp is reset so DrawMainMenu animates the title back in. The
            // short wait lets the back sound start before the state changes.
            if (pressedBack || Game.Input.PressedAndConsume(InputButtons.Cancel))
            {
                _startHideTitleForMenu = Game.NowUnscaled;
                ShowTitle(true);
                SoundServices.Play(skin.MainMenu.Back);
                yield return Wait.ForSeconds(0.15f);

                _zoomEffect = 0;
                coroutine.Stop(World);
                yield return GoTo(Main);
                yield break;
            }
            yield return Wait.NextFrame;

        }
    }

    /// <summary>
    /// Waits 0.8 s, then pulses _zoomEffect up and back down over about 0.8 s, briefly raising
    /// UiZoom toward 1.1. It leaves the value at 0 when done.
    /// </summary>
    private IEnumerator<Wait> ZoomUiForAttention()
    {
        float duration = 0.8f;
        yield return Wait.ForSeconds(duration);

        float startTime = Game.NowUnscaled;
        while (true)
        {
            float delta = Calculator.ClampTime(Game.NowUnscaled - startTime, duration);

            _zoomEffect = Ease.ToAndFrom(Ease.CubeInOut(delta));
            
            if (delta >= duration)
            {
                break;
            }

            yield return Wait.NextFrame;
        }
        _zoomEffect = 0;
    }

    /// <summary>
    /// Horizontal menu with one entry per save slot plus back, starting on the last chosen slot. It
    /// ignores input for 0.4 s while the row slides in. A slot entry opens SelectSlot, and anything
    /// else, or Cancel, restores the title and returns to Main.
    /// </summary>
    private IEnumerator<Wait> OpenSlotsMenu()
    {
        _currentMode = MenuMode.ChooseSlots;
        ShowTitle(false);
        _cameraTarget = new Vector2(0, 50);
        _menuInfo = GetLoadSlotOptions();
        _menuInfo.Select(_currentSelectedSaveSlotIndex);

        var slotsSounds = LibraryServices.GetUiSoundDatabase();
        bool pressedBack = false;

        // Cleared so DrawSaveSlots stops fading the unselected slots after returning from a
        // selected slot.
        _selectedSlotTime = null;

        yield return Wait.ForSeconds(0.4f);
        while (true)
        {
            yield return Wait.NextFrame;
            if (Game.Input.HorizontalMenu(ref _menuInfo))
            {
                // Slot in confirmation
                if (_menuInfo.Selection < _saveSlots!.Length)
                {
                    _currentSelectedSaveSlotIndex = _menuInfo.Selection;
                    yield return GoTo(SelectSlot);
                }

                // Back button
                pressedBack = true;
            }

            if (pressedBack || Game.Input.PressedAndConsume(InputButtons.Cancel))
            {
                _startHideTitleForMenu = Game.NowUnscaled;
                ShowTitle(true);
                SoundServices.Play(slotsSounds.MainMenu.Back);
                yield return Wait.ForSeconds(0.1f);
                yield return GoTo(Main);
                yield break;
            }
        }
    }

    /// <summary>
    /// Starts a fresh game in the chosen slot's save number, or 0 if none is available. Setting
    /// _gameStart fades out the title. On the demo's second slot it plays a glitch transition to
    /// the VR training world; otherwise it fades to the apartment world.
    /// </summary>
    private IEnumerator<Wait> LoadNewGame()
    {
        _cameraTarget = new Vector2(0, 0);
        SoundServices.StopAll(true);

        var library = LibraryServices.GetRoadLibrary();
        var sounds = LibraryServices.GetUiSoundDatabase();
        SoundServices.Play(sounds.StartGame);

        // The slot number comes from the slot's data, not its index. With saves in 0 and 2, the
        // new-slot entry at index 2 holds number 1.
        int slot = _saveSlots != null && _currentSelectedSaveSlotIndex < _saveSlots.Length ? _saveSlots[_currentSelectedSaveSlotIndex].Slot : 0;
        Game.Data.CreateSave(slot);

        _gameStart = Game.NowUnscaled;
        yield return Wait.ForSeconds(0.2f);

        Guid targetWorld = library.ApartmentWorld;
        // In the demo, index 1 is the second entry built by LoadDemoSlots, which exists only once
        // the demo is unlocked.
        if (RoadGame.DEMO && _currentSelectedSaveSlotIndex == 1)
        {
            Entity.SetFadeScreenAsGlitch();
            SoundServices.Play(sounds.ContinueGame);

            var fade = EffectsServices.FadeIn(World, 0.9f, Palette.Colors[1]);
            targetWorld = library.VrTrainingWorld;

            yield return Wait.ForSeconds(0.9f);
            fade?.Destroy();

            RoadEffectServices.SetNoise(false);
            // After the fade, the custom draw is swapped for a solid rectangle, so the menu is no
            // longer drawn while the transition is pending.
            Entity.SetCustomDraw(DrawBlack);

            yield return Wait.ForSeconds(0.5f);
        }
        else
        {
            EffectsServices.FadeIn(World, 0.5f, Palette.Colors[1]);
            yield return Wait.ForSeconds(1f);
        }

        Game.Instance.QueueWorldTransition(targetWorld);
        yield return Wait.Stop;
    }

    /// <summary>
    /// Builds text-less options, one per slot plus a back entry. DrawSaveSlots renders them as
    /// portraits. Only available slots keep the click sound.
    /// </summary>
    [MemberNotNull(nameof(_saveSlots))]
    private MenuInfo GetLoadSlotOptions()
    {
        if (_saveSlots == null)
        {
            _saveSlots = LoadSaveSlots();
        }

        MenuOption[] options = new MenuOption[_saveSlots.Length + 1];
        for (int i = 0; i < _saveSlots.Length; i++)
        {
            options[i] = new MenuOption()
            {
                SoundOnClick = _saveSlots[i].Available
            };
        }

        options[options.Length - 1] = new MenuOption(RoadGame.Resources.Menu.GoBack)
        {
            SoundOnClick = false
        };

        return new MenuInfo(options)
        {
            Sounds = LibraryServices.GetUiSoundDatabase().MainMenu.Menu
        };
    }

    /// <summary>
    /// A single demo slot gives two options and an unlocked demo gives three. In both cases the
    /// last option is back.
    /// </summary>
    [MemberNotNull(nameof(_saveSlots))]
    private MenuInfo GetDemoSlotOptions()
    {
        if (_saveSlots == null)
        {
            _saveSlots = LoadDemoSlots();
        }

        if (_saveSlots.Length == 1)
        {
            return new MenuInfo(new MenuOption[]
            {
                new MenuOption(),
                new MenuOption() { SoundOnClick = false }
            })
            {
                Sounds = LibraryServices.GetUiSoundDatabase().MainMenu.Menu
            };
        }

        return new MenuInfo(new MenuOption[]
        {
            new MenuOption(),
            new MenuOption() { SoundOnClick = false },
            new MenuOption() { SoundOnClick = false }
        })
        {
            Sounds = LibraryServices.GetUiSoundDatabase().MainMenu.Menu
        };
    }

    /// <summary>
    /// An empty slot goes straight to a new game. Otherwise it shows the load, delete and back menu
    /// under the centred slot, waiting 0.6 s first; that matches the delay before DrawSlotSelected
    /// fades the menu in.
    /// </summary>
    private IEnumerator<Wait> SelectSlot()
    {
        _selectedSlotTime = Game.NowUnscaled;
        _currentMode = MenuMode.SlotSelected;
        _backToSlotsSelection = null;
        _cameraTarget = new Vector2(0, 0);

        GameLogger.Verify(_saveSlots != null);
        SaveDataSlot slot = _saveSlots[_currentSelectedSaveSlotIndex];
        if (!slot.Available)
        {
            yield return GoTo(LoadNewGame);
        }


        var skin = LibraryServices.GetUiSoundDatabase();
        var library = LibraryServices.GetRoadLibrary();

        _menuInfo = GetSaveSlotOptions();
        _menuInfo.Select(_menuInfo.NextAvailableOption());

        bool pressedBack = false;
        yield return Wait.ForSeconds(0.6f);
        while (true)
        {
            if (Game.Input.VerticalMenu(ref _menuInfo))
            {
                int sel = _menuInfo.Selection;

                switch (sel)
                {
                    case 0: // Load game
                        _gameStart = Game.NowUnscaled;
                        SoundServices.StopAll(true);
                        SoundServices.Play(skin.ContinueGame);
                        EffectsServices.FadeIn(World, 0.5f, Palette.Colors[1]);
                        yield return Wait.ForSeconds(0.5f);
                        // Loads the slot's save and goes to the world it points to, falling back
                        // to the apartment world when none is returned.
                        var target = Murder.Services.MurderSaveServices.LoadSaveAndFetchTargetWorld(slot.Slot);
                        Game.Instance.QueueWorldTransition(target ?? library.ApartmentWorld);
                        break;
                    case 1: // Delete
                        // Deletes the save and drops the cache, so the reopened slot menu lists
                        // the remaining saves.
                        Game.Data.DeleteSaveAt(slot.Slot);
                        _saveSlots = null;
                        yield return GoTo(OpenSlotsMenu);
                        break;
                    case 2: // Go back
                        pressedBack = true;
                        break;
                }
            }

            if (pressedBack || Game.Input.PressedAndConsume(InputButtons.Cancel))
            {
                SoundServices.Play(skin.MainMenu.Back);

                // Starts the reverse animation that DrawSaveSlots plays before showing the row
                // again.
                _backToSlotsSelection = Game.NowUnscaled;
                yield return GoTo(OpenSlotsMenu);
                yield break;
            }

            yield return Wait.NextFrame;
        }
    }

    /// <summary>
    /// Draws the slot row and the back entry, centred horizontally, with glitch jitter. It
    /// highlights the selection with a wavy frame and records each position for the selected-slot
    /// animation.
    /// </summary>
    private void DrawSaveSlots(RenderContext render)
    {
        if (_saveSlots == null)
        {
            return;
        }

        // For 0.4 s after backing out, only the reverse selected-slot animation is drawn, with the
        // menu hidden. Then the flag clears.
        if (_backToSlotsSelection is float backTime)
        {
            float showDelta = Calculator.ClampTime(Game.NowUnscaled - backTime, 0.4f);
            float menuDelta = Calculator.ClampTime(Game.NowUnscaled - (backTime + 0.6f), 0.25f);
            DrawSelectedSlotWithDelta(render, 1 - showDelta, 1 - menuDelta, false);
            if (showDelta >= 1)
            {
                _backToSlotsSelection = null;
            }
            return;
        }

        // Ensure all the slots have been initialized
        if (_menuInfo.Length != _slotsPortraitPositions.Length)
        {
            _slotsPortraitPositions = new Vector2[_menuInfo.Length];
        }

        float glitchSeverity = ((RoadRenderContext)render).Glitch;

        var size = render.Camera.Size / 2f;
        var skin = LibraryServices.GetUiSkin();

        var offset = _offset;
        // Uses the title-hide time if there is one, otherwise the current time, which makes the
        // staggered reveal start now.
        float showMenu = _startHideTitleForMenu ?? Game.NowUnscaled;
        // While the title returns, the row slides from a full half-screen above its place to its
        // place; its own offset replaces the shared one.
        if (_showTitle)
        {
            float screenSize = (float)render.Camera.Height / 2;

            float showMenuDelta = Calculator.ClampTime(Game.NowUnscaled - showMenu, 0.5f, EaseKind.CubeInOut);
            offset = new(0, -screenSize + screenSize * showMenuDelta);
        }
        float slotsHeight = 15;
        float portraitHeight = 74;

        // The row is centred by starting half its total spacing left of centre. Each step is 74 +
        // 15 = 89 px, so three entries sit at −89, 0 and +89.
        float HalfInventoryPadding = (portraitHeight * (_menuInfo.Length - 1) + slotsHeight * (_menuInfo.Length - 1)) / 2;
        // Y is the camera height plus the offset. With the title hidden on a 360 px camera that is
        // 360 − 180 = 180, the screen centre.
        Vector2 basePosition = (Vector2)size + offset + new Vector2(-HalfInventoryPadding, size.Y + 20 * Ease.CubeIn(1 - _menuFadeDelta));

        float totalDistanceFromTitle = 0;

        float hideDelta = 0;

        // After a slot is picked, the unselected slots fade out over one second.
        if (_selectedSlotTime is float selectedT)
        {
            hideDelta = Calculator.ClampTime(Game.NowUnscaled - selectedT, 1, EaseKind.CubeInOut);
        }
        float showSlotDelta = 1 - hideDelta;

        for (int i = 0; i < _menuInfo.Length; i++)
        {
            int fontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);
            int textDropDown = fontHeight > 8 ? 39 : 35;

            // Entry i starts appearing 0.35 − 0.1·i seconds after showMenu, so later entries come
            // in first. Entry 0 starts at 0.35 s and entry 2 at 0.15 s.
            float showItem = Calculator.ClampTime(Game.NowUnscaled - showMenu - 0.35f + i * 0.1f, 0.5f, EaseKind.CubeInOut);
            if (_showTitle)
            {
                showItem = 1;
            }

            // The newly selected entry sinks up to 2 px over half a second after each move.
            float delta = i == _menuInfo.Selection ? Calculator.ClampTime(Game.NowUnscaled - _menuInfo.LastMoved, 0.5f, EaseKind.CubeIn) : 0;
            int index = i == _menuInfo.Length - 1 ? _menuInfo.PreviousSelection : i;
            Vector2 pos = basePosition + new Vector2(totalDistanceFromTitle, delta * 2) + Calculator.RandomPointInsideCircle() * glitchSeverity * 3;
            _slotsPortraitPositions[i] = pos;

            Point pointSize = Point.Zero;
            bool isCorrupted = false;
            bool isSelected = _menuInfo.Selection == i;
            float portraitHeightX = 75;
            float portraitWidth = 74;

            if (i < _saveSlots.Length)
            {
                SaveDataSlot slot = _saveSlots[i];

                isCorrupted = slot.Flags.HasFlag(SaveDataSlotFlags.Corrupted);
                isSelected = _menuInfo.Selection == i;

                // The selected slot stays fully opaque while the others fade.
                float fade = isSelected ? 1 : showSlotDelta;

                render.UiBatch.DrawPortrait(slot.Portrait, pos, new DrawInfo(0.25f)
                {
                    Scale = Vector2.One +
                        new Vector2(Random.Shared.NextFloat(-0.2f, 0.2f), Random.Shared.NextFloat(-0.2f, 0.2f)) * glitchSeverity +
                        new Vector2(0.2f * (1 - showItem), 0.1f * (1 - showItem)),
                    Color = Color.White * fade
                });

                if (slot.Available)
                {
                    // Day text for saved slots. Corrupted slots wrap the day number in a glitch
                    // tag.
                    string daysMessage = StringHelper.FormatSafe(RoadGame.Resources.Menu.DayX, isCorrupted ? $"<glitch=0.6/>{slot.Days}" : $"{slot.Days}");
                    render.UiBatch.DrawText(12, daysMessage, pos - new Vector2(0, 53), new DrawInfo(0.25f)
                    {
                        Origin = new Vector2(0.5f, 0),
                        Color = Palette.Colors[!isSelected ? 4 : isCorrupted ? 7 : 5] * fade
                    });
                }
                else
                if (isSelected)
                {
                    render.UiBatch.DrawText(12, "New!", pos - new Vector2(0, 12), new DrawInfo(0.25f)
                    {
                        Origin = new Vector2(0.5f, 0),
                        Color = Palette.Colors[5]
                    });
                }

                pointSize = render.UiBatch.DrawText(12, slot.Name, pos + new Vector2(0, textDropDown),
                    fontHeight > 8 ? 100 : 80,
                    new DrawInfo(0.25f)
                    {
                        Origin = new Vector2(0.5f, 0),
                        Color = Palette.Colors[!isSelected ? 4 : isCorrupted ? 7 : 5]
                    });

                // The highlight frame widens to fit a long name, with 5 px of padding, but is
                // never narrower than 74 px.
                portraitWidth = Math.Max(pointSize.X + 5, portraitWidth);
            }
            else
            {
                // Entries beyond the slots, which is only the last one, draw the skin's back
                // portrait.
                render.UiBatch.DrawPortrait(skin.MainMenu.Back, pos, new DrawInfo(0.25f)
                {
                    Scale = Vector2.One +
                        new Vector2(Random.Shared.NextFloat(-0.2f, 0.2f), Random.Shared.NextFloat(-0.2f, 0.2f)) * glitchSeverity +
                        new Vector2(0.2f * (1 - showItem), 0.1f * (1 - showItem))
                });
            }

            totalDistanceFromTitle += portraitHeight + slotsHeight;

            if (isSelected)
            {
                // The frame spans the portrait plus the height of the name text drawn under it.
                Rectangle backRect = new(pos.X - portraitWidth / 2, pos.Y - portraitHeightX / 2, portraitWidth, portraitHeightX + 5 + pointSize.Y);
                Color color = Palette.Colors[isCorrupted ? 7 : 5];
                DrawWavyLine(render.UiBatch, backRect.TopLeft, backRect.TopRight, color);
                DrawWavyLine(render.UiBatch, backRect.TopLeft, backRect.BottomLeft, color);
                DrawWavyLine(render.UiBatch, backRect.BottomLeft, backRect.BottomRight, color);
                DrawWavyLine(render.UiBatch, backRect.TopRight, backRect.BottomRight, color);
            }
        }
    }

    /// <summary>
    /// Runs the selected-slot animation forward: the slot moves to the centre over one second, and
    /// the menu fades in between 0.6 s and 1.1 s.
    /// </summary>
    public void DrawSlotSelected(RenderContext render)
    {
        float selectedT = _selectedSlotTime ?? 0;

        float showDelta = Calculator.ClampTime(Game.NowUnscaled - selectedT, 1);
        float showMenu = Calculator.ClampTime(Game.NowUnscaled - (selectedT + 0.6f), 0.5f);

        DrawSelectedSlotWithDelta(render, showDelta, showMenu, true);
    }

    /// <summary>
    /// Draws a line as three segments. Its inner points at one third and two thirds wobble in small
    /// circles over time, with radius 2, or 1 when thickness is above 1.
    /// </summary>
    private void DrawWavyLine(Batch2D batch, Vector2 origin, Vector2 target, Color color, int thickness = 1)
    {
        Vector2 target1 = Vector2.Lerp(origin, target, 0.33f) + new Vector2(MathF.Sin(Game.NowUnscaled + 1), MathF.Cos(Game.NowUnscaled + 1)) * (thickness > 1 ? 1 : 2);
        Vector2 target2 = Vector2.Lerp(origin, target, 0.66f) + new Vector2(MathF.Sin(Game.NowUnscaled * 2), MathF.Cos(Game.NowUnscaled * 2)) * (thickness > 1 ? 1 : 2);

        batch.DrawLine(origin, target1, color, thickness, 0.8f);
        batch.DrawLine(target1, target2, color, thickness, 0.8f);
        batch.DrawLine(target2, target, color, thickness, 0.8f);
    }

    /// <summary>
    /// At showDelta 0 the selected slot is at its row position, and at 1 it is centred 20 px above
    /// the screen centre. The other slots drop up to 300 px, the name and day text move up, and the
    /// frame grows. vMenuDelta fades the menu when showMenu is true.
    /// </summary>
    private void DrawSelectedSlotWithDelta(RenderContext render, float showDelta, float vMenuDelta, bool showMenu)
    {
        if (_saveSlots == null)
        {
            return;
        }

        SaveDataSlot slotData = _saveSlots[_currentSelectedSaveSlotIndex];
        Vector2 basePosition = _slotsPortraitPositions[_currentSelectedSaveSlotIndex];

        Vector2 centralPosition = new(render.Camera.Width / 2f, render.Camera.Height / 2f - 20);

        // Draw the slot selection thing here
        var skin = LibraryServices.GetUiSkin();

        if (showDelta < 1)
        {
            // Draw the other elements
            for (int i = 0; i <= _saveSlots.Length; i++)
            {
                if (i == _currentSelectedSaveSlotIndex)
                {
                    continue;
                }

                Vector2 pos = _slotsPortraitPositions[i];
                Portrait portrait = i == _saveSlots.Length ? skin.MainMenu.Back : _saveSlots[i].Portrait;

                render.UiBatch.DrawPortrait(portrait, pos + new Vector2(0, Ease.CubeInOut(showDelta) * 300), new DrawInfo(0.25f)
                    {
                        Color = Color.White
                    }
                );
            }
        }

        Vector2 showedPosition = Vector2.Lerp(basePosition, centralPosition, Ease.CubeInOut(showDelta));

        // Draw the selected item

        render.UiBatch.DrawPortrait(slotData.Portrait, showedPosition, new DrawInfo(0.25f)
        {
            Scale = Vector2.One,
            Color = Color.White
        });

        int fontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);
        int textDropDown = fontHeight > 8 ? 39 : 35;

        Vector2 timeBasePos = showedPosition + new Vector2(0, textDropDown);
        Vector2 timeEndPos = showedPosition + new Vector2(0, -53);

        // The name moves from below the portrait to the day text's old place, fading from
        // highlight colour toward the background colour.
        Vector2 slotNamePos = Vector2.Lerp(timeBasePos, timeEndPos, Ease.CubeInOut(showDelta));
        render.UiBatch.DrawText(12, slotData.Name, slotNamePos, new DrawInfo(0.25f)
        {
            Origin = new Vector2(0.5f, 0),
            Color = Color.Lerp(Palette.Colors[5], Palette.Colors[1],showDelta)
        });

        Color day = Color.Lerp(Palette.Colors[5], Palette.Colors[7], showDelta);
        Vector2 dayBasePos = showedPosition + new Vector2(0, -53);
        Vector2 dayEndPos = showedPosition + new Vector2(0, -70);

        // The day text rises 17 px and shifts toward the corrupted highlight colour.
        Vector2 dayPos = Vector2.Lerp(dayBasePos, dayEndPos, Ease.CubeInOut(showDelta));
        render.UiBatch.DrawText(12, StringHelper.FormatSafe(RoadGame.Resources.Menu.DayX, slotData.Days), dayPos, new DrawInfo(0.25f)
        {
            Origin = new Vector2(0.5f, 0),
            Color = day
        });

        if (showMenu)
        {
            // The menu is placed 27 px below the centred portrait.
            Point menuPosition = showedPosition.Point() + new Point(0, 27);
            DrawMenuStyle style = skin.MainMenuStyle with
            {
                Color = skin.MainMenuStyle.Color.FadeAlpha(vMenuDelta),
                SelectedColor = skin.MainMenuStyle.SelectedColor.FadeAlpha(vMenuDelta),
                Shadow = skin.MainMenuStyle.Shadow.FadeAlpha(vMenuDelta),
            };
            RenderServices.DrawVerticalMenu(render.UiBatch, ref menuPosition, ref style, ref _menuInfo, 0.1f);
        }

        // Draw the selection square
        Vector2 selectionScale = new Vector2(10, 58) * Ease.CubeInOut(showDelta);
        Rectangle backRect = new Rectangle(showedPosition.X - 74 / 2 - selectionScale.X, showedPosition.Y - 37 - showDelta * 18, 74 + selectionScale.X * 2, 84 + selectionScale.Y);

        var top = backRect.TopLeft + new Vector2(showDelta * 8);
        DrawWavyLine(render.UiBatch, top, backRect.TopRight + new Vector2(showDelta * 8), day, (int)(1 + showDelta * 16));
        DrawWavyLine(render.UiBatch, backRect.TopLeft, backRect.BottomLeft, day);  
        DrawWavyLine(render.UiBatch, backRect.BottomLeft, backRect.BottomRight, day);
        DrawWavyLine(render.UiBatch, backRect.TopRight, backRect.BottomRight, day);
    }

    /// <summary>
    /// Fills the whole camera with palette colour 1.
    /// </summary>
    protected void DrawBlack(RenderContext render)
    {
        render.UiBatch.DrawRectangle(new Rectangle(0, 0, render.Camera.Width, render.Camera.Height), Palette.Colors[1], 1f);
    }

    /// <summary>
    /// One entry of the slot row. Available is false only for the new-slot entry. Slot is the save
    /// number, used for creating, loading and deleting.
    /// </summary>
    private struct SaveDataSlot
    {
        public bool Available;
        public int Days;
        public string Name;
        public Portrait Portrait;
        public SaveDataSlotFlags Flags;

        /// <summary>
        /// The constructor does not set this, so it stays 0 unless an object initializer assigns
        /// it, as LoadSaveSlots does.
        /// </summary>
        public int Slot = 0;

        public SaveDataSlot(bool available, int days, string name, Portrait portrait, SaveDataSlotFlags flags)
        {
            Available = available;
            Days = days;
            Name = name;
            Portrait = portrait;
            Flags = flags;
        }
    }

    /// <summary>
    /// Demo slot list: the prologue slot, plus a corrupted, glitch-tagged second slot only when the
    /// save tracker reports the demo unlocked.
    /// </summary>
    private SaveDataSlot[] LoadDemoSlots()
    {
        // ?? binds tighter than ?:, so a missing tracker counts as locked and yields one slot.
        int slots = RoadGame.SaveTracker?.UnlockedDemo ?? false ? 2 : 1;
        var slotsArray = new SaveDataSlot[slots];
        var skin = LibraryServices.GetUiSkin();

        slotsArray[0] = new SaveDataSlot(true, 1, RoadGame.Resources.Menu.Prologue, skin.PlayerMenuPortraits[Core.PlayerClothes.PlayerCity], SaveDataSlotFlags.None);

        if (slots > 1)
        {
            slotsArray[1] = new SaveDataSlot(true, 26, $"<glitch=0.2/>{RoadGame.Resources.Menu.CrossSimulation}", skin.PlayerMenuPortraits[Core.PlayerClothes.PlayerVirtual],
                SaveDataSlotFlags.Corrupted);
        }

        return slotsArray;
    }

    /// <summary>
    /// Builds one available slot per existing save, with days and a clothes-based portrait when the
    /// save info has them, and falls back to 1 day and the empty portrait otherwise. An unavailable
    /// new-slot entry is appended last.
    /// </summary>
    private SaveDataSlot[] LoadSaveSlots()
    {
        var skin = LibraryServices.GetUiSkin();
        List<SaveDataSlot> slots = [];

        var saves = Game.Data.GetAllSaves();
        foreach ((int slot, var data) in saves)
        {
            int days = 1;
            var portrait = skin.MainMenu.Empty;

            if (data is RoadSaveDataInfo roadSave)
            {
                days = roadSave.LastDay;

                if (skin.PlayerMenuPortraits.TryGetValue(roadSave.Clothes, out var outPortrait))
                {
                    portrait = outPortrait;
                }
            }
            slots.Add(new SaveDataSlot(true, days, data.Name, portrait, SaveDataSlotFlags.None) { Slot = slot });
        }

        // Add a new 'slot'
        slots.Add(new SaveDataSlot(false, 1, string.Empty, skin.MainMenu.Empty, SaveDataSlotFlags.None) { Slot = Enumerable.Range(0, saves.Count + 1).First(slot => !saves.ContainsKey(slot)) });

        return slots.ToArray();
    }
}
