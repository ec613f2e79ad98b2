/*
 * Reacts when ShovelEquippedComponent is added or removed. When a shovel is equipped, every shovel
 * holder turns off and reveals its "area" target. When it is removed, the holders turn back on,
 * receive an InteractMessage and hide the area. Entities that gain the component are slowed and
 * have their skills stopped, and entities that lose it get both back.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Core.Blackboards;
using System.Collections.Immutable;
using System.Numerics;
using Road.Services;

namespace Road.StateMachines.Cutscenes;

[Watch(typeof(ShovelEquippedComponent))]
class ShovelHolderSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        foreach (Entity holder in world.GetEntitiesWith(typeof(ShovelHolderComponent)))
        {
            holder.PlaySpriteAnimation("turn_off", "off");
            
            Entity? light = holder.TryFindTarget(world, "area");
            light?.RemoveInvisible();
            
            // The call sits inside the loop, so the tutorial request repeats once per holder and
            // is never made if no holder exists.
            SaveServices.RequestTutorial(Tutorial.Shovel, true);
        }
        
        foreach (Entity entity in entities)
        {
            // The speed multiplier is 0.85 at priority 1.
            entity.SetAgentSpeedMultiplier(Priority: 1, 0.85f);
            entity.StopSelectedSkills(StopSelectedSkillOrigin.Busy, StopSelectedFlags.Pocket);
        }
    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
        foreach (Entity holder in world.GetEntitiesWith(typeof(ShovelHolderComponent)))
        {
            holder.PlaySpriteAnimation("turn_on", "on");
            holder.SendMessage(new InteractMessage());
            
            Entity? light = holder.TryFindTarget(world, "area");
            light?.SetInvisible();
            
            SaveServices.RequestTutorial(Tutorial.Shovel, false);
        }
        
        foreach (Entity entity in entities)
        {
            // Priority 1 matches OnAdded, so this removes the same multiplier that was set there.
            entity.RemoveSpeedMultiplier(Priority: 1);
            entity.ResumeSelectedSkills(StopSelectedSkillOrigin.Busy);
        }
    }

    /// <summary>
    /// Changes to an existing ShovelEquippedComponent have no effect.
    /// </summary>
    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
    }
}
