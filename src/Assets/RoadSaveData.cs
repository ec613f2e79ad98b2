#pragma warning disable CS8618
#pragma warning disable CS8602
#pragma warning disable CS8073
#pragma warning disable CS0067

using Bang;
using Murder;
using Bang.Components;
using System.Text.Json.Serialization;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Assets.Save;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Diagnostics;
using Murder.Save;
using Road.Components;
using Murder.Serialization;
using Murder.Services;
using Road.Assets.Inventory;
using Road.Assets.Save;
using Road.Components.Effects;
using Road.Components.Characters;
using Murder.Utilities;
using Road.Data;
using Road.Core;
using Road.Core.Blackboards;
using Road.Core.Dialogs;
using Road.Core.Inventory;
using Road.Core.Sounds;
using System.Collections.Immutable;
using Microsoft.Xna.Framework.Input;
using Road.Services;
using Road.ThirdParty;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using Murder.Data;
using Road.Components.Objects;

namespace Road.Assets;

public partial class RoadSaveData : SaveData
{
    /// <summary>
    /// In case we want to load and apply a game state, we store it temporarily here.
    /// </summary>
    [JsonIgnore]
    public Guid? PendingGameStateToApply;
    
    /// <summary>
    /// This placeholder name is used until OnBeforeSave renames the save after the village.
    /// </summary>
    protected override string GetDefaultSaveName() => "???";
    
    /// <summary>
    /// The gameplay blackboard is looked up by a null name, and both it and the blackboards below
    /// are cached after the first lookup.
    /// </summary>
    private GameplayBlackboard? _gameplayBlackboard;
    public GameplayBlackboard GameplayBlackboard =>
        _gameplayBlackboard ??= (GameplayBlackboard)BlackboardTracker.FindBlackboard(null).Blackboard;

    private QuestBlackboard? _questBlackboard;
    public QuestBlackboard QuestBlackboard =>
        _questBlackboard ??= (QuestBlackboard)BlackboardTracker.FindBlackboard(QuestBlackboard.BlackboardName).Blackboard;

    private SoundBlackboard? _soundBlackboard;
    internal SoundBlackboard SoundBlackboard =>
        _soundBlackboard ??= (SoundBlackboard)BlackboardTracker.FindBlackboard("Sound").Blackboard;

    private TutorialBlackboard? _tutorialBlackboard;
    public TutorialBlackboard TutorialBlackboard =>
        _tutorialBlackboard ??= (TutorialBlackboard)BlackboardTracker.FindBlackboard("Tutorial").Blackboard;

    private TimeBlackboard? _timeBlackboard;
    public TimeBlackboard TimeBlackboard =>
        _timeBlackboard ??= (TimeBlackboard)BlackboardTracker.FindBlackboard(TimeBlackboard.Name).Blackboard;

    private StateBlackboard? _stateBlackboard;
    public StateBlackboard StateBlackboard =>
        _stateBlackboard ??= (StateBlackboard)BlackboardTracker.FindBlackboard("State").Blackboard;

    /// <summary>
    /// Contains information about the last entrance Fiona went through. It is used to place Fiona near the
    /// entrance she has used for teleporting/loading.
    /// </summary>
    [Serialize] public (Guid World, string EntranceId)? LastEntrance { get; private set; } = null;
    /// <summary>
    /// Contains information about the last exit Fiona went through. 
    /// </summary>
    [Serialize] public (Guid World, string ExitId)? LastExit { get; private set; }

    /// <summary>
    /// Determines which world Fiona has been last playing in.
    /// </summary>
    [Serialize]
    private (Guid World, Point Position)? _pendingLastPosition = null;
    
    [Serialize]
    private MapPlaces? _pendingTeleporter = null;

    /// <summary>
    /// A set of teleporters previously used by the player.
    /// (Set of locationIds)
    /// </summary>
    [Serialize]
    public readonly HashSet<Guid> FastTravelWorlds = new();

    /// <summary>
    /// Determines which entrance the player was in, and which one to place the player when entering
    /// a new world. It's placed in the map where we are about to enter.
    /// (Key -> Guid, Value -> EntranceId)
    /// </summary>
    [Serialize]
    private readonly Dictionary<Guid, string> _entranceIds = new();

    [Serialize]
    private readonly HashSet<Guid> _itemsReadDescriptions = new();
    
    [JsonIgnore]
    public float LastFailedHoldButton = 0;
    
    /// <summary>
    /// True if just loaded from save. Usually set by Entering a game.
    /// </summary>
    [JsonIgnore]
    public bool LoadedFromGame = false;

    /// <summary>
    /// The time the advance-time prompt last showed for, and whether it has finished showing;
    /// true while no prompt is pending.
    /// </summary>
    [JsonIgnore]
    public DayTime LastTimePrompted;
    [JsonIgnore]
    public bool LastTimePromptFinished = true;

    /// <summary>
    /// Sell value of the items moved to the sell chest, counted while selling.
    /// </summary>
    [JsonIgnore]
    public int Sellcoins = 0;

    /// <summary>
    /// Breaking activities this character has unlocked so far.
    /// </summary>
    [Serialize]
    private readonly HashSet<Guid> _unlockedBreakActivities = new();

    /// <summary>
    /// Buffs this character has (theoretically there could be more than one buff at the same time)
    /// </summary>
    [Serialize]
    private BuffsData _tempBuffs;

    [Serialize]
    private readonly BuffsData _buffs = new BuffsData();

    /// <summary>
    /// Poison status effect. (0) unaffected to (1) death by poisoning
    /// </summary>
    [JsonIgnore]
    public float Poison = 0;

    /// <summary>
    /// Sleep status effect. (0) unaffected to (1) asleep
    /// </summary>
    [JsonIgnore]
    public float Sleep = 0;

    private float _staminaModifier;
    private float _staminaRegen;

    public readonly List<EmailReceivedInfo> EmailsReceivedWithDate = new List<EmailReceivedInfo>();
    public readonly HashSet<Guid> EmailsRead = new HashSet<Guid>();
    public readonly HashSet<Guid> EmailsPressedButton = new HashSet<Guid>();

    [Serialize]
    private readonly HashSet<Guid> _emailsReceived = new();

    /// <summary>
    /// Fiona will have her health restored once when loading into the game.
    /// </summary>
    public bool RestoreHealthOnSpawn = false;
    
    private float _criticalChanceModifier;
    private float _criticalAttackExtraMultiplier;
    private float _missChanceModifier;
    private float _staggerImpactModifier;
    public float DodgeChance = 0;

    /// <summary>
    /// Last time we barked while complaining.
    /// </summary>
    [JsonIgnore] public float Sword_LastTimeBarkedCombatOver = 0;
    
    /// <summary>
    /// Last time we barked while complaining she can't use it.
    /// </summary>
    [JsonIgnore] public float Sword_LastTimeBarkedCantUse = 0;
    
    [JsonIgnore] public bool IsRecoveringHealthAndStaminaFromFood;

    [Serialize]
    private readonly int _maxHealth = 8;

    [Serialize]
    private float _healthModifier = 1f;
        
    [Serialize] public int GoldPoints { get; private set; } = 10;

    [Serialize]
    public int LastClothesBeforeChanging = 2;

    [Serialize]
    public readonly HashSet<string> UnlockedAchievements = new(StringComparer.InvariantCultureIgnoreCase);

    [Serialize]
    public int Health { get; private set; } = 15;

    public int HealthTarget = 15;
    
    [Serialize]
    public float Stamina { get; private set; } = 1;
    
    /// <summary>
    /// "Extra" stamina that is earned when consuming certain food
    /// </summary>
    public float TempStamina { get; private set; } = 1;

    private float _maxStaminaBase = 6f;
    private float _staminaRecoverModifier = 1f;
    private int _attackModifierMin = 1;
    private int _attackModifierMax = 1;
    private float _experienceMultiplier = 1f;

    [Serialize]
    public ImmutableArray<Guid> DownloadedSoftwareAtHome { get; private set; } = ImmutableArray<Guid>.Empty;

    [Serialize]
    public readonly HashSet<Software> SoftwareAlreadyOpened = new();

    [Serialize]
    private readonly Dictionary<int, HashSet<int>> _crossRecordsRead = new();

    /// <summary>
    /// Inventory of the main player (Fiona).
    /// </summary>
    [Serialize] private InventoryData _tempInventory;

    /// <summary>
    /// Contains all the deaths (day of the month)
    /// </summary>
    public HashSet<int> Deaths = new();

    /// <summary>
    /// The item that will go on sale
    /// </summary>
    [Serialize] public Guid ItemOnSaleOfTheDay;
    
    /// <summary>
    /// A chest that will be accessible from sellmart.
    /// </summary>
    [Serialize] [GameAssetId<ChestAsset>] private readonly Guid _sellmartChest;

    /// <summary>
    /// Attribute with the highest level amongst all, useful for some dialogs.
    /// </summary>
    private Guid? _highestAttribute;
    
    /// <summary>
    /// Last day we've paid for the mortgage
    /// </summary>
    public int LastDayPaidForMortgage = 0;
    
    /// <summary>
    /// Total amount we paid for the mortgage so far
    /// </summary>
    public int TotalAmountPaidForMortgage = 0;
    
    [Serialize] public int MortgagePoints { get; private set; } = 0;
    [Serialize] public int GemPoints { get; private set; } = 0;
    
    /// <summary>
    /// How many points were earned in the mortgage by paying on the dragon event
    /// </summary>
    public int MortgagePointsReceived = 0;

    /// <summary>
    /// The day of the week we should be paying the mortgage in. This is recurring, like every two weeks.
    /// </summary>
    private const int _mortgageDeadlineDayOfWeek = 2;

    /// <summary>
    /// Has any pending NPC info that should show up soon.
    /// </summary>
    [Serialize] private bool _hasPendingNpcInfo = false;

    public HashSet<int> MortgagePaymentsMissed = new ();
    public HashSet<int> MortgagePaymentsPaid = new ();
    
    /// <summary>
    /// Used to track how many sword hits the enemy received (By fiona)
    /// </summary>
    [JsonIgnore]
    public int AmountSwordHitEnemy = 0;
    
    [JsonIgnore]
    public float Fiona_LastTimeBarkedHi = 0;
    
    /// <summary>
    /// The last day we check for pets. Remember to always update this day when we call check for pets.
    /// </summary>
    [Serialize] private int _lastDayCheckedForPets = 0;

    private ImmutableDictionary<string, RoutineSchedule>? _routines;

    private
        ImmutableDictionary<DaysOfWeek, ImmutableDictionary<TimeSlot, ImmutableDictionary<NpcId, ImmutableArray<string>>>>
        _schedulePerDayOfWeek;

    private bool _trackedInterior;
    
    private bool _pocketTracker;

    /// <summary>
    /// Experience levels of the player in certain attributes e.g the _sword, Fishing etc.
    /// </summary>
    [Serialize] private readonly Dictionary<Guid, LevelData> _attributeLevels = new();

    /// <summary>
    ///  Also contains attributes that are not unlocked yet
    /// </summary>
    [Serialize] public readonly Dictionary<Guid, RoadSaveData.LevelInformation> ExperienceOnDay = new();

    /// <summary>
    /// How far each scene that keeps its progress in the save has come, by the scene's name.
    /// </summary>
    [Serialize] public readonly Dictionary<string, float> Progress = new();

    /// <summary>
    /// Amount of each item was sold in the day
    /// </summary>
    [Serialize] public readonly Dictionary<Guid, ItemBuyOrSellInformation> AmountItemsSoldOnDay = new();

    /// <summary>
    /// Amount of each item was purchased in the day
    /// </summary>
    [Serialize] public readonly Dictionary<Guid, ItemBuyOrSellInformation> AmountItemsBoughtOnDay = new();

    /// <summary>
    /// Items that were ever added to your chest from sellmart
    /// </summary>
    [Serialize] public readonly HashSet<Guid> ItemsEverBought = new();
    
    /// <summary>
    /// On this day Neverway was destroyed; This is important for certain dialogs that triggers after it.
    /// </summary>
    [Serialize] private DayTime? _timeBeforeNeverway = null;

    /// <summary>
    /// Contains NPC information that is unique and shared among NPCs, but can be changed throughout the game.
    /// </summary>
    [Serialize] private readonly Dictionary<NpcId, RuntimeNpc> _npcs = new();

    [Serialize] private HashSet<string> _eventsFiredToday = new();

    public float Raining = 0;

    /// <summary>
    /// A month has 21 days and a year has 84, so a year is four months.
    /// </summary>
    public const int DaysInMonth = 21;
    public const int DaysInYear = 84;

    /// <summary>
    /// Counts how much time was spent in the current day.
    /// </summary>
    [JsonIgnore]
    public float PlaytimeSinceSlotChange;

    /// <summary>
    /// Playtime since the last save. (Doesn't rely on TimeScale)
    /// </summary>
    public TimeSpan UnscaledPlaytime = TimeSpan.Zero;

    /// <summary>
    /// Keeps count of the total money fiona has earned/spent in the game so far
    /// </summary>
    [Serialize] public int TotalMoneyEarned = 0;
    [Serialize] public int TotalMoneySpent = 0;

    /// <summary>
    /// Pending status to apply
    /// </summary>
    private PendingStatusApply? _applyPendingStatus = null;

    /// <summary>
    /// Calendar events that didn't happen yet.
    /// </summary>
    [Serialize] private readonly Dictionary<Guid, int> _oneTimeCalendarEvents = [];

    /// <summary>
    /// This is only about the calendar events have a list of all calendar events that happened.
    /// </summary>
    [Serialize] private readonly Dictionary<Guid, int> _recurringCalendarEvents = [];

    [Serialize] private readonly Dictionary<int, NpcId> _npcBirthdays = new();

    /// <summary>
    /// Calendar information, a set of events per day of the week.
    /// </summary>
    private List<CalendarEvent>[] _cacheCalendarInfo = new List<CalendarEvent>[22];

    /// <summary>
    /// Tutorial moments, when we have called them at least once
    /// </summary>
    [Serialize] public readonly HashSet<int> TimeSlotOnDayChangeRulesActivated = new();
    
    /// <summary>
    /// You can use this flag to ignore transition fade in out, usually for cutscenes
    /// </summary>
    public bool IgnoreTransitionFadeInOut = false;
    
    /// <summary>
    /// You can use this flag to fade out in the next notification when multiple cutscenes ends.
    /// </summary>
    public bool NotifySolidFade = false;

    /// <summary>
    /// When we play all cutscenes for the first time per day and night that we activate.
    /// </summary>
    [Serialize] public readonly HashSet<string> OnTimeSlotChangeCutscenesActivated = new();
        
    /// <summary>
    /// Has anything to notify on the todo list that Fiona hasn't read yet. Only tells us if we should show the app
    /// name, we still present all the new stuff in the todo app later.
    /// </summary>
    [Serialize] public bool HasPendingTodoNotification;

    /// <summary>
    /// Current day and time
    /// </summary>
    public DayTime Time { get; private set; } = new DayTime(1, TimeSlot.Afternoon, DayTimeFlags.None);

    /// <summary>
    /// Fires a rain event next day
    /// </summary>
    [Serialize] private int _nextRainDay = 4;

    /// <summary>
    /// Has any pending calendar notification that should show up soon.
    /// </summary>
    [Serialize] public bool HasPendingCalendarNotification = false;
    
    #region Todo

    /// <summary>
    /// Ordered list of all tasks to be done
    /// </summary>
    [Serialize] private readonly List<Guid> _orderedTodo = [];

    /// <summary>
    /// Ordered list of all completed tasks
    /// </summary>
    [Serialize] private readonly List<Guid> _orderedCompletedTodo = [];

    /// <summary>
    /// Ordered list of all pinned tasks
    /// </summary>
    [Serialize] private readonly List<Guid> _orderedPinnedTodo = [];

    [JsonIgnore] private ImmutableArray<Guid>? _cachedActiveQuests;
    [JsonIgnore] private ImmutableArray<Guid>? _cachedCompletedQuests;
    [Serialize] private Dictionary<Guid, ImmutableArray<Guid>>? _unlockTodos;
    [Serialize] private HashSet<Guid>? _completeTodosOnRuleMatch;
    [JsonIgnore] private ImmutableArray<Guid>? _cachedPinnedTodo;
    [JsonIgnore] private ImmutableArray<Guid>? _cachedTodo;
    
    /// <summary>
    /// List of all tasks to be done
    /// </summary>
    [JsonIgnore] private readonly HashSet<Guid> _todo = [];

    /// <summary>
    /// List of all completed tasks
    /// </summary>
    [JsonIgnore] private readonly HashSet<Guid> _completedTodo = [];
    
    /// <summary>
    /// Pinned tasks
    /// </summary>
    [JsonIgnore] private readonly HashSet<Guid> _pinnedTodo = [];
    
    #endregion
    
    /// <summary>
    /// Teleporters available in each level
    /// </summary>
    [Serialize] public readonly HashSet<MapPlaces> UnlockedTeleporters = new()
    {
        MapPlaces.Neverway_Mugs
    };

    /// <summary>
    /// Mines available in each level
    /// </summary>
    [Serialize] public readonly HashSet<Guid> UnlockedMines = new();

    /// <summary>
    /// Maps we have effectively explored, where we can open the map menu and fast travel
    /// </summary>
    [Serialize] public readonly HashSet<BuildingId> UnlockedMapBuildings = new()
    {
        BuildingId.Sellmart // Always visible
    };

    /// <summary>
    /// Items thrown outside of an inventory, we save to recreate them if the player load back the map.
    /// </summary>
    [Serialize] private readonly HashSet<Guid> _droppedItems = new();

    /// <summary>
    /// Used for consumables, so we can clear them after, everything on the list is deleted when the game saves
    /// </summary>
    [Serialize] private readonly HashSet<Guid> _itemsConsumed = new();
    
    /// <summary>
    /// We track item replacements as they occur in order to preserve backwards-compatibility.
    /// </summary>
    private readonly Dictionary<Guid, ItemInfo> _newItemsReplaced = new(); // old id -> new item
    
    #region Crafting

    /// <summary>
    /// Holds the unlocked recipes that player has ever obtained, so we can figure out if we should unlock any new
    /// item the next time we clean up stuff that the player found.
    /// </summary>
    [Serialize] [GameAssetId<CraftingRecipeAsset>] private readonly HashSet<Guid> _unlockedRecipes = new();
    
    /// <summary>
    /// Recipe that the game has already showed to the player. Only used to remove the glob icon on the inventory
    /// and crafting station (after the player examines it).
    /// </summary>
    [Serialize] private readonly HashSet<Guid> _recipesSaw = new();
    
    /// <summary>
    /// Recipe that the player actually crafted. Only used to hide some text when viewing the recipe.
    /// </summary>
    [Serialize] private readonly HashSet<Guid> _recipesMade = new();
    
    /// <summary>
    /// Recipes learned, but have not been notified yet. These become save after entering new scenes.
    /// </summary>
    [Serialize] private readonly HashSet<Guid> _pendingRecipesToNotifyAfterLearned = new();

    [Serialize] private readonly ComplexDictionary<WorldEntityInfo, ImmutableHashSet<Guid>> _recipesToIgnore = new();

    #endregion
    
    /// <summary>
    /// Relative path (guid + routine) to no longer play. We store routines when no longer playing to serialize.
    /// </summary>
    [Serialize] private readonly HashSet<string> _noLongerPlayRoutineIndices = [];

    private readonly Stack<GameScenario> _scenarios = new();
    private readonly Stack<GameUiState> _uiState = new();

    /// <summary>
    /// There are three equipment slots. An empty slot holds Guid.Empty.
    /// </summary>
    [Serialize] private readonly Guid[] _equippedItems = new Guid[3];
    [Serialize] private Guid _sword = Guid.Empty;

    public readonly CooldownTracker DashCooldown = new CooldownTracker();
    public readonly CooldownTracker SwordCooldown = new CooldownTracker();
    public readonly CooldownTracker PocketCooldown = new CooldownTracker();
    
    /// <summary>
    /// Personal inventory of the character.
    /// </summary>
    [Serialize] private readonly InventoryData _inventory = new InventoryData();

    /// <summary>
    /// All items that are initialized in each world
    /// </summary>
    [Serialize]
    private readonly Dictionary<Guid, List<ItemInfo>> _chests = new ();
    
    /// <summary>
    /// All items that are initialized in each world
    /// </summary>
    [Serialize]
    private readonly ComplexDictionary<WorldEntityInfo, List<ItemInfo>> _savedChests = new ();
    
    /// <summary>
    /// Caches all chests that are saved by DB guid. These chests are never destroyed so it's safe to save them.
    /// These contains chests that have been saved. (Has been to the map and items are somehow changed)
    /// </summary>
    private readonly Dictionary<Guid, ImmutableArray<RuntimeItem>> _guidChestCache = [];

    /// <summary>
    /// Caches all chests that are saved by DB guid. These chests are never destroyed so it's safe to save them.
    /// (Has been to the map and items are somehow changed)
    /// </summary>
    private readonly Dictionary<WorldEntityInfo, ImmutableArray<RuntimeItem>> _savedChestCache = [];
    
    /// <summary>
    /// Should the pets produce a chest with items they've found into the game, for testing purposes. We can
    /// customize the size to the amount of stacks each pet will take from the lake.
    /// </summary>
    public int PetsProduceChestSize = 8;

    /// <summary>
    /// The pets we've got in the game so far.
    /// </summary>
    [Serialize] private ImmutableArray<PetInformation> _pets = System.Runtime.InteropServices.ImmutableCollectionsMarshal.AsImmutableArray([
        new PetInformation(0),
        new PetInformation(1),
        new PetInformation(2),
        new PetInformation(3),
        new PetInformation(4),
        new PetInformation(5)
    ]);

    /// <summary>
    /// Items pending to move from the chest to the chest in your inventory right after you open the sellmart portal
    /// </summary>
    [Serialize] public readonly HashSet<Guid> PendingItemsToBuyFromSellmart = new();
    
    /// <summary>
    /// All items that are still unseen (from chests) by the user (so we can display the notification icon)
    /// </summary>
    [Serialize] private readonly HashSet<Guid> _itemsFound = new();
    
    /// <summary>
    /// All items that were added to sellmart.
    /// </summary>
    [Serialize] private readonly HashSet<Guid> _itemsEverSold = new();
     
    /// <summary>
    /// Contains information about the current level of Fiona.
    /// </summary>
    [Serialize] int _level = 1; 

    [JsonIgnore] private JourneyLogger _logger;

    [JsonIgnore] public WorldCustomPaletteComponent? QueueCustomPaletteForNextWorld;

    public RoadSaveData(int saveSlot, float saveVersion) : this(saveSlot, saveVersion, new RoadBlackboardTracker())
    {
    }

    [JsonConstructor]
    public RoadSaveData(int saveSlot, float saveVersion, BlackboardTracker blackboardTracker) : base(saveSlot, saveVersion, blackboardTracker)
    {
        // Starting stamina and health come from the library asset, so the field initializers for
        // these values are always overwritten here.
        RoadLibraryAsset library = Road.Services.LibraryServices.GetRoadLibrary();
        _maxStaminaBase = library.StartingStamina;
        _maxHealth = library.StartingHealth;
        // Both current and temporary stamina start full, at the library's base maximum. For
        // example, a StartingStamina of 6 gives Stamina 6 and TempStamina 6.
        Stamina = TempStamina = _maxStaminaBase;
    }

    public override void OnBeforeSave(string overridePath)
    {
        // Only a slot already listed among the saves gets its summary updated. A slot that isn't
        // listed returns early, so it skips both the rename and the logger serialization.
        Dictionary<int, SaveDataInfo> saves = Game.Data.GetAllSaves();
        if (!saves.TryGetValue(SaveSlot, out SaveDataInfo? info))
        {
            return;
        }

        // The save is renamed after the village before the summary is built, so a newly created
        // summary picks up the current name.
        ChangeSaveName(GameplayBlackboard.VillageName);

        // A summary of the base type is replaced by a road-specific one in the same slot, so the
        // day and clothes below always have somewhere to go.
        if (info is not RoadSaveDataInfo roadInfo)
        {
            roadInfo = new RoadSaveDataInfo(SaveVersion, SaveName);
            saves[SaveSlot] = roadInfo;
        }

        // The last day and clothes are copied on every save, so the slot list reflects the state
        // at the most recent save.
        roadInfo.LastDay = Time.Day;
        roadInfo.Clothes = (PlayerClothes)GameplayBlackboard.FionaClothes;

        // The logger is serialized last, after the summary has been updated. It receives the same
        // override path as the save.
        SerializeLoggerAsync(overridePath);
    }

    /// <summary>
    /// This returns true only the first time a recipe is seen, which lets callers react once.
    /// </summary>
    public bool SeeRecipe(Guid guid) => _recipesSaw.Add(guid);

    public bool SawRecipe(Guid guid) => _recipesSaw.Contains(guid);

    public bool MadeRecipe(Guid guid) => _recipesMade.Contains(guid);

    /// <summary>
    /// The tutorial is notified on every craft, not just the first one, while the recorded set only
    /// grows once per recipe.
    /// </summary>
    public void MakeRecipe(Guid guid)
    {
        Road.Services.TutorialServices.OnRecipeMade(guid);
        _recipesMade.Add(guid);
    }

    public bool HasBreakActivity(Guid guid) => _unlockedBreakActivities.Contains(guid);

    public ImmutableHashSet<Guid> GetAllUnlockedBreakActivities() => _unlockedBreakActivities.ToImmutableHashSet();

    /// <summary>
    /// This returns false for a duplicate, so the log line and the unlock happen only the first
    /// time a given activity is added.
    /// </summary>
    public bool UnlockBreakActivity(Guid guid)
    {
        if (_unlockedBreakActivities.Contains(guid))
        {
            return false;
        }

        // The name lookup tolerates a missing asset and logs "invalid", so an unknown guid still
        // gets unlocked.
        GameLogger.Log($"Activity '{Game.Data.TryGetAsset<BreakActivityAsset>(guid)?.FetchName() ?? "invalid"}' unlocked");
        _unlockedBreakActivities.Add(guid);
        return true;
    }

    public void TrackWorldPosition(Guid world, Point position)
    {
        _pendingLastPosition = (world, position);
    }

    /// <summary>
    /// The stored position is returned at most once, and only for the world it was tracked in. For
    /// any other world it returns null and keeps the stored value for later.
    /// </summary>
    public Point? ConsumeLastPosition(Guid world)
    {
        if (_pendingLastPosition?.World != world)
        {
            return null;
        }

        // Reading the position before clearing the field matters, because otherwise the caller
        // would always get null.
        Point? position = _pendingLastPosition?.Position;
        _pendingLastPosition = null;
        return position;
    }

    /// <summary>
    /// This reports the world of a pending position only. It returns null once ConsumeLastPosition
    /// has taken it.
    /// </summary>
    public Guid? GetLastWorld() => _pendingLastPosition?.World;

    /// <summary>
    /// A transition records both sides of the move. The exit is kept as the world and entrance
    /// left, and the entrance as the world and entrance arrived at.
    /// </summary>
    public void TrackWorldEntrance(Guid fromWorld, string fromEntranceId, Guid toWorld, string toEntranceId)
    {
        LastExit = (fromWorld, fromEntranceId);
        LastEntrance = (toWorld, toEntranceId);
        // Each world remembers only its latest entrance id. Entering the same world again
        // overwrites the previous id.
        _entranceIds[toWorld] = toEntranceId;
    }

    /// <summary>
    /// This overload sets only the entrance, so LastExit keeps whatever an earlier transition
    /// stored.
    /// </summary>
    public void TrackWorldEntrance(Guid world, string entranceId)
    {
        LastEntrance = (world, entranceId);
        _entranceIds[world] = entranceId;
    }

    public void TrackNextTeleporter(MapPlaces place)
    {
        _pendingTeleporter = place;
    }

    protected override void ClearAllWorlds()
    {
        base.ClearAllWorlds();
    }

    /// <summary>
    /// LastExit is left untouched here, so only entrance information is reset.
    /// </summary>
    public void ClearEntrances()
    {
        LastEntrance = null;
        _entranceIds.Clear();
    }

    public void AcquireMortgagePoints(int amount)
    {
        // There is no upper bound or overflow check, so callers are expected to pass non-negative
        // amounts.
        MortgagePoints += amount;
    }

    public void SpendMortgagePoints(int amount)
    {
        // Spending is clamped at zero rather than refused. For example, 5 points minus 8 leaves 0,
        // and no result is reported to the caller.
        MortgagePoints = Math.Max(0, MortgagePoints - amount);
    }

    public void AcquireGold(int amount)
    {
        GoldPoints += amount;
        // The gameplay value "TotalMoney" mirrors the current balance after each change, not a
        // running total of gold earned.
        Road.Services.SaveServices.SetGameplayValue("TotalMoney", GoldPoints);
    }

    public bool HasGold(int amount) => GoldPoints >= amount;

    /// <summary>
    /// A purchase either succeeds completely or changes nothing. With 10 gold, spending 12 returns
    /// false and keeps 10, while spending 10 leaves 0.
    /// </summary>
    public bool SpendGold(int amount)
    {
        if (GoldPoints < amount)
        {
            return false;
        }

        GoldPoints -= amount;
        // "TotalMoney" is updated only after a successful spend, so a failed purchase leaves the
        // gameplay value unchanged.
        Road.Services.SaveServices.SetGameplayValue("TotalMoney", GoldPoints);
        return true;
    }

    public void AcquireGems(int amount)
    {
        // Unlike gold, gem changes are not mirrored into any gameplay value.
        GemPoints += amount;
    }

    /// <summary>
    /// This follows the same all-or-nothing rule as SpendGold. The balance never goes negative, and
    /// an amount larger than the balance returns false.
    /// </summary>
    public bool SpendGem(int amount)
    {
        if (GemPoints < amount)
        {
            return false;
        }

        GemPoints -= amount;
        return true;
    }

    /// <summary>
    /// Per world, the instances to destroy when the world is loaded from this save.
    /// </summary>
    [Serialize] private readonly Dictionary<Guid, HashSet<Guid>> _entitiesOnWorldToDestroy = new();

    /// <summary>
    /// This returns false and a null set when the world has nothing scheduled for destruction.
    /// </summary>
    public bool TryGetEntitiesToDestroyOnSave(Guid worldGuid, [NotNullWhen(true)] out HashSet<Guid>? entities)
    {
        return _entitiesOnWorldToDestroy.TryGetValue(worldGuid, out entities);
    }
}
