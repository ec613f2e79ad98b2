/*
 * Picks a random enemy of the entity's faction, as listed by AiServices.FilterEnemies, from those
 * strictly within _minDistance, optionally skipping any hidden behind blocking tiles. The
 * candidate list is a field kept between calls, so Search clears it before filling it. When
 * nothing qualifies, the search fails with targetId -1.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Murder;
using Murder.Attributes;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road;
using Road.Components;
using Road.Components.Player;
using Road.Core;
using Road.Messages;
using Road.Services;
using Road.StateMachines.AiStates;
using System.Numerics;

namespace Road.StateMachines.AiDecisions
{
    /// <summary>
    /// Finds any entity within the range.
    /// </summary>
    public readonly struct FindRandomInRange : IAiFinder
    {
        /// <summary>
        /// Search radius. Enemies count only when strictly closer than this, compared as squared
        /// lengths.
        /// </summary>
        [ShowInEditor]
        private readonly float _minDistance;

        [ShowInEditor]
        private readonly bool _requiresSight;

        // Small cache to use when searching, as to not alloc memory.
        private readonly List<Entity> _candidatescache = new();
        
        public FindRandomInRange()
        {
            _minDistance = 00;
            _requiresSight = false;
        }

        public bool Search(World world, Entity entity, out int targetId)
        {
            var faction = entity.GetFaction();
            Vector2 from = entity.GetGlobalPosition();

            targetId = -1;
            // Clearing drops candidates left from an earlier search, because the same list object
            // serves every call.
            _candidatescache.Clear();
            
            foreach (var enemy in AiServices.FilterEnemies(world, faction.Faction))
            {
                Vector2 to = enemy.GetGlobalPosition();

                // A tile hit on the segment from this entity to the enemy means sight is blocked,
                // so that enemy is skipped.
                if (_requiresSight && PhysicsServices.RaycastTiles(world, from, to, PositionExtensions.BLOCKING, out _))
                {
                    continue;
                }

                // With _minDistance 10, an enemy 6 right and 8 down gives 36+64=100, which is not
                // below 100, so it is left out.
                if ((to - from).LengthSquared() < MathF.Pow(_minDistance, 2))
                {
                    _candidatescache.Add(enemy);
                }
            }

            if (_candidatescache.Count == 0)
                return false;

            targetId = _candidatescache.GetRandom(Game.Random).EntityId;

            return true;
        }
    }
}
