/*
 * Runs a ranged enemy as a coroutine state machine. Idle picks the nearest enemy each frame and
 * moves to Chase once it is within 120 units with no tile hit in between. Chase walks toward it
 * until it is within 100 units with a clear line, and Attack then faces it, plays the attack
 * animation and waits for it to finish before going back to Idle. The target's id is kept in
 * _target and looked up again in each state, so a target that no longer exists sends the machine
 * back to Idle. Stun applies knockback through the shared stun routine, and Death destroys the
 * entity.
 */
using System;
using System.Collections.Generic;
using Bang;
using Bang.StateMachines;
using Murder.Assets;
using Murder;
using Murder.Core.Geometry;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities.Attributes;
using Murder.Utilities;
using Road.Components;
using Bang.Entities;
using Bang.Components;
using Road.Messages;
using Microsoft.Xna.Framework.Graphics;
using Murder.Diagnostics;
using Murder.Core.Physics;
using Murder.Core;
using Murder.Core.Ai;
using Road.Services;
using System.Numerics;

namespace Road.StateMachines;

[EventMessages("stun", "recover")]
public class EnemyBomber : StateMachine
{
    /// <summary>
    /// Id of the current target; -1 until Idle finds one.
    /// </summary>
    private int _target = -1;
    /// <summary>
    /// Engage radius used by Idle, compared squared as 14400.
    /// </summary>
    private readonly float _minDistance = 120.0f;
    /// <summary>
    /// Attack radius used by Chase, compared squared as 10000.
    /// </summary>
    private readonly float _attackRange = 100.0f;

    // These make no sense but are kept for asset compatibility.
    public readonly float StunResistance = 1.0f;
    public readonly float StunDuration = 0.2f;

    /// <summary>
    /// Serialized so the projectile prefab can be set on the asset.
    /// </summary>
    [Serialize]
    private readonly AssetRef<PrefabAsset> _projectile = new();

    public EnemyBomber()
    {
        State(Idle);
    }
    private bool _dead = false;

    protected override bool PersistStateOnSave => false;

    private IEnumerator<Wait> Idle()
    {
        var faction = Entity.GetFaction().Faction;

        while (true)
        {
            // No sight limit is passed here; distance is checked only below, against _minDistance.
            var target = AiServices.TryFindNearest(Entity.GetGlobalPosition(), AiServices.FilterEnemies(World, faction));

            if (target is not null)
            {
                _target = target.EntityId;
                var targetEntity = World.GetEntity(_target);

                var sPos = Entity.GetGlobalPosition();
                // A target without a position is skipped and searched for again next frame.
                if (targetEntity.TryGetPosition() is PositionComponent pos)
                {
                    var ePos = pos.GetGlobal();
                    // Chase starts only when the tile raycast finds no hit and the target is
                    // closer than 120 units; a target 100 units away, 10000 squared, with open
                    // ground qualifies.
                    if (!PhysicsServices.RaycastTiles(World, sPos, ePos, 64, out _)
                        && (ePos - sPos).LengthSquared() < MathF.Pow(_minDistance, 2))
                    {
                        yield return GoTo(Chase);
                    }
                }
            }

            yield return Wait.NextFrame;
        }
    }

    private IEnumerator<Wait> Stun()
    {
        // The knockback has length 32 and points from this entity toward the target, or is zero
        // when there is no valid target.
        var targetEntity = AiServices.GetValidTarget(World, _target);

        Vector2 knockback;

        if (targetEntity is not null)
        {
            knockback = (targetEntity.GetGlobalPosition() - Entity.GetGlobalPosition()).Normalized() * 32f;
        }
        else
            knockback = Vector2.Zero;

        yield return Wait.ForRoutine(CombatServices.StunState(Entity, knockback));

        yield return GoTo(Idle);
    }
    private IEnumerator<Wait> Death()
    {
        Entity.Destroy();
        yield return Wait.Stop;
    }

    private IEnumerator<Wait> Chase()
    {
        while (true)
        {
            var targetEntity = World.TryGetEntity(_target);
            if (targetEntity is not null && targetEntity.IsActive)
            {
                var sPos = Entity.GetGlobalPosition().ToPoint();
                var ePos = targetEntity.GetGlobalPosition().ToPoint();

                // The move-to target is refreshed every frame so it follows the target's current
                // position.
                Entity.SetMoveTo(ePos, 8, 16);

                var dist = sPos - ePos;
                // Attack needs both a range under 100 units and no tile hit between the two
                // rounded positions; otherwise the chase continues.
                if (dist.LengthSquared() < _attackRange * _attackRange
                    && !PhysicsServices.RaycastTiles(World, sPos, ePos, 64, out _))
                {
                    yield return GoTo(Attack);
                }
            }
            else if (targetEntity is null)
            {
                // Only a missing entity returns to Idle; an existing but inactive target keeps the
                // bomber looping in Chase.
                yield return GoTo(Idle);
            }

            yield return Wait.NextFrame;
        }
    }

    private IEnumerator<Wait> Attack()
    {
        // The attack is held back while a freeze-world entity exists, so the animation does not
        // start during a freeze.
        while (World.TryGetUniqueFreezeWorld() is not null)
        {
            yield return Wait.NextFrame;
        }

        Entity.RemoveMoveTo();

        var target = World.TryGetEntity(_target);
        if (target is not null && target.IsActive)
        {
            var sPos = Entity.GetGlobalPosition();
            var ePos = target.GetGlobalPosition();

            var delta = (ePos - sPos).Normalized();
            Direction dir = DirectionHelper.FromVector(delta);

            Entity.SetFacing(dir);
            Entity.SetAnimationOverload("attack", false);

            // The state ends only when the animation reports completion, then returns to Idle for
            // a fresh search.
            yield return Wait.ForMessage<AnimationCompleteMessage>();
        }
        yield return GoTo(Idle);
    }
}
