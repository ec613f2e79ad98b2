/*
 * Pushes overlapping push-away entities apart by changing their velocities. Each fixed update
 * takes a rolling batch of up to 30 filtered entities and queries the quadtree's PushAway
 * structure around each one. For every close neighbour, equal and opposite pushes are added.
 * Adjusted velocities collect in a dictionary, so later pairs in the same update build on earlier
 * pushes. At the end, every non-zero result is written back.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Murder.Core.Physics;
using Murder.Diagnostics;
using Murder.Utilities;
using System;
using System.Collections.Generic;
using System.Numerics;

namespace Road.Systems
{
    [Filter(typeof(PositionComponent), typeof(PushAwayComponent))]
    [Filter(ContextAccessorFilter.NoneOf, typeof(DisableEntityComponent))]
    internal class PushAwaySystem : IFixedUpdateSystem
    {
        /// <summary>
        /// With 70 entities, the batches are 0–29, 30–59 and 60–69, and then the step wraps back to
        /// 0.
        /// </summary>
        private const int MAX_ENTITIES_PER_FRAME = 30;

        /// <summary>
        /// Batch start, kept across updates.
        /// </summary>
        private int _currentStep = 0;

        /// <summary>
        /// Velocities changed this update, for both batch entities and neighbours outside the
        /// batch. Lookups prefer these over stored velocities.
        /// </summary>
        private readonly Dictionary<Entity, Vector2> _cachedSpeedList = new();
        private readonly List<(Entity, Vector2, PushAwayComponent)> _cachedEntities = new();
        /// <summary>
        /// Reused buffer for quadtree results. Each result carries the neighbour's position,
        /// component and a stored velocity.
        /// </summary>
        private readonly List<NodeInfo<(Entity, Vector2, PushAwayComponent, Vector2)>> _currentlyAffectedEntities = new();

        public void FixedUpdate(Context context)
        {
            _cachedSpeedList.Clear();
            _cachedEntities.Clear();

            // Only a batch of entities is processed each frame.
            bool reachedEnd = false;
            for (int i = _currentStep; i < _currentStep + MAX_ENTITIES_PER_FRAME; i++)
            {
                if (i >= context.Entities.Length)
                {
                    reachedEnd = true;
                    _currentStep = 0;
                    break;
                }

                Entity current = context.Entities[i];
                _cachedEntities.Add((current, current.GetGlobalPosition(), current.GetPushAway()));
            }

            // The step only advances when the list end was not hit. With exactly 60 entities, the
            // step reaches 60. The next update then finds 60 ≥ 60, resets to 0 and processes an
            // empty batch.
            if (!reachedEnd)
            {
                _currentStep += MAX_ENTITIES_PER_FRAME;
            }

            Quadtree quadtree = context.World.GetUniqueQuadtree().Quadtree;
            GameLogger.Verify(quadtree.PushAway != null);

            int index = 0;
            foreach (var (entity, position, pushAway) in _cachedEntities)
            {
                // The 1-based index is used only to spread coincident entities in different
                // directions.
                index++;

                Vector2 velocity;
                if (_cachedSpeedList.TryGetValue(entity, out Vector2 cachedVelocity))
                {
                    velocity = cachedVelocity;
                }
                else
                {
                    velocity = entity.TryGetVelocity()?.Velocity ?? Vector2.Zero;
                }

                _currentlyAffectedEntities.Clear();
                quadtree.PushAway.Retrieve(pushAway.GetBoundingBox(position), _currentlyAffectedEntities);

                foreach (var node in _currentlyAffectedEntities)
                {
                    var (other, otherPosition, otherPushAway, otherStoredVelocity) = node.EntityInfo;
                    if (other.EntityId == entity.EntityId)
                    {
                        continue;
                    }

                    Vector2 distance = position - otherPosition;
                    float distanceSquared = distance.LengthSquared();
                    if (distanceSquared == 0)
                    {
                        // Entities on the same spot get pushed in an arbitrary direction.
                        distance = Vector2.One.Rotate(MathF.PI * 2 * (index / (float)_cachedEntities.Count));
                        distanceSquared = 1;
                    }

                    // Sizes 4 and 6 give a minimum distance of 10, so minDistanceSquared is 100.
                    float minDistanceSquared = MathF.Pow(pushAway.Size + otherPushAway.Size, 2);
                    if (distanceSquared > minDistanceSquared)
                    {
                        continue;
                    }

                    Vector2 otherVelocity = _cachedSpeedList.TryGetValue(other, out Vector2 otherCachedVelocity) ? otherCachedVelocity : otherStoredVelocity;

                    Vector2 direction = distance.Normalized();
                    // (d² − min²)/min² lies between −1 and 0. At distance 5 it is (25 − 100)/100 =
                    // −0.75, so push points from this entity toward the neighbour.
                    Vector2 push = direction * (distanceSquared - minDistanceSquared) / minDistanceSquared;

                    // Pushes are applied only when the pair is not already moving apart along the
                    // separating direction.
                    if (Vector2.Dot(velocity - otherVelocity, direction) <= 0)
                    {
                        // Subtracting the negative push moves this entity away from the neighbour,
                        // scaled by the neighbour's strength. The neighbour gets the mirrored
                        // change, scaled by this entity's strength.
                        velocity = _cachedSpeedList[entity] = velocity - push * otherPushAway.Strength * 10f;
                        _cachedSpeedList[other] = otherVelocity + push * pushAway.Strength * 10f;
                    }
                }
            }

            foreach (var (entity, speed) in _cachedSpeedList)
            {
                // Zero results are not written, so those entities keep their current velocity.
                if (speed != Vector2.Zero)
                {
                    entity.SetVelocity(speed);
                }
            }
        }
    }
}
