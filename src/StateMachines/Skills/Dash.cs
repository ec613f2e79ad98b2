/*
 * Runs a dash skill as a coroutine state machine. It freezes the owning player, waits a short
 * wind-up, then steers the player's velocity each frame from input until the dash button is
 * released, the world freezes or a wall lies ahead. After that it starts the cooldown and hands
 * control back. The EndDash routine is the shared exit: it turns off the skill's particles and
 * destroys the skill entity after a delay. Interrupt and deactivate messages can cut into any
 * stage and take the same exit.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Messages;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.StateMachines.Skills;

public class Dash : SkillStateMachine
{
    /// <summary>
    /// Base dash speed; the chase target per frame is this times 1.35, so the default 100 gives a
    /// target speed of 135.
    /// </summary>
    [Serialize]
    private readonly float _speed = 100;

    public Dash()
    {
        State(StartDash);
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        switch (message)
        {
            // An interrupt gives control back but lets EndDash fade the particles and destroy the
            // entity later.
            case InterruptMessage:
                RecoverPlayerControls();
                SwitchState(EndDash);
                break;

            // A deactivate destroys the entity at once instead of waiting out EndDash's delay.
            case SkillCastMessage s when s.State == SkillCastState.Deactivate || s.State == SkillCastState.DeactivateAndDestroy:
                RecoverPlayerControls();
                SwitchState(EndDash);
                Entity.SetDisableParticleSystem();
                Entity.Destroy();
                break;
        }
    }

    IEnumerator<Wait> StartDash()
    {
        // The player is found through the skill's owner id, so a missing or inactive owner makes
        // PlayerCheck fail.
        Entity? player = World.GetEntity(Entity.GetOwner().Owner);
        Entity.GetSkill();

        if (PlayerCheck(player) == false || player!.HasDisableAgent())
        {
            yield return Wait.ForRoutine(EndDash());
        }

        // The player's agent is disabled and skills are blocked for the whole dash, and
        // RecoverPlayerControls is what lifts both.
        EntityServices.AddDisableAgent(player);
        player.RemoveAgentImpulse();
        player.SetStopSkills();
        player.RemoveVelocity();
        player.SetVerticalPosition(0, -100);

        // Wind-up before the player starts moving.
        yield return Wait.ForSeconds(0.35f);

        if (PlayerCheck(player) == false)
        {
            yield return Wait.ForRoutine(EndDash());
        }

        player.RemoveAgentImpulse();
        player.RemoveFriction();
        player.SetAnimationOverload("walk", true);

        // Direction falls back from current input to the player's facing, then to Down.
        Vector2 dashDirection = Vector2Helper.Down;
        Vector2 axis = Game.Input.GetAxis(100).Value;

        if (axis.HasValue())
        {
            dashDirection = axis;
        }
        else
        {
            if (player.TryGetFacing() is FacingComponent facing)
            {
                dashDirection = DirectionHelper.ToVector(facing.Direction);
            }
            else
            {
                yield return Wait.ForRoutine(EndDash());
            }
        }

        // Runs once per frame; input each frame replaces the direction with its normalized form
        // and turns the player to face it.
        while (true)
        {
            Vector2 input = Game.Input.GetAxis(100).Value;

            if (input.HasValue())
            {
                dashDirection = input.Normalized();
                player.SetFacing(DirectionHelper.FromVector(dashDirection));
            }

            Vector2 position = player.GetGlobalPosition();
            // The skill entity follows the player so that its effects stay with them.
            Entity.SetGlobalPosition(position);
            // Casts 14 units ahead on layer bit 0; a hit stops the player and holds still for 0.8
            // seconds before leaving the loop.
            if (PhysicsServices.Raycast(World, position, position + dashDirection * 14, 1 << 0, ImmutableArray<int>.Empty, out _))
            {
                player.RemoveVelocity();
                player.SetVerticalPosition(0, -100);
                player.RemoveAnimationOverload();
                yield return Wait.ForSeconds(0.8f);
                break;
            }

            Vector2 velocity = player.TryGetVelocity()?.Velocity ?? Vector2.Zero;
            // Velocity moves toward the target at DeltaTime*1000 per frame, so at 60 frames per
            // second it changes by about 16.7 per step and reaches 135 from rest in about 9
            // frames.
            player.SetVelocity(Calculator.Approach(ref velocity, dashDirection * _speed * 1.35f, Game.DeltaTime * 1000));

            yield return Wait.NextFrame;

            if (PlayerCheck(player) == false)
            {
                yield return Wait.ForRoutine(EndDash());
            }

            // Releasing input 7, or any freeze-world entity existing, ends the dash normally.
            if (!Game.Input.Down(7, false) || World.TryGetUniqueFreezeWorld() != null)
            {
                break;
            }
        }

        // The cooldown starts only after the dash loop ends, so it is not counted while the dash
        // is held.
        StartCooldown(1f);
        // Low friction lets the remaining speed drain off over the 0.4 second wait before control
        // returns.
        player.SetFriction(0.1f);
        yield return Wait.ForSeconds(0.4f);

        if (PlayerCheck(player) == false)
        {
            yield return Wait.ForRoutine(EndDash());
        }

        RecoverPlayerControls();
        yield return Wait.ForRoutine(EndDash());
    }

    /// <summary>
    /// Works on the unique player entity, not the owner found in StartDash. The walk overload is
    /// removed only while a walk animation is playing, so it does not clear an overload set by
    /// something else.
    /// </summary>
    public void RecoverPlayerControls()
    {
        if (World.TryGetUniqueEntityPlayer() is Entity player)
        {
            if (EntityServices.IsAnimatingStartingWith(player, "walk"))
            {
                player.RemoveAnimationOverload();
            }
            EntityServices.RemoveDisableAgent(player);
            player.RemoveStopSkills();
        }
    }

    /// <summary>
    /// The eight-second wait before Destroy lets particles already spawned finish after emission
    /// stops.
    /// </summary>
    public IEnumerator<Wait> EndDash()
    {
        yield return Wait.ForSeconds(0.1f);
        Entity.SetDisableParticleSystem();
        yield return Wait.ForSeconds(8);
        Entity.Destroy();
    }

    /// <summary>
    /// False for a null player as well as an inactive one.
    /// </summary>
    private bool PlayerCheck(Entity? player) => player?.IsActive == true;
}
