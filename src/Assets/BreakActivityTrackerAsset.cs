/*
 * Holds the authored break-activity locations and the global rules that stop the player from
 * advancing time. It finds a location by its id through a dictionary that is built on the first
 * TryGetInfo call. OnModified drops that dictionary, so the next lookup rebuilds it from the
 * current Locations.
 */
using System.Collections.Immutable;
using Bang;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Core.Geometry;
using Murder.Diagnostics;
using Murder.Save;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets.Inventory;
using Road.Core;
using Road.StateMachines;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;

namespace Road.Assets
{
    public class BreakActivityTrackerAsset : GameAsset
    {
        public override char Icon => '\uF568';
        public override Vector4 EditorColor => new Vector4(0.23f, 0.9f, 0.4f, 1);

        public override string EditorFolder => "#\uF568Trackers";

        /// <summary>
        /// Global rules that will not allow the player to advance time
        /// </summary>
        [Folder]
        [Tooltip("Global rules that will not allow the player to advance time")]
        [Serialize]
        public readonly ImmutableArray<DisableRule> DisableOnRules = ImmutableArray<DisableRule>.Empty;

        [Folder]
        public readonly ImmutableArray<BreakActivityLocationInfo> Locations = ImmutableArray<BreakActivityLocationInfo>.Empty;

        /// <summary>
        /// Maps location id to info. It is null until the first lookup and again after OnModified.
        /// </summary>
        private Dictionary<BreakActivityLocationId, BreakActivityLocationInfo>? _cache = null;

        public BreakActivityLocationInfo? TryGetInfo(BreakActivityLocationId id)
        {
            if (_cache is null)
            {
                _cache = new();
                // The index from Select is thrown away. Entries are read in array order, so when
                // an id is repeated, the warning is logged and the later entry replaces the
                // earlier one.
                foreach ((var info, int _) in Locations.Select((w, i) => (w, i)))
                {
                    if (_cache.ContainsKey(info.Id))
                    {
                        GameLogger.Warning($"{info.Id} present twice in dictionary for workbenches!");
                    }
                    _cache[info.Id] = info;
                }
            }

            // An id that is not in Locations returns null instead of throwing.
            if (!_cache.TryGetValue(id, out var result))
            {
                return null;
            }

            return result;
        }

        protected override void OnModified()
        {
            base.OnModified();

            _cache = null;
        }
    }
}
