/*
 * Gameplay helpers for skills: spawning projectiles aimed at targets, looking up skill and owner
 * entities, and tracking which skills are paused. Pauses come from two sources: a
 * StopSelectedSkills component built from per-origin entries, and the Stop flags of the equipped
 * skill. FetchStopSelectedSkillFlags merges both sources, and HasStopSelectedSkillOf and CanDash
 * read the merged set. Interrupt and unequip requests go as messages to the unique tracker or
 * pocket-skill entity, and nothing happens when that entity is absent.
 */
using Bang.Entities;
using Bang.Systems;
using System;
using System.Numerics;
using Bang;
using Microsoft.Xna.Framework.Graphics;
using Murder;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Core;
using Murder.Utilities;
using Murder.Systems;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Systems;
using Road.Core.Skills;
using Murder.Serialization;
using System.Collections.Immutable;
using Bang.Contexts;
using Road.Messages;
using Murder.Utilities.Attributes;
using Road.Core.Inventory;
using Murder.Assets;

namespace Road.Services;

internal static class SkillServices
{
    /// <summary>
    /// Does nothing if the target entity no longer exists. The direction runs from the offset
    /// firing point to the target.
    /// </summary>
    internal static void ShootProjectileAtTarget(
    World world,
    Entity shooter,
    Point offset,
    Guid projectileGuid,
    int targetId)
    {
        var target = world.TryGetEntity(targetId);
        if (target == null)
            return;

        var start = shooter.GetGlobalPosition() + offset;
        var direction = target.GetGlobalPosition() - start;

        // Avoid shooting if too close
        if (Murder.Utilities.Vector2Extensions.Manhattan(direction) > 3f)
        {
            // Reached only when the Manhattan length exceeds 3. For example, (2, 1) sums to 3 and
            // fires nothing, so the vector given to Normalize is never zero.
            ShootProjecile(world, projectileGuid, start, shooter.GetFaction().Faction, shooter.EntityId, Vector2.Normalize(direction));
        }
    }

    /// <summary>
    /// Instantiates the prefab asset found by projectileGuid, then places and faces it before
    /// returning it.
    /// </summary>
    public static Entity ShootProjecile(World world, Guid projectileGuid, Vector2 startPosition, Factions faction, int owner, Vector2 direction)
    {
        var projectile = world.GetEntity(Game.Data.GetAsset<PrefabAsset>(projectileGuid).Create(world));
        // Spawns 8 units above the start and pushes out along the direction times 5. The direction
        // is not normalized here, so callers pass a unit vector.
        projectile.SetGlobalPosition(startPosition + new Vector2(0, -8) + (direction * 5));
        projectile.SetFacing(direction.Angle());

        // Faction and owner go on the child named Damage when the prefab has one, otherwise on the
        // projectile itself.
        var damage = projectile.TryFetchChild("Damage");
        if (damage != null)
        {
            damage.SetFaction(faction);
            damage.SetOwner(owner);
        }
        else
        {
            projectile.SetFaction(faction);
            projectile.SetOwner(owner);
        }
        return projectile;
    }
    
    /// <summary>
    /// Sends a refresh message to the player entity; does nothing when there is no player.
    /// </summary>
    internal static void UpdatePlayerPassives(World world)
    {
        var player = world.TryGetUniqueEntityPlayer();
        if (player == null)
        {
            return;
        }
        player.SendRefreshMessage();
    }

    /// <summary>
    /// Returns null when the entity has no owner component, or when the owner id no longer resolves
    /// to an entity in the world.
    /// </summary>
    internal static Entity? TryFetchOwner(World world, Entity entity)
    {
        if (entity.TryGetOwner() is not OwnerComponent owner)
        {
            return null;
        }

        if (world.TryGetEntity(owner.Owner) is not Entity e)
        {
            return null;
        }

        return e;
    }
    
    /// <summary>
    /// Adds origin and flag to an existing component through With, or creates a new component, then
    /// sets it back on the entity.
    /// </summary>
    public static void StopSelectedSkills(this Entity e, StopSelectedSkillOrigin origin, StopSelectedFlags flag)
    {
        if(e.TryGetStopSelectedSkills() is StopSelectedSkillsComponent component)
            component = component.With(origin, flag);
        else
            component = new(origin, flag);
        e.SetStopSelectedSkills(component);
    } 

    /// <summary>
    /// Removes only this origin's entry. When Without yields no component, the whole component is
    /// removed; an entity without one is left unchanged.
    /// </summary>
    public static void ResumeSelectedSkills(this Entity e, StopSelectedSkillOrigin origin)
    {
        if(e.TryGetStopSelectedSkills() is not StopSelectedSkillsComponent component)
            return;
        
        if(component.Without(origin) is StopSelectedSkillsComponent stop)
            e.SetStopSelectedSkills(stop);
        else
            e.RemoveStopSelectedSkills();
    }

    /// <summary>
    /// True only when every bit of flag is present in the flags merged from both sources.
    /// </summary>
    public static bool HasStopSelectedSkillOf(this Entity e, StopSelectedFlags flag)
    {
        var flags = e.FetchStopSelectedSkillFlags();
        return flags.HasFlag(flag);
    }

    /// <summary>
    /// ORs the stop component's flags with the equipped skill's Stop flags. A missing source adds
    /// nothing, so an entity with neither returns None.
    /// </summary>
    public static StopSelectedFlags FetchStopSelectedSkillFlags(this Entity e)
    {
        var flags = StopSelectedFlags.None;

        if(e.TryGetStopSelectedSkills()?.Flags is StopSelectedFlags stopSelectedFlags)
        {
            flags |= stopSelectedFlags;
        }

        if(e.TryGetSkillEquipped()?.Stop is StopSelectedFlags equippedFlags)
        {
            flags |= equippedFlags;
        }
        
        return flags;

    }

    public static Entity? TryFindCurrentlyPressing(this World world)
    {
        if (world.TryGetUniqueEntityCurrentlyPressingTracker() is Entity entity)
        {
            return entity;
        }
        return null;
    }

    /// <summary>
    /// Only the sword and pocket slots have skill entities; any other slot returns null.
    /// </summary>
    public static Entity? TryFindSkillEntity(this World world, EquipmentSlot slot)
    {
        switch (slot)
        {
            case EquipmentSlot.Sword:
                return world.TryGetUniqueEntitySwordSkill();
            case EquipmentSlot.Pocket_Hands:
                return world.TryGetUniqueEntityPocketSkill();
        }

        return null;
    }

    /// <summary>
    /// False when no skill is equipped.
    /// </summary>
    public static bool IsSkillEquippedOverridingInteraction(this Entity e)
    {
        if (e.TryGetSkillEquipped() is SkillEquippedComponent seq)
        {
            return seq.Flags.HasFlag(SkillEquippedFlags.UnequipOnInteractWithRange);
        }
        return false;
    }

    public static void InterruptCurrentlyPressing(World world)
    {
        if (world.TryGetUniqueEntityCurrentlyPressingTracker() is not Entity entity)
        {
            return;
        }
        entity.SendInterruptMessage();
    }
    
    /// <summary>
    /// Acts on the pocket skill only. Unlike UnequipPocketSkill, it sends an interrupt rather than
    /// a Deactivate cast.
    /// </summary>
    public static void InterruptPocketSkill(World world)
    {
        if (TryFindSkillEntity(world, EquipmentSlot.Pocket_Hands) is not Entity entity)
        {
            return;
        }
        entity.SendInterruptMessage();
    }

    /// <summary>
    /// Deactivates the pocket skill by sending a cast message with the Deactivate state.
    /// </summary>
    public static void UnequipPocketSkill(World world)
    {
        if (TryFindSkillEntity(world, EquipmentSlot.Pocket_Hands) is not Entity entity)
        {
            return;
        }
        entity.SendSkillCastMessage(SkillCastState.Deactivate);
    }
    
    public static bool IsSkillEquippedOverridingAttack(this Entity e)
    {
        if (e.TryGetSkillEquipped() is SkillEquippedComponent seq)
        {
            return seq.Flags.HasFlag(SkillEquippedFlags.UnequipOnAttack);
        }
        return false;
    }

    /// <summary>
    /// Reads the Cooldown entry of the skill's first level. Falls back to 0.5 when the asset is
    /// missing, has no levels, or its first level has no cooldown.
    /// </summary>
    public static float GetCooldownForSkill(Guid skillGuid)
    {
        var seasonSkill = Game.Data.TryGetAsset<SkillAsset>(skillGuid);
        if (seasonSkill != null
            && seasonSkill.Levels.Length > 0
            && seasonSkill.Levels[0].SkillInfo.TryGetValue(SkillInfoId.Cooldown, out var cooldown))
        {
            return cooldown.Value;
        }
        return 0.5f;
    }
 
    /// <summary>
    /// Dash needs the Dash blackboard flag and none of the blocking components. The Dash stop check
    /// covers both the stop component and the equipped skill's flags.
    /// </summary>
    public static bool CanDash(RoadSaveData save, Entity player)
    {
        if (!save.GameplayBlackboard.Dash)
        {
            return false;
        }

        if (player.HasStopSkills() || player.HasDisableAgent() || player.HasAgentPauseRuntime() || player.HasIsSitting()
            || player.HasStopSelectedSkillOf(StopSelectedFlags.Dash))
        {
            return false;
        }

        return true;
    }
}
