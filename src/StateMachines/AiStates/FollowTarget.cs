/*
 * Each call of State does one step: it either points pathfinding at the target's current position,
 * or, when the target is within StopAtRange, clears pathfinding, the move target and the route. It
 * then yields a single frame. A missing target only clears pathfinding. ExitState removes
 * pathfinding, friction and the move target when the state is left.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Utilities;
using Road.Messages;
using Road.Services;
using Road.StateMachines.AiStates;
using Murder.Attributes;
using Murder.Core.Geometry;
using Road.Core;



using Murder.Core.Ai;

namespace Road.StateMachines.AiStates
{
    /// <summary>
    /// Follow the target constantly.
    /// </summary>
    public readonly struct FollowTarget : IAiTargetedState
    {
        /// <summary>
        /// With the default 0, the in-range branch never applies, because no squared length is
        /// below 0, so the agent keeps pathing.
        /// </summary>
        public readonly float StopAtRange = 0;
        /// <summary>
        /// Algorithm passed to SetPathfind whenever a path is requested.
        /// </summary>
        public readonly PathfindAlgorithmKind PathfindAlgorithm = PathfindAlgorithmKind.HAAstar;

        public FollowTarget() { }

        public void EnterState(World world, Entity entity)
        { }

        public void ExitState(World world, Entity entity)
        {
            entity.RemovePathfind();
            entity.RemoveFriction();
            entity.RemoveMoveTo();
        }

        public IEnumerator<Wait> State(World world, Entity entity, int targetId)
        {
            Entity? target = world.TryGetEntity(targetId);

            if (target is not null)
            {
                AgentComponent agent = entity.GetAgent();
                var targetPosition = target.GetGlobalPosition();
                if ((targetPosition - entity.GetGlobalPosition()).LengthSquared() < MathF.Pow(StopAtRange, 2))
                {
                    entity.RemovePathfind();
                    entity.RemoveMoveTo();
                    entity.RemoveRoute();
                }
                else
                {
                    entity.RemoveFriction();
                    // Targets the position sampled in this step, so each call re-aims at a moving
                    // target.
                    entity.SetPathfind(targetPosition, PathfindAlgorithm);
                }

                yield return Wait.NextFrame;
            }
            else
            {
                // If the target is destroyed, we can end the decision.
                entity.RemovePathfind();
                yield return Wait.NextFrame;
            }
        }
    }
}
