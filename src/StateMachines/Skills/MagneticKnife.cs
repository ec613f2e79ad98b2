/*
 * Fires one knife projectile from a point 12 units ahead of the skill entity in its facing
 * direction. It watches the knife for up to 0.4 seconds, until the knife records a hit or time
 * runs out. The knife is then slowed, left harmless for 0.1 seconds, and re-armed in a magnetic,
 * one-damage mode. The skill entity destroys itself on every path out of the coroutine.
 */
using System;
using System.Collections.Generic;
using Bang.StateMachines;
using Murder.Assets;
using Murder.Components;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Core;
using Road.Services;
using Bang.Components;
using Bang.Entities;
using Murder;
using Murder.Attributes;
using Murder.Utilities;
using Vector2 = System.Numerics.Vector2;

namespace Road.StateMachines.Skills;

public class MagneticKnife : StateMachine
{
    // the knife prefab to use
    [GameAssetId<PrefabAsset>]
    public Guid KnifePrefab = Guid.Empty;

    [Tooltip("In miliseconds")]
    public int KnifeInterval = 30;

    public float AngleRange = 0f;

    public int KnivesCount = 0;

    public MagneticKnife()
    {
        State(Start);
    }

    private IEnumerator<Wait> Start()
    {
        int owner = Entity.GetOwner().Owner;
        Vector2 position = Entity.GetGlobalPosition();
        FacingComponent facing = Entity.GetFacing();
        var normal = facing.Direction.ToVector();

        PositionComponent spawnPosition = new(position + normal * 12);
        var targetEntity = Entity;
        var knife = SkillServices.ShootProjecile(World, KnifePrefab, spawnPosition.ToVector2(),  targetEntity.GetFaction().Faction, targetEntity.GetOwner().Owner, facing.Direction.ToVector());
        knife.SetMagnecticKnife(owner, false);
        
      
        // Grab a reference to the knife
        var knifeEntity = knife;

        var stopAt = Game.Now + 0.4f;
        
        // A single recorded target is enough to end the watch early.
        var maxHits = 1;

        // Wait until the knife has hit an enemy or the time runs out
        while (Game.Now < stopAt)
        {
            if (knifeEntity.IsDestroyed)
            {
                Entity.Destroy();
                yield break;
            }

            // Hits are read from the knife's "Damage" child. If that child is missing, there is no
            // hit record, so only the timer ends the loop.
            var damageHit = knifeEntity.TryFetchChild("Damage")?.TryGetDamageHit()!;
            if (damageHit.HasValue && damageHit.Value.TargetHit.Length >= maxHits)
            {
                // Setting the deadline to now ends the loop at the next check, after one more
                // frame.
                stopAt = Game.Now;
            }
            
            yield return Wait.NextFrame;
        }
        
        // The knife can be destroyed during the last frame waited in the loop, so this is checked
        // again.
        if (knifeEntity.IsDestroyed)
        {
            Entity.Destroy();
            yield break;
        }

        EntityServices.PlaySpriteAnimation(knifeEntity, "stop" );

        knifeEntity.SetFriction(0.3f); // Slow the knife a bit.
        // The damage dealer is removed so the stopping knife deals no damage during the 0.1-second
        // pause.
        knifeEntity.TryFetchChild("Damage")?.RemoveDamageDealer();
        
        yield return Wait.ForSeconds(0.1f);
        
        knifeEntity.SetMagnecticKnife(owner, true);
        knifeEntity.SetCustomCollisionMask(0);
       // The new dealer does 1 damage with one use. RemoveStyle.None keeps the knife entity after
       // that use.
       knifeEntity.TryFetchChild("Damage")?.SetDamageDealer(new DamageDealerComponent( new DamageInfo(1, 0.2f, 0.2f), numberOfUsesBeforeRemoval: 1, removeStyle: RemoveStyle.None));
           
        Entity.Destroy();
    }
}
