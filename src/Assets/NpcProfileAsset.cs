/*
 * Authored NPC profile: identity, portraits, clothes, moods, item preferences, dialogue situations
 * and a card deck, with lookups over them. The item affinity, clothes, cosmetic and mood lists
 * become dictionaries lazily, each on its first lookup, stored in nullable cache fields that
 * OnModified clears. Portrait resolution goes from GetPortraitInfo, which picks a portrait name
 * from mood, clothing or speaker, to TryMatchBestPortrait. TryMatchBestPortrait tries that name
 * with the outfit suffix, then the speaker default with the suffix, then the bare name, all on the
 * RoadSpeakerAsset referenced by SpeakerAsset.
 */
using Bang;
using Bang.Entities;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Interactions;
using Murder.Utilities.Attributes;
using Road.Barduc;
using Road.Core;
using Road.Core.Inventory;
using Road.Core.Npcs;
using Road.Services;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Assets
{
    /// <summary>
    /// One gift rule, keyed either by a specific item id or by an item kind. FetchItemAffinity
    /// indexes an entry under Item when that is set and under Kind when that is set, so an entry
    /// with neither is never returned and one with both can match either way.
    /// </summary>
    public readonly struct ItemAffinity
    {
        [GameAssetId<ItemAsset>]
        public readonly Guid? Item;
        public readonly ItemKind? Kind;
        [Default("Add interaction on item received")]
        public readonly InteractionCollection? Action;
        public readonly SituationComponent Reaction;
        [Tooltip("Whether this will give a charm after received")]
        public readonly bool IsLiked;
        [Tooltip("Whether this can only be given once")]
        public readonly bool OnlyOnce;
        [Tooltip("Whether this can only be given once")]
        public readonly bool OnlyOnceADay;
        [Tooltip("Whether this can only be given when...")]
        public readonly ImmutableArray<ICondition>? OnlyWhen;

        public ItemAffinity() { }
    }

    public readonly struct ClosenessLevelInfo
    {
        [GameAssetId<SoulbondAsset>]
        public readonly Guid? UnlockAbility;
        [Slider(0f,100f)]
        public readonly int CharmMilestone;
        public readonly SoundEventId? FionaReaction;

        public ClosenessLevelInfo() { }
    }

    /// <summary>
    /// Maps a mood to a portrait name. GetPortraitInfo passes PortraitAnimation to
    /// TryMatchBestPortrait whenever the mood has an entry.
    /// </summary>
    public readonly struct MoodInfo
    {
        /// <summary>
        /// The explicit parameterless constructor makes new MoodInfo() run the field initializers,
        /// so PortraitAnimation starts as an empty string. A default(MoodInfo) still leaves it
        /// null.
        /// </summary>
        public MoodInfo() { }

        public readonly NpcMood Mood;
        public readonly string PortraitAnimation = string.Empty;
    }

    /// <summary>
    /// Agent sprite plus idle and walk animation prefixes. GetPreviewSprite appends "s" to Idle
    /// unless Flags has IgnoreFacing, so the default "idle_" becomes "idle_s".
    /// </summary>
    public readonly struct AgentSpriteInfo
    {
        /// <summary>
        /// Needed so new AgentSpriteInfo() applies the "idle_" and "walk_" defaults and the empty
        /// sprite id.
        /// </summary>
        public AgentSpriteInfo() { }

        [GameAssetId<SpriteAsset>]
        public readonly Guid Sprite = Guid.Empty;
        public readonly string Idle = "idle_";
        public readonly string Walk = "walk_";
        public readonly NpcSpriteInformation Flags;
    }

    /// <summary>
    /// Per-outfit data keyed by Clothes in FetchClothesInfo. SpriteInfo drives
    /// ApplyClothesWithSprite and GetPreviewSprite, PortraitSuffix drives TryMatchBestPortrait, and
    /// DefaultPortraitForPreview is the second choice in GetPortraitInfo.
    /// </summary>
    public readonly struct NpcClothesInfo
    {
        public NpcClothesInfo() { }

        public readonly ClothesKind Clothes;

        [GameAssetId<PrefabAsset>]
        public readonly Guid? ReplacePrefab;

        [Tooltip("Agent sprite information")]
        public readonly AgentSpriteInfo? SpriteInfo;

        public readonly Cosmetic? Cosmetic;
        public readonly ClothesInfoFlags Flags;

        [Tooltip("Custom animation for preview only on pause menu")]
        public readonly string? CustomAnimationForPreview;

        [Tooltip("Optional default portrait on pause menu")]
        public readonly string? DefaultPortraitForPreview;

        [Tooltip("Optional suffix applied to portraits once with this outfit")]
        public readonly string? PortraitSuffix;

        [Tooltip("Will be shown on social menu")]
        public readonly Portrait FullBodyPortrait = new();
    }

    public class NpcProfileAsset : GameAsset
    {
        public override string EditorFolder => $"#{Icon}Npcs";
        public override char Icon => '\uF2BB';
        public override System.Numerics.Vector4 EditorColor => new System.Numerics.Vector4(1.0f, 0.8f, 0.25f, 1);

        public readonly NpcId Id;

        public readonly LocalizedString LocalizedNpcName = new();

        public readonly Gender Gender;

        [Tooltip("Birthday, if applicable")]
        public readonly CalendarDayTime? Birthday;

        public readonly RelationshipStatus RelationshipStatus;

        public readonly NpcOrigin Origin;

        public readonly DisplayInformationSettings DisplayInfo;

        public readonly Portrait NpcIcon = new();

        public readonly Portrait ComputerPortrait = new();

        [GameAssetId<PrefabAsset>]
        public readonly Guid Prefab = Guid.Empty;

        /// <summary>
        /// Source for both affinity caches. The builders assign by key, so when two entries share
        /// an item id or a kind, the later entry wins.
        /// </summary>
        [Folder]
        [Serialize]
        private readonly ImmutableArray<ItemAffinity> _itemAffinities = ImmutableArray<ItemAffinity>.Empty;

        /// <summary>
        /// Source for the clothes cache. When two entries share a ClothesKind, the later one
        /// replaces the earlier.
        /// </summary>
        [Folder]
        [Serialize]
        private readonly ImmutableArray<NpcClothesInfo> _clothesInfo = ImmutableArray<NpcClothesInfo>.Empty;


        [Folder]
        [Serialize]
        private readonly ImmutableArray<CosmeticInfo> _cosmeticInfo = ImmutableArray<CosmeticInfo>.Empty;

        [Folder]
        public readonly ImmutableArray<ClosenessLevelInfo> ClosenessLevels = ImmutableArray<ClosenessLevelInfo>.Empty;

        /// <summary>
        /// Source for the mood cache. A duplicate mood keeps only its last entry.
        /// </summary>
        [Folder]
        [Serialize]
        public readonly ImmutableArray<MoodInfo> _moodInfo = ImmutableArray<MoodInfo>.Empty;

        public readonly JobKind Job = JobKind.None;

        public readonly ImmutableArray<Quest> Quests = ImmutableArray<Quest>.Empty;

        public readonly SituationComponent Status = new();

        public readonly SituationComponent WalkDialogue = new();

        public readonly SituationComponent ImportantDialogue = new();

        public readonly SituationComponent TutorialDialogue = new();

        [Tooltip("Spoken after anything on the important or scene was already said.")]
        public readonly SituationComponent FillerDialogue = new();

        [Tooltip("Only spoken when there's nothing else to say.")]
        public readonly SituationComponent FallbackDialogue = new();

        public readonly SituationComponent BoringPresentDialogue = new();

        public readonly SituationComponent? OnJobChosen;

        public readonly SituationComponent? OnAskAboutJob;

        public readonly ImmutableArray<ICondition>? IsUpsetWhen;

        public readonly ImmutableArray<ICondition>? IsSadWhen;

        public readonly ImmutableArray<ICondition>? IgnorePresentsWhenAny;

        [GameAssetId<RoadSpeakerAsset>]
        public readonly Guid SpeakerAsset = Guid.Empty;

        [Folder]
        [GameAssetId<BarducCardAsset>]
        public readonly ImmutableArray<Guid> BarducDeck = ImmutableArray<Guid>.Empty;

        /// <summary>
        /// The five caches below are null until their Fetch method first builds them, and
        /// OnModified sets them back to null.
        /// </summary>
        ImmutableDictionary<ItemKind, ItemAffinity>? _itemsKindCache = null;

        ImmutableDictionary<Guid, ItemAffinity>? _itemsAffinitiesCache = null;

        ImmutableDictionary<ClothesKind, NpcClothesInfo>? _clothesInfoCache = null;

        ImmutableDictionary<Cosmetic, CosmeticInfo>? _cosmeticInfoCache = null;

        ImmutableDictionary<NpcMood, MoodInfo>? _moodInfoCache = null;

        public ImmutableArray<NpcClothesInfo> ClothesInfo => _clothesInfo;

        /// <summary>
        /// Searches by each quest's QuestProgress value, not by its position in Quests. It returns
        /// the first match, or null when nothing matches or Quests is empty.
        /// </summary>
        public Quest? TryFetchQuestAt(int id)
        {
            foreach (var quest in Quests)
            {
                if (quest.QuestProgress == id)
                    return quest;
            }
            return null;
        }

        public ImmutableArray<ItemAffinity> FetchAllItemAffinities() => _itemAffinities;

        /// <summary>
        /// An entry keyed by this exact item id wins. Otherwise the item asset is loaded and an
        /// entry for its kind is used. The result is null when neither matches, the id doesn't
        /// resolve to an ItemAsset, or the item's kind is None.
        /// </summary>
        public ItemAffinity? FetchItemAffinity(Guid guid)
        {
            if (_itemsAffinitiesCache is null)
            {
                // lazy instantiation for cache
                var builder = ImmutableDictionary.CreateBuilder<Guid, ItemAffinity>();
                foreach (var affinity in _itemAffinities)
                {
                    if (affinity.Item is not null)
                        builder[affinity.Item.Value] = affinity;
                }
                _itemsAffinitiesCache = builder.ToImmutable();
            }

            // Check individual item first
            if (_itemsAffinitiesCache.TryGetValue(guid, out var itemAffinity))
            {
                return itemAffinity;
            }

            // Check item kind
            var item = Game.Data.TryGetAsset<ItemAsset>(guid);
            // Kind None is never looked up, so an affinity keyed on None can't match here.
            if (item is not null && item.Item.Kind != ItemKind.None)
            {
                // The kind cache is built only once a lookup misses on item id and reaches an item
                // with a real kind.
                if (_itemsKindCache is null)
                {
                    // lazy instantiation for cache
                    var builder = ImmutableDictionary.CreateBuilder<ItemKind, ItemAffinity>();
                    foreach (var affinity in _itemAffinities)
                    {
                        if (affinity.Kind is not null)
                            builder[affinity.Kind.Value] = affinity;
                    }
                    _itemsKindCache = builder.ToImmutable();
                }

                if (_itemsKindCache.TryGetValue(item.Item.Kind, out var itemKindAffinity))
                {
                    return itemKindAffinity;
                }
            }

            return null;
        }
        /// <summary>
        /// Returns the entry for this mood or null. The first call builds the mood cache from
        /// _moodInfo.
        /// </summary>
        public MoodInfo? FetchMoodInfo(NpcMood mood)
        {
            if (_moodInfoCache is null)
            {
                // lazy instantiation for cache
                var builder = ImmutableDictionary.CreateBuilder<NpcMood, MoodInfo>();
                foreach (var mInfo in _moodInfo)
                {
                    builder[mInfo.Mood] = mInfo;
                }
                _moodInfoCache = builder.ToImmutable();
            }

            // Check individual mood first
            if (_moodInfoCache.TryGetValue(mood, out var moodInfo))
            {
                return moodInfo;
            }
            return null;
        }
        /// <summary>
        /// GetPreviewSprite, GetPortraitInfo and TryMatchBestPortrait all call this, so whichever
        /// runs first builds the clothes cache.
        /// </summary>
        public NpcClothesInfo? FetchClothesInfo(ClothesKind kind)
        {
            if (_clothesInfoCache is null)
            {
                // lazy instantiation for cache
                var builder = ImmutableDictionary.CreateBuilder<ClothesKind, NpcClothesInfo>();
                foreach (var clothe in _clothesInfo)
                {
                    builder[clothe.Clothes] = clothe;
                }
                _clothesInfoCache = builder.ToImmutable();
            }

            // Check individual item first
            if (_clothesInfoCache.TryGetValue(kind, out var clothesInfo))
            {
                return clothesInfo;
            }
            return null;
        }

        /// <summary>
        /// Dresses the entity in place: the clothes' agent sprite, when they have one, and their kind.
        /// </summary>
        public void ApplyClothesWithSprite(Bang.Entities.Entity e, NpcClothesInfo info)
        {
            // Without SpriteInfo the agent sprite isn't set, and only the clothing kind is written
            // to the entity.
            if (info.SpriteInfo is AgentSpriteInfo sprite)
            {
                e.SetAgentSprite(RoadEntityServices.GetAgentSpriteForNpc(sprite));
            }

            e.SetNpcClothing(info.Clothes);
        }

        /// <summary>
        /// Keyed by each CosmeticInfo's Cosmetic value. Later duplicates overwrite earlier ones,
        /// and the result is null when the cosmetic has no entry.
        /// </summary>
        public CosmeticInfo? FetchCosmeticInfo(Cosmetic cosmetic)
        {
            if (_cosmeticInfoCache is null)
            {
                // lazy instantiation for cache
                var builder = ImmutableDictionary.CreateBuilder<Cosmetic, CosmeticInfo>();
                foreach (var info in _cosmeticInfo)
                {
                    builder[info.Cosmetic] = info;
                }
                _cosmeticInfoCache = builder.ToImmutable();
            }

            // Check individual item first
            if (_cosmeticInfoCache.TryGetValue(cosmetic, out var cosmeticInfo))
            {
                return cosmeticInfo;
            }
            return null;
        }


        /// <summary>
        /// Returns null when the clothes kind has no entry or its entry has no agent sprite.
        /// Otherwise it builds a portrait on that sprite with the animation chosen below.
        /// </summary>
        public Portrait? GetPreviewSprite(ClothesKind clothes)
        {
            var fetch = FetchClothesInfo(clothes);

            if (fetch is null)
                return null;

            if(fetch.Value.SpriteInfo is not AgentSpriteInfo info)
                return null;

            // CustomAnimationForPreview wins when set. Otherwise Idle is used as is under
            // IgnoreFacing, else it gets "s" appended, e.g. "idle_" gives "idle_s".
            string animation = fetch.Value.CustomAnimationForPreview ?? (info.Flags.HasFlag(NpcSpriteInformation.IgnoreFacing) ? (info.Idle) : (info.Idle+"s"));
            return new Portrait(info.Sprite, animation ?? string.Empty);
        }

        /// <summary>
        /// Picks a portrait name by priority: the mood entry's PortraitAnimation, then the outfit's
        /// DefaultPortraitForPreview, then the speaker's DefaultPortrait or "Idle". The result is
        /// null when SpeakerAsset doesn't resolve to a RoadSpeakerAsset.
        /// </summary>
        public PortraitInfo? GetPortraitInfo(ClothesKind clothes, NpcMood mood)
        {
            // Here the speaker is needed only for its DefaultPortrait fallback.
            // TryMatchBestPortrait loads it again itself.
            if (Game.Data.TryGetAsset<RoadSpeakerAsset>(SpeakerAsset) is not RoadSpeakerAsset asset)
            {
                return null;
            }

            if (FetchMoodInfo(mood) is MoodInfo moodInfo)
            {
                // if there's a mood info, always use it
                return TryMatchBestPortrait(clothes, moodInfo.PortraitAnimation);
            }
            
            if (FetchClothesInfo(clothes) is NpcClothesInfo info && info.DefaultPortraitForPreview is string defaultPortrait)
            {
                // if there's not a mood info, use the default portrait from clothing
                return TryMatchBestPortrait(clothes, defaultPortrait);
            }
            
            // fallback to default from speaker
            return TryMatchBestPortrait(clothes, asset.DefaultPortrait ?? "Idle");
        }

        /// <summary>
        /// Returns the first match among the three names tried below, or null if none is in the
        /// speaker's Portraits or the speaker doesn't resolve.
        /// </summary>
        public PortraitInfo? TryMatchBestPortrait(ClothesKind clothes, string name)
        {
            // This function tries to figure out if this outfit has a custom portrait and searches for an nice looking equivalent,
            // i.e: if the outfit is called Pijamas, and the emotion is thinking, and the speaker is named "Fiona", we'll first search 
            // for a portrait called Fiona_Thinking_Pijamas, if that doesn't exist, Fiona_Thinking, and then just Thinking

            if (Game.Data.TryGetAsset<RoadSpeakerAsset>(SpeakerAsset) is not RoadSpeakerAsset asset)
            {
                return null;
            }


            string? suffix = null;
            if (FetchClothesInfo(clothes) is NpcClothesInfo info)
            {
                suffix = info.PortraitSuffix;
            }

            // Example with suffix "_Pijamas": "Thinking" becomes "Thinking_Pijamas", while
            // "Thinking_Pijamas" stays as is. With no entry for the outfit, or a null suffix,
            // withSuffix equals name.
            string withSuffix = name;
            if (suffix is not null && !name.EndsWith(suffix))
            {
                // Only append if it doesn't end with the suffix, this is allowed to happen to avoid cases like Normal always becoming Normal_Pijamas etc
                withSuffix = name + suffix;
            }

            if (asset.Portraits.TryGetValue(withSuffix, out var portrait))
            {
                // First, search for an Outfit and Emotion matched up
                return portrait;
            }

            // This second try uses the speaker's default name, not the requested one, so an
            // outfit-specific default is preferred over the bare requested name. Null parts
            // concatenate as empty.
            string defaultWithSuffix = asset.DefaultPortrait + suffix;
            if (asset.Portraits.TryGetValue(defaultWithSuffix, out portrait))
            {
                // Still not found, first find default and then the outfit for that default
                return portrait;
            }

            // Final attempt, just search for the original name on speaker
            if (asset.Portraits.TryGetValue(name, out portrait))
            {
                return portrait;
            }

            return null;
        }

        /// <summary>
        /// Every cache must be cleared here. One left out would keep answering lookups from the
        /// arrays as they were before the edit.
        /// </summary>
        protected override void OnModified()
        {
            _itemsKindCache = null;
            _itemsAffinitiesCache = null;
            _clothesInfoCache = null;
            _moodInfoCache = null;
            _cosmeticInfoCache = null;
        }
    }
}
