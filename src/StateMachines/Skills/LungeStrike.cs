/*
 * Dashes the owning player in its facing direction for a set time. If the save holds a serialized
 * item, the dash then slows and leaves four short-lived damage areas along the facing line,
 * followed by a recovery pause; otherwise the player just stops. The single coroutine turns off
 * the player's agent control at the start, turns it back on at the end, and then destroys the
 * skill entity. Damage comes from the skill's component.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Components.Graphics;
using Murder.Core.Geometry;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Core.Skills;
using Road.Services;
using Bang.Components;
using System;
using System.Collections.Generic;
using Murder.Diagnostics;
using System.Numerics;
using Bang;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Physics;

namespace Road.StateMachines.Skills;

public class LungeStrike : SkillStateMachine
{
    [Serialize]
    private readonly AssetRef<SpriteAsset> _animationSprite;

    [Serialize]
    [GameAssetId<PrefabAsset>]
    private readonly Guid _damageArea = Guid.Empty;

    [Serialize]
    [GameAssetId<ItemAsset>]
    private readonly Guid _requiredItemForLunge = Guid.Empty; // item needed to make the dash do additional damage

    [Serialize]
    private readonly float _speed = 200f;

    [Serialize]
    [Tooltip("In miliseconds")]
    private readonly int _duration = 300;

    [Serialize]
    [Tooltip("In miliseconds")]
    private readonly int _recoverTime = 300;

    public LungeStrike()
    {
        State(Lunge);
    }

    /// <summary>
    /// The owning player is found through the skill entity's owner id. Every wait in this coroutine
    /// uses that player's state.
    /// </summary>
    private IEnumerator<Wait> Lunge()
    {
        StartCooldown(1f);
        
        Entity player = World.GetEntity(Entity.GetOwner().Owner);
        
        SkillComponent info = Entity.GetSkill();

        RoadSaveData data = SaveServices.GetOrCreateSave();
        bool hasDagger = data.HasItem(_requiredItemForLunge);
    
        // Agent control is turned off and any queued impulse is cleared, with a one-frame wait.
        // This stops input movement from fighting the velocity set below.
        EntityServices.AddDisableAgent(player);
        player.RemoveAgentImpulse();
        yield return Wait.NextFrame;
        
        Entity? healthEntity = player.TryFetchChild("Health");
        // With the default 300 ms, the invulnerability value is 300 × 0.0015 = 0.45.
        healthEntity?.SetTemporaryInvulnerability(_duration * 0.0015f);
      int duration;  
      Vector2 velocity = player.GetFacing().Direction.ToVector() * _speed;
        player.SetVelocity(velocity);
        player.SetVerticalPosition(0, -100, true);
        
        // animation
        player.RemoveFriction();
        
          // The item picks the clip: "lunge" if the player has it, "roll" if not. Both clips come
          // from the serialized sprite.
          EntityServices.PlayAnimationOverload(player, hasDagger ? "lunge" : "roll", AnimationOverloadProperties.None, 0, customSprite:_animationSprite.Guid);
            yield return Wait.ForMs(100);
            
            // The 100 ms already waited counts toward the dash. With 300 ms, 200 ms are left, so
            // the total motion time stays equal to _duration.
            duration = _duration - 100;
        

        yield return Wait.ForMs(duration);
        
        // The player may be destroyed during the waits. If so, the coroutine stops before touching
        // it again.
        if (player.IsDestroyed)
            yield break;
           
        Vector2 direction = player.GetFacing().Direction.ToVector();
            
            if(hasDagger)
            {
            // Slow Down and prepare for attack
            player.SetVelocity(direction * _speed * 0.1f); // Apply deceleration factor
           
            

            // Now do 4 attacks
            var damageArray = new []{
             CreateDamageArea(player, -direction * 16, info),
             CreateDamageArea(player, Vector2.Zero, info),
             CreateDamageArea(player, direction * 8, info),
             CreateDamageArea(player, direction * 20, info)
          };
           
            
            // Damage area should last for 4 frames
            yield return Wait.ForSeconds(4 * Game.FixedDeltaTime);

            // The four areas have offsets of −16, 0, 8 and 20 along the facing direction. They
            // last four fixed frames and are then destroyed here.
            foreach (Entity? area in damageArray)
            {
                area.Destroy();
            }
                
            yield return Wait.ForMs(_recoverTime);
        }
            
        else
        {
        // Without the item, the dash ends with an immediate stop instead of a slowdown.
        player.RemoveVelocity();
        }
             
        EntityServices.RemoveDisableAgent(player);
        Entity.Destroy();
    }

    /// <summary>
    /// The direction parameter is used as an offset from the player's global position. Owner and
    /// faction are copied from the player, so hits count as the player's. Each area can hit up to
    /// three times.
    /// </summary>
    private Entity CreateDamageArea(Entity player, Vector2 direction, SkillComponent info)
    {
        var damageArea = Game.Data.GetAsset<PrefabAsset>(_damageArea);

        Entity entity = damageArea.CreateAndFetch(World );
        entity.SetPosition( player.GetGlobalPosition() + direction);
        entity.SetOwner(player.EntityId);
        entity.SetFaction(player.GetFaction());
        entity.SetDamageDealer(new DamageDealerComponent( new DamageInfo( info.GetInt(SkillInfoId.Damage), 0.5f, 0.3f), numberOfUsesBeforeRemoval: 3, removeStyle: RemoveStyle.Destroy));
        return entity;
    }
}
