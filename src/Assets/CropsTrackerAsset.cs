/*
 * Keeps the authored crop definitions and each NPC's weekly crop rotation, and turns them into
 * lookup tables. The tables map a crop recipe to its data, a month to the set of crop recipes
 * available then, and an NPC and month to that month's weekly rotation. InitializeCropsCache
 * builds all three tables in one pass the first time any of them is needed, and OnModified drops
 * them. TryGetCropDataForNpc walks NPC, then month, then a week index derived from the day. It
 * returns null at the first step that is missing. Throughout, a crop's recipe Guid serves as its
 * key.
 */
using Bang;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Core.Smart;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Save;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets.Inventory;
using Road.Core;
using Road.Services;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;

namespace Road.Assets
{
    /// <summary>
    /// Both counts default to 1 only when the parameterless constructor runs. A
    /// default(RenewCropData) has zeros.
    /// </summary>
    public readonly struct RenewCropData
    {
        public readonly int Total = 1;
        public readonly int DurationAfterRenewInDays = 1;

        public RenewCropData()
        {
        }
    }
    public readonly struct CropHarvestData
    {
        public readonly ExperienceInfo Experience = new();

        public CropHarvestData() {}
    };

    public readonly struct CropSounds
    {
        public readonly SoundEventId? OnHarvestPickup = null;

        public CropSounds() { }
    }

    public readonly struct CropData
    {
        /// <summary>
        /// The recipe Guid is the crop's key in CropToData and the value stored in the
        /// MonthsToCrops sets.
        /// </summary>
        [GameAssetId<CraftingRecipeAsset>]
        public readonly Guid Recipe = Guid.Empty;

        [GameAssetId<SpriteAsset>]
        public readonly Guid CropSprite = Guid.Empty;

        /// <summary>
        /// When this crop is available to be harvested.
        /// </summary>
        public readonly MonthsOfYear AvailableDuringMonths = MonthsOfYear.None;

        /// <summary>
        /// How many days until the crop is fully grown.
        /// </summary>
        public readonly int DurationInDays = 1;

        /// <summary>
        /// This crop is a renewable crop. After picked it needs to be replanted to produce the produce again.
        /// </summary>
        public readonly RenewCropData? RenewCropAfter = null;

        public readonly CropHarvestData Harvest = new();
        public readonly CropFlags Flags = CropFlags.None;

        /// <summary>
        /// Overwrite the default sounds for crop harvest.
        /// </summary>
        public readonly CropSounds? OverrideSounds = null;

        public CropData()
        {

        }
    }

    public readonly struct NpcCropDataOnWeek
    {
        /// <summary>
        /// Gives the recipes for the north and south tiles in one week of an NPC's rotation.
        /// </summary>
        [GameAssetId<CraftingRecipeAsset>]
        public readonly Guid NorthTiles = Guid.Empty;

        [GameAssetId<CraftingRecipeAsset>]
        public readonly Guid SouthTiles = Guid.Empty;

        public NpcCropDataOnWeek()
        {
        }
    }

    public readonly struct NpcCropData
    {
        /// <summary>
        /// Id and Month together select a rotation. A later entry with the same pair replaces the
        /// earlier one.
        /// </summary>
        public readonly NpcId Id = NpcId.None;
        public readonly MonthsOfYear Month = MonthsOfYear.Spring;

        /// <summary>
        /// Each individual season has a rotation cycle of 4 weeks. So the length of the array is supposed to be 4.
        /// </summary>
        public readonly ImmutableArray<NpcCropDataOnWeek> Crops = ImmutableArray<NpcCropDataOnWeek>.Empty;

        public NpcCropData()
        {
        }
    };

    public class CropsTrackerAsset : GameAsset
    {
        [Folder, Serialize]
        private readonly ImmutableArray<CropData> _crops = ImmutableArray<CropData>.Empty;

        [Folder, Serialize]
        private readonly ImmutableArray<NpcCropData> _npcToCrops = ImmutableArray<NpcCropData>.Empty;

        [GameAssetId<PrefabAsset>]
        public readonly Guid CropPrefab = Guid.Empty;
        public readonly SmartFloat DefaultStaminaCostToPickup = new();

        public readonly float DefaultProcessingTimeToPickupInSeconds = 1.0f;


        public override char Icon => '\uF568';
        public override Vector4 EditorColor => new Vector4(0.23f, 0.9f, 0.4f, 1);

        public override string EditorFolder => "#\uF568Trackers";

        /// <summary>
        /// These three tables are built and cleared together. A null value means they need to be
        /// rebuilt.
        /// </summary>
        private ImmutableDictionary<MonthsOfYear, ImmutableHashSet<Guid>>? _monthsToCrops = null;
        private ImmutableDictionary<Guid, CropData>? _cropToData = null;
        /// <summary>
        /// The outer map is immutable, but each inner month map is a plain Dictionary.
        /// </summary>
        private ImmutableDictionary<NpcId, Dictionary<MonthsOfYear, ImmutableArray<NpcCropDataOnWeek>>>? _npcToCropsCache = null;

        public ImmutableDictionary<MonthsOfYear, ImmutableHashSet<Guid>> MonthsToCrops
        {
            get
            {
                if (_monthsToCrops == null)
                {
                    InitializeCropsCache();
                }

                return _monthsToCrops;
            }
        }

        public ImmutableDictionary<Guid, CropData> CropToData
        {
            get
            {
                if (_cropToData == null)
                {
                    InitializeCropsCache();
                }

                return _cropToData;
            }
        }

        /// <summary>
        /// Returns null when the NPC has no entries, when the month has no rotation, or when the
        /// day falls past the last authored week.
        /// </summary>
        public NpcCropDataOnWeek? TryGetCropDataForNpc(NpcId id, MonthsOfYear month, int day)
        {
            if (_npcToCropsCache == null)
            {
                InitializeCropsCache();
            }

            if (!_npcToCropsCache.TryGetValue(id, out var cropDatas))
            {
                return null;
            }

            if (!cropDatas.TryGetValue(month, out var months))
            {
                return null;
            }

            // Integer division maps a day to its week. With a seven-day week, days 0–6 give index
            // 0 and day 15 gives index 2.
            int weekIndex = day / RoadSaveData.TotalDaysOfWeek;
            // A Crops array that is shorter than the requested week, including an empty one,
            // returns null instead of throwing an out-of-range exception.
            if (weekIndex >= months.Length)
            {
                return null;
            }

            return months[weekIndex];
        }

        [MemberNotNull(nameof(_monthsToCrops), nameof(_cropToData), nameof(_npcToCropsCache))]
        private void InitializeCropsCache()
        {
            // Builders collect the entries, and each is frozen into an immutable dictionary only
            // at the end.
            var toMonth = ImmutableDictionary.CreateBuilder<MonthsOfYear, ImmutableHashSet<Guid>>();
            var cropToData = ImmutableDictionary.CreateBuilder<Guid, CropData>();
            var npcToCropsData = ImmutableDictionary.CreateBuilder<NpcId, Dictionary<MonthsOfYear, ImmutableArray<NpcCropDataOnWeek>>>();

            foreach (var crop in _crops)
            {
                // If two crops share a recipe, the later one's data wins here, while the months of
                // both still list the recipe.
                cropToData[crop.Recipe] = crop;

                // The crop is registered under each month that TimeServices.BreakInAllMonths
                // yields for its AvailableDuringMonths.
                foreach (var month in TimeServices.BreakInAllMonths(crop.AvailableDuringMonths))
                {
                    if (toMonth.TryGetValue(month, out var cropsInMonth))
                    {
                        // ImmutableHashSet.Add returns a new set, so the result must be stored
                        // back. Adding a recipe that is already present leaves the set unchanged.
                        toMonth[month] = cropsInMonth.Add(crop.Recipe);
                    }
                    else
                    {
                        toMonth[month] = ImmutableHashSet.Create(crop.Recipe);
                    }
                }
            }

            foreach (var cropData in _npcToCrops)
            {
                if (!npcToCropsData.TryGetValue(cropData.Id, out var npcCropData))
                {
                    // Creates the NPC's month map the first time that NPC appears and registers it
                    // before it is filled.
                    npcCropData = new Dictionary<MonthsOfYear, ImmutableArray<NpcCropDataOnWeek>>();
                    npcToCropsData[cropData.Id] = npcCropData;
                }

                npcCropData[cropData.Month] = cropData.Crops;
            }

            _monthsToCrops = toMonth.ToImmutable();
            _cropToData = cropToData.ToImmutable();
            _npcToCropsCache = npcToCropsData.ToImmutable();
        }

        protected override void OnModified()
        {
            base.OnModified();

            _monthsToCrops = null;
            _cropToData = null;
            _npcToCropsCache = null;
        }
    }
}
