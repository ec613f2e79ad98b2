/*
 * Lets the player sit on seat entities and stand up again. A standing player sits by pushing
 * toward a seat they are inside, from a supported direction, for more than 0.25 seconds. The seat
 * then runs a coroutine that freezes for a cutscene and plays the sit animation, while the player
 * is snapped onto the seat and marked sitting. After 0.81 seconds, holding movement in a supported
 * exit direction for over 0.15 seconds clears the sitting state and places the player beside the
 * seat. The three fields carry the tracked seat and timings between updates.
 */
using Road.Core.Input;
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core;
using Murder.Helpers;
using Murder.Messages;
using Murder.Messages.Physics;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Services;
using System.Numerics;
using Murder.Diagnostics;

namespace Road.Systems
{
    /// <summary>
    /// Context entities are the seats; the player is fetched separately from the world.
    /// </summary>
    [Filter(typeof(SitDownComponent))]
    public class SitDownSystem : IUpdateSystem
    {
        public void Update(Context context)
        {
            if (!context.HasAnyEntity)
            {
                return;
            }

            Entity? player = context.World.TryGetUniqueEntityPlayer();
            if (player is null)
            {
                return;
            }

            if (!player.HasIsSitting())
            {
                // A false result resets the tracked seat and timer, so a new approach starts from
                // scratch.
                if (!CheckToSit(context, player))
                {
                    _targetEntity = -1;
                    _timeStartedWaitingOnImpulse = 0;
                    return;
                }
            }
            else if (!CheckToStandupUp(context.World, player))
            {
                _timeStartedWaitingOnImpulse = 0;
            }
        }

        private bool CheckToSit(Context context, Entity player)
        {
            // Any skill-stopping, disabled, paused or interaction-blocking state, or a stop on the
            // sit skill, prevents sitting.
            if (player.HasStopSkills() || player.HasDisableAgent() || player.HasAgentPauseRuntime() ||
                player.HasBlockAllInteractOnButtonPress() || player.HasStopSelectedSkillOf(StopSelectedFlags.Sit))
            {
                return false;
            }

            // Sitting needs an impulse with a direction to push toward the seat.
            if (player.TryGetAgentImpulse() is not AgentImpulseComponent { Direction: Direction currentDirection })
            {
                return false;
            }

            Vector2 globalPosition = player.GetGlobalPosition();
            // The push is rounded to four directions so it can be matched against the seat's enter
            // flags.
            currentDirection = DirectionHelper.RoundTo4Directions(currentDirection, Orientation.Side);
            var flags = currentDirection.ToDirectionFlag();

            foreach (var e in context.Entities)
            {
                if (!e.HasPlayerInside())
                {
                    continue;
                }

                // The seat must lie roughly ahead: a dot product of at least 0.5 between the unit
                // offset and the push direction means within 60 degrees.
                if (Vector2.Dot((e.GetGlobalPosition() - globalPosition).NormalizedWithSanity(),
                        currentDirection.ToVector()) < 0.5f)
                {
                    continue;
                }

                SitDownComponent sitDown = e.GetSitDown();
                if (sitDown.SupportedEnterDirections.HasFlag(flags))
                {
                    // The first push toward a new seat only starts the timer; a push starting at
                    // 3.0 sits on the first update after 3.25.
                    if (_targetEntity != e.EntityId)
                    {
                        _targetEntity = e.EntityId;
                        _timeStartedWaitingOnImpulse = Game.Now;
                    }
                    else if (Game.Now - _timeStartedWaitingOnImpulse > 0.25f)
                    {
                        player.SetFacing(currentDirection);

                        // The coroutine runs on the seat while the player is snapped to the seat
                        // position with velocity and impulse cleared.
                        e.RunCoroutine(SitDown(context.World, player, sitDown));
                        player.SetPosition(e.GetGlobalPosition().ToPoint());
                        player.RemoveVelocity();
                        player.RemoveAgentImpulse();
                        
                        // The sit message and flag go to the seat's parent when there is one,
                        // otherwise to the seat itself.
                        var parent = e.TryFetchParent() ?? e;
                        parent.SendIsBeingSitMessage(true);
                        parent.SetIsBeingSitByPlayer();
                        
                        // IsSitting stores the seat's id, which stand-up later uses to find and
                        // release it.
                        player.SetIsSitting(e.EntityId);
                        SaveServices.SetStateValue("IsSitting", true);
                        _sitDownAt = Game.Now;
                    }

                    // True keeps the tracked seat and timer, both while waiting and right after
                    // sitting.
                    return true;
                }
            }

            return false;
        }

        private bool CheckToStandupUp(World world, Entity player)
        {
            // Stand-up is locked for 0.81 seconds after sitting, longer than the 0.75-second wait
            // in the sit coroutine.
            if (Game.Now - _sitDownAt < 0.81f)
            {
                return false;
            }

            Vector2 direction = Game.Input.GetAxis(InputAxis.Movement).Value;
            if (direction.HasValue())
            {
                // The stick input is reduced to four directions to compare with the seat's exit
                // flags.
                Direction currentDirection = DirectionHelper.FromVectorWith4Directions(direction);
                var flags = currentDirection.ToDirectionFlag();
                
                var targetEntity = world.TryGetEntity(_targetEntity);
                var isSitting = player.TryGetIsSitting();
                
                // Fall back to the entity being sat on if the tracked target is gone.
                if (targetEntity is null && isSitting is {} isSittingComponent)
                {
                    targetEntity = world.TryGetEntity(isSittingComponent.EntityBeingSit);
                }
                
                // If no seat can be found at all, any exit direction is accepted.
                if (targetEntity is not null && !targetEntity.GetSitDown().SupportedExitDirections.HasFlag(flags))
                {
                    return false;
                }
                
                // Zero means no hold is in progress, so the first update with input only records
                // the start time.
                if (_timeStartedWaitingOnImpulse == 0)
                {
                    _timeStartedWaitingOnImpulse = Game.Now;
                }
                else if (Game.Now - _timeStartedWaitingOnImpulse > 0.15f)
                {
                    player.SetAgentSprite(PlayerServices.GetPlayerSpriteComponent(false));

                    // The seat recorded in IsSitting is released, or its parent if it has one,
                    // even when it differs from the tracked seat.
                    if (isSitting is { } is2)
                    {
                        player.RemoveIsSitting();
                        SaveServices.SetStateValue("IsSitting", false);

                        var target = world.TryGetEntity(is2.EntityBeingSit);
                        target = target?.TryFetchParent() ?? target;
                        target?.SendIsBeingSitMessage(false);
                        target?.RemoveIsBeingSitByPlayer();
                    }

                    // The player ends a quarter cell (half cell times 0.5) from the seat's
                    // collider centre, or from their own position, in the chosen direction.
                    Vector2 center;
                    if (targetEntity != null && targetEntity.HasCollider())
                    {
                        center = targetEntity.GetColliderBoundingBox()!.Center;
                    }
                    else
                    {
                        center = player.GetGlobalPosition();
                    }

                    player.RemoveAnimationOverload();
                    player.SetFacing(currentDirection);
                    player.SetPosition(center + currentDirection.ToVector() * Grid.HalfCellSize * 0.5f);

                    _targetEntity = -1;
                    _timeStartedWaitingOnImpulse = 0;

                }

                // True means input was present, even while the hold is still timing.
                return true;
            }

            return false;
        }

        /// <summary>
        /// The using declaration holds the freeze until the iterator finishes, keeping the player
        /// stopped through the 0.75-second wait. Only after that wait does the player turn to face
        /// opposite the seat's facing.
        /// </summary>
        public static IEnumerator<Wait> SitDown(World world, Entity player, SitDownComponent sitDownComponent)
        {
            using var freeze = new FreezeForCutscene(world, FreezeForCutsceneFlags.StopPlayer | FreezeForCutsceneFlags.ShowUi);
            
            player.SetAgentSprite(PlayerServices.GetPlayerSpriteComponent(true));

            Direction facingDirection = sitDownComponent.SitDownFacing;

            // Plays sit_down then sit with movement stopped indefinitely; stand-up removes this
            // overload.
            player.PlayAnimationOverload(["sit_down", "sit"], AnimationOverloadProperties.StopMovementIndefinitely);
            yield return Wait.ForSeconds(0.75f);
            player.SetFacing(facingDirection.Invert());
        }

        /// <summary>
        /// Immediate variant with no freeze or wait: it sets the sitting sprite, plays only sit and
        /// turns at once.
        /// </summary>
        public static void SitDown(Entity player, SitDownComponent sitDownComponent)
        {
            player.SetAgentSprite(PlayerServices.GetPlayerSpriteComponent(true));

            Direction facingDirection = sitDownComponent.SitDownFacing;

            player.PlayAnimationOverload("sit", AnimationOverloadProperties.None);
            player.SetFacing(facingDirection.Invert());
        }

        /// <summary>
        /// Looks for the sit component on the chair itself, then a child named Sit, then a child
        /// named Interaction; returns null if none has it.
        /// </summary>
        public static Entity? TryGetSitChild(Entity chair)
        {
            if (chair.HasSitDown())
            {
                return chair;
            }

            // Try any child with "Sit"
            var sitChild = chair.TryFetchChild("Sit");
            if (sitChild is not null)
            {
                if (sitChild.HasSitDown())
                    return sitChild;
            }

            // We don't mind using interaction, since some chairs may have an interactive component with a SitDown,
            // but this is a shitty logic and eventually we might want to change this if more problems arise.
            var interactive = chair.TryFetchChild("Interaction");
            if (interactive is not null && interactive.HasSitDown())
            {
                return interactive;
            }

            return null;
        }

        /// <summary>
        /// Entity being tracked so we can check for entities nearby.
        /// </summary>
        private int _targetEntity = -1;
        
        /// <summary>
        /// Game time when the current push or hold began; 0 means none.
        /// </summary>
        private float _timeStartedWaitingOnImpulse;
        /// <summary>
        /// Game time of the last sit, used for the stand-up lockout.
        /// </summary>
        private float _sitDownAt;
    }
}
