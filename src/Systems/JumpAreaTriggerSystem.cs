/*
 * Two systems make agents hop off ledges. JumpAreaTriggerSystem reacts to collisions on jump-area
 * entities: entering copies the area's timing, direction, distance and properties onto the agent
 * as InsideJumpArea, and exiting removes it. JumpAreaInsideSystem checks each such agent every
 * frame. If the agent has been pushing in the area's direction long enough, it starts the Jump
 * coroutine on a temporary child entity. Jump takes control from the agent, moves it along the
 * drop, plays landing animations, restores everything it changed and destroys the temporary
 * entity.
 */
using System.Collections.Generic;
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Helpers;
using Murder.Messages;
using Murder.Messages.Physics;
using Murder.Services;
using Murder.Systems;
using Murder.Utilities;
using Road.Components;
using Road.Core;
using Road.Services;
using static Road.Services.SkillServices;

namespace Road.Systems;

[Filter(typeof(JumpAreaComponent))]
[Messager(typeof(OnCollisionMessage))]
internal class JumpAreaTriggerSystem : IMessagerSystem
{
    public void OnMessage(World world, Entity entity, IMessage message)
    {
        // The cast relies on the Messager attribute delivering only OnCollisionMessage to this
        // system.
        var collisionMessage = (OnCollisionMessage)message;
        if (entity.TryGetJumpArea() is not JumpAreaComponent area)
        {
            return;
        }


        var target = world.TryGetEntity(collisionMessage.EntityId);
        if (target is null)
        {
            return;
        }

        // A collider that is not an agent itself is redirected to its parent if that parent is an
        // agent; otherwise the collision is ignored.
        if (!target.HasAgent())
        {
            var parent = target.TryFetchParent();
            if (parent is not null && parent.HasAgent())
            {
                target = parent;
            }
            else
            {
                return;
            }
        }

        // Leaving the area removes the marker, which cancels any pending jump.
        if (collisionMessage.Movement == Murder.Utilities.CollisionDirection.Exit)
        {
            target.RemoveInsideJumpArea();
            return;
        }

        // Collision movements other than enter and exit change nothing, so they do not restart the
        // agent's timer.
        if (collisionMessage.Movement != Murder.Utilities.CollisionDirection.Enter)
        {
            return;
        }

        target.SetInsideJumpArea(area.TimeToJump.Float, area.Direction, area.JumpDistance, area.Properties);
    }
}

/// <summary>
/// Only agents that are inside an area and currently have an impulse are checked; with no impulse
/// there is no jump.
/// </summary>
[Filter(typeof(InsideJumpAreaComponent), typeof(AgentImpulseComponent))]
public class JumpAreaInsideSystem : IUpdateSystem
{
    public void Update(Context context)
    {
        foreach (var e in context.Entities)
        {
            TryToJump(e, context.World);
        }
    }

    private void TryToJump(Entity e, World world)
    {
        if (e.TryGetAgentImpulse() is not AgentImpulseComponent impulse)
        {
            return;
        }

        if (e.TryGetInsideJumpArea() is not InsideJumpAreaComponent area)
        {
            return;
        }

        // Are we shoving it in the correct direction?
        if (Vector2Helper.Deviation(impulse.Impulse, area.Direction.ToVector()) <= 0.1f)
        {
            // The jump fires once the time since TimeStarted reaches TimeRemainingMax; for
            // example, a start at 3.0 with a maximum of 0.4 fires on the first frame at or after
            // 3.4.
            if (Game.Now - area.TimeStarted >= area.TimeRemainingMax)
            {
                // The coroutine runs on a separate entity parented to the agent, and Jump destroys
                // that entity when it ends.
                var temp = world.AddEntity();
                temp.Reparent(e);
                var distance = area.JumpDistance;
                // if the player has a goal, remove some of the movement
                if (e.HasFollowPosition())
                {
                    // For example, an offset of (0, 64) becomes (0, 16) for an entity that has a
                    // follow position.
                    distance *= 0.25f;
                }
                temp.RunCoroutine(Jump(temp, e, area.Direction, distance, area.Properties));
            }
        }
        else
        {
            // Pushing any other way resets the area's timer, so the push must be held without a
            // break.
            e.SetInsideJumpArea(area.Reset());
        }
    }

    private IEnumerator<Wait> Jump(Entity temp, Entity entity, Murder.Helpers.Direction direction, Vector2 offset, JumpAreaProperties properties)
    {
        // Mark that we are not inside an area anymore
        entity.RemoveInsideJumpArea();

        entity.AddDisableAgent();

        // First make all skills stop
        entity.StopSelectedSkills(StopSelectedSkillOrigin.Map, StopSelectedFlags.All);

        entity.SetBounceAmount(0.2f, 0.85f);

        entity.SetTemporaryInvulnerability();
        if(entity.TryFetchChildWithComponent<DamageReceiverComponent>() is Entity damageReceiver)
        {
            damageReceiver.SetTemporaryInvulnerability();
        }

        entity.SendAnimationEventMessage("hop");
        if (entity.AnimationAvailable("fall"))
        {
            entity.SetAnimationOverload("fall", true, false);
        }

        entity.RemoveVelocity();
        entity.RemoveFriction();

        entity.SetBlockAllInteractOnButtonPress();

        var start = Game.Now;
        float delta = 0;


        var currentPosition = entity.GetGlobalPosition();
        // For a purely vertical drop, the entity moves to the landing spot at once and falls from
        // a height of offset.Y. The loop tracks progress as 1 - Z / offset.Y; for example,
        // offset.Y 40 with Z 30 gives 0.25. It ends when the vertical position component is gone.
        if (offset.X == 0)
        {
            entity.SetGlobalPosition(currentPosition + new Vector2(0, offset.Y));
            entity.SetVerticalPosition(offset.Y, -80, true);
            while (delta < 1)
            {
                if (entity.TryGetVerticalPosition() is not VerticalPositionComponent p)
                {
                    break;
                }

                delta = 1 - p.Z / offset.Y;
                entity.SetGlobalPosition(currentPosition + new Vector2(offset.X * Ease.CubeOut(delta.Clamp01()), offset.Y));
                yield return Wait.NextFrame;
            }
        }
        else
        {
            // With a horizontal offset, progress is driven by time against 0.8 seconds instead. X
            // eases out by QuadOut while Y sits at offset.Y plus a CubeOut term of at most 1.
            entity.SetVerticalPosition(offset.Y, -80, true);

            while (delta < 1)
            {
                delta = Calculator.ClampTime(Game.Now - start, 0.8f);
                entity.SetGlobalPosition(new Vector2(currentPosition.X + offset.X * Ease.QuadOut(delta), currentPosition.Y + offset.Y + Ease.CubeOut(delta)));
                yield return Wait.NextFrame;
            }
        }

        entity.RemoveBlockAllInteractOnButtonPress();

        entity.SendAnimationEventMessage("land");
        entity.RemoveVelocity();
        entity.RemoveAgentImpulse();

        if(entity.HasPlayer())
        {
            var equipped = entity.TryGetSkillEquipped();
            // With a skill equipped, the landing animation plays only if that skill supports
            // landing.
            if (equipped is null || equipped.Value.Flags.HasFlag(SkillEquippedFlags.SupportLand))
            {
                // The long landing needs no equipped skill and either a drop over 100 or the Long
                // flag; for example, offset.Y of 120 picks "long_land".
                var animationToPlay = equipped is null && (offset.Y > 100 || properties.HasFlag(JumpAreaProperties.Long))
                                        ? "long_land"
                                        : "land";                
                entity.PlayAnimationOverload(animationToPlay, AnimationOverloadProperties.None, 0, equipped is null ? LibraryServices.TryGetAnimation(PlayerAnimation.Land) : null);
            }
        }
        else
        {
            entity.PlayAnimationOverload("land");
        }

        if (entity.HasAnimationOverload())
        {
            yield return Wait.ForMessage<AnimationCompleteMessage>(entity, 3);
        }

        // Control returns only after the vertical position component is gone, meaning the fall has
        // finished.
        while (entity.HasVerticalPosition())
        {
            yield return Wait.NextFrame;
        }

        entity.RemoveAnimationOverload();
        entity.RemoveDisableAgent();
        entity.RemoveBounceAmount();

        entity.RemoveTemporaryInvulnerability();
        if (entity.TryFetchChildWithComponent<DamageReceiverComponent>() is Entity childDamageReceiver)
        {
            childDamageReceiver.RemoveTemporaryInvulnerability();
        }

        entity.ResumeSelectedSkills(StopSelectedSkillOrigin.Map);

        // The pathfind is removed and re-added a frame later so that the path restarts from where
        // the entity landed.
        if (entity.TryGetPathfind() is PathfindComponent pathfind)
        {
            entity.RemovePathfind();
            yield return Wait.NextFrame;

            entity.SetPathfind(pathfind.Target, pathfind.Algorithm);
        }

        // The temporary entity is destroyed only after every change made at the start has been
        // undone.
        temp.Destroy();
    }
}
