/*
 * Reacts when the player gains or loses a stun. On gaining it, the player may drop the item in the
 * hand pocket slot, then plays the land animation as an overload and sends a stun animation event.
 * On losing it, a recover event is sent.
 */
using System.Collections.Immutable;
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Services;
using Road.Components;
using Road.Core;
using Road.Core.Inventory;
using Road.Services;

namespace Road.Systems;

[Filter(typeof(StunComponent), typeof(PlayerComponent))]
[Watch(typeof(Components.StunComponent))]
public class PlayerStunSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        foreach (var e in entities)
        {
            ApplyStun(world, e);
        }
    }

    private void ApplyStun(World world, Entity entity)
    {
        if (entity.TryGetSkillEquipped() is { } skills)
        {
            // The drop happens only when the equipped skills' stop flags include the sword;
            // without a skill component nothing is dropped.
            if (skills.Stop.HasFlag(StopSelectedFlags.Sword))
            {
                // Drop weapons
                var current = SaveServices.GetOrCreateSave()
                    .GetGuidEquippedItemAt(EquipmentSlot.Pocket_Hands);
                ItemServices.DropInventoryItem(world,entity, current);
            }
        }
        
        var animation = LibraryServices.TryGetAnimation(PlayerAnimation.Land);
        // The overload is named land, uses no extra properties and passes 0 before the animation
        // looked up from the library.
        entity.PlayAnimationOverload(
            "land", AnimationOverloadProperties.None,
            0,
            animation);
        
        entity.SendAnimationEventMessage("stun");
    }
    
    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
        foreach (var entity in entities)
        {
            entity.SendAnimationEventMessage("recover");
        }
    }
}
