/*
 * An enemy state machine that wanders in short random dashes around the point where it started
 * and, after three rounds, looks for a nearby entity with a corpse-spawner component. Once it
 * finds one, it paths there, slides onto the body and fades out while the body plays a burrow
 * animation, then replaces itself using the spawner's possessor. Stun and fatal-damage messages
 * interrupt this loop: a stun knocks it away from its current target before it resumes wandering,
 * and fatal damage destroys it.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core;
using Murder.Core.Ai;
using Murder.Core.Geometry;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Messages;
using Road.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Road.StateMachines;

[EventMessages("stun", "recover")]
public class EnemyPossessorStateMachine : EnemyStateMachine
{
    protected override bool PersistStateOnSave => false;

    public EnemyPossessorStateMachine()
    {
        // RunAway is the initial state.
        State(RunAway);
    }

    IEnumerator<Wait> RunAway()
    {
        _ = Entity.GetFaction();
        var initial = Entity.GetGlobalPosition();
        // The countdown never resets, so the body search first runs on the fourth pass (attempts
        // 3, 2, 1, then 0) and on every pass after that.
        int attempts = 3;

        while (true)
        {
            RoadEntityServices.StopMoving(Entity);

            // Stay where we are for some time
            yield return Wait.ForSeconds(Game.Random.NextFloat(0.2f, 0.55f));
            yield return Wait.NextFrame;

            // Move straight to random direction for some time
            Vector2 offset = Calculator.RandomPointInCircleEdge();
            float distance = Game.Random.NextFloat(20, 40);
            // Dashes are measured from the starting point, not the current position, which keeps
            // the enemy near its origin. The enemy's own id is excluded so the ray cannot hit
            // itself.
            if (PhysicsServices.Raycast(World, initial, initial + (offset * distance), 17, [Entity.EntityId], out var hit))
            {
                // Stops 8 units short of the obstacle along the dash direction: with offset (1,0)
                // and a hit at 30 units out, the move target is 22 units out.
                Vector2 point = hit.Point - offset * 8;
                Entity.SetMoveTo(point);
            }
            else
            {
                Entity.SetMoveTo(initial + (offset * distance));
            }

            yield return Wait.ForSeconds(Game.Random.NextFloat(0.35f, 1f));

            if (attempts <= 0)
            {
                int? possibleCorpse = SearchForBodyNearby();
                if (possibleCorpse is int body)
                {
                    // Start target
                    _target = body;

                    // Go to the body now
                    yield return GoTo(GoToBody);
                }
            }
            attempts--;

            yield return Wait.NextFrame;
        }

    }

    IEnumerator<Wait> GoToBody()
    {
        // The stored target may have become invalid since the search, so wandering resumes
        // instead.
        var possessorEntity = AiServices.GetValidTarget(World, _target);
        if (possessorEntity is null)
        {
            yield return GoTo(RunAway);
            yield break;
        }

        Point targetPosition = possessorEntity.GetGlobalPosition().ToPoint();
        Entity.SetPathfind(targetPosition, PathfindAlgorithmKind.HAAstar);

        // If the pathfind ends before the enemy comes within 30 units of the body, control falls
        // through to RunAway.
        while (RoadEntityServices.IsMoving(Entity))
        {
            Vector2 possessorPosition = possessorEntity.GetGlobalPosition();
            // Distance is checked against the body's live position, while the path uses the
            // position captured above.
            if ((Entity.GetGlobalPosition() - possessorPosition).Length() < 30)
            {
                Entity.SetMoveToPerfect(possessorPosition + new Vector2(0, 4), 0.5f, EaseKind.CircOut);
                Entity.SetFreeMovement();

                // Wait a bit and start burrowing into the ground
                yield return Wait.ForSeconds(0.2f);
                Entity.SetFadeSprite(time: 0.2f);

                possessorEntity.PlaySpriteAnimation("burrow", "corpse-pile");

                // Wait a bit before spawning
                yield return Wait.ForSeconds(2f);

                // Spawn the body and kill the possessor.
                var spawner = possessorEntity.GetCorpseSpawnerForPossessor();


                AssetServices.ReplaceEntity(World, Entity, spawner.Possessor);
                // The replacement is placed 8 units above the captured target position.
                Entity.SetPosition((Vector2)targetPosition - new Vector2(0, 8));
                yield return Wait.NextFrame;
            }

            yield return Wait.NextFrame;
        }

        yield return GoTo(RunAway);
    }
    IEnumerator<Wait> Spawn()
    {
        yield return Wait.Stop;
    }

    IEnumerator<Wait> Stun()
    {
        // How far are we from the target? If we're far, we're not going to push far away.
        var initialVelocity = AiServices.GetValidTarget(World, _target) is { } target ? 
            -(target.GetGlobalPosition() - Entity.GetGlobalPosition()).Normalized() * 240
            : Vector2.Zero;

        yield return Wait.ForRoutine(CombatServices.StunState(Entity, initialVelocity));
        yield return GoTo(RunAway);
    }

    IEnumerator<Wait> Death()
    {
        Entity.Destroy();
        yield return Wait.Stop;
    }

    public int? SearchForBodyNearby()
    {
        var possibleEntities = World.GetEntitiesWith(typeof(CorpseSpawnerForPossessorComponent));
        if (AiServices.TryFindNearestWithSight(World, Entity.GetGlobalPosition(), SightDistance, possibleEntities, 64) is Entity target)
        {
            return target.EntityId;
        }
        return null;
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        // A stun with zero chance is ignored. With fraction fixed at 1, the roll chance is raised
        // by 0.55 and the duration is extended by 0.3 seconds.
        if (message is StunMessage stunMessage && !_dead && stunMessage.Chance != 0)
        {
            float fraction = 1;
            float fadeoutDuration = 0.3f * fraction;

            if (AiServices.TryToStun(Entity, stunMessage, stunMessage.Chance + 0.55f * fraction, stunMessage.Duration + fadeoutDuration))
            {
                Transition(Stun);
            }

        }
        else if (message is FatalDamageMessage fatalDamgeMessage)
        {
            // The _dead flag makes sure repeated fatal messages trigger Death only once and also
            // block any later stuns.
            if (!_dead)
            {
                _dead = true;
                Transition(Death);
            }
        }
    }
}
