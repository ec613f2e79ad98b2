/*
 * Runs one ranged attack at a target: the agent stops moving, plays a swing animation, fires a
 * projectile from the _projectile prefab when the swing ends, then plays a backswing for the rest
 * of the attack. Both phase lengths come from the entity's attack speed component, scaled
 * inversely by its AttackSpeed.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Components;
using Murder.Messages;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Messages;
using Road.Services;
using Murder.Assets;
using Murder.Core.Geometry;
namespace Road.StateMachines.AiStates;

public class StateShootProjectile : IAiTargetedState
{
    [GameAssetId(typeof(PrefabAsset))] 
    [Serialize] private readonly Guid _projectile = Guid.Empty;

    [Serialize]
    private readonly Point _offset = Point.Zero;
    
    public void EnterState(World world, Entity entity) { }
    public void ExitState(World world, Entity entity) { }

    public IEnumerator<Wait> State(World world, Entity entity, int targetId)
    {
        // Remove pathfind and move to
        entity.RemoveMoveTo();
        entity.RemovePathfind();

        var attackSpeedComponent = entity.GetAttackSpeed(); // Get attack speed component from owner entity
 
        // Clamped to at least 1 so the divisions below never divide by zero or flip sign.
        float adjustedAttackSpeed = Math.Max(1, attackSpeedComponent.AttackSpeed);
        // Example: BaseAttackTime 1.7, BaseSwingTime 0.5 and AttackSpeed 100 give attackTime 1.7,
        // attackSwing 0.5 and attackBackswing 1.2; AttackSpeed 200 halves each.
        float attackTime = attackSpeedComponent.BaseAttackTime * 100 / adjustedAttackSpeed;
        float attackSwing = attackSpeedComponent.BaseSwingTime * 100 / adjustedAttackSpeed;
        float attackBackswing = attackTime - attackSwing;

        entity.SetAnimationOverload(new AnimationOverloadComponent("attack_swing", attackSwing));
        
        yield return Wait.ForSeconds(attackSwing);

        // Swing completed, start backswing and process what needs to be done
        entity.SetAnimationOverload(new AnimationOverloadComponent("attack_back", attackBackswing));
        
        // Shoot off the projectile.
        SkillServices.ShootProjectileAtTarget(world, entity, _offset, _projectile, targetId);
        
        yield return Wait.ForSeconds(attackBackswing);
    }
}
