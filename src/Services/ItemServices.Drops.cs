using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Utilities;
using Road.Assets;
using Road.Components.Characters;
using Road.Core;
using Road.Core.Inventory;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Services;

public static partial class ItemServices
{
    /// <summary>
    /// Drops one unit of the item from <paramref name="center"/> along <paramref name="direction"/>.
    /// </summary>
    private static Entity? DropSinglePickup(World world, Guid itemGuid, Vector2 center, Vector2 direction)
    {
        if (Game.Data.TryGetAsset<ItemAsset>(itemGuid) is not ItemAsset asset)
        {
            return null;
        }

        return Drop(world, center, center + direction, asset);
    }

    /// <summary>
    /// Same as DropSinglePickup, but the dropped entity shows <paramref name="sprite"/>.
    /// </summary>
    private static Entity? DrophItemWithSprite(World world, Guid itemGuid, Guid sprite, Vector2 center, Vector2 direction, bool forceAcquired)
    {
        if (Game.Data.TryGetAsset<ItemAsset>(itemGuid) is not ItemAsset asset)
        {
            return null;
        }

        return Drop(world, center, center + direction, asset, forceAcquired: forceAcquired, itemSprite: sprite);
    }

    public static Entity DropItem(World world, Vector2 from, Vector2 to, ItemAsset itemAsset)
    {
        return Drop(world, from, to, itemAsset);
    }

    /// <summary>
    /// Drops the item, then rolls <paramref name="continuation"/> from the dropped item toward
    /// where it lands.
    /// </summary>
    public static IEnumerator<Wait> DropItemThenContinueAt(World world, Vector2 from, Vector2 to, ItemAsset itemAsset, ImmutableArray<DropChance> continuation)
    {
        Entity dropped = DropItem(world, from, to, itemAsset);
        yield return Wait.ForRoutine(Road.Interactions.HarvestInteraction.DropAll(world, dropped, to, continuation));
    }

    /// <summary>
    /// Drops every unit of the stacks from the edge of <paramref name="source"/> that faces
    /// <paramref name="toPosition"/>. Unique items that already dropped once are held back and
    /// reported in <paramref name="left"/> (same order as <paramref name="items"/>, with the quantity
    /// that was not dropped). Returns whether anything dropped.
    /// </summary>
    public static bool DropInventory(World world, Entity source, ImmutableArray<ItemStack> items, Vector2 toPosition, out ImmutableArray<ItemStack> left)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        Vector2 from = FindEdgeFrom(source, toPosition);

        var builder = ImmutableArray.CreateBuilder<ItemStack>(items.Length);
        bool dropped = false;

        foreach (ItemStack stack in items)
        {
            if (stack.Quantity <= 0 || !save.CanDropItem(stack.Item.Guid) ||
                Game.Data.TryGetAsset<ItemAsset>(stack.Item.Guid) is not ItemAsset asset)
            {
                builder.Add(stack);
                continue;
            }

            // As in PopItems: the first unit heads for the target, the others scatter.
            Vector2 direction = toPosition - from;
            Drop(world, from, toPosition, asset);
            for (int i = 1; i < stack.Quantity; i++)
            {
                Drop(world, from, from + direction.Rotate(Game.Random.NextAngle()), asset);
            }

            dropped = true;
            builder.Add(new ItemStack(stack.Item, 0));
        }

        left = builder.MoveToImmutable();
        return dropped;
    }

    /// <summary>
    /// Takes the quantities reported as left over for each item of <paramref name="drops"/>; an item
    /// missing from <paramref name="left"/> has nothing left.
    /// </summary>
    public static ImmutableArray<ItemStack> Join(this ImmutableArray<ItemStack> drops, ImmutableArray<ItemStack> left)
    {
        var builder = ImmutableArray.CreateBuilder<ItemStack>(drops.Length);
        foreach (ItemStack stack in drops)
        {
            int quantity = 0;
            foreach (ItemStack l in left)
            {
                if (l.Item.Guid == stack.Item.Guid)
                {
                    quantity = l.Quantity;
                    break;
                }
            }

            builder.Add(new ItemStack(stack.Item, quantity));
        }

        return builder.MoveToImmutable();
    }

    /// <summary>
    /// Applies a consumed item's effect to the player: buffs added then removed, recipes and break
    /// activities unlocked, then each instant effect.
    /// </summary>
    private static void ApplyItemEffect(World world, Entity player, PlayerEffect effect)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();

        foreach (Guid buff in effect.AddBuffs ?? [])
        {
            save.AddBuff(world, player, buff);
        }

        foreach (Guid buff in effect.RemoveBuffs ?? [])
        {
            save.RemoveBuff(world, player, buff);
        }

        foreach (Guid recipe in effect.UnlockRecipes ?? [])
        {
            save.LearnRecipe(recipe);
        }

        foreach (Guid activity in effect.UnlockBreakActivities ?? [])
        {
            save.UnlockBreakActivity(activity);
        }

        foreach (InstantEffect instant in effect.Effect ?? [])
        {
            instant?.Apply(world, player, save);
        }
    }
}
