/*
 * Loops a character between fetching and delivering during a cutscene. GoPick pathfinds with A* to
 * one of three pick anchors chosen at random, waits two seconds, then hands over to DeliverToSpot.
 * DeliverToSpot walks with carry sprites to the feed anchor, faces up and may play a serialized
 * animation before starting GoPick again. Both states look up the cutscene target again on each
 * entry, and they swap the agent sprite prefixes to match walking empty-handed or carrying.
 */
using Bang.StateMachines;
using Murder;
using Murder.Core.Ai;
using Murder.Services;
using Murder.Utilities.Attributes;
using Bang.Entities;
using Road.Services;
using System.Numerics;
using Murder.Components;
using Murder.Helpers;
using Murder.Utilities;
using Bang;

namespace Road.StateMachines
{
    public class ClayCarryingRocksStateMachine : CutsceneStateMachine
    {
        /// <summary>
        /// Animation played at the feed spot. An empty value skips it.
        /// </summary>
        [Serialize] private readonly string _animationOnDestination = string.Empty;
        /// <summary>
        /// Seconds to keep the destination animation looping. At -1 the animation plays without
        /// Loop and without a wait.
        /// </summary>
        [Serialize] private readonly float _duration = -1f;

        public ClayCarryingRocksStateMachine()
        {
            State(GoPick);
        }

        IEnumerator<Wait> GoPick()
        {
            Entity cutscene = FetchRequiredTarget("cutscene", nameof(GoPick));

            var agent = Entity.GetAgentSprite();
            Entity.SetAgentSprite(agent.WithIdleAndWalkPrefix("idle_", "walk_"));
            // Next(3) yields 0, 1 or 2, so each pick anchor is equally likely; the default arm
            // covers 2.
            int nextPick = Game.Random.Next(3);
            Vector2 pickSpot = nextPick switch
            {
                0 => FetchRequiredAnchor(cutscene, "pick1", nameof(GoPick)),
                1 => FetchRequiredAnchor(cutscene, "pick2", nameof(GoPick)),
                _ => FetchRequiredAnchor(cutscene, "pick3", nameof(GoPick)),
            };

            Entity.SetPathfind(pickSpot, PathfindAlgorithmKind.Astar);
            // Polls every frame until the pathfind stops moving the entity.
            while (Entity.IsMoving())
            {
                yield return Wait.NextFrame;
            }

            yield return Wait.ForSeconds(2);

            yield return GoTo(DeliverToSpot);
        }

        IEnumerator<Wait> DeliverToSpot()
        {
            Entity cutscene = FetchRequiredTarget("cutscene", nameof(DeliverToSpot));

            Entity.SetAgentSprite(Entity.GetAgentSprite().WithIdleAndWalkPrefix("carry_idle_", "carry_"));
            Entity.SetPathfind(FetchRequiredAnchor(cutscene, "feed", nameof(DeliverToSpot)), PathfindAlgorithmKind.Astar);
            while (Entity.IsMoving())
            {
                yield return Wait.NextFrame;
            }

            Entity.SetFacing(Direction.Up);
            yield return Wait.ForSeconds(1.5f);
            // Restores the plain idle and walk prefixes once the load has been delivered.
            Entity.SetAgentSprite(Entity.GetAgentSprite().WithIdleAndWalkPrefix("idle_", "walk_"));
            if (!string.IsNullOrEmpty(_animationOnDestination))
            {
                AnimationOverloadProperties properties = AnimationOverloadProperties.IgnoreFacing;
                // A set duration makes the animation loop. For example, 3 loops it for 3 seconds
                // and then removes the overload.
                if (_duration != -1f)
                {
                    properties |= AnimationOverloadProperties.Loop;
                }

                EntityServices.PlayAnimationOverload(Entity, _animationOnDestination, properties: properties);

                // Wait until the animation ends.
                if (_duration != -1f)
                {
                    yield return Wait.ForSeconds(_duration);
                    Entity.RemoveAnimationOverload();
                }
            }


            yield return Wait.ForSeconds(1.5f);

            yield return GoTo(GoPick);
        }
    }
}
