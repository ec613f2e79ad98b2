/*
 * Takes the enemy nearest to the entity via AiServices.TryFindNearest, then accepts it only if it
 * has a position, lies strictly within _minDistance and, when sight is required, has no blocking
 * tile in between. Only that nearest enemy is tested, so if it is blocked or out of range, the
 * search fails even when another enemy would qualify.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Services;
using Road.StateMachines.AiStates;
using Murder.Attributes;
using N = System.Numerics;

namespace Road.StateMachines.AiStates
{
    /// <summary>
    /// Finds the nearest candidate within a given range.
    /// </summary>
    public readonly struct FindNearest : IAiFinder
    {
        [ShowInEditor]
        private readonly float _minDistance;

        [ShowInEditor]
        private readonly bool _requiresSight;

        public FindNearest()
        {
            _minDistance = 100;
            _requiresSight = false;
        }

        public bool Search(World world, Entity entity, out int targetId)
        {
            var faction = entity.GetFaction();

            Entity? result = AiServices.TryFindNearest(entity.GetGlobalPosition(),
                AiServices.FilterEnemies(world, faction.Faction));

            if (result is not null)
            {
                // Assigned before the checks. Failing the sight check returns false with this id
                // still set, while the other failing paths reset it to -1.
                targetId = result.EntityId;

                // An enemy without a position component fails the search.
                if (world.GetEntity(targetId).TryGetPosition() is PositionComponent candidatePosition)
                {
                    N.Vector2 to = candidatePosition.GetGlobal();
                    N.Vector2 from = entity.GetGlobalPosition();

                    if (_requiresSight)
                    {
                        if (PhysicsServices.RaycastTiles(world, from, to, PositionExtensions.BLOCKING, out _))
                        {
                            return false;
                        }
                    }

                    // With the default 100, an enemy 60 across and 80 down gives 3600+6400=10000,
                    // which is not below 10000, so it is rejected.
                    if ((to - from).LengthSquared() < MathF.Pow(_minDistance, 2))
                    {
                        return true;
                    }
                }
            }

            targetId = -1;
            return false;
        }
    }
}
