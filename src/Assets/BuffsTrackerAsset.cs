/*
 * Stores three authored lists of buff relations: how a buff behaves when it stacks, which buff is
 * removed when another is added, and which buffs spawn others. Each list is exposed as an
 * immutable dictionary keyed by the buff that triggers the rule. All three dictionaries are built
 * together by InitializeBuffsCache the first time any of the properties is read, so reading one
 * property builds all of them. OnModified clears all three so that edits show up on the next read.
 */
using Bang;
using Murder.Assets;
using Murder.Attributes;
using Murder.Diagnostics;
using Murder.Save;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Core;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;

namespace Road.Assets
{
    /// <summary>
    /// BuffStackStackInfo is the stacking rule for the buff in From, and the stacking cache is
    /// keyed by From. Field initializers run only through the explicit parameterless constructor,
    /// so a default(BuffStackInfo) has a zero Flags value instead of ReplaceBuffOnStackAdd.
    /// </summary>
    public readonly struct BuffStackInfo
    {
        [GameAssetId<BuffAsset>]
        public readonly Guid From;

        [GameAssetId<BuffAsset>]
        public readonly Guid To;

        public readonly BuffStackFlags Flags = BuffStackFlags.ReplaceBuffOnStackAdd;

        public BuffStackInfo()
        {
        }
    }

    /// <summary>
    /// BuffsToRemoveOnStack is keyed by Added. ToRemove names the buff that the rule removes.
    /// </summary>
    public readonly struct BuffOverrideInfo
    {
        [GameAssetId<BuffAsset>]
        public readonly Guid Added;

        [GameAssetId<BuffAsset>]
        public readonly Guid ToRemove;

        public BuffOverrideInfo()
        {
        }
    }

    /// <summary>
    /// The cache is keyed by From. ToAnyOf lists the candidate buffs and is empty unless it is
    /// authored.
    /// </summary>
    public readonly struct BuffThatCreatesOtherBuffs
    {
        [GameAssetId<BuffAsset>]
        public readonly Guid From;

        [GameAssetId<BuffAsset>]
        public readonly ImmutableArray<Guid> ToAnyOf = ImmutableArray<Guid>.Empty;

        public BuffThatCreatesOtherBuffs()
        {
        }
    }

    public class BuffsTrackerAsset : GameAsset
    {
        [Serialize]
        private readonly ImmutableArray<BuffStackInfo> _buffsToActOnStack = ImmutableArray<BuffStackInfo>.Empty;

        [Serialize]
        private readonly ImmutableArray<BuffOverrideInfo> _buffsToRemoveOnAdded = ImmutableArray<BuffOverrideInfo>.Empty;

        [Serialize]
        private readonly ImmutableArray<BuffThatCreatesOtherBuffs> _buffThatCreatesOtherBuffs = ImmutableArray<BuffThatCreatesOtherBuffs>.Empty;

        /// <summary>
        /// All three caches are null until the first property read or after OnModified. They are
        /// always set or cleared together.
        /// </summary>
        private ImmutableDictionary<Guid, BuffOverrideInfo>? _buffsToRemoveOnAddedCache = null;
        private ImmutableDictionary<Guid, BuffStackInfo>? _buffsToActOnStackCache = null;
        private ImmutableDictionary<Guid, BuffThatCreatesOtherBuffs>? _buffThatCreatesOtherBuffsCache = null;

        public override char Icon => '\uF568';
        public override Vector4 EditorColor => new Vector4(0.23f, 0.9f, 0.4f, 1);

        public override string EditorFolder => "#\uF568Trackers";

        public ImmutableDictionary<Guid, BuffOverrideInfo> BuffsToRemoveOnStack
        {
            get
            {
                // A null cache rebuilds all three dictionaries, not only the one being read.
                if (_buffsToRemoveOnAddedCache == null)
                {
                    InitializeBuffsCache();
                }
                return _buffsToRemoveOnAddedCache;
            }
        }

        public ImmutableDictionary<Guid, BuffStackInfo> BuffsToActOnStack
        {
            get
            {
                if (_buffsToActOnStackCache == null)
                {
                    InitializeBuffsCache();
                }
                return _buffsToActOnStackCache;
            }
        }

        public ImmutableDictionary<Guid, BuffThatCreatesOtherBuffs> BuffThatCreatesOtherBuffs
        {
            get
            {
                if (_buffThatCreatesOtherBuffsCache == null)
                {
                    InitializeBuffsCache();
                }
                return _buffThatCreatesOtherBuffsCache;
            }
        }

        [MemberNotNull(nameof(_buffsToActOnStackCache), nameof(_buffsToRemoveOnAddedCache), nameof(_buffThatCreatesOtherBuffsCache))]
        private void InitializeBuffsCache()
        {
            // ToImmutableDictionary throws ArgumentException when two entries share a key but
            // differ in value. Duplicate keys are therefore rejected rather than overwritten.
            var toStack = _buffsToActOnStack.ToImmutableDictionary(kv => kv.From, kv => kv);
            _buffsToActOnStackCache = toStack;

            // This one is keyed by Added, not From. One added buff can carry only one removal
            // rule.
            var toRemoveOnAdded = _buffsToRemoveOnAdded.ToImmutableDictionary(kv => kv.Added, kv => kv);
            _buffsToRemoveOnAddedCache = toRemoveOnAdded;

            var toCreateBuffs = _buffThatCreatesOtherBuffs.ToImmutableDictionary(kv => kv.From, kv => kv);
            _buffThatCreatesOtherBuffsCache = toCreateBuffs;
        }

        protected override void OnModified()
        {
            base.OnModified();

            _buffsToActOnStackCache = null;
            _buffsToRemoveOnAddedCache = null;
            _buffThatCreatesOtherBuffsCache = null;
        }
    }
}
