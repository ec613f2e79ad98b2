/*
 * Answers whether an item can be given as a gift. An item qualifies when any NpcProfileAsset lists
 * it among its item affinities. The set is gathered from every NPC profile asset on the first
 * query and kept until OnModified clears it.
 */
using Murder;
using Murder.Assets;
using Murder.Diagnostics;
using Murder.Save;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets.Inventory;
using Road.Core;
using Road.Core.Inventory;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Text.Json.Serialization;

namespace Road.Assets
{
    public class GiftTrackerAsset : GameAsset
    {
        private ImmutableHashSet<Guid>? _canBeGifted = null;

        public override char Icon => '\uF568';
        public override Vector4 EditorColor => new Vector4(0.23f, 0.9f, 0.4f, 1);

        public override string EditorFolder => "#\uF568Trackers";

        public bool CheckCanBeGifted(Guid item)
        {
            if (_canBeGifted == null)
            {
                Initialize();
            }

            // An item that no profile lists returns false.
            return _canBeGifted.Contains(item);
        }

        [MemberNotNull(nameof(_canBeGifted))]
        private void Initialize()
        {
            // Returns early when the set already exists, so calling this again does not rescan the
            // assets.
            if (_canBeGifted != null)
            {
                return;
            }

            ImmutableHashSet<Guid>.Builder builder = ImmutableHashSet.CreateBuilder<Guid>();

            // Loop all immutable arrays of items used for affinity.
            foreach ((var _, var asset) in Game.Data.FilterAllAssets(typeof(NpcProfileAsset)))
            {
                var affinity = ((NpcProfileAsset)asset).FetchAllItemAffinities(); 
                foreach (var affin in affinity)
                {
                    // Affinities without an item are skipped. An item named by several profiles is
                    // stored once in the set.
                    if (affin.Item != null)
                    {
                        builder.Add((Guid)affin.Item);
                    }
                }
            }

            _canBeGifted = builder.ToImmutable();
        }

        protected override void OnModified()
        {
            base.OnModified();
            _canBeGifted = null;
        }
    }
}
