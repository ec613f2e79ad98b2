/*
 * Holds the references to the game's interface art: sprite asset ids, Portrait entries, slice
 * layouts, localized strings and prefab ids, grouped into nested readonly structs. Most entries
 * start empty (Guid.Empty, new(), or an Empty collection), so an unset slot is an empty reference
 * rather than null, except where a struct field has no initializer. Two methods look values up
 * with a fallback: GetInputButtonArt falls back to DefaultInputButtonArt, and
 * MessagePromptStyle.Icon maps a MessageStyle to an icon, defaulting to Gift. EditorFolder, Icon
 * and EditorColor set how the asset is shown in the editor.
 */
using Bang;
using Bang.Entities;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Core;
using Road.Core.Ui;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Assets
{
    /// <summary>
    /// A GameAsset made almost entirely of data fields; apart from the editor overrides, its only
    /// behaviour is the two lookup methods. Fields marked readonly can't be reassigned by game code
    /// after construction, while the others can be replaced wholesale at runtime.
    /// </summary>
    public class UiSkinAsset : GameAsset
    {
        /// <summary>
        /// Three separate menu styles, each built with its own new() so they start as independent
        /// values.
        /// </summary>
        [Folder]
        public DrawMenuStyle BasicMenuStyle = new();

        [Folder]
        public DrawMenuStyle MainMenuStyle = new();

        [Folder]
        public DrawMenuStyle BindingsMenuStyle = new();

        /// <summary>
        /// Each GameAssetId(typeof(SpriteAsset)) Guid names a sprite asset by id; Guid.Empty means
        /// no sprite is chosen, so code reading these should expect an empty id.
        /// </summary>
        [GameAssetId(typeof(SpriteAsset))]
        public Guid MainHandBg = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public Guid InteractButton = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public Guid InteractBg = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public Guid Directional = Guid.Empty;

        /// <summary>
        /// Readonly, so the Barn group can't be swapped for another BarnResources; its Pets map
        /// starts empty.
        /// </summary>
        [Folder]
        public readonly BarnResources Barn = new();

        [GameAssetId(typeof(SpriteAsset))]
        public Guid LevelUpWings = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public Guid LevelUpWarning = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public Guid CurrentLevelHodler = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public Guid StaminaHolder = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public Guid StaminaAlert = Guid.Empty;

        /// <summary>
        /// Not readonly, unlike many Portrait fields below, so it can be reassigned on the asset.
        /// </summary>
        public Portrait UnknownItemIcon = new();

        [GameAssetId(typeof(SpriteAsset))]
        public Guid HeartsHolder = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public Guid HeartHpSprite = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public Guid SkullHpSprite = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public Guid StaminaDropIcon = Guid.Empty;

        /// <summary>
        /// Points at a PrefabAsset rather than a sprite, and passes an extra false argument to the
        /// attribute that none of the sprite ids use.
        /// </summary>
        [GameAssetId(typeof(PrefabAsset), false)]
        public readonly Guid HeartPrefab = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public readonly Guid GoldContainer = Guid.Empty;

        /// <summary>
        /// A pair of sprites for the player's health bar, one for the normal bar and one named
        /// Faded.
        /// </summary>
        [GameAssetId(typeof(SpriteAsset))]
        public readonly Guid PlayerHpBar = Guid.Empty;
        [GameAssetId(typeof(SpriteAsset))]
        public readonly Guid PlayerHpBarFaded = Guid.Empty;

        /// <summary>
        /// Not readonly, so the whole MessageBoxesFolder value can be replaced; its own fields stay
        /// readonly because the struct is.
        /// </summary>
        [Folder]
        public MessageBoxesFolder MessageBoxes = new();

        [Folder]
        public VirtualKeyboardFolder VirtualKeyboard = new();

        /// <summary>
        /// Readonly struct field: reading Hud.TimeTrackerHud gives a copy of the nested struct, and
        /// neither level can be reassigned.
        /// </summary>
        [Folder]
        public readonly HudFolder Hud = new();

        [Folder]
        public readonly DialogueResources Dialogue = new();
        /// <summary>
        /// Declared without the Folder attribute that the Dialogue group above it carries.
        /// </summary>
        public readonly Portrait DefaultTextBox = new();

        [GameAssetId(typeof(SpriteAsset))]
        public readonly Guid DialogDone = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public readonly Guid DialogueNameplate = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public readonly Guid FloatingBalloon = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public readonly Guid SwordBalloon = Guid.Empty;

        /// <summary>
        /// Three rounded-rectangle sprites of increasing size, each a separate id.
        /// </summary>
        [GameAssetId(typeof(SpriteAsset))]
        public Guid MinRounded = Guid.Empty;
        [GameAssetId(typeof(SpriteAsset))]
        public Guid RectRoundedSmall = Guid.Empty;
        [GameAssetId(typeof(SpriteAsset))]
        public Guid RectRoundedMedium = Guid.Empty;

        /// <summary>
        /// Box groups the boxes' sprite ids; the field is mutable but every id inside is readonly.
        /// </summary>
        [Folder] public BoxesFolder Box = new();

        /// <summary>
        /// ButtonStyles holds nine ButtonStyle values for plain, faded and selectable buttons and
        /// their selected or focused states.
        /// </summary>
        [Folder]
        public readonly ButtonStylesFolder ButtonStyles = new();

        [GameAssetId(typeof(SpriteAsset))]
        public readonly Guid SimpleArrow = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public readonly Guid BoxSimpleArrow = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public readonly Guid Paper = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public readonly Guid PaperSelected = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public readonly Guid NotePaper = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public readonly Guid Button = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public readonly Guid TabSimple = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public readonly Guid BarSimple = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public readonly Guid ScrollZigZag = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public readonly Guid ScrollHorizontal = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public readonly Guid ScrollHorizontalTitle = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public readonly Guid ScrollBorder = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public readonly Guid ScrollArrow = Guid.Empty;

        /// <summary>
        /// Mutable Portrait for the title art, built with new().
        /// </summary>
        public Portrait GameTitle = new();

        [GameAssetId(typeof(SpriteAsset))]
        public Guid PauseMenuBg = Guid.Empty;
        [GameAssetId(typeof(SpriteAsset))]
        public Guid PauseMenuTitleBg = Guid.Empty;
        [GameAssetId(typeof(SpriteAsset))]
        public Guid ArrowUp = Guid.Empty;
        [GameAssetId(typeof(SpriteAsset))]
        public Guid ArrowDown = Guid.Empty;
        [GameAssetId(typeof(SpriteAsset))]
        public Guid ArrowRight = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public Guid ItemNotification = Guid.Empty;

        public Portrait NpcNotification = new();
        public Portrait HandIcon = new();

        /// <summary>
        /// Starts at ThreeSliceInfo.Empty, so nothing is laid out as a three-slice until a value is
        /// set.
        /// </summary>
        [Folder]
        public ThreeSliceInfo MenuSelector = ThreeSliceInfo.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public Guid HandCursor = Guid.Empty;
        [GameAssetId(typeof(SpriteAsset))]
        public Guid HandCursorDown = Guid.Empty;


        [GameAssetId(typeof(SpriteAsset))]
        public Guid EquipItemBg = Guid.Empty;

        [GameAssetId(typeof(SpriteAsset))]
        public Guid EquipItemArrow = Guid.Empty;

        /// <summary>
        /// Starts at NineSliceInfo.Empty, the nine-slice counterpart of MenuSelector above.
        /// </summary>
        [Folder]
        public NineSliceInfo ItemBox = NineSliceInfo.Empty;

        /// <summary>
        /// Declared without the Folder attribute that most grouped structs in this asset carry.
        /// </summary>
        public readonly FishingFolder Fishing = new();

        [GameAssetId(typeof(SpriteAsset))]
        public readonly Guid HarvestProgressBar = Guid.Empty;
        [GameAssetId(typeof(SpriteAsset))]
        public readonly Guid TinyArow = Guid.Empty;

        [Folder]
        public readonly IconsFolder Icons = new();

        [Folder]
        public readonly NpcBaloonsFolder NpcBaloons = new();

        /// <summary>
        /// Starts as an empty immutable map; the indexer throws KeyNotFoundException for a JobKind
        /// with no entry, so lookups that may miss need TryGetValue.
        /// </summary>
        [Folder]
        public readonly ImmutableDictionary<JobKind, Portrait> JobIcons = ImmutableDictionary<JobKind, Portrait>.Empty;

        /// <summary>
        /// Keyed by PlayerClothes like ClothesIcons below; the two maps are separate and can hold
        /// different portraits for the same key.
        /// </summary>
        [Folder]
        public readonly ImmutableDictionary<PlayerClothes, Portrait> PlayerMenuPortraits = ImmutableDictionary<PlayerClothes, Portrait>.Empty;

        public readonly Portrait DefaultInventory = new();
        public readonly Portrait DefaultChest = new();
        public readonly Portrait EquipmentRing = new();
        public readonly Portrait PriceTag = new();

        /// <summary>
        /// The only mutable Dictionary here and the backing store for GetInputButtonArt; explicitly
        /// marked Serialize alongside Folder. Readonly fixes the reference, not the contents, so
        /// entries can still be added or removed.
        /// </summary>
        [Serialize, Folder]
        public readonly Dictionary<InputImageStyle, Portrait> _inputButtonsArt = new();

        /// <summary>
        /// The fallback GetInputButtonArt returns for any InputImageStyle missing from
        /// _inputButtonsArt.
        /// </summary>
        public readonly Portrait DefaultInputButtonArt = new();

        public Portrait Comma = new();

        [Folder]
        public readonly ComputerUiSkin ComputerUiSkin = new();

        [Folder]
        public readonly MapUiSkin MapUi = new();

        [Folder]
        public readonly ResourceStrings UiStrings = new();

        [Folder]
        public readonly DialoguePortraits Dialogues = new();

        [Folder]
        public readonly Soulbound SoulboundUi = new();

        [Folder]
        public readonly ShopUiIcons ShopUi = new();

        [Folder]
        public readonly NpcUiMenu NpcMenuUi = new();

        [Folder]
        public readonly MessagePromptStyle MessagePrompt = new();

        [Folder]
        public readonly DialogueUiIcons DialogueIcons = new();

        [Folder]
        public readonly MainMenuIcons MainMenu = new();

        /// <summary>
        /// Empty immutable map by default; a missing PlayerClothes key throws on the indexer.
        /// </summary>
        [Folder]
        public readonly ImmutableDictionary<PlayerClothes, Portrait> ClothesIcons = ImmutableDictionary<PlayerClothes, Portrait>.Empty;

        /// <summary>
        /// Mutable FullScreenCalendar group; its SeasonHeader array starts empty, not default.
        /// </summary>
        public FullScreenCalendar Calendar = new();

        /// <summary>
        /// Editor folder label built from the same glyph as Icon followed by the text Ui.
        /// </summary>
        public override string EditorFolder => "#\uF566Ui";

        /// <summary>
        /// Same escaped character as the one in EditorFolder, so the asset's icon and its folder
        /// label match.
        /// </summary>
        public override char Icon => '\uF566';

        /// <summary>
        /// RGBA components in 0 to 1: full red, 0.8 green, 0.25 blue, and alpha 1 for a fully
        /// opaque tint.
        /// </summary>
        public override System.Numerics.Vector4 EditorColor => new Vector4(1.00f, 0.8f, 0.25f, 1.00f);
        /// <summary>
        /// Returns the art for an input image style, using DefaultInputButtonArt when the style has
        /// no entry.
        /// </summary>
        public Portrait GetInputButtonArt(InputImageStyle imageStyle)
        {
            // TryGetValue does a single lookup and never throws on a missing key, unlike the
            // indexer.
            if (_inputButtonsArt.TryGetValue(imageStyle, out Portrait art))
            {
                return art;
            }

            // Reached when the map lacks the style, including when it is empty; with only one
            // style stored, every other style returns this default.
            return DefaultInputButtonArt;
        }

        /// <summary>
        /// Readonly struct, so every field must be readonly; values come only from the initializers
        /// or from whatever assigns the whole struct.
        /// </summary>
        public readonly struct MessageBoxesFolder
        {
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid AdvanceTimeBg = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid AdvanceTimeBottom = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid OrnamentCloud = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid ChoicesChoice = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid ChoicesQuestion = Guid.Empty;

            [GameAssetId(typeof(PrefabAsset))]
            public readonly Guid AdvanceTimePrefab = Guid.Empty;

            public readonly Portrait RomanceOption = new();
            public readonly Portrait NonRomanceOption = new();

            /// <summary>
            /// An empty explicit constructor is needed for a struct with field initializers, and
            /// new() runs those initializers; default(MessageBoxesFolder) skips them.
            /// </summary>
            public MessageBoxesFolder()
            {
            }
        }

        /// <summary>
        /// Five sprite ids for an on-screen keyboard: the base and four key shapes.
        /// </summary>
        public readonly struct VirtualKeyboardFolder
        {
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Base = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid KeySingle = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid KeyBackspace = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid KeySubmit = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid KeySpace = Guid.Empty;

            public VirtualKeyboardFolder()
            {
            }
        }

        /// <summary>
        /// Groups HUD sprites and portraits, with the time tracker nested as its own struct.
        /// </summary>
        public readonly struct HudFolder
        {
            /// <summary>
            /// Placed before the fields, but it plays the same role as the other empty
            /// constructors: it lets the field initializers compile and run on new().
            /// </summary>
            public HudFolder() { }

            /// <summary>
            /// Built with new(), so the nested constructor runs and its CalendarDay is set with
            /// new() rather than left at default.
            /// </summary>
            public readonly TimeTrackerHudFolder TimeTrackerHud = new();

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid ProgressBar = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid SkillsHolder = Guid.Empty;

            public readonly Portrait ItemBg = new();

            public readonly Portrait ItemSelector = new();

            public readonly Portrait NoItem = new();

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid BuffBg = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid BuffBgFaded = Guid.Empty;

            public readonly Portrait StaminaHeal = new();

            /// <summary>
            /// The Folder attribute sits on the type here, while elsewhere it usually sits on the
            /// field that uses the type.
            /// </summary>
            [Folder]
            public readonly struct TimeTrackerHudFolder
            {
                public TimeTrackerHudFolder() { }

                [GameAssetId(typeof(SpriteAsset))]
                public readonly Guid Bg = Guid.Empty;

                [GameAssetId(typeof(SpriteAsset))]
                public readonly Guid Sun = Guid.Empty;

                [GameAssetId(typeof(SpriteAsset))]
                public readonly Guid Moon = Guid.Empty;

                [GameAssetId(typeof(SpriteAsset))]
                public readonly Guid Eye = Guid.Empty;

                [GameAssetId(typeof(SpriteAsset))]
                public readonly Guid Clock = Guid.Empty;
                [GameAssetId(typeof(SpriteAsset))]
                public readonly Guid ClockFilled = Guid.Empty;

                [GameAssetId(typeof(SpriteAsset))]
                public readonly Guid Items = Guid.Empty;

                public readonly Portrait CalendarPaper = new();

                public readonly Portrait CalendarDayOfTheWeek = new();

                public readonly Portrait SelectorCurrentDay = new();

                public readonly Portrait SelectoDayPast = new();
                public readonly Portrait SelectoDayEvent = new();
                /// <summary>
                /// An AssetRef to a sprite, unlike the Guid ids around it; new() gives the
                /// AssetRef's parameterless value.
                /// </summary>
                public readonly AssetRef<SpriteAsset> CalendarDay= new();
            }
        }


        /// <summary>
        /// Nineteen box sprite ids, all Guid.Empty until assigned.
        /// </summary>
        public readonly struct BoxesFolder
        {
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Simple = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Ornate = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Selectable = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Reward = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Item = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Label = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Plaque = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid PlaqueHollow = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid GiveItem = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Digital = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid DigitalError = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid FadedPaper = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid CrossComputer = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Money = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid ComputerWindow = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid RibbonSimple = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid RibbonSimpleEdge = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid PinBaloon = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Eroded = Guid.Empty;

            public BoxesFolder()
            {
            }
        }

        /// <summary>
        /// All nine styles start from ButtonStyle's new(), so no state differs from another until
        /// edited.
        /// </summary>
        public readonly struct ButtonStylesFolder
        {
            public readonly ButtonStyle Simple = new();

            public readonly ButtonStyle SimpleSelected = new();

            public readonly ButtonStyle Faded = new();

            public readonly ButtonStyle FadedSelected = new();

            public readonly ButtonStyle Selectable = new();

            public readonly ButtonStyle SelectableFocus = new();

            public readonly ButtonStyle SelectableSelected = new();
            public readonly ButtonStyle SelectableFaded = new();

            public readonly ButtonStyle SelectorFadedSelected = new();

            public ButtonStylesFolder()
            {
            }
        }

        /// <summary>
        /// Fishing screen sprites; ArrowUp and ArrowDown here are separate from the class-level
        /// ArrowUp and ArrowDown.
        /// </summary>
        public readonly struct FishingFolder
        {
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Bg = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid RodSelector = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Fish = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid FishingPole = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid FishDistance = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid ArrowUp = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid ArrowDown = Guid.Empty;

            public FishingFolder()
            {
            }
        }

        /// <summary>
        /// Large flat set of Portrait icons, each built with new(); unassigned entries keep that
        /// value rather than being null.
        /// </summary>
        public readonly struct IconsFolder
        {
            public IconsFolder() { }

            /// <summary>
            /// Tooltip text attached to this field, describing it as the cutscene-skip icon.
            /// </summary>
            [Tooltip("Icon for skipping cutscenes")]
            public readonly Portrait SkipIcon = new();
            public readonly Portrait Lock = new();
            public readonly Portrait Heart = new();
            public readonly Portrait HeartEmpty = new();
            public readonly Portrait GiftIcon = new();
            public readonly Portrait GiftEmpty = new();
            public readonly Portrait GiveItemSmall = new();
            public readonly Portrait GiveItemSpecialSmall = new();
            public readonly Portrait LevelUpIcon = new();
            public readonly Portrait InfoQuestIcon = new();
            public readonly Portrait CompleteQuestIcon = new();
            public readonly Portrait ExitIcon = new();
            public readonly Portrait CancelIcon = new();
            public readonly Portrait BackIcon = new();
            public readonly Portrait HoldIcon = new();
            public readonly Portrait PetIcon = new();
            public readonly Portrait WoolIcon = new();
            public readonly Portrait CrossedOutIcon = new();

            public readonly Portrait TimeDuration = new();
            public readonly Portrait TimeSmall = new();
            public readonly Portrait TimeReady = new();

            public readonly Portrait GiveItem = new();
            public readonly Portrait Stamina = new();
            public readonly Portrait Health = new();
            public readonly Portrait Money = new();
            public readonly Portrait MontgomeryPoints = new();
            public readonly Portrait InventorySpace = new();
            public readonly Portrait NewItemIcon = new();
            public readonly Portrait NewTab = new();
            public readonly Portrait NewRecipeIcon = new();
            public readonly Portrait Island = new();
            public readonly Portrait City = new();
            public readonly Portrait Neverway = new();
            public readonly Portrait Thaumerian = new();
            public readonly Portrait Ykros = new();
            public readonly Portrait Cross = new();

            public readonly Portrait EmptyPoint = new();
            public readonly Portrait FullPoint = new();
            public readonly Portrait EmptyPointHeart = new();
            public readonly Portrait FullPointHeart = new();
            public readonly Portrait DividerLocked = new();
            public readonly Portrait DividerUnlocked = new();
            public readonly Portrait DividerComplete = new();
            public readonly Portrait DividerBroken = new();
            public readonly Portrait UpsetBar = new();
            public readonly Portrait SadBar = new();
            public readonly Portrait Checked = new();

            public readonly Portrait Objective = new();
            public readonly Portrait Backpack = new();

            public readonly Portrait RenewSmall = new();

            public readonly Portrait Wound = new();

            public readonly Portrait SaveIcon = new();
            public readonly Portrait AuroraSeal = new();
            public readonly Portrait AuroraSealLocked = new();
            public readonly Portrait EquipmentNone = new();

            public readonly Portrait MoneyPoints = new();
            public readonly Portrait MortgagePoints = new();
            public readonly Portrait ExperiencePoints = new();

            public readonly Portrait BadQualitySticker = new();
            public readonly Portrait GoodQualitySticker = new();

            public readonly Portrait LockedItemIcon = new();
            public readonly Portrait QuestionItemIcon = new();
            public readonly Portrait StarItemIcon = new();

            public readonly Portrait PinRemove = new();
            public readonly Portrait PinnedTodo = new();


            public readonly Portrait PinUp = new();

            public readonly Portrait UnknownNpc = new();

            public readonly Portrait Poison = new();
            public readonly Portrait Sleep = new();

            public readonly Portrait MoneyInventoryIcon = new();

            public readonly Portrait Star = new();
            public readonly Portrait StarChecked = new();

            public readonly Portrait Timer = new();
        }

        /// <summary>
        /// Three balloon portraits, each built with new().
        /// </summary>
        public readonly struct NpcBaloonsFolder
        {
            public NpcBaloonsFolder() { }

            public readonly Portrait Exclamation = new();
            public readonly Portrait Confused = new();
            public readonly Portrait Angry = new();
        }

        /// <summary>
        /// Each map is keyed by PlayerClothesStatus, giving one portrait per status for each layer
        /// name.
        /// </summary>
        public readonly struct BigPortraitFolder
        {
            public BigPortraitFolder() { }

            /// <summary>
            /// Field initializers run only when the struct is built with new(); the BigPortrait
            /// field further down has no initializer, so while it holds its default value these
            /// maps are null, not empty.
            /// </summary>
            public readonly ImmutableDictionary<PlayerClothesStatus, Portrait> Base = ImmutableDictionary<PlayerClothesStatus, Portrait>.Empty;
            public readonly ImmutableDictionary<PlayerClothesStatus, Portrait> Bandaid = ImmutableDictionary<PlayerClothesStatus, Portrait>.Empty;
            public readonly ImmutableDictionary<PlayerClothesStatus, Portrait> BackpackSmall = ImmutableDictionary<PlayerClothesStatus, Portrait>.Empty;
            public readonly ImmutableDictionary<PlayerClothesStatus, Portrait> BackpackVelora = ImmutableDictionary<PlayerClothesStatus, Portrait>.Empty;
            public readonly ImmutableDictionary<PlayerClothesStatus, Portrait> NoWeapon = ImmutableDictionary<PlayerClothesStatus, Portrait>.Empty;
            public readonly ImmutableDictionary<PlayerClothesStatus, Portrait> SwordBroken = ImmutableDictionary<PlayerClothesStatus, Portrait>.Empty;
            public readonly ImmutableDictionary<PlayerClothesStatus, Portrait> Sword = ImmutableDictionary<PlayerClothesStatus, Portrait>.Empty;
            public readonly ImmutableDictionary<PlayerClothesStatus, Portrait> Stick = ImmutableDictionary<PlayerClothesStatus, Portrait>.Empty;
            public readonly ImmutableDictionary<PlayerClothesStatus, Portrait> Blood = ImmutableDictionary<PlayerClothesStatus, Portrait>.Empty;
            public readonly Portrait Virtual = new();
            public readonly Portrait Elevator = new();
        }

        /// <summary>
        /// LocalizedString values for timing and availability messages, each starting from new().
        /// </summary>
        public readonly struct ResourceStrings
        {
            public ResourceStrings() { }

            public readonly LocalizedString TextOnTooSoon = new();
            public readonly LocalizedString TextOnTooLate = new();
            public readonly LocalizedString TextOnCursed = new();
            public readonly LocalizedString TextUnavailable = new();
        }

        /// <summary>
        /// Four portraits used as dialogue markers, each built with new().
        /// </summary>
        public readonly struct DialoguePortraits
        {
            public DialoguePortraits() { }

            public readonly Portrait Empty = new();
            public readonly Portrait Quest = new();
            public readonly Portrait Dots = new();
            public readonly Portrait Pet = new();
        }

        /// <summary>
        /// Five sprite ids plus one prefab id, GameplayEffect, which is typed to PrefabAsset.
        /// </summary>
        public readonly struct Soulbound
        {
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Background = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid SmallBox = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid TitleBox = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Title = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Icon = Guid.Empty;
            [GameAssetId(typeof(PrefabAsset))]
            public readonly Guid GameplayEffect = Guid.Empty;

            public Soulbound()
            {
            }
        }

        /// <summary>
        /// Three sprite ids; the constructor comes first, which has no effect on initialization
        /// order.
        /// </summary>
        public readonly struct ShopUiIcons
        {
            public ShopUiIcons() { }

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid InfoIcon = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid ReturnItems = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid PriceTagGridVertical = Guid.Empty;
        }

        /// <summary>
        /// Four sprite ids for the NPC choice menu.
        /// </summary>
        public readonly struct NpcUiMenu
        {
            public NpcUiMenu() { }

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Choices = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid ChoicesArrow = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid ChoicesTitle = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Hearts = Guid.Empty;
        }

        /// <summary>
        /// Holds six icon portraits and picks one per MessageStyle through Icon.
        /// </summary>
        public readonly struct MessagePromptStyle
        {
            public MessagePromptStyle() { }

            public readonly Portrait Book = new();
            public readonly Portrait Gift = new();
            public readonly Portrait PrintIcon = new();
            public readonly Portrait Calendar = new();
            public readonly Portrait Map = new();
            public readonly Portrait Money = new();

            /// <summary>
            /// Maps a MessageStyle to its icon; no case returns Book's counterpart for gifts
            /// explicitly, because Gift is the fallback.
            /// </summary>
            public Portrait Icon(MessageStyle style)
            {
                // Five styles get their matching icon; any other value, including a MessageStyle
                // added later without a case, yields Gift. Example: MessageStyle.Map returns Map
                // and MessageStyle.Printed returns PrintIcon.
                Portrait iconInstance = style switch
                {
                    MessageStyle.Printed => PrintIcon,
                    MessageStyle.Book => Book,
                    MessageStyle.Calendar => Calendar,
                    MessageStyle.Map => Map,
                    MessageStyle.Money => Money,
                    _ => Gift
                };
                // Returns the selected Portrait by value; it is a field of a readonly struct, so
                // the caller can't change the stored icon through it.
                return iconInstance;
            }
        }

        /// <summary>
        /// Initialized with default rather than new(), so these hold Portrait's default value
        /// without calling its constructor.
        /// </summary>
        public readonly struct DialogueUiIcons
        {
            public DialogueUiIcons() { }

            public readonly Portrait Trickster = default;
            public readonly Portrait Charm = default;
            public readonly Portrait Heart = default;
        }

        /// <summary>
        /// Also initialized with default; HandCursor here is separate from the class-level
        /// HandCursor sprite id.
        /// </summary>
        public readonly struct MainMenuIcons
        {
            public MainMenuIcons() { }

            public readonly Portrait Empty = default;
            public readonly Portrait Back = default;
            public readonly Portrait BackOptions = default;
            public readonly Portrait HandCursor = default;
        }

        /// <summary>
        /// Calendar screen art: two sprite ids, two portraits and a list of season headers.
        /// </summary>
        public readonly struct FullScreenCalendar
        {
            public FullScreenCalendar() { }

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Base = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Interior = Guid.Empty;

            public readonly Portrait SmallIcon = new();

            public readonly Portrait Today = new();

            /// <summary>
            /// ImmutableArray.Empty rather than default: Length is 0 and iteration is valid, while
            /// a default ImmutableArray throws on both; indexing any position still throws.
            /// </summary>
            public readonly ImmutableArray<Portrait> SeasonHeader = ImmutableArray<Portrait>.Empty;
        }

        /// <summary>
        /// Two portraits per pet, stored as values in BarnResources.Pets.
        /// </summary>
        public readonly struct PetUiResource
        {
            public PetUiResource() { }

            public readonly Portrait Bg = new();
            public readonly Portrait IdlePreview = new();
        }

        /// <summary>
        /// Empty is a standalone portrait, and Pets maps each PetKind to its PetUiResource.
        /// </summary>
        public readonly struct BarnResources
        {
            public BarnResources() { }

            public readonly Portrait Empty = new();

            /// <summary>
            /// Starts empty; a PetKind with no entry throws on the indexer, so TryGetValue is the
            /// non-throwing way to check.
            /// </summary>
            public readonly ImmutableDictionary<PetKind, PetUiResource> Pets = ImmutableDictionary<PetKind, PetUiResource>.Empty;
        }

        /// <summary>
        /// One portrait, VirtualTextBox, grouped under the class field Dialogue.
        /// </summary>
        public readonly struct DialogueResources
        {
            public DialogueResources() { }

            public readonly Portrait VirtualTextBox = new();
        }
        /// <summary>
        /// Has no constructor and no initializers, so new() and default give the same value, with
        /// every CalendarEvent at its default.
        /// </summary>
        public readonly struct CalendarEvents
        {
            public readonly CalendarEvent MortgageDue;

            public readonly CalendarEvent MortgageMissed;

            public readonly CalendarEvent MortgagePaid;

            public readonly CalendarEvent Death;

            public readonly CalendarEvent NoEvent;

            public readonly CalendarEvent Birthday;
        }

        /// <summary>
        /// Sprite ids for an end-of-day screen; held by the class field EndofDaySummary, which has
        /// no initializer.
        /// </summary>
        public readonly struct EndOfDaySummary
        {
            public EndOfDaySummary() { }

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Calendar = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Mark = Guid.Empty;
            /// <summary>
            /// No initializer, but a default Guid equals Guid.Empty, so it starts with the same
            /// value as its neighbours.
            /// </summary>
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Scratch;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Death = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Mortgage = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid MortgageFail = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid MortgageSuccess = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid ExperiencePaper = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid PrinterPaper = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid PrinterBase = Guid.Empty;
        }

        /// <summary>
        /// A single prefab id for a balloon.
        /// </summary>
        public readonly struct FangSpeaking
        {
            public FangSpeaking() { }

            [GameAssetId(typeof(PrefabAsset))]
            public readonly Guid BalloonUi = Guid.Empty;
        }

        /// <summary>
        /// Three sprite ids written as System.Guid, the same type as Guid in the other structs.
        /// </summary>
        public readonly struct ItemFoundFanfareFolder
        {
            public ItemFoundFanfareFolder() { }

            [GameAssetId(typeof(SpriteAsset))]
            public readonly System.Guid Title = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly System.Guid Container = Guid.Empty;
            [GameAssetId(typeof(SpriteAsset))]
            public readonly System.Guid ItemHolder = Guid.Empty;
        }

        /// <summary>
        /// Two sprite ids; the Folder attribute is on the type, as with TimeTrackerHudFolder.
        /// </summary>
        [Folder]
        public readonly struct LevelUpFanfareFolder
        {
            public LevelUpFanfareFolder() { }

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Title = Guid.Empty;

            [GameAssetId(typeof(SpriteAsset))]
            public readonly Guid Wings = Guid.Empty;
        }

        /// <summary>
        /// Readonly and without an initializer, so it stays the default struct and the
        /// constructor's initializers never run; since its only field is a Guid, that default
        /// equals Guid.Empty anyway.
        /// </summary>
        [Folder]
        public readonly FangSpeaking Fang;

        [Folder]
        public readonly ItemFoundFanfareFolder ItemFoundFanfare;

        /// <summary>
        /// Mutable and without an initializer; the default value has both ids at Guid.Empty, the
        /// same as new() would give.
        /// </summary>
        [Folder]
        public LevelUpFanfareFolder LevelUpFanfare;

        [Folder]
        public EndOfDaySummary EndofDaySummary;

        /// <summary>
        /// Float with no initializer, so it is 0 unless set; code dividing by it has to account for
        /// zero.
        /// </summary>
        public float PixelsPerHeart;

        /// <summary>
        /// Readonly with no initializer, so it holds Portrait's default value rather than a new()
        /// instance.
        /// </summary>
        public readonly Portrait FolderArrow;

        /// <summary>
        /// AssetRef fields without initializers hold the type's default value; only the first two
        /// are mutable.
        /// </summary>
        public AssetRef<SpriteAsset> InteractionBox;
        public AssetRef<SpriteAsset> InteractionArrow;
        public readonly AssetRef<SpriteAsset> Timer;
        public readonly AssetRef<SpriteAsset> NotAllowed;
        public readonly AssetRef<SpriteAsset> TooTired;
        public readonly AssetRef<SpriteAsset> NoSeeds;
        public readonly AssetRef<SpriteAsset> InventoryFull;
        public readonly AssetRef<SpriteAsset> ShovelIcon;

        /// <summary>
        /// Mutable sprite id that starts empty, like the other Guid fields.
        /// </summary>
        [GameAssetId(typeof(SpriteAsset))]
        public Guid EmptyPortrait = Guid.Empty;

        /// <summary>
        /// No initializer, so BigPortraitFolder's constructor does not run and every
        /// ImmutableDictionary inside is null while the field keeps its default value; reading
        /// those maps then throws NullReferenceException.
        /// </summary>
        [Folder]
        public readonly BigPortraitFolder BigPortrait;

        [GameAssetId(typeof(SpriteAsset))]
        public readonly Guid FeedbackOnRelationship = Guid.Empty;
        /// <summary>
        /// Readonly AssetRef to a prefab, left at its default value.
        /// </summary>
        public readonly AssetRef<PrefabAsset> HeartReaction;
        /// <summary>
        /// Default CalendarEvents value with each CalendarEvent at its default, matching what new()
        /// would produce for this struct.
        /// </summary>
        public readonly CalendarEvents CalendarData;
    }
}
