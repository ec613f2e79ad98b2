/*
 * Runs the whole pause menu as a state machine on its entity. OnStart gathers the inventory, world
 * name, sounds, menus and the permission flags. StartPause pauses the world unless a force-pause
 * entity exists, installs DrawPauseMenu as the entity's custom draw and goes to Main. Main builds
 * the tab list once, then each frame reads the tab axis and runs the current tab's update routine;
 * the System tab is handled inline. An unconsumed Cancel closes the menu after a 0.1-second
 * animation. DrawPauseMenu recomputes the layout rectangles every frame for the tab draw methods,
 * and OnDestroyed disposes the masks those methods cache.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Core.Inventory;
using Road.Core.Npcs;
using Road.Core.Runtime;
using Road.Core.Ui;
using Road.Interactions;
using Road.Messages;
using Road.Services;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Text.Json.Serialization;
using Road.Core.Input;

namespace Road.StateMachines;
public partial class PauseMenu : StateMachine
{
    /// <summary>
    /// Every tab the menu can show. InitializePauseMenu chooses which ones appear and in what
    /// order.
    /// </summary>
    public enum Tab
    {
        Inventory,     
        Status,
        Skills,
        Tasks,
        Social,
        Map,
        Calendar,
        Soul,
        System,
    }

    /// <summary>
    /// Lookup of _resourcePerTab by tab, filled on the first TryGetTabResource call.
    /// </summary>
    private Dictionary<Tab, TabResources>? _resourcesPerTabCache;
    /// <summary>
    /// Index of the tab last left, so its header can shrink back.
    /// </summary>
    private int _previousTabIndex;
    private int _currentTabIndex;
    /// <summary>
    /// Unscaled time of the last tab change. Header animations, the Soul window and the Status and
    /// Soul timers count from it.
    /// </summary>
    private float _currentTabChangeTime;

    private MenuSounds _menuSounds;
    private SoundEventId _back;

    /// <summary>
    /// When the pause menu entity was created.
    /// </summary>
    private float _open;

    /// <summary>
    /// Delegate used to draw in the uiBatch during the pause menu. 
    /// </summary>
    private Action<Murder.Core.Graphics.RenderContext>? _modal;
    /// <summary>
    /// Filled by InitializePauseMenu; _currentTabIndex indexes into it.
    /// </summary>
    private (Tab Tab, TabDescription Description)[] _tabsDescription = null!;

    /// <summary>
    /// World queued when the player confirms exiting the game.
    /// </summary>
    [Bang.Serialize]
    [GameAssetId(typeof(WorldAsset))]
    private readonly Guid _mainMenuWorld = Guid.Empty;

    [Bang.Serialize]
    [GameAssetId(typeof(Murder.Assets.Graphics.SpriteAsset))]
    private readonly Guid _selector3SliceGuid = Guid.Empty;

    private MenuInfo _pauseMenu = new MenuInfo();
    private MenuInfo _confirmExit = new MenuInfo();
    /// <summary>
    /// Set to the close time once closing starts. While it is MaxValue, Now - _close is never under
    /// a second, so no closing offset is added.
    /// </summary>
    private float _close = float.MaxValue;
    /// <summary>
    /// Menu drawn by the System tab. Options empties it and ConfirmExit swaps in the confirmation
    /// menu.
    /// </summary>
    private MenuInfo _currentMenu = new MenuInfo();

    private ImmutableArray<ButtonTutorialInfo> _buttonsTutorial;

    private float _rectFullHeight;
    private float _rectShorterHeight;

    private readonly List<RuntimeItem> _availableEquipItems = new();
    /// <summary>
    /// Items from the save, refreshed by RefreshInventory; the grid selection indexes into this
    /// array.
    /// </summary>
    private ImmutableArray<RuntimeItem> _equipItems = ImmutableArray<RuntimeItem>.Empty;

    #region Inventory
    /// <summary>
    /// False when the player is busy or the save forbids changes; the Drop button is then
    /// deactivated.
    /// </summary>
    private bool _canChangeEquipmentOrDropItems;
    private string _worldName = string.Empty;

    [Bang.Serialize]
    private readonly LocalizedString _emptyBuffsText = new();

    [Bang.Serialize]
    private readonly ImmutableDictionary<Tab, Portrait> _tabIcons = ImmutableDictionary<Tab, Portrait>.Empty;

    [Bang.Serialize]
    private readonly ImmutableArray<TabResources> _resourcePerTab = ImmutableArray<TabResources>.Empty;
    
    private IntRectangle _totalRect = Rectangle.Empty;
    private IntRectangle _rightRect = Rectangle.Empty;
    private IntRectangle _leftRect = Rectangle.Empty;
    private IntRectangle _bottomRect = Rectangle.Empty;
    /// <summary>
    /// False leaves only the System tab.
    /// </summary>
    private bool _showCompletePause = true;

    /// <summary>
    /// Set through IgnoreInputMessage. While it is true, Main skips tab input and the close check
    /// and only waits frames.
    /// </summary>
    private bool _ignoreInput;

    #endregion Inventory

    #region Status
    private MenuInfo _buffTemporaryListInfo = new MenuInfo();
    private MenuInfo _buffPermanentListInfo = new MenuInfo();

    /// <summary>
    /// Shape of the permanent buff grid: 5 by 5.
    /// </summary>
    private readonly int _permanentBuffColumns = 5;
    private readonly int _permanentBuffRows = 5;

    private bool _buffListInitialized;
    private Mask2D? _cachedBigPortrait;

    /// <summary>
    /// 0: Temporary buffs, 1: Permanent buffs
    /// </summary>
    private int _targetStatusSubtab;
    private float _currentStatusSubtab;

    /// <summary>
    /// Temporary buffs cache, excluding permanent buffs.
    /// </summary>
    private List<RuntimeModifierInfo>? _temporaryBuffsCache;

    /// <summary>
    /// Permanent buffs cache, including permanent buffs only.
    /// </summary> 
    private List<RuntimeModifierInfo>? _permanentBuffsCache;


    #endregion Status

    #region Calendar

    /// <summary>
    /// One event list per day number, rebuilt by TimeServices.BuildCalendar on the first calendar
    /// draw.
    /// </summary>
    private List<CalendarEvent>?[] _calendarInfo = new List<CalendarEvent>?[22];

    private MenuInfo _calendarMenuInfo;
    private Vector2 _previousCalendarSelector = Vector2.Zero;

    private Mask2D? _calendarMask2d;

    /// <summary>
    /// Set once the calendar data and menu are built; UpdateCalendarScreen does nothing until then.
    /// </summary>
    private bool _initialized;

    #endregion Calendar

    #region Inventory

    /// <summary>
    /// Inventory grid shape: five items per row, four rows visible at once.
    /// </summary>
    public const int INVENTORY_GRID_COLLUMNS = 5;
    public const int INVENTORY_GRID_ROWS = 4;
    private MenuInfo _inventoryMenuInfo = new MenuInfo();
    #endregion Inventory

    #region Map

    private Vector2 _mapCursorVelocity = Vector2.Zero;
    private Vector2 _mapCursorPosition = Vector2.Zero;
    private Vector2 _mapCameraPosition = Vector2.Zero;
    private IntRectangle _mapBounds = IntRectangle.Empty;
    private Point _mapPlayerPosition = Point.Zero;

    private Mask2D? _mapMask;

    /// <summary>
    /// Null until the map data is collected.
    /// </summary>
    private ImmutableArray<NpcMapInfo>? _mapNpcInfos;
    private ImmutableArray<BuildingMapInfo>? _mapBuildingInfos;
    private Dictionary<NpcId, RoutineSchedule>? _schedules;
    #endregion Map

    #region Tasks
    private bool _initializedTasks;
    private bool _initializedTodo;
    private string? _cachedTodoDescription;

    private MenuInfo _tasksMenuInfo = new MenuInfo();
    private MenuInfo _completedTasksMenuInfo = new MenuInfo();
    private MenuInfo _todoMenu = new MenuInfo();

    private ImmutableArray<Guid> _quests = ImmutableArray<Guid>.Empty;
    private ImmutableArray<Guid> _completedQuests = ImmutableArray<Guid>.Empty;
    private readonly List<Guid> _todoItems = new();

    private bool _focusedOnTodoTasks;
    private float _focusedOnTodoTasksTime;

    private Mask2D? _upperTasksMask;
    private Mask2D? _lowerTasksMask;

    /// <summary>
    /// Which task list has focus, set by FocusOnPending and FocusOnCompleted.
    /// </summary>
    private bool _focusedOnPendingTasks = true;
    #endregion Tasks

    #region Settings

    /// <summary>
    /// Not serialised; it exists only while the options screen is open.
    /// </summary>
    [JsonIgnore]
    private OptionsStateMachine? _options;
    private float _openedOptionsAt;
    private float _exitedOptionsAt;

    private bool _inOptionsInSettings;

    private float _openedConfirmAt;

    private bool _isConfirmingExit;

    /// <summary>
    /// Size of the options box when last drawn. The box shrinks back from this size after options
    /// close.
    /// </summary>
    private Vector2? _lastSettingsRectSize;
    #endregion Settings

    #region Skills

    private GenericMenuInfo<LevelData> _skillsMenuInfo;
    private bool _initializedSkills;
    /// <summary>
    /// Rows by 2 columns; CreateSkillsMenu resizes it when the attribute count changes.
    /// </summary>
    private float[,] _previousHeights = new float[4, 2];

    #endregion Skills

    #region Social


    private GenericMenuInfo<NpcSocialInfo> _socialMenuInfo;
    private bool _initializedNpcs;

    /// <summary>
    /// For each NPC, an index into that NPC's unlocked clothes in _npcInfo.
    /// </summary>
    private readonly Dictionary<NpcId, int> _npcToSelectedClothes = new();
    private readonly Dictionary<NpcId, NpcRuntimeFetchedInfo> _npcInfo = new();
    private Mask2D? _socialListMask;
    #endregion Social

    #region Soul

    /// <summary>
    /// We created this rectangle here so it's easier to update without going through the whole Soul menu code.
    /// </summary>
    private Point _selectAbilitySubMenuSize = new Point(226, 230);

    private ImmutableArray<SoulbondAsset> _soulbonds = ImmutableArray<SoulbondAsset>.Empty;

    private Mask2D? _soulbondMask;
    private Mask2D? _availableAbilitiesMask;

    private MenuInfo _selectAbilityMenu;
    private MenuInfo _abilitiesMenu;

    private bool _soulScreenInitialized;
    /// <summary>
    /// Slot whose ability list is open, or null while slots are being picked.
    /// </summary>
    private int? _selectedSlot;

    private float _subWindowOpenTime;
    private float _confirmWindowOpenTime;

    private float _lastTimeClicked;
    #endregion Soul

    public PauseMenu()
    {
        // The machine begins in StartPause.
        State(StartPause);
    }

    protected override void OnStart()
    {
        // Any earlier pause-info entity is destroyed before this entity takes the open style and
        // the current time.
        World.TryGetUniqueEntityPauseMenuInfo()?.Destroy();
        Entity.SetPauseMenuInfo(Game.NowUnscaled, PauseMenuInfoComponent.Style.Open);
        UiServices.UnfoldBuffs(World);
        UiServices.UnfoldTodo(World);

        // The save may be missing. RefreshInventory then yields an empty item list, and only the
        // player check below decides the permission.
        RoadSaveData? save = SaveServices.TryGetSave();

        RefreshInventory(save);

        if (Game.Data.TryGetAsset<WorldAsset>(WorldServices.Guid(World)) is WorldAsset asset)
        {
            BlackboardHelpers.FormatText(asset.LocalizedWorldName, BlackboardHelpers.FormatTextFlags.None, out _worldName);
        }

        UiSoundDatabaseAsset ui = LibraryServices.GetUiSoundDatabase();
        _menuSounds = ui.BaseMenu;
        _back = ui.Back;

        // Main's System case reads options 0, 1 and 2 as resume, options and exit, so the order
        // here matters.
        _pauseMenu = new MenuInfo(RoadGame.Resources.Menu.Resume, RoadGame.Resources.Menu.Options, RoadGame.Resources.Menu.Exit) { Sounds = _menuSounds };
        // ConfirmExit reads option 0 as go back and 1 as exit; go back plays no click sound.
        _confirmExit = new MenuInfo([
            new MenuOption(RoadGame.Resources.Menu.GoBack) { SoundOnClick = false },
            new MenuOption(RoadGame.Resources.Menu.ExitTheGame)
        ])
        { Sounds = _menuSounds };

        _buttonsTutorial = ImmutableArray.Create(
            new ButtonTutorialInfo(button: InputAxis.ChangeTabs, text: RoadGame.Resources.Buttons.ChangeTabs, inputType: InputType.AxisX),
            new ButtonTutorialInfo(button: InputButtons.Cancel, text: RoadGame.Resources.Buttons.Close, inputType: InputType.Button)
        );

        _canChangeEquipmentOrDropItems = true;
        // Any blocking or busy component on the player turns off equipment changes and dropping.
        // Otherwise the save's own flag decides.
        if (World.TryGetUniqueEntityPlayer() is Entity player
            && (player.HasBlockAllInteractOnButtonPress()
                || player.HasDisableAgent()
                || player.HasDisableAgent()
                || player.HasAgentPauseRuntime()
                || player.HasStopSkills()
                || player.HasIsSitting()
            )
        )
        {
            _canChangeEquipmentOrDropItems = false;
        }
        else if (save is not null && !save.CanChangeEquipmentOrItems)
        {
            _canChangeEquipmentOrDropItems = false;
        }

        // When the world asks for no pause UI or blocks pause, only the System tab is offered and
        // its menu is shown at once.
        if (World.TryGetUniqueEntityDoNotShowPauseUi() is not null
            || World.TryGetUniqueEntityStopPauseOrInteractions() is not null
        )
        {
            _currentMenu = _pauseMenu;
            _showCompletePause = false;
        }
    }

    /// <summary>
    /// Destroy this menu and create a new one in the container instead.
    /// </summary>
    private void DestroyAndResume()
    {
        SoundServices.Play(LibraryServices.GetUiSoundDatabase().Unpause);
        Entity.Destroy();
        // A new entity holds the close time and style after this one is destroyed, and the world
        // resumes last.
        Entity e = World.AddEntity();
        e.SetPauseMenuInfo(Game.NowUnscaled, PauseMenuInfoComponent.Style.Close);

        World.Resume();
    }

    public override void OnDestroyed()
    {
        base.OnDestroyed();
        SoundServices.Stop(LibraryServices.GetUiSoundDatabase().PauseSnapshot);
        UiServices.FoldBuffs(World, false);
        UiServices.FoldTodo(World);
        _upperTasksMask?.Dispose();
        _lowerTasksMask?.Dispose();
        _socialListMask?.Dispose();
        _mapMask?.Dispose();
        _cachedBigPortrait?.Dispose();
        _calendarMask2d?.Dispose();
        _soulbondMask?.Dispose();
        _availableAbilitiesMask?.Dispose();
    }

    private void RefreshInventory(RoadSaveData? save)
    {
        var builder = ImmutableArray.CreateBuilder<RuntimeItem>();
        if (save is not null)
        {
            builder.AddRange(save.FetchItems());
        }
        _equipItems = builder.ToImmutable();
        // The grid selects among the items held, so its menu holds one option per item.
        _inventoryMenuInfo.Resize(_equipItems.Length);

        // A pending resume request preselects an item. It is used once: its entity is destroyed.
        if (World.TryGetUniqueEntityQueuePauseMenuOnResume() is Entity entityRequest)
        {
            QueuePauseMenuOnResumeComponent pending = entityRequest.GetQueuePauseMenuOnResume();
            _inventoryMenuInfo.Select(pending.SelectItemAt);

            entityRequest.Destroy();
        }
    }

    private IEnumerator<Wait> StartPause()
    {
        // A menu started while the world is already paused closes at once and resumes the world.
        if (World.IsPaused)
        {
            DestroyAndResume();
            yield break;
        }

        // A force-pause entity means the world is left running.
        if (World.TryGetUniqueEntityForcePauseMenu() is null)
        {
            World.Pause();
        }

        // Consumes any Cancel press still pending before the menu starts reading input.
        Game.Input.Consume(InputButtons.Cancel);

        Entity.SetCustomDraw(DrawPauseMenu);
        UiSoundDatabaseAsset ui = LibraryServices.GetUiSoundDatabase();
        SoundServices.Play(ui.Pause);
        // The snapshot persists until OnDestroyed stops it.
        SoundServices.Play(ui.PauseSnapshot, SoundLayer.UI, SoundProperties.Persist);

        _open = Game.NowUnscaled;

        yield return GoTo(Main);
    }

    private IEnumerator<Wait> Main()
    {
        InitializePauseMenu();
        while (true)
        {
            // Waits before reading input, so Main's first frame only initialises.
            yield return Wait.NextFrame;

            if (!_ignoreInput)
            {
                CheckCurrentTab();

                // Each tab routine runs to its end before the close check. Routines that wait,
                // such as Soul's dialogue or slot loop, hold Main until they finish.
                switch (_tabsDescription[_currentTabIndex].Tab)
                {
                    case Tab.Inventory:
                        yield return Wait.ForRoutine(UpdateInventory());
                        break;

                    case Tab.Status:
                        yield return Wait.ForRoutine(UpdateStatusScreen());
                        break;

                    case Tab.Skills:
                        yield return Wait.ForRoutine(UpdateSkillsScreen());
                        break;
                    case Tab.Tasks:
                        yield return Wait.ForRoutine(UpdateTasksScreen());
                        break;

                    case Tab.Social:
                        yield return Wait.ForRoutine(UpdateSocialScreen());
                        break;

                    case Tab.Map:
                        yield return Wait.ForRoutine(UpdateMapScreen());
                        break;
                    case Tab.Calendar:
                        yield return Wait.ForRoutine(UpdateCalendarScreen());
                        break;

                    case Tab.Soul:
                        yield return Wait.ForRoutine(UpdateSoulScreen());
                        break;

                    case Tab.System:
                        _currentMenu = _pauseMenu;
                        if (Game.Input.VerticalMenu(ref _pauseMenu))
                        {
                            switch (_pauseMenu.Selection)
                            {
                                // Resume starts the close animation, gives it 0.1 seconds, then
                                // destroys the menu and resumes the world.
                                case 0:
                                    _close = Game.NowUnscaled;
                                    yield return Wait.ForSeconds(0.10f);
                                    DestroyAndResume();
                                    break;
                                case 1:
                                    yield return GoTo(Options);
                                    break;
                                case 2:
                                    yield return GoTo(ConfirmExit);
                                    break;
                            }
                        }
                        break;
                    default:
                        // Reached only by a Tab value in the list that has no case here.
                        throw new InvalidOperationException("Unknown tab");
                }

                // The global close check runs after the tab routine. A tab routine that waited,
                // for example for dialogue, has already used its frames; one that took the press
                // consumed it.
                if (Game.Input.Pressed(InputButtons.Cancel))
                {
                    _close = Game.NowUnscaled;
                    yield return Wait.ForSeconds(0.10f);
                    Game.Input.Consume(InputButtons.Cancel);
                    DestroyAndResume();
                }
            }
        }
    }

    /// <summary>
    /// If changed tab.
    /// </summary>
    private bool CheckCurrentTab()
    {
        // Only the X of the axis press moves tabs, wrapping at either end: right from the last tab
        // goes to the first.
        Point pressedTab = Game.Input.GetAxis(InputAxis.ChangeTabs).PressedValue;
        int startTabIndex = _currentTabIndex;
        _currentTabIndex = Calculator.WrapAround(_currentTabIndex + pressedTab.X, 0, _tabsDescription.Length - 1);
        if (startTabIndex != _currentTabIndex)
        {
            _previousTabIndex = startTabIndex;
            SoundServices.Play(_menuSounds.TabSwitchChange);
            _currentTabChangeTime = Game.NowUnscaled;

            var newTab = _tabsDescription[_currentTabIndex].Tab;
            // Status and Social fold the buffs. Other tabs unfold them unless this entity has the
            // UnfoldBuff component.
            if (newTab == Tab.Status || newTab == Tab.Social)
            {
                UiServices.FoldBuffs(World, true);
            }
            else if (!Entity.HasUnfoldBuff())
            {
                UiServices.UnfoldBuffs(World);
            }

            if (newTab == Tab.Tasks || newTab == Tab.Social)
            {
                UiServices.FoldTodo(World);
            }
            else
            {
                UiServices.UnfoldTodo(World);
            }

            return true;
        }

        return false;
    }

    [MemberNotNull(nameof(_tabsDescription))]
    private void InitializePauseMenu()
    {
        // Built once; later calls keep the first list even if the save changes.
        if (_tabsDescription is not null)
        {
            return;
        }

        // Display order of the tabs, which differs from the enum order.
        Tab[] tabs = [
            Tab.Inventory,
            Tab.Tasks,
            Tab.Status,
            Tab.Map,
            Tab.Social,
            Tab.Calendar,
            Tab.Skills,
            Tab.Soul,
            Tab.System,
        ];

        var tabsDescription = new List<(Tab Tab, TabDescription Description)>();

        var save = SaveServices.GetOrCreateSave();
        // The map shows only after it is unlocked, and only in the library's respawn world.
        bool showMap = save.GameplayBlackboard.UnlockedMap && WorldServices.Guid(World) == LibraryServices.GetRoadLibrary().RespawnWorld;
        foreach (var tab in tabs)
        {
            if (!_showCompletePause && tab != Tab.System)
                continue;

            // Skills stays hidden at level 1.
            if (tab == Tab.Skills && save.Level == 1)
                continue;

            if (tab == Tab.Social && !save.HasMetAnyone())
                continue;

            if (tab == Tab.Map && !showMap)
                continue;

            // Tasks needs at least one active or completed quest.
            if ((tab == Tab.Tasks)
                && save.GetActiveQuests().Length == 0
                && save.GetCompletedQuests().Length == 0
            )
            {
                continue;
            }

            // Soul needs StopDataMiningStoryState of 2 or more.
            if (tab == Tab.Soul && save.QuestBlackboard.StopDataMiningStoryState < 2)
                continue;

            if (tab == Tab.Calendar && !save.HasUnlockedCalendar)
                continue;

            string? name = null;

            switch (tab)
            {
                case Tab.Inventory:
                    // Inventory limits under 5 name the tab Pocket; others name it Backpack.
                    name = (save.InventoryLimit < 5)
                        ? RoadGame.Resources.Menu.Pocket
                        : RoadGame.Resources.Menu.Backpack;
                    break;
                case Tab.Status:
                    name = RoadGame.Resources.Menu.Status;
                    break;

                case Tab.Skills:
                    name = RoadGame.Resources.Menu.Skills;
                    break;

                case Tab.Tasks:
                    name = RoadGame.Resources.Menu.Tasks;
                    break;

                case Tab.Social:
                    name = RoadGame.Resources.Menu.Social;
                    break;

                case Tab.Map:
                    name = RoadGame.Resources.Menu.Map;
                    break;

                case Tab.Calendar:
                    name = RoadGame.Resources.Menu.Calendar;
                    break;

                case Tab.Soul:
                    name = RoadGame.Resources.Menu.Soulbond;
                    break;

                case Tab.System:
                    name = RoadGame.Resources.Menu.Settings;
                    break;
            }

            if (name is not null)
            {
                tabsDescription.Add(new(tab, new(name)));
            }
            else
            {
                GameLogger.Error($"Unable to fetch localized name for tab {tab}.");
            }
        }

        _tabsDescription = tabsDescription.ToArray();
    }

    private void DrawPauseMenu(Murder.Core.Graphics.RenderContext render)
    {
        if (_tabsDescription is null)
        {
            InitializePauseMenu();
        }

        int spaceBetweenRects = 2;

        Point totalSize = new Point(310, 260);

        // The menu appears over 0.25 seconds from _open and disappears over 0.1 seconds from
        // _close. The background fade is appear times one minus disappear.
        float appear = Calculator.ClampTime(_open, Game.NowUnscaled, 0.25f);
        float disappear = Calculator.ClampTime(_close, Game.NowUnscaled, 0.10f);

        UiServices.DrawUiBackgroundFade(
            render,
            appear * (1 - disappear)
        );

        // The box starts 25 pixels low and settles with BackOut. During the first second of
        // closing it is pushed up to 25 pixels down again.
        float yOffset = 25.0f - Ease.BackOut(appear) * 25.0f;
        if (Game.NowUnscaled - _close < 1.0f)
        {
            yOffset += disappear * 25.0f;
        }

        // A 310 by 260 box centred on the camera, 8 pixels low plus the animation offset.
        _totalRect = new IntRectangle(
            render.Camera.Width / 2f - totalSize.X / 2f,
            render.Camera.Height / 2f - totalSize.Y / 2f + 8f + yOffset,
            totalSize.X,
            totalSize.Y
        );

        // The bottom rect is the lower 80 pixels of the left half, and the right rect starts 2
        // pixels past the middle. All of these are rebuilt every frame, so tab draws can change
        // them for one frame.
        _bottomRect = new Rectangle(_totalRect.X, _totalRect.Bottom - 80, _totalRect.Width / 2, 80);
        _rectShorterHeight = _totalRect.Height - _bottomRect.Height - spaceBetweenRects;
        _rectFullHeight = _totalRect.Height;

        _rightRect = new Rectangle(_totalRect.X + _totalRect.Width / 2 + spaceBetweenRects, _totalRect.Y, _totalRect.Width / 2, _totalRect.Height);
        _leftRect = new Rectangle(_totalRect.X, _totalRect.Y, _totalRect.Width / 2, _totalRect.Height);

        DrawBoxesMenu(render, _totalRect);

        // The modal draws after the tab content.
        _modal?.Invoke(render);

        var currentTab = _tabsDescription[_currentTabIndex].Tab;
        // The Calendar and Social tabs draw without the button hints.
        if (currentTab != Tab.Calendar && currentTab != Tab.Social)
            UiServices.DrawButtonsTutorial(render, _buttonsTutorial, appear, disappear);
    }

    private void DrawBoxesMenu(Murder.Core.Graphics.RenderContext render, IntRectangle totalRect)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        UiSkinAsset skin = LibraryServices.GetUiSkin();
        int fontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont, false);
        int offsetFont = fontHeight > 8 ? 2 : 0;
        int i = 0;
        int offsetLeft = 0;

        // Tab headers sit side by side above the box; each header's drawn width adds to offsetLeft
        // for the next.
        foreach (var (tab, description) in _tabsDescription)
        {
            if (!description.ShowTab)
                continue;

            bool isSelected = _currentTabIndex == i;

            // Idle headers are 20 pixels wide. The selected one grows over 0.4 seconds to its text
            // width plus 11, while the previous one shrinks back to 20.
            int width = 20;
            float extral = 0;
            if (isSelected)
            {
                int targetWidth = Calculator.RoundToInt(RoadFontServices.GetLineWidth(RoadFonts.PixelFont, description.Description) + 11);
                float sizeTime = Calculator.ClampTime(Game.NowUnscaled - _currentTabChangeTime, 0.4f, EaseKind.BackOut);
                width = Calculator.RoundToInt(Calculator.Lerp(20, targetWidth, sizeTime));
                extral = -7 * Calculator.ClampTime(Game.NowUnscaled - _currentTabChangeTime, 0.4f, EaseKind.CubeOut);
            }
            else if (_previousTabIndex == i)
            {
                int targetWidth = Calculator.RoundToInt(RoadFontServices.GetLineWidth(RoadFonts.PixelFont, description.Description) + 11);
                float sizeTime = Calculator.ClampTime(Game.NowUnscaled - _currentTabChangeTime, 0.4f, EaseKind.BackOut);
                width = Calculator.RoundToInt(Calculator.Lerp(targetWidth, 20, sizeTime));
                extral = -7 * (1 - Calculator.ClampTime(Game.NowUnscaled - _currentTabChangeTime, 0.3f, EaseKind.CubeOut));
            }


            float ease = Calculator.ClampTime(Game.NowUnscaled - _currentTabChangeTime, 0.3f, EaseKind.CubeOut);
            float enableEase = Calculator.ClampTime(Game.NowUnscaled - _currentTabChangeTime, 0.35f, EaseKind.BackOut);

            // The selected header drops 3 pixels as it eases in. Fonts taller than 8 raise every
            // header by 2 pixels and make it 2 pixels taller.
            Rectangle menuRect = new Rectangle(offsetLeft + totalRect.X + 7, totalRect.Y - 19 + (int)(3 * (isSelected ? ease : 0)) - offsetFont, width, 16 + offsetFont);

            bool drawNotification = false;
            if (tab == Tab.Social && save.HasNpcInfoUpdates())
            {
                drawNotification = true;
            }
            if (tab == Tab.Calendar && save.HasPendingCalendarNotification)
            {
                drawNotification = true;
            }
            if (tab == Tab.Tasks && save.HasPendingTodoNotification)
            {
                drawNotification = true;
            }

            if (drawNotification)
            {
                Portrait notification = skin.Icons.NewTab;
                RenderServices.DrawSprite(render.UiBatch, notification.Sprite, new Vector2(menuRect.TopLeft.X + 16, menuRect.TopLeft.Y + menuRect.Height / 2), new DrawInfo(0.4f), new AnimationInfo(notification.AnimationId));
            }

            // _tabIcons must hold an icon for every listed tab; the dictionary indexer throws on a
            // missing key.
            var icon = _tabIcons[tab];
            if (isSelected)
            {
                RenderServices.Draw9Slice(render.UiBatch, skin.Box.Simple, menuRect, new DrawInfo(0.8f));
                // The title types out letter by letter as enableEase goes from 0 to 1 over 0.35
                // seconds.
                RenderServices.DrawText(render.UiBatch, FontAsset.MiniMouse, description.Description, new Vector2(menuRect.TopLeft.X + 6, menuRect.TopLeft.Y + menuRect.Height / 2), -1, Calculator.RoundToInt(description.Description.Length * enableEase),
                    new DrawInfo(0.75f)
                    {
                        Color = Palette.Colors[isSelected ? 5 : 3],
                        Outline = Palette.Colors[1],
                        Origin = new Vector2(0, 0.5f),
                    }
                );

                RenderServices.DrawPortrait(render.UiBatch, icon, (Vector2)(menuRect.Center.Point() + new Point(0, -5 + extral)), new DrawInfo(0.78f)
                {
                    Outline = Palette.Colors[3]
                });
            }
            else
            {
                RenderServices.Draw9Slice(render.UiBatch, skin.Box.Simple, menuRect, new DrawInfo(0.5f) { Color = Murder.Core.Graphics.Color.White });

                RenderServices.DrawPortrait(render.UiBatch, icon, (Vector2)(menuRect.Center.Point() + new Point(0, extral)), new DrawInfo(0.46f)
                {
                    Color = Murder.Core.Graphics.Color.White,
                    Shadow = Palette.Colors[1],
                    Outline = Palette.Colors[2]
                });
            }

            offsetLeft += width;
            i++;
        }

        var tabSelected = _tabsDescription[_currentTabIndex].Tab;
        switch (tabSelected)
        {
            case Tab.Soul:
                DrawSoulTab(render, skin, save);
                break;

            case Tab.Map:
                DrawMapTab(render, totalRect);
                break;

            case Tab.Inventory:
                DrawLeftSideInventory(render, skin, save);

                if (_equipItems.TryGet(_inventoryMenuInfo.Selection) is RuntimeItem selectedItem)
                {
                    Vector2 buttonWidth = DrawRightSideButtons(render, selectedItem);
                    UiServices.DrawItemDescription(render.UiBatch, _rightRect, selectedItem, buttonWidth, ItemDescriptionFlags.ShowCanBeGifted);
                }
                break;

            case Tab.Status:
                DrawStatusTab(render, skin);
                break;

            case Tab.Skills:
                DrawSkillsTab(render, skin, save);
                break;

            case Tab.Social:
                DrawSocialTab(render, skin, totalRect);
                break;

            case Tab.Tasks:
                DrawTasksTab(render, skin, save);
                break;

            case Tab.Calendar:
                DrawCalendarTab(render, skin, save);
                break;

            case Tab.System:
                DrawSettingsOptions(render, skin, save);
                break;
        }
    }

    private int DrawGameInfo(Murder.Core.Graphics.RenderContext render, UiSkinAsset skin, RoadSaveData save)
    {
        int fontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont, false);

        int offset = fontHeight > 8 ? 6 : 7;

        int initialOffset = offset;

        int offsetOffset = 11;

        int width = _leftRect.Width - 7;
        // The info box sits 50 pixels above the bottom rect. Its height is replaced by the
        // measured content at the end.
        IntRectangle timeRectangle = new IntRectangle(_bottomRect.X + 7, _bottomRect.Y - 50, width, _bottomRect.Height - 12);

        string worldNameWithFormat = $"<c={Palette.Colors[7]}>{_worldName.ToUpper()}</c>";
        Point fontOffset = MurderFontServices.MeasureText(FontAsset.MiniMouse, _worldName.ToUpper(), false);
        // Width grows to fit the wider of the world name and the bank line, each plus 19.
        width = Math.Max(width, fontOffset.X + 19);

        offset += offsetOffset + fontOffset.Y - (fontHeight > 8 ? 9 : 7);


        Point bankAccountSize = render.UiBatch.DrawText(FontAsset.MiniMouse, $"{RoadGame.Resources.Menu.BankAccount}: <c={Palette.Colors[4]}>${save.GoldPoints}</c>",
            (Vector2)timeRectangle.TopLeft + new Vector2(10, offset),
            new DrawInfo(0.5f) { Color = Palette.Colors[6], Shadow = Palette.Colors[1] }
        );

        width = Math.Max(width, bankAccountSize.X + 19);
        offset += bankAccountSize.Y + 3;

        string timeFormat;
        // The Never slot shows a glitching never text. Other slots index TimeServices.TimeNames by
        // their numeric value.
        if (save.Time.Slot == TimeSlot.Never)
        {
            timeFormat = $"{RoadGame.Resources.Menu.Time}:<c={Palette.Colors[4]}> <glitch=.9/>{RoadGame.Resources.Menu.NeverTime}</c>";
        }
        else
        {
            timeFormat = $"{RoadGame.Resources.Menu.Time}: <c={Palette.Colors[4]}>{TimeServices.TimeNames[(int)save.Time.Slot]}</c>";
        }

        Point timeFormatSize = render.UiBatch.DrawText(FontAsset.MiniMouse, timeFormat, (Vector2)timeRectangle.TopLeft + new Vector2(10, offset),
            maxWidth: width - 10,
            new DrawInfo(0.5f) { Color = Palette.Colors[6], Shadow = Palette.Colors[1] }
        );

        offset += timeFormatSize.Y + 3;

        // Before any story progression, the day of the month is shown in place of the save time's
        // day.
        int day = save.GameplayBlackboard.StoryProgression == 0 ? save.DayOnMonth : save.Time.Day;

        Point dayFormatSize = render.UiBatch.DrawText(FontAsset.MiniMouse, $"{RoadGame.Resources.Menu.Day}: <c={Palette.Colors[4]}>{day} ({save.Time.DayOfWeekName})</c>",
            (Vector2)timeRectangle.TopLeft + new Vector2(10, offset),
            maxWidth: width - 10,
            new DrawInfo(0.5f) { Color = Palette.Colors[6], Shadow = Palette.Colors[1] }
        );

        offset += dayFormatSize.Y + 3;

        Point playtimeFormatSize = render.UiBatch.DrawText(FontAsset.MiniMouse, $"{RoadGame.Resources.Menu.TotalPlaytime}: <c={Palette.Colors[4]}>{TimeServices.FormatTimeSpanDynamically(save.UnscaledPlaytime)}</c>",
            (Vector2)timeRectangle.TopLeft + new Vector2(10, offset),
            width - 10,
            new DrawInfo(0.5f) { Color = Palette.Colors[6], Shadow = Palette.Colors[1] }
        );

        offset += playtimeFormatSize.Y + 5;
        timeRectangle.Height = offset;

        // With a modal open, the left rect and this box get a 20% black overlay.
        if (_modal is not null)
        {
            render.UiBatch.Draw9Slice(skin.Box.Ornate, _leftRect, new DrawInfo(0.1f) { Color = Murder.Core.Graphics.Color.Black * .2f });
            render.UiBatch.Draw9Slice(skin.Box.Ornate, timeRectangle, new DrawInfo(0.1f) { Color = Murder.Core.Graphics.Color.Black * .2f });
        }

        // Width is applied only after the overlay, so the overlay uses the width before the text
        // was fitted.
        timeRectangle.Width = width;
        RenderServices.DrawText(render.UiBatch, FontAsset.MiniMouse, worldNameWithFormat, (Vector2)timeRectangle.TopLeft + new Vector2(timeRectangle.Width / 2f, initialOffset),
            new DrawInfo(0.65f)
            {
                Color = Palette.Colors[5],
                Outline = Palette.Colors[1],
                Origin = new Vector2(0.5f, 0f)
            });

        RenderServices.DrawRectangle(render.UiBatch, new Rectangle(timeRectangle.X + 2, timeRectangle.Y + 5, timeRectangle.Width - 4, fontOffset.Y + (fontHeight > 8 ? 2 : 3)), Palette.Colors[3], 0.7f);

        render.UiBatch.Draw9Slice(skin.Paper, timeRectangle, new DrawInfo(0.9f));

        // Returns the content height; DrawSettingsOptions does not use it.
        return timeRectangle.Height;
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        
        if (message is IgnoreInputMessage ignore)
        {
            // Main reads this flag every frame before taking any input.
            _ignoreInput = ignore.Ignore;
        }
    }
    private TabResources? TryGetTabResource(Tab tab)
    {
        // Built on the first call. When several resources share a tab, the last one in
        // _resourcePerTab wins.
        if (_resourcesPerTabCache is null)
        {
            _resourcesPerTabCache = new Dictionary<Tab, TabResources>();
            foreach (TabResources resource in _resourcePerTab)
            {
                _resourcesPerTabCache[resource.Tab] = resource;
            }
        }

        if (!_resourcesPerTabCache.TryGetValue(tab, out var v))
        {
            // Null when no resource is configured for the tab.
            return null;
        }

        return v;
    }
}
