/*
 * Applies the effects of a break activity asset to the game. The guid-based entry first loads the
 * asset, requires its effect to be a PlayerEffect, and records the buffs to add and remove, the
 * recipes and the break activities in the save. After that, when a player entity exists, it runs
 * the instant effects, which apply each entry of the effect list to that entity.
 */
using Bang;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities.Attributes;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using Murder.Core.Dialogs;
using Murder.Messages;
using Murder.Utilities;
using Murder.Serialization;
using Murder.Diagnostics;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Components;
using Road.Core;

namespace Road.Services;

public static class ActivityServices
{
    public static void ApplyActivityInstantEffects(
        BreakActivityAsset activity,
        World world,
        RoadSaveData save,
        Entity interacted)
    {
        // A null Effect gives an empty sequence, and null entries are skipped.
        foreach (var effect in activity.Effect?.Effect ?? [])
        {
            if(effect is not null)
            {
                effect.Apply(world, interacted, save);
            }
        }
    }

    public static bool ImmediatelyApplyAllBreakActivityEffects(World world, Guid guid)
    {
        // Returns false when the guid names no break activity asset or when the effect isn't a
        // PlayerEffect.
        if (Game.Data.TryGetAsset<BreakActivityAsset>(guid) is not BreakActivityAsset breakActivityAsset)
        {
            return false;
        }

        if (breakActivityAsset.Effect is not PlayerEffect effect)
        {
            return false;
        }

        // player may be null. The buff calls still receive it.
        Entity? player = world.TryGetUniqueEntityPlayer();
        var save = SaveServices.GetOrCreateSave();

        if (effect.AddBuffs is not null)
        {
            foreach (var buff in effect.AddBuffs.Value)
            {
                save.AddBuff(world, player, buff);
            }
        }

        if (effect.RemoveBuffs is not null)
        {
            foreach (var buff in effect.RemoveBuffs.Value)
            {
                save.RemoveBuff(world, player, buff);
            }
        }

        if (effect.UnlockRecipes is not null)
        {
            foreach (var recipe in effect.UnlockRecipes.Value)
            {
                save.LearnRecipe(recipe);
            }
        }

        if (effect.UnlockBreakActivities is not null)
        {
            foreach (var activity in effect.UnlockBreakActivities.Value)
            {
                save.UnlockBreakActivity(activity);
            }
        }
        // The instant effects need an entity, so they are skipped when there is no player, but the
        // method still returns true.
        if (player is not null)
        {
            ApplyActivityInstantEffects(breakActivityAsset, world, save, player);
        }

        // Returns true once the effects are applied, so the result tells success apart
        // from a missing asset.
        return true;
    }

}
