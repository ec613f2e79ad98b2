/*
 * Holds the game-wide library of tunable values and references to other assets (worlds, prefabs,
 * items, buffs, sprites, trackers), grouped into nested readonly structs that the editor shows as
 * folders. Most members are plain data read elsewhere; the few with logic derive lookups from that
 * data. Three views are computed lazily and kept in private fields: the time-sorted palette keys
 * used by GetClosestPaletteAtTime, the NPC-to-position map behind GetNpcPriority, and the
 * speaker-to-NPC map built by loading each NPC profile. OnModified clears the palette cache so a
 * later read re-sorts DayTimePalettes. Small helpers on nested structs check a sword reaction's
 * world filter, look up a slot price and pick a singular or plural word.
 */
using Bang.Entities;
using System.Collections.Generic;
using System.Collections.Immutable;
using System;
using System.Linq;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Assets.Sounds;
using Murder.Attributes;
using Murder.Assets.Localization;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Services;
using Murder.Utilities;
using Murder.Core.Sounds;
using Road.Components;
using Road.Services;
using Road.Core;
using Road.Components.Effects;
using Road.Components.Objects;
using Murder.Utilities.Attributes;
using Road.Assets.Inventory;
using Bang;

namespace Road.Assets
{
    /// <summary>
    /// Deriving from GameAsset gives this class the OnModified hook and the editor overrides near
    /// the end (folder, icon, color); everything else is data or lookups derived from it.
    /// </summary>
    public class RoadLibraryAsset : GameAsset
    {
        /// <summary>
        /// Guid fields tagged GameAssetId carry the asset type they must point to; Guid.Empty is
        /// the value left when no asset has been chosen.
        /// </summary>
        [GameAssetId<ScheduleTrackerAsset>]
        public readonly Guid NpcTracker = Guid.Empty;

        /// <summary>
        /// Portraits stored inline rather than as asset ids, used as defaults for items on the
        /// floor and in the inventory.
        /// </summary>
        public Portrait DefaultItemFloorSprite;
        public Portrait DefaultItemInventoryIcon;
        public AssetRef<TilesetAsset> BlueprintGridTileset;

        [GameAssetId<QuestTrackerAsset>]
        public readonly Guid QuestTracker = Guid.Empty;

        [GameAssetId<BuffsTrackerAsset>]
        public readonly Guid BuffsTracker = Guid.Empty;

        [GameAssetId<CropsTrackerAsset>]
        public readonly Guid CropsTracker = Guid.Empty;

        [GameAssetId<GiftTrackerAsset>]
        public readonly Guid GiftTracker = Guid.Empty;

        /// <summary>
        /// AssetRef fields reference assets by type instead of a bare Guid, so they need no
        /// GameAssetId attribute to name the asset type.
        /// </summary>
        public readonly AssetRef<PrefabAsset> SaveDisplay;

        /// <summary>
        /// Speaker data is stored as whole components inside this asset rather than as references
        /// to separate assets.
        /// </summary>
        public readonly SpeakerComponent PlayerSpeaker;
        public readonly SpeakerComponent SwordSpeaker;
        public readonly SpeakerComponent AuroraSpeaker;

        /// <summary>
        /// Paired with PlayerSpeaker above; SwordSpeakerEvents below pairs with SwordSpeaker in the
        /// same way.
        /// </summary>
        public readonly AssetRef<SpeakerEventsAsset>
            PlayerSpeakerEvents;

        public readonly AssetRef<SpeakerEventsAsset> SwordSpeakerEvents;

        [GameAssetId(typeof(ParticleSystemAsset))]
        public readonly AssetRef<ParticleSystemAsset> OnBuildParticle;

        /// <summary>
        /// Particles shown over a blueprint once it is built; the first one is used.
        /// </summary>
        public readonly ImmutableArray<AssetRef<ParticleSystemAsset>> BuildParticles = ImmutableArray<AssetRef<ParticleSystemAsset>>.Empty;

        /// <summary>
        /// Resolved from Game.Data through the UiSoundDatabase id on every read and never stored
        /// here; JsonIgnore keeps this computed value out of the serialized asset.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public UiSoundDatabaseAsset Sounds => Game.Data.GetAsset<UiSoundDatabaseAsset>(UiSoundDatabase);

        /// <summary>
        /// FolderAttribute groups the nested struct's fields under one folder in the editor, as on
        /// the other nested structs below.
        /// </summary>
        [FolderAttribute]
        public readonly SwordProperties SwordSettings = new();

        /// <summary>
        /// Both dash values default to 0 until they are set in the asset data.
        /// </summary>
        [Tooltip("The player's dash: its speed at the start, eased out to nothing over its length in seconds")]
        public readonly float DashSpeed = 0;
        public readonly float DashDuration = 0;

        [GameAssetId(typeof(ItemAsset))]
        [Tooltip("Type 'sword' on the console, to pick this up")]
        public readonly Guid Sword;

        [Tooltip("Displayed while the game loads")]
        public Portrait LoadingIcon = new();

        [GameAssetId(typeof(ItemAsset))]
        public readonly Guid Stick;

        /// <summary>
        /// Chest contents referenced here rather than defined inline; the two chest Guids below
        /// follow the same pattern.
        /// </summary>
        public readonly AssetRef<ChestAsset> DebugInventory;

        [GameAssetId<ChestAsset>]
        public readonly Guid ChestAfterMoving;

        [GameAssetId<ChestAsset>]
        public readonly Guid SellChest;

        /// <summary>
        /// World ids the game jumps to for specific situations; each stays Guid.Empty until
        /// assigned.
        /// </summary>
        [GameAssetId<WorldAsset>]
        public readonly Guid CreditsWorld = Guid.Empty;

        [GameAssetId<WorldAsset>]
        public readonly Guid ApartmentWorld = Guid.Empty;

        [GameAssetId<WorldAsset>]
        public readonly Guid RespawnWorld = Guid.Empty;

        [GameAssetId<WorldAsset>]
        public readonly Guid NeverwayRespawnWorld = Guid.Empty;

        [GameAssetId<WorldAsset>]
        public readonly Guid NeverwayDeathWorld = Guid.Empty;

        [GameAssetId<WorldAsset>]
        public readonly Guid VrTrainingWorld = Guid.Empty;

        [GameAssetId<WorldAsset>]
        public readonly Guid EndOfDemoWorld = Guid.Empty;

        [GameAssetId<WorldAsset>]
        public readonly Guid OutskirtsWorld = Guid.Empty;

        /// <summary>
        /// Demo-only references kept apart from the main world and item ids.
        /// </summary>
        [FolderAttribute]
        public readonly DemoAssetsFolder DemoAssets = new();

        [GameAssetId<WorldAsset>]
        public readonly Guid HomeComputerWorld = Guid.Empty;

        [GameAssetId<PrefabAsset>]
        public readonly Guid DeathWakeUpMothFullCutscene = Guid.Empty;

        /// <summary>
        /// Pop up for a big level change
        /// </summary>
        [GameAssetId(typeof(PrefabAsset))]
        public readonly Guid SmallExperience = Guid.Empty;

        /// <summary>
        /// The next four ids point at the UI skin, UI sounds, UI localization and general sound
        /// database; Sounds above resolves the UI sound one.
        /// </summary>
        [GameAssetId(typeof(UiSkinAsset))]
        public readonly Guid UiSkin = Guid.Empty;

        /// <summary>
        /// UI sounds
        /// </summary>
        [GameAssetId(typeof(UiSoundDatabaseAsset))]
        public readonly Guid UiSoundDatabase = Guid.Empty;

        [GameAssetId(typeof(UiLocalizationResourcesAsset))]
        public readonly Guid UiLocalizationResources = Guid.Empty;

        [GameAssetId(typeof(SoundDatabaseAsset))]
        public readonly Guid SoundDatabase = Guid.Empty;

        [GameAssetId(typeof(PrefabAsset))]
        public readonly Guid PausePrefab = Guid.Empty;

        /// <summary>
        /// Shadow displayed on top of the floor
        /// </summary>
        [GameAssetId(typeof(SpriteAsset))]
        public readonly Guid ShadowSprite = Guid.Empty;

        /// <summary>
        /// Player and Barduc are prefabs; BarducWorld is the world id paired with the second.
        /// </summary>
        [GameAssetId(typeof(PrefabAsset))]
        public readonly Guid Player = Guid.Empty;

        [GameAssetId(typeof(PrefabAsset))]
        public readonly Guid Barduc = Guid.Empty;

        [GameAssetId(typeof(WorldAsset))]
        public readonly Guid BarducWorld = Guid.Empty;

        /// <summary>
        /// Asset for a coffee mug.
        /// </summary>
        [GameAssetId(typeof(ItemAsset))]
        [Tooltip("Asset for a coffee mug.")]
        public readonly Guid CoffeeMug = Guid.Empty;

        /// <summary>
        /// Asset for an empty coffee mug.
        /// </summary>
        [GameAssetId(typeof(ItemAsset))]
        [Tooltip("Asset for an empty coffee mug.")]
        public readonly Guid EmptyCoffeeMug = Guid.Empty;

        /// <summary>
        /// Entity that will be spawned at the start of the day by the shader system.
        /// </summary>
        [GameAssetId<PrefabAsset>]
        [Tooltip("Entity that will be spawned at the start of the day by the shader system.")]
        public readonly Guid MidnightParticles = Guid.Empty;

        /// <summary>
        /// Sprite for the rain splash to replace enter and exit when touched by rain.
        /// </summary>
        [GameAssetId<SpriteAsset>]
        public readonly Guid RainSplash = Guid.Empty;

        /// <summary>
        /// Prefab used as the base when items are dropped into the world.
        /// </summary>
        [GameAssetId<PrefabAsset>]
        public readonly Guid ItemDropBase = Guid.Empty;

        public AssetRef<EmailManagerAsset> EmailInbox;

        /// <summary>
        /// Keys are item Guids, each mapped to the SoftwareInfo that describes what the CD
        /// provides.
        /// </summary>
        [FolderAttribute]
        [GameAssetId(typeof(ItemAsset))]
        [Tooltip("Items which have downloadable content as a CD")]
        public readonly ImmutableDictionary<Guid, SoftwareInfo> CDItems = ImmutableDictionary<Guid, SoftwareInfo>.Empty;

        [GameAssetId<SoftwareAsset>]
        public readonly Guid SoulReconfigurationSoftware = Guid.Empty;

        [GameAssetId<SoftwareAsset>]
        public readonly Guid CrossSimulationSoftware = Guid.Empty;

        /// <summary>
        /// Single recipe id; DebugRecipes below holds a list of recipe ids for debug use.
        /// </summary>
        [GameAssetId<CraftingRecipeAsset>]
        public readonly Guid DisassembleRecipe = Guid.Empty;

        public AssetRef<WorldMapAsset> WorldMapInfo;

        [FolderAttribute]
        public readonly BuffsDirectory Buffs = new();

        /// <summary>
        /// Plain integer defaults for the player's starting resources; HeartEveryXHealth sets how
        /// much health one heart stands for.
        /// </summary>
        public readonly int StartingStamina = 6;
        public readonly int StartingHealth = 8;
        public readonly int HeartEveryXHealth = 4;

        public AssetRef<WorkbenchTrackerAsset> WorkbenchTracker;

        public AssetRef<BreakActivityTrackerAsset> BreakActivitiesTracker;

        /// <summary>
        /// Defaults to an empty array, so nothing is listed until the asset data fills it.
        /// </summary>
        [GameAssetId<CraftingRecipeAsset>]
        public readonly ImmutableArray<Guid> DebugRecipes = ImmutableArray<Guid>.Empty;

        public AssetRef<RoadWorldEventsAsset> OnAdvancedDayTracker;

        public AssetRef<SpriteAsset> StunSprite;

        /// <summary>
        /// A list of item ids; the tooltip states each may drop only once.
        /// </summary>
        [GameAssetId<ItemAsset>]
        [Tooltip("Unique items that can be dropped only once")]
        public readonly ImmutableArray<Guid> UniqueItemDrops = ImmutableArray<Guid>.Empty;

        /// <summary>
        /// Keys are times of day in the same unit as the targetTime passed to
        /// GetClosestPaletteAtTime; edits reach OrderedPalettes only after OnModified clears its
        /// cached order.
        /// </summary>
        [FolderAttribute]
        [Tooltip("List of color palettes {name} for specific times of the day. See {rawResources}/no_atlas/{name}.png")]
        public readonly ImmutableDictionary<float, DayTimeEffectInfo> DayTimePalettes = ImmutableDictionary<float, DayTimeEffectInfo>.Empty;

        /// <summary>
        /// One footprint style per FloorKind; a floor kind with no entry has no key in this
        /// dictionary.
        /// </summary>
        [Tooltip("Player footsteps kind")]
        [GameAssetId<ParticleSystemAsset>]
        [FolderAttribute]
        public readonly ImmutableDictionary<FloorKind, FootprintStyle> Footsteps = ImmutableDictionary<FloorKind, FootprintStyle>.Empty;

        [GameAssetId<ParticleSystemAsset>]
        public readonly Guid WalkDustParticles = Guid.Empty;

        [GameAssetId<SpriteAsset>]
        public readonly Guid FootprintSprite = Guid.Empty;

        [GameAssetId<SpriteAsset>]
        public readonly Guid FootprintLargeSprite = Guid.Empty;

        /// <summary>
        /// The tooltip's real-time minutes apply to MorningDuration; the afternoon and night values
        /// below sit beside it as separate durations.
        /// </summary>
        [Tooltip("Day duration in real world minutes")]
        public readonly float MorningDuration = 6;

        public readonly float AfternoonDuration = 8;
        public readonly float NightDuration = 8;
        public readonly float FastDuration = 0.25f;

        /// <summary>
        /// Internal, so only code in this assembly reads it.
        /// </summary>
        [Tooltip("Stamina cost will tick every X seconds when working on something")]
        internal readonly float TickInterval = .5f;

        /// <summary>
        /// Quest and cutscene references grouped in nested structs; unlike most groups these carry
        /// no FolderAttribute.
        /// </summary>
        public readonly QuestData Quests = new();
        public readonly CutscenesData Cutscenes = new();

        public readonly MugsData Mugs = new();
        /// <summary>
        /// Returns the palette whose time key is nearest targetTime, scanning the sorted keys from
        /// OrderedPalettes; with keys 0, 6 and 12 and target 8, distances are 8, 2 and 4, so the
        /// palette at 6 is returned. Returns null when DayTimePalettes has no entries.
        /// </summary>
        internal DayTimeEffectInfo? GetClosestPaletteAtTime(float targetTime)
        {
            // Stays null until the first key is seen, which doubles as the "no palettes" signal
            // after the loop.
            float? closestTime = null;

            // Keys arrive in ascending order, which decides which key survives a tie.
            foreach (float time in OrderedPalettes)
            {
                // The first key is always taken as the starting candidate, however far it is from
                // targetTime.
                if (closestTime is null)
                {
                    closestTime = time;
                }
                else if (Single.Abs(time - targetTime) < Math.Abs(closestTime.Value - targetTime))
                {
                    // The strict less-than keeps the earlier key on a tie: keys 6 and 12 with
                    // target 9 are both 3 away, so 6 stays.
                    closestTime = time;
                }
            }

            // Only null when the loop saw no keys, meaning DayTimePalettes is empty.
            if (closestTime is not null)
            {
                // The chosen key came from DayTimePalettes through OrderedPalettes, so the indexer
                // looks up the matching palette info.
                return DayTimePalettes[closestTime.Value];
            }

            return null;
        }

        /// <summary>
        /// An NPC's position in this array is its priority number in GetNpcPriority; lower
        /// positions come first.
        /// </summary>
        [FolderAttribute]
        public readonly ImmutableArray<NpcId> OrderedNpcs = ImmutableArray<NpcId>.Empty;

        /// <summary>
        /// Maps each NpcId to its profile asset id; SpeakerGuidToNpcId loads these profiles to
        /// build its reverse lookup.
        /// </summary>
        [FolderAttribute]
        [GameAssetId<NpcProfileAsset>]
        public ImmutableDictionary<NpcId, Guid> NpcProfiles = ImmutableDictionary<NpcId, Guid>.Empty;

        [GameAssetId<SpriteAsset>]
        public Guid PlayerFishingAnimation = Guid.Empty;

        [GameAssetId<SpriteAsset>]
        public Guid FireAnimation = Guid.Empty;

        [FolderAttribute]
        public readonly TraceData Skills = new();

        [GameAssetId<PrefabAsset>]
        public Guid ShovelPrefabAction = Guid.Empty;

        [GameAssetId<PrefabAsset>]
        public Guid PlantTilePrefab = Guid.Empty;

        [GameAssetId<PrefabAsset>]
        public Guid PlantTilePreview = Guid.Empty;

        /// <summary>
        /// Player animation portraits grouped in the PlayerAnims struct below.
        /// </summary>
        [FolderAttribute]
        public PlayerAnims PlayerAnimations = new();

        [FolderAttribute]
        public readonly TodoAssets Todo = new();

        [GameAssetId<PrefabAsset>]
        public readonly Guid WaterSplashEffect = Guid.Empty;

        [FolderAttribute]
        public readonly EffectAssets Effects = new();

        [GameAssetId<PlayerStyleAsset>]
        public readonly Guid PlayerStyle = Guid.Empty;

        /// <summary>
        /// Trace asset ids kept as a flat list, separate from the named ones in Skills.
        /// </summary>
        [GameAssetId<TraceAsset>]
        public readonly ImmutableArray<Guid> Attributes = ImmutableArray<Guid>.Empty;

        [FolderAttribute]
        public readonly SoulbondData SoulbondInfo = new();

        public readonly ParticleEffects Particles = new();

        /// <summary>
        /// World ids held as a list rather than as named fields.
        /// </summary>
        [GameAssetId<WorldAsset>]
        public readonly ImmutableArray<Guid> MineShortcuts = ImmutableArray<Guid>.Empty;

        public readonly CrossSoftware Cross = new();

        public readonly ShopData Shop = new();

        [FolderAttribute]
        public readonly TutorialData Tutorial = new();

        [FolderAttribute]
        public readonly CalendarData Calendar = new();

        [FolderAttribute]
        public readonly PetsData Pets = new();

        [FolderAttribute]
        public readonly MapData Map = new();

        [FolderAttribute]
        public readonly ComputerData Computer = new();

        [FolderAttribute]
        public readonly CinematicEffects Cinematics = new();

        /// <summary>
        /// The folder string embeds the same icon character returned by Icon.
        /// </summary>
        public override string EditorFolder => "#\uF02DLibraries";
        public override char Icon => '\uF02D';
        public override System.Numerics.Vector4 EditorColor => ColorHelper.ToVector4Color("#FA5276");

        /// <summary>
        /// Null means the sorted keys have not been computed yet, or were dropped by OnModified.
        /// </summary>
        private ImmutableArray<float>? _orderedPalettesCache;

        /// <summary>
        /// Sorted time keys of DayTimePalettes, computed on first read and kept until OnModified
        /// clears the cache.
        /// </summary>
        public ImmutableArray<float> OrderedPalettes
        {
            get
            {
                // The pattern match unwraps the nullable and returns the stored array when one
                // exists.
                if (_orderedPalettesCache is ImmutableArray<float> cached)
                {
                    return cached;
                }

                // Sorts the dictionary entries by key and keeps only the keys, ascending: keys
                // {18, 6, 12} give [6, 12, 18].
                var result =  DayTimePalettes
                    .OrderBy(f => f.Key)
                    .Select(kv => kv.Key)
                    .ToImmutableArray();

                // Stored so later reads, including each GetClosestPaletteAtTime call, skip the
                // sort.
                _orderedPalettesCache = result;

                return result;
            }
        }

        /// <summary>
        /// Cache for OrderedNpcIndex; null until the first read builds it.
        /// </summary>
        ImmutableDictionary<NpcId, int>? _orderedNpcId;

        /// <summary>
        /// Reverse index of OrderedNpcs, from NpcId to its position, built on first read and then
        /// kept.
        /// </summary>
        private ImmutableDictionary<NpcId, int> OrderedNpcIndex
        {
            get
            {
                if (_orderedNpcId is null)
                {
                    var builder = ImmutableDictionary.CreateBuilder<NpcId, int>();
                    // Walks OrderedNpcs in order, so a later duplicate overwrites an earlier one:
                    // [A, B, A] maps A to 2 and B to 1.
                    for (int i = 0; i < OrderedNpcs.Length; i++)
                    {
                        var npcId = OrderedNpcs[i];
                        builder[npcId] = i;
                    }
                    _orderedNpcId = builder.ToImmutable();
                    return _orderedNpcId;
                }
                return _orderedNpcId;
            }
        }

        /// <summary>
        /// NPCs missing from OrderedNpcs get 100; with OrderedNpcs [A, B], A yields 0, B yields 1
        /// and any other id yields 100, which ranks after every listed NPC at positions below 100.
        /// </summary>
        public int GetNpcPriority(NpcId id) => OrderedNpcIndex.TryGetValue(id, out int result) ? result : 100;

        /// <summary>
        /// Cache for SpeakerGuidToNpcId; null until the first read builds it.
        /// </summary>
        ImmutableDictionary<Guid, NpcId>? _speakerGuidToNpcId;

        /// <summary>
        /// Maps a speaker asset id back to the NpcId whose profile uses it, built once from
        /// NpcProfiles on first read and kept.
        /// </summary>
        public ImmutableDictionary<Guid, NpcId> SpeakerGuidToNpcId
        {
            get
            {
                if (_speakerGuidToNpcId is null)
                {
                    var builder = ImmutableDictionary.CreateBuilder<Guid, NpcId>();
                    // Each entry pairs an NpcId with the id of its profile asset.
                    foreach ((var npcId, var npcProfileId) in NpcProfiles)
                    {
                        // TryGetAsset can return null, so NPCs whose profile cannot be found are
                        // left out of the map instead of failing.
                        var profile = Game.Data.TryGetAsset<NpcProfileAsset>(npcProfileId);
                        if (profile is not null)
                        {
                            // Two NPCs sharing a speaker asset overwrite each other here; which
                            // one remains follows the dictionary's enumeration order.
                            builder[profile.SpeakerAsset] = npcId;
                        }
                    }
                    _speakerGuidToNpcId = builder.ToImmutable();
                }
                return _speakerGuidToNpcId;
            }
        }

        /// <summary>
        /// Drops the sorted palette keys so the next read of OrderedPalettes re-sorts
        /// DayTimePalettes after an edit.
        /// </summary>
        protected override void OnModified()
        {
            _orderedPalettesCache = null;
        }

        /// <summary>
        /// The empty parentheses give the struct a parameterless constructor, so field initializers
        /// run on new(); a default value of the struct skips them. The other nested structs here
        /// are declared the same way.
        /// </summary>
        public readonly struct DemoAssetsFolder()
        {
            [GameAssetId<ItemAsset>]
            public readonly Guid CrossSoftwareCD = Guid.Empty;

            [GameAssetId<WorldAsset>]
            public readonly Guid MainMenu = Guid.Empty;
        }

        /// <summary>
        /// Buff references mixing bare Guids tagged with the buff type and typed AssetRef fields.
        /// </summary>
        public readonly struct BuffsDirectory()
        {
            [GameAssetId<BuffAsset>]
            public readonly Guid Bandage;

            [GameAssetId<BuffAsset>]
            public readonly Guid BandageVisible;

            public readonly AssetRef<BuffAsset> Hunger;
            public readonly AssetRef<BuffAsset> Sleepy;
            public readonly AssetRef<BuffAsset> Exhausted;
            public readonly AssetRef<BuffAsset> Shaken;
            public readonly AssetRef<BuffAsset> Encumbered;
            public readonly AssetRef<BuffAsset> Dirty;

            /// <summary>
            /// Give sick gesture animation when the player is above a certain stamina/hp threshold
            /// </summary>
            public readonly AssetRef<BuffAsset> Dissociate;

            public readonly AssetRef<BuffAsset> PostDeathSickness;
            public readonly AssetRef<BuffAsset> Panic;
            public readonly AssetRef<BuffAsset> SoulAnchored;
            public readonly AssetRef<BuffAsset> DashFang;
            /// <summary>
            /// The only prefab reference in this group; it sits beside the DashFang buff.
            /// </summary>
            public readonly AssetRef<PrefabAsset> DashFangPrefab;

            [GameAssetId<BuffAsset>]
            public readonly Guid Numb;

            [GameAssetId<BuffAsset>]
            public readonly Guid Anxious;

            [GameAssetId<BuffAsset>]
            public readonly Guid Hot;

            [GameAssetId<BuffAsset>]
            public readonly Guid Wet;

            [GameAssetId<BuffAsset>]
            public readonly Guid WetFromRain;

            [GameAssetId<BuffAsset>]
            public readonly Guid Defrag;

            [GameAssetId<BuffAsset>]
            public readonly Guid Guilty;

            [GameAssetId<BuffAsset>]
            public readonly Guid MothsCalling;

            [GameAssetId<BuffAsset>]
            public readonly Guid MothsCallingBefore;

            [GameAssetId<BuffAsset>]
            public readonly Guid MothsCallingFail;

            [GameAssetId<BuffAsset>]
            public readonly Guid Bloodied;

            [GameAssetId<BuffAsset>]
            public readonly Guid Carrying;

            [GameAssetId<BuffAsset>]
            public readonly Guid Friends;

            [GameAssetId<BuffAsset>]
            public readonly Guid Brave;

            [GameAssetId<BuffAsset>]
            public readonly Guid Scared;

            [GameAssetId<BuffAsset>]
            public readonly Guid LowHealthBuff;

            [GameAssetId<BuffAsset>]
            public readonly Guid GlowingEyes;

            [GameAssetId<BuffAsset>]
            public readonly Guid FriendVision;

            [GameAssetId<BuffAsset>]
            public readonly Guid Poisoned;

            [GameAssetId<BuffAsset>]
            public readonly Guid TummyAche;
        }

        /// <summary>
        /// Unlike its siblings this struct is not readonly; Texture holds the palette name that the
        /// DayTimePalettes tooltip describes.
        /// </summary>
        public struct DayTimeEffectInfo()
        {
            public readonly string Texture = "";
        }

        /// <summary>
        /// Named trace asset ids, exposed through the Skills field.
        /// </summary>
        public readonly struct TraceData()
        {
            [GameAssetId<TraceAsset>]
            public readonly Guid Trickster = Guid.Empty;

            [GameAssetId<TraceAsset>]
            public readonly Guid Charm = Guid.Empty;

            [GameAssetId<TraceAsset>]
            public readonly Guid Scavenger = Guid.Empty;

            [GameAssetId<TraceAsset>]
            public readonly Guid Technique = Guid.Empty;

            [GameAssetId<TraceAsset>]
            public readonly Guid Violence = Guid.Empty;

            [GameAssetId<TraceAsset>]
            public readonly Guid Scholar = Guid.Empty;

            [GameAssetId<TraceAsset>]
            public readonly Guid Industry = Guid.Empty;

            [GameAssetId<TraceAsset>]
            public readonly Guid Cultivation = Guid.Empty;
        }

        public readonly struct PlayerAnims()
        {
            public readonly Portrait Death = new();
            public readonly Portrait Dead = new();
        }

        public readonly struct TodoAssets()
        {
            [GameAssetId<TodoAsset>]
            public readonly Guid LearnManual;
            
            [GameAssetId<TodoAsset>]
            public readonly Guid PlantSomething;

            [GameAssetId<TodoAsset>]
            public readonly Guid WaterPlants;

            [GameAssetId<TodoAsset>]
            public readonly Guid PayMortgage;

            [GameAssetId<TodoAsset>]
            public readonly Guid SellCrops;

            [GameAssetId<TodoAsset>]
            public readonly Guid TakeAuroraToMines;

            [GameAssetId<TodoAsset>]
            public readonly Guid FirstAuroraJob;
        }

        /// <summary>
        /// Holds the list of reactions; its default is an empty array, so there are none until set.
        /// </summary>
        public readonly struct SwordProperties()
        {
            public readonly ImmutableArray<SwordReaction> Reactions = ImmutableArray<SwordReaction>.Empty;
        }

        /// <summary>
        /// One scripted reaction: its situation, flags, optional world filter, cooldown and chance.
        /// </summary>
        public readonly struct SwordReaction()
        {
            public readonly SituationComponent Situation = new();

            public readonly SwordReactionFlags Flags = SwordReactionFlags.None;

            /// <summary>
            /// Null and empty mean different things: null allows every world, an empty array allows
            /// none.
            /// </summary>
            [GameAssetId<WorldAsset>]
            public readonly ImmutableArray<Guid>? OnlyOnWorlds = null;

            /// <summary>
            /// True when OnlyOnWorlds is null or contains the given world's Guid; with [W1, W2], a
            /// world whose Guid is W2 passes and any other fails.
            /// </summary>
            public bool IsValid(World world)
            {
                if (OnlyOnWorlds is null)
                {
                    return true;
                }

                Guid thisWorldId = world.Guid();

                // Linear scan that returns on the first match; falling out of the loop means the
                // world is not listed.
                foreach (Guid onlyOn in OnlyOnWorlds.Value)
                {
                    if (thisWorldId == onlyOn)
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Defaults to 0 seconds between reactions.
            /// </summary>
            [Tooltip("Cooldown in seconds between script reactions")]
            public readonly float CooldownBetweenReactions = 0;

            /// <summary>
            /// Defaults to 1.
            /// </summary>
            public readonly float Chance = 1;
        }

        /// <summary>
        /// Values are distinct powers of two, so they combine with bitwise OR; None (0) means no
        /// flag is set.
        /// </summary>
        [Flags]
        public enum SwordReactionFlags
        {
            None = 0,
            Pause = 1,
            EvenWithFangNotAround = 2,
            EvenWhileFrozen = 4,
        }

        /// <summary>
        /// Effect prefabs and portraits kept together; the portraits start as new instances while
        /// the AssetRef fields start unset.
        /// </summary>
        public readonly struct EffectAssets()
        {
            public readonly AssetRef<PrefabAsset> Knock;
            public readonly AssetRef<PrefabAsset> Blood;
            public readonly Portrait HookshotWall = new();
            public readonly Portrait StaminaFail = new();
            public readonly Portrait ComboFail = new();
            public readonly Portrait AnxiousFail = new();
            public readonly AssetRef<PrefabAsset> Vomit;
            public readonly AssetRef<PrefabAsset> Emote;
            /// <summary>The puff of smoke a character vanishes in.</summary>
            public readonly AssetRef<PrefabAsset> Poof;
        }

        /// <summary>
        /// One chest id and two item ids related to mugs.
        /// </summary>
        public readonly struct MugsData()
        {
            [GameAssetId<ChestAsset>]
            public readonly Guid GunterInventory = Guid.Empty;

            [GameAssetId<ItemAsset>]
            public readonly Guid Coffee = Guid.Empty;

            [GameAssetId<ItemAsset>]
            public readonly Guid SpecialCoffee = Guid.Empty;
        }

        /// <summary>
        /// Some entries are typed AssetRef fields that also carry a GameAssetId tag; the rest are
        /// bare Guids.
        /// </summary>
        public readonly struct QuestData()
        {
            [GameAssetId<ItemAsset>]
            public readonly AssetRef<ItemAsset> HookedFish;

            [GameAssetId<ItemAsset>]
            public readonly Guid Hookshot;

            [GameAssetId<ItemAsset>]
            public readonly AssetRef<ItemAsset> CelestialFish;

            [GameAssetId<ItemAsset>]
            public readonly Guid WateringCan = Guid.Empty;

            [GameAssetId<ItemAsset>]
            public readonly Guid Backpack = Guid.Empty;

            [GameAssetId<QuestAsset>]
            public readonly Guid MothQuest;

            [GameAssetId<ItemAsset>]
            public readonly Guid FavoriteNoodles;

            [GameAssetId<ItemAsset>]
            public readonly Guid FavoriteSoup;

            [GameAssetId<ItemAsset>]
            public readonly Guid FavoriteEggs;

            [GameAssetId<ItemAsset>]
            public readonly Guid Umbrella;

            [GameAssetId<ItemAsset>]
            public readonly Guid Scooter;

            [GameAssetId<ItemAsset>]
            public readonly Guid LowHealthItem;

            [GameAssetId<ItemAsset>]
            public readonly Guid KepoEggs;

            [GameAssetId<WorldAsset>]
            public readonly Guid ThalamusEntranceMap;

            [GameAssetId<WorldAsset>]
            public readonly Guid LagoonElevatorMap;

            [GameAssetId<PrefabAsset>]
            public readonly Guid GenericPresent = Guid.Empty;
        }
        
        public readonly struct CutscenesData()
        {
            [GameAssetId<SpriteAsset>]
            public readonly Guid ThomasBloodiedResting = Guid.Empty;

            [GameAssetId<BuffAsset>]
            public readonly Guid SanitizeBuff = Guid.Empty;
        }

        /// <summary>
        /// Slot prices plus the buff, prefab, sprite and portrait references grouped under
        /// SoulbondInfo.
        /// </summary>
        public readonly struct SoulbondData()
        {
            /// <summary>
            /// Prices indexed by slot number; read through GetSlotPrice, which guards the bounds.
            /// </summary>
            public readonly ImmutableArray<int> SlotPrices = ImmutableArray<int>.Empty;
            
            [GameAssetId<BuffAsset>]
            public readonly Guid FangProjectileBuff;
            
            [GameAssetId<BuffAsset>]
            public readonly Guid FangProjectileCooldown;

            [GameAssetId<BuffAsset>]
            public readonly Guid AuroraCanCreateBubbleBuff;

            [GameAssetId<BuffAsset>]
            public readonly Guid AuroraCanCreateBubbleCooldown;

            [GameAssetId<BuffAsset>]
            public readonly Guid AuroraActivatedBubbleBuff;

            public readonly Portrait AuroraBubblePopAnimation = new();
            public readonly Portrait AuroraBubbleRegainAnimation = new();

            [GameAssetId<BuffAsset>]
            public readonly Guid HelenaMoneyChanceBuff;

            [GameAssetId<PrefabAsset>]
            public readonly Guid HelenaMoneyDrop;

            [GameAssetId<BuffAsset>]
            public readonly Guid BiancaGrudgeBuff;

            [GameAssetId<BuffAsset>]
            public readonly Guid BiancaGrudgeActive;

            [GameAssetId<PrefabAsset>]
            public readonly Guid GrudgePrefab;

            [GameAssetId<BuffAsset>]
            public readonly Guid VirusBuff;

            [GameAssetId<SpriteAsset>]
            public readonly Guid VirusAnimation;

            [GameAssetId<BuffAsset>]
            public readonly Guid JacquesRedBuff;

            [GameAssetId<PrefabAsset>]
            public readonly Guid ExplodingPrefab;

            /// <summary>
            /// Returns the price for a slot, or 0 for any slot outside SlotPrices: with prices [10,
            /// 20], slot 1 gives 20 while slot 2 or -1 gives 0.
            /// </summary>
            public int GetSlotPrice(int slot)
            {
                // Checking the bounds first keeps the indexer below from throwing on an
                // out-of-range slot.
                if (slot >= SlotPrices.Length || slot < 0)
                {
                    return 0;
                }

                return SlotPrices[slot];
            }
        }

        /// <summary>
        /// Prefab ids for eat and drink effects.
        /// </summary>
        public readonly struct ParticleEffects()
        {
            [GameAssetId<PrefabAsset>]
            public readonly Guid Eat = Guid.Empty;

            [GameAssetId<PrefabAsset>]
            public readonly Guid Drink = Guid.Empty;
        }

        public readonly struct CrossSoftware()
        {
            [GameAssetId<WorldAsset>]
            public readonly Guid DigitalTraining =  Guid.Empty;
        }

        /// <summary>
        /// Sprite id shown for an empty item slot.
        /// </summary>
        public readonly struct ShopData()
        {
            [GameAssetId<SpriteAsset>]
            public readonly Guid EmptyItemSlot = Guid.Empty;
        }

        /// <summary>
        /// Recipe and item ids grouped for tutorial use.
        /// </summary>
        public readonly struct TutorialData()
        {
            [GameAssetId<CraftingRecipeAsset>]
            public readonly Guid Woodwork = Guid.Empty;

            [GameAssetId<CraftingRecipeAsset>]
            public readonly Guid Forge = Guid.Empty;

            [GameAssetId<CraftingRecipeAsset>]
            public readonly Guid Axe = Guid.Empty;

            [GameAssetId<CraftingRecipeAsset>]
            public readonly Guid Chest = Guid.Empty;

            [GameAssetId<CraftingRecipeAsset>]
            public readonly Guid FishingRodRecipe = Guid.Empty;

            [GameAssetId<ItemAsset>]
            public readonly Guid FishingRodItem = Guid.Empty;

            [GameAssetId<ItemAsset>]
            public readonly Guid RopeRecipeBook = Guid.Empty;
        }

        /// <summary>
        /// Calendar event ids, left unset when no initializer is given.
        /// </summary>
        public readonly struct CalendarData()
        {
            [GameAssetId<CalendarEventAsset>]
            public readonly Guid PickThingsWork;

            [GameAssetId<CalendarEventAsset>]
            public readonly Guid MovedToIsland;

            [GameAssetId<CalendarEventAsset>]
            public readonly Guid MothQuest1;

            [GameAssetId<CalendarEventAsset>]
            public readonly Guid MothQuest2;

            [GameAssetId<CalendarEventAsset>]
            public readonly Guid LunaJobQuest1;

            [GameAssetId<CalendarEventAsset>]
            public readonly Guid TimerOutskirtsDoor;

            [GameAssetId<CalendarEventAsset>]
            public readonly Guid TimerCrossDoor;
        }

        /// <summary>
        /// Items produced on the days set in At; Output reuses the chest's ItemsInChest entries.
        /// </summary>
        public readonly struct PetOutputResourceData()
        {
            public readonly DaysOfWeek At;

            [GameAssetId<ItemAsset>]
            public readonly ImmutableArray<ChestAsset.ItemsInChest> Output = ImmutableArray<ChestAsset.ItemsInChest>.Empty;
        }

        /// <summary>
        /// A list of output entries per pet resource kind.
        /// </summary>
        public readonly struct PetResourceData()
        {
            public readonly ImmutableArray<PetOutputResourceData> OnEveryDayPerHeart = ImmutableArray<PetOutputResourceData>.Empty;
        }

        /// <summary>
        /// Feeder and produce chest ids plus per-PetKind resource info and display settings for the
        /// feeder.
        /// </summary>
        public readonly struct PetsData()
        {
            [GameAssetId<ChestAsset>]
            public readonly Guid FeederChest;

            [GameAssetId<ChestAsset>]
            public readonly Guid ProduceChest;

            /// <summary>
            /// Keyed by PetKind; a kind with no entry has no resource data.
            /// </summary>
            public readonly ImmutableDictionary<PetKind, PetResourceData> Info = ImmutableDictionary<PetKind, PetResourceData>.Empty;

            /// <summary>
            /// The word after the feeder's count of days of food.
            /// </summary>
            public readonly CountedWord DayTextWord = new();

            /// <summary>
            /// Both action text colors default to white until set in the asset data.
            /// </summary>
            public readonly Murder.Core.Graphics.Color ActionTextColorHappy = Murder.Core.Graphics.Color.White;

            public readonly Murder.Core.Graphics.Color ActionTextColorMad = Murder.Core.Graphics.Color.White;
        }

        /// <summary>
        /// A word in its singular and plural, picked by a count.
        /// </summary>
        public readonly struct CountedWord()
        {
            public readonly LocalizedString Singular = new();

            public readonly LocalizedString Plural = new();

            /// <summary>
            /// Only a count of exactly 1 picks Singular; 0, 2 and negative counts pick Plural. The
            /// result is converted to string because the method returns string.
            /// </summary>
            public string GetWord(int count) => count == 1 ? Singular : Plural;
        }

        /// <summary>
        /// Map info keyed by BuildingId; a building with no entry has no place data.
        /// </summary>
        public readonly struct MapData()
        {
            public readonly ImmutableDictionary<BuildingId, MapBuildingInfo> Places = ImmutableDictionary<BuildingId, MapBuildingInfo>.Empty;
        }

        /// <summary>
        /// Single prefab id grouped under Computer.
        /// </summary>
        public readonly struct ComputerData()
        {
            [GameAssetId(typeof(PrefabAsset), false)]
            public readonly Guid CrossSimulation = Guid.Empty;
        }

        /// <summary>
        /// Portraits tagged with the sprite asset type, grouped under Cinematics.
        /// </summary>
        public readonly struct CinematicEffects()
        {
            [GameAssetId(typeof(SpriteAsset), false)]
            public readonly Portrait NeverwayLogo = new();

            [GameAssetId(typeof(SpriteAsset), false)]
            public readonly Portrait FionaPeephole = new();
        }
    }
}
