/*
 * Compares the distance from the entity to a target against _distance, using the selected
 * comparison, and can also require an unblocked tile line between them. The same Check serves both
 * the trigger and the decision interface. A target that no longer exists always yields false.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Messages;
using Road.Services;
using Road.StateMachines.AiStates;
using Murder.Attributes;
using Murder.Core.Geometry;
using System.Numerics;

namespace Road.StateMachines.AiStates
{
    public readonly struct CompareDistance : IAiTrigger, IAiDecision
    {
        public enum ComparissonType
        {
            Equals,
            LessThan,
            BiggerThan
        }

        [Bang.Serialize]
        private readonly float _distance;

        [Bang.Serialize]
        private readonly ComparissonType _comparrissonType;

        [Bang.Serialize]
        private readonly bool _requiresVision;

        public CompareDistance()
        {
            // By default the check is met when the target is closer than 16 units, with no vision
            // test.
            _distance = 16;
            _comparrissonType = ComparissonType.LessThan;
            _requiresVision = false;
        }

        public bool Check(World world, Entity entity, int targetId)
        {
            bool met = false;
            
            Entity? target = world.TryGetEntity(targetId);
            if (target is not null)
            {
                Vector2 from = entity.GetGlobalPosition();
                Vector2 to = target.GetGlobalPosition();
                // Only the squared length of this vector is used, so its direction does not
                // matter.
                Vector2 delta = from - to;

                switch (_comparrissonType)
                {
                    case ComparissonType.Equals:
                        // Met only on exact float equality, e.g. a squared length of exactly 256
                        // for distance 16.
                        met = delta.LengthSquared() == MathF.Pow(_distance, 2);
                        break;
                    case ComparissonType.LessThan:
                        // With distance 16, a target 12 right and 9 down gives 144+81=225, which
                        // is below 256, so the check is met.
                        met = delta.LengthSquared() < MathF.Pow(_distance, 2);
                        break;
                    case ComparissonType.BiggerThan:
                        met = delta.LengthSquared() > MathF.Pow(_distance, 2);
                        break;
                }

                // The raycast runs only after the distance test has passed. A tile hit turns a met
                // comparison into false.
                if (met && _requiresVision)
                {
                    if (PhysicsServices.RaycastTiles(world, from, to, PositionExtensions.BLOCKING, out var _))
                    {
                        return false;
                    }
                }
            }

            return met;
        }
    }
}
