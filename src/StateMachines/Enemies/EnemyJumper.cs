/*
 * Drives a jumping enemy as a coroutine state machine. Idle polls each frame for the unique
 * player, and when the enemy has been attacked or has a clear line of sight within range, it runs
 * HopTowardsPlayer twice to make two short hops. If the enemy then lands within 220 units of the
 * player, control passes to JumpOnPlayer, a high leap onto the player's position. On landing it
 * activates the damage and health children, spawns a ground effect, shakes the camera and returns
 * to Idle with a wider sight range. A fatal damage message moves the machine to Death.
 */
using Bang;
using Bang.Components;
using Bang.StateMachines;
using Murder.Assets;
using Murder.Components;
using Murder.Core;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Murder.Core.Physics;
using System;
using System.Collections.Generic;
using System.Numerics;
using Murder.Attributes;
using Bang.Entities;
using Murder;
using Murder.Messages;

namespace Road.StateMachines.Enemies;

/// <summary>
/// Behavior for an enemy that jumps over to you
/// </summary>
[EventMessages("stun", "recover", "attack")]

public class EnemyJumper : EnemyStateMachine
{
    [Bang.Serialize, ShowInEditor]
    private readonly AssetRef<PrefabAsset> _smallBlob;

    [Bang.Serialize, ShowInEditor]
    private readonly Portrait _hitGroundFx = new();

    /// <summary>
    /// Extra sight range added to the base 130; it starts at 0 and becomes 300 after the first leap
    /// lands, so sight grows from 130 to 430.
    /// </summary>
    private int _extraSight;
    public EnemyJumper()
    {
        // The machine always starts in Idle.
        State(Idle);
    }

    private IEnumerator<Wait> Idle()
    {
        Vector2 spPos = Entity.GetPosition().ToVector2();

        while (true)
        {
            Entity? playerSearch = World.TryGetUniqueEntityPlayer();
            // With no active player, it waits one frame and restarts Idle, which re-reads the
            // position.
            if (playerSearch is null || !playerSearch.IsActive)
            {
                yield return Wait.NextFrame;
                yield return this.GoTo(Idle);
                yield break;
            }

            spPos = Entity.GetPosition().ToVector2();
            Vector2 dPosition = playerSearch.GetPosition().ToVector2();
            // The player is seen when within range and the segment between them hits nothing on
            // mask 65, with the enemy's own id excluded. For example, at 100 units with no
            // obstacle the enemy sees the player before any leap; at 200 units it only sees them
            // after a leap.
            bool canSeePlayer = Calculator.DistanceCheck(spPos, dPosition, 130 + _extraSight) &&
                !PhysicsServices.Raycast(World, spPos, dPosition, 65, [Entity.EntityId], out PhysicsServices.RaycastHit _);

            // Having been attacked is enough to start hopping, even without line of sight.
            if (Entity.HasAttackedBy() | canSeePlayer)
            {
                yield return Wait.ForRoutine(HopTowardsPlayer());
                yield return Wait.ForSeconds(Game.Random.NextFloat(0.2f, 1f));
                yield return Wait.ForRoutine(HopTowardsPlayer());

                // Re-reads both positions after the hops, so the 220 check measures from where the
                // enemy landed to where the player now stands.
                spPos = Entity.GetPosition().ToVector2();
                dPosition = playerSearch.GetPosition().ToVector2();
                // When the enemy is farther than 220 units, the loop repeats and re-checks sight
                // before hopping again.
                if (Calculator.DistanceCheck(spPos, dPosition, 220))
                {
                    yield return this.GoTo(JumpOnPlayer);
                }
            }
            else
            {
                yield return Wait.NextFrame;
            }
        }
    }

    private IEnumerator<Wait> HopTowardsPlayer()
    {
        var playerSearch = World.TryGetUniqueEntityPlayer();
        if (playerSearch is null || !playerSearch.IsActive)
            yield break;

        Vector2 spPos = Entity.GetPosition().ToVector2();
        Vector2 dPosition = playerSearch.GetPosition().ToVector2();
        // If the player stands exactly on the enemy, the difference is zero and the direction is
        // left as zero, since Normalize would give NaN components.
        Vector2 direction = dPosition == spPos ? Vector2.Zero : Vector2.Normalize(dPosition - spPos);
        // Each hop covers at most 48 units: a player 30 units away gives a 30-unit hop, and one
        // 100 units away gives 48.
        Vector2 targetPosition = spPos + direction * Math.Min(48, Vector2.Distance(spPos, dPosition));

        // When the landing spot collides on mask 25, the target is pulled back to 4 units before
        // the raycast hit point along the hop direction.
        if (PhysicsServices.CollidesAt(World, Entity, targetPosition, 25))
        {
            PhysicsServices.RaycastHit result = default;
            if (PhysicsServices.Raycast(World, spPos, targetPosition, 25, [Entity.EntityId], out result))
            {
                targetPosition = result.Point - direction * 4;
            }
            else
            {
                GameLogger.Warning("There's something wrong with our Raycast logic in EnemyJumper.");
            }
        }

        float time = 0.5f;
        float t = 0;
        Entity.SetMoveToPerfect(targetPosition, time, EaseKind.QuadInOut, MoveToPerfectSettings.JustFast);

        EntityServices.PlayAnimationOverload(Entity, "jump", AnimationOverloadProperties.Once);
        while (t < time)
        {
            t += Game.DeltaTime;
            // The vertical offset follows a parabola over normalized time, peaking at 16.
            Entity.SetVerticalPosition(Calculator.Parabola(t / time) * 16);
            yield return Wait.NextFrame;
        }
        EntityServices.PlayAnimationOverload(Entity, "bounce", AnimationOverloadProperties.HideComponents);
        // This pause after landing also separates consecutive hops.
        yield return Wait.ForSeconds(0.5f);
    }

    private IEnumerator<Wait> JumpOnPlayer()
    {
        Entity? playerSearch = World.TryGetUniqueEntityPlayer();
        if (playerSearch is null || !playerSearch.IsActive)
        {
            yield return this.GoTo(Idle);
            yield break;
        }

        Entity damage = EntityServices.FetchRequiredChild(Entity, "damage");
        Entity collider = EntityServices.FetchRequiredChild(Entity, "health");

        float time = 1;
        Vector2 targetPosition = playerSearch.GetPosition().ToVector2();
        // The target is captured once, so the leap lands where the player stood at takeoff.
        Entity.SetMoveToPerfect(targetPosition, time, EaseKind.QuadInOut, MoveToPerfectSettings.JustInstant);

        EntityServices.PlayAnimationOverload(Entity, "jump", AnimationOverloadProperties.Once);

        Entity.SendAnimationEventMessage("attack");
        float t = 0;

        while (t < time)
        {
            t += Game.DeltaTime;
            float p = t / time;

            Entity.SetVerticalPosition(Ease.CircOut(p) * 38f);

            // The health child is switched off once 30% of the rise has passed and stays off until
            // landing.
            if (p > 0.3f)
                collider.Deactivate();

            yield return Wait.NextFrame;
        }

        collider.Activate();
        damage.Activate();

        // The ground effect is placed at the landing point, drawn with a y-sort offset of -12, and
        // reuses the enemy's event listener when it has one.
        Entity pPoint = EffectsServices.CreateQuickSprite(this.World, new QuickSpriteInfo(_hitGroundFx), null);
        pPoint.SetPosition(Entity.GetPosition());
        pPoint.SetSprite(pPoint.GetSprite() with { YSortOffset = -12 });
        EventListenerComponent? fx = Entity.TryGetEventListener();
        if (fx is not null)
            pPoint.SetEventListener(fx.Value);

        time = 0.1f;
        t = 0;
        while (t < time)
        {
            t += Game.DeltaTime;
            float p = t / time;

            // The drop takes 0.1 seconds and ends at ground level, since CircIn(0) is 0.
            Entity.SetVerticalPosition(Ease.CircIn(1 - p) * 32f);

            yield return Wait.NextFrame;
        }

        ((MonoWorld)this.World).Camera.Shake(0.2f, 0.2f);
        EntityServices.PlayAnimationOverload(Entity, "hit", AnimationOverloadProperties.HideComponents);
        Entity.SetSquish(EaseKind.ElasticOut, Game.Now, 0.2f, 0.1f);

        yield return Wait.ForSeconds(0.75f);
        _extraSight = 300;
        yield return this.GoTo(Idle);
    }
    protected override void OnMessage(IMessage message)
    {
		switch (message)
		{
			// Any fatal damage message switches to Death, whatever state is running.
			case FatalDamageMessage { }:
				Transition(Death);
				break;
		}
	}

    private IEnumerator<Wait> Death()
    {
        yield break;
    }
}
