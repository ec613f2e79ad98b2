/*
 * Empties a harvestable entity and its parent, runs the parent's on-harvest interactions,
 * optionally disables the blocking collider or sets the building to destroy itself, records the
 * harvest, and then scatters drops and grants experience. Interact is the interaction entry point,
 * while Harvest holds the sequence and can skip the experience step for other callers. Drops come
 * from the DropAll coroutine, which rolls each DropChance entry separately and spaces the drops
 * out with waits. The Find helpers search the root entity, preferring a child named "Solid" over
 * the root's own collider.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Components.Characters;
using Road.Core;
using Road.Services;
using Road.ThirdParty;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Interactions;

/// <summary>
/// Harvest an entity and give it a proper harvest state.
/// </summary>
public readonly struct HarvestInteraction : IInteraction
{
    /// <summary>
    /// Each entry's percentage chance is rolled on its own, so several entries can drop together,
    /// or none.
    /// </summary>
    public static IEnumerator<Wait> DropAll(World world, Entity source, Vector2 toPosition, ImmutableArray<DropChance> drops)
    {
        for (int i = 0; i < drops.Length; i++)
        {
            DropChance drop = drops[i];
            // Entries with no item are skipped before the chance roll.
            if (drop.ItemStack.Item.Guid == Guid.Empty)
            {
                continue;
            }

            if (!Game.Random.TryNextPercentageChance(drop.Chance))
            {
                continue;
            }

            if (Game.Data.GetAsset<ItemAsset>(drop.ItemStack.Item.Guid) is not ItemAsset itemAsset)
            {
                GameLogger.Error("Unable to retrieve an item from reward");
                continue;
            }

            // Quantity comes from the entry's stack; a zero quantity is reported and yields nothing
            // for that entry.
            int quantity = drop.ItemStack.Quantity;
            if (quantity == 0)
            {
                GameLogger.Error($"Zero quantity droped on {source.EntityId}");
                continue;
            }

            // A stack of 2 or more waits 100 ms, then drops one item every 150 ms from the
            // source's current position; for 3 items that is 250, 400 and 550 ms after the entry
            // starts. These stacks never use the continuation.
            if (quantity > 1)
            {
                yield return Wait.ForMs(100);
                for (int j = 0; j < quantity; j++)
                {
                    yield return Wait.ForMs(150);
                    ItemServices.DropItem(world, source.GetGlobalPosition(), toPosition, itemAsset);
                }
                continue;
            }

            // A single item with a continuation waits 250 ms, starts at the source's edge facing
            // toPosition, and runs the drop-then-continue coroutine, yielding the Wait it returns.
            if (source is not null && !drop.Continuation.IsEmpty)
            {
                yield return Wait.ForMs(250);
                Vector2? edge = source is null ? null : ItemServices.FindEdgeFrom(source, toPosition);
                yield return CoroutineServices.RunCoroutine(world, ItemServices.DropItemThenContinueAt(world, edge ?? source.GetGlobalPosition(), toPosition, itemAsset, drop.Continuation), CoroutineFlags.None);
                continue;
            }

            // Any other single item drops at once with no wait.
            ItemServices.DropItem(world, source?.GetGlobalPosition() ?? Vector2.Zero, toPosition, itemAsset);
        }
    }

    public void Interact(World world, Entity interactor, Entity interacted)
    {
        if (interacted is null)
        {
            return;
        }

        // Player interactions always grant experience.
        Harvest(world, interactor, interacted, getExperience: true);
    }

    internal static void Harvest(World world, Entity interactor, Entity interacted, bool getExperience)
    {
        // ------------------- Play harvest states
        interacted.SetHarvestState(HarvestState.Empty);
        // The harvested entity stops being interactable before any check, so this holds even if
        // the method returns early for a missing parent.
        interacted.RemoveInteractOnButtonPress();
        interacted.RemovePartialWork();

        Entity? parent = interacted.TryFetchParent();
        // Harvest settings are read from the parent when there is one, otherwise from the entity
        // itself.
        CanBeHarvestedComponent? harvestComponent = (parent ?? interacted).TryGetCanBeHarvested();
        HarvestFlags harvestFlags = HarvestFlags.None;
        if (harvestComponent.HasValue)
        {
            harvestFlags = harvestComponent.Value.Flags;
        }

        // This building change runs before the parent check, so it applies even when harvesting
        // stops with an error.
        Entity? affectBuilding = FindSolidOrHitboxEntity(interacted);
        if (harvestFlags.HasFlag(HarvestFlags.CanConstructionDestroyOnEmpty) && affectBuilding is not null)
        {
            // If we have CanConstructionDestroyOnEmpty as true, we ask the if the building will destroy itself... otherwise? don't bother
            SetAffectBuildingsAsDestroySelf(affectBuilding);
        }

        if (parent == null)
        {
            GameLogger.Error($"Harvesting interaction must have a parent object with CanBeHarvestedComponent at {interacted.EntityId}");
            return;
        }

        // ------------------- Play harvest states
        if (parent.HasSprite())
        {
            parent.PlaySpriteAnimation("cut", "empty");
        }

        parent.SetHarvestState(HarvestState.Empty);
        Entity? effects = parent.TryFetchChild("effects");
        if (effects is not null)
        {
            effects.Deactivate();
        }

        // -------------- Post-Effects
        if (parent.TryGetTriggerOnHarvestComplete() is TriggerOnHarvestCompleteComponent hcc)
        {
            // Interactions are composed by things that do cool stuffs!
            foreach (var item in hcc.Interactions)
            {
                // Each interaction receives the parent as the interacted entity, not the harvested
                // child.
                item.Interact(world, interactor, parent);
            }
        }

        Entity? solid = FindSolidEntity(interacted);
        if (harvestFlags.HasFlag(HarvestFlags.DisableSolidOnEmpty)) // Harvest and disable solid?
        {
            // Compared by EntityId; when the harvestable is its own solid it stays active.
            if (solid is not null && solid.EntityId != interacted.EntityId)  // the harvestable and solid are not the same, so disable the solid
            {
                // things that we should not disable, such as plants, are using the same solid for themselves! (eg.: stones, for example)
                solid.Deactivate();
            }
        }

        // The journey is recorded even when no CanBeHarvestedComponent exists, just before that
        // case returns.
        SaveServices.RecordJourney(JourneyKind.Harvest);

        if (!harvestComponent.HasValue)
        {
            return;
        }


        // -------------- Drop Items
        Vector2 toPosition = interactor.GetGlobalPosition();
        // Drops start from the parent and fly toward where the interactor stood when harvesting.
        world.RunCoroutine(DropAll(world, parent, toPosition, harvestComponent.Value.Drop));

        // The coroutine is started before this check, so an empty table only logs an error.
        if (harvestComponent.Value.Drop.Length == 0)
        {
            GameLogger.Error($"Cannot find any item to harvest at {interacted.EntityId}");
        }

        // -------------- Give Xp
        if (getExperience)
        {
            var trace = harvestComponent?.Info.Experience;
            // Experience is granted only for a non-empty ExperienceInfo.
            if (trace is ExperienceInfo { Empty: false } info)
            {
                SaveServices.GainExperience(world, interactor, info.Trace, info.Amount);
            }
        }
    }

    public static Entity? FindSolidOrHitboxEntity(Entity e)
    {
        // Mask 1 | 4 is 5, so a root collider on either bit matches; FindSolidEntity passes only
        // 1.
        return FindSolidEntity(e, 1 | 4);
    }

    public static Entity? FindSolidEntity(Entity e)
    {
        return FindSolidEntity(e, 1);
    }

    private static Entity? FindSolidEntity(Entity e, int flags)
    {
        Entity rootEntity = EntityServices.FindRootEntity(e);
        // A child named "Solid" is returned without checking its layer.
        Entity? solid = rootEntity.TryFetchChild("Solid");
        if (solid is not null)
        {
            return solid;
        }

        // Otherwise the root itself counts only if its collider layer shares a bit with the mask.
        if (rootEntity.TryGetCollider() is ColliderComponent colliderComponent &&
            (colliderComponent.Layer & flags) != 0)
        {
            // We are fetching colliders with the same layers as Solid and Hitbox by default, but one and not both
            return rootEntity;
        }

        return null;
    }

    /// <summary>
    /// Keeps any existing building mode through SetAffectedBuildingsOnGrown before switching to
    /// DestroySelf; with no existing component nothing is kept.
    /// </summary>
    public static void SetAffectBuildingsAsDestroySelf(Entity e)
    {
        if (e.TryGetAffectBuildings() is AffectBuildingsComponent existingComponent)
        {
            e.SetAffectedBuildingsOnGrown(existingComponent.Mode);
        }
        e.SetAffectBuildings(AffectBuildingsMode.DestroySelf);
    }
}
