/*
 * Item services for a game. This class handles three jobs: moving items between the player's saved
 * inventory and chests, checking and spending the costs of crafting recipes and break activities,
 * and spawning item pickups, consumption animations and particle effects in a world. Lookups from
 * seeds, recipes and activities to their workbench, location or recipe go through private
 * immutable caches. Each cache is built lazily from library tracker assets the first time it is
 * read while empty. Quantity checks combine the player's save with the chests named in an
 * InventoryInformation. Removal takes from the player first, then the main chest, then the
 * int-linked chests, then the guid-linked chests.
 */
using Bang.Components;
using Bang.Entities;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Components;
using Road.Core;
using Road.Core.Inventory;
using Road.Core.Sounds;
using Road.Interactions;
using System.Linq;
using System.Numerics;
using Murder.Helpers;
using System.Collections.Immutable;
using Road.Messages;
using Bang.StateMachines;
using Bang;
using System.Security.Policy;
using static Road.Assets.RoadSaveData;
using Road.Systems;

namespace Road.Services;

public static partial class ItemServices
{
    /// <summary>
    /// Maps a seed item guid to the guid of the plant recipe whose first requirement is that seed;
    /// filled by InitializeSeedAndRecipesCache.
    /// </summary>
    private static ImmutableDictionary<Guid, Guid> _seedToRecipeCache = ImmutableDictionary<Guid, Guid>.Empty;
    /// <summary>
    /// Maps a recipe guid to the workbench that lists it, built from the workbench tracker asset.
    /// </summary>
    private static ImmutableDictionary<Guid, WorkbenchId> _recipesToWorkbenchCache = ImmutableDictionary<Guid, WorkbenchId>.Empty;
    /// <summary>
    /// Maps a break activity guid to the location id that contains it, built from the break
    /// activities tracker asset.
    /// </summary>
    private static ImmutableDictionary<Guid, BreakActivityLocationId> _breakActivityToLocationCache = ImmutableDictionary<Guid, BreakActivityLocationId>.Empty;

    /// <summary>
    /// Maps an item guid to a break activity that needs exactly one of that item; public, but
    /// rebuilt whenever it is empty on read.
    /// </summary>
    public static ImmutableDictionary<Guid, Guid> ItemToBreakActivityCache  = ImmutableDictionary<Guid, Guid>.Empty;

    /// <summary>
    /// Returns Guid.Empty when no activity uses the item. If the tracker asset is missing, the
    /// cache stays empty and the next call tries to build it again.
    /// </summary>
    public static Guid GetRelatedBreakActivity(Guid item)
    {
        if (ItemToBreakActivityCache.IsEmpty)
        {
            InitializeItemToBreakActivityCache();
        }

        if (ItemToBreakActivityCache.TryGetValue(item, out Guid activity))
        {
            return activity;
        }

        return Guid.Empty;
    }

    /// <summary>
    /// Builds the seed cache on first use, then resolves the recipe asset. Returns null when the
    /// item is not a seed or the recipe asset no longer exists.
    /// </summary>
    public static CraftingRecipeAsset? GetPlantRecipeForItem(Guid itemGuid)
    {
        if (_seedToRecipeCache.IsEmpty)
        {
            InitializeSeedAndRecipesCache();
        }
        
        if (_seedToRecipeCache.TryGetValue(itemGuid, out Guid recipeGuid))
        {
            return Game.Data.TryGetAsset<CraftingRecipeAsset>(recipeGuid);
        }

        return null;
    } 

    /// <summary>
    /// Yields one entry per seed the save holds at least one of. TotalOfRequiredItems carries how
    /// many of that seed are held, not how many the recipe asks for.
    /// </summary>
    public static IEnumerable<RecipeInfo> GetAvailableSeedRecipes(RoadSaveData save)
    {
        if (_seedToRecipeCache.IsEmpty)
        {
            InitializeSeedAndRecipesCache();
        }

        List<RecipeInfo> recipes = new();
        foreach (var (seedGuid, recipeGuid) in _seedToRecipeCache)
        {
            var quantity = save.GetItemQuantity(seedGuid);
            if (quantity == 0)
            {
                continue;
            }

            var recipe = Game.Data.TryGetAsset<CraftingRecipeAsset>(recipeGuid);
            if (recipe is null)
            {
                continue;
            }

            recipes.Add(new(recipeGuid, true)
            {
                Name = recipe.LocalizedRecipeName,
                TotalOfRequiredItems = quantity
            });
        }

        return recipes;
    }

    /// <summary>
    /// Never returns null: when the library has no tracker asset, a freshly constructed empty
    /// tracker is returned instead.
    /// </summary>
    public static WorkbenchTrackerAsset GetWorkbenchTracker()
    {
        var asset = LibraryServices.GetRoadLibrary().WorkbenchTracker.TryAsset;
        if (asset is null)
        {
            return new();
        }

        return asset;
    }

    /// <summary>
    /// Returns null both when the tracker asset is missing and when the tracker has no info for the
    /// id.
    /// </summary>
    public static WorkbenchInfo? GetWorkbenchInfo(WorkbenchId id)
    {
        var asset = LibraryServices.GetRoadLibrary().WorkbenchTracker.TryAsset;
        if (asset is null)
        {
            return null;
        }

        return asset.TryGetInfo(id);
    }

    /// <summary>
    /// Null means the recipe is not listed on any workbench, or the tracker asset could not be
    /// loaded.
    /// </summary>
    public static WorkbenchId? TryGetWorkbenchForRecipe(Guid id)
    {
        if (_recipesToWorkbenchCache.IsEmpty)
        {
            InitializeRecipesToWorkbenchIdCache();
        }

        if (_recipesToWorkbenchCache.TryGetValue(id, out var found))
        {
            return found;
        }

        return null;
    }
    

    /// <summary>
    /// Same lookup pattern as GetWorkbenchInfo, but against the break activities tracker.
    /// </summary>
    public static BreakActivityLocationInfo? GetBreakActivityLocationInfo(BreakActivityLocationId id)
    {
        var asset = LibraryServices.GetRoadLibrary().BreakActivitiesTracker.TryAsset;
        if (asset is null)
        {
            return null;
        }

        return asset.TryGetInfo(id);
    }

    /// <summary>
    /// Null when no location lists the activity; the cache is built on first call.
    /// </summary>
    public static BreakActivityLocationId? TryGetLocationForBreakActivity(Guid id)
    {
        if (_breakActivityToLocationCache.IsEmpty)
        {
            InitializeBreakActivityToLocationCache();
        }

        if (_breakActivityToLocationCache.TryGetValue(id, out var found))
        {
            return found;
        }

        return null;
    }

    /// <summary>
    /// Convenience overload that takes the guid and Item data from the asset and forwards every
    /// other argument unchanged.
    /// </summary>
    public static Entity Drop(World world, Vector2 from, Vector2 to, ItemAsset itemAsset, float velocity = 140, bool forceAcquired = false, Guid? itemSprite = null)
    {
        return Drop(world, from, to, itemAsset.Guid, itemAsset.Item, velocity, forceAcquired, itemSprite);
    }

    /// <summary>
    /// Spawns a pickup entity that flies from `from` toward `to`, and records the drop in the save
    /// before the entity is created. Only the direction of to - from is used; `velocity` sets the
    /// speed.
    /// </summary>
    public static Entity Drop(World world, Vector2 from, Vector2 to, Guid itemAssetGuid, Item item, float velocity, bool forceAcquired, Guid? itemSprite)
    {
        var library = LibraryServices.GetRoadLibrary();
        var save = SaveServices.GetOrCreateSave();

        save.RegisterDrop(itemAssetGuid);

        var prefab = Game.Data.GetAsset<PrefabAsset>(library.ItemDropBase);

        var direction = to - from;

        // When from and to coincide, the direction has no length, so the pickup spawns with zero
        // velocity instead of normalizing a zero vector.
        Vector2 velocityDirection = direction.HasValue() ? direction.Normalized() : Vector2.Zero;

        var itemEntity = DropItemPrefab(world, from, velocityDirection * velocity, prefab);

        // Sprite priority: an explicit non-empty itemSprite, then the item's own drop image, then
        // the library's default floor sprite.
        if (itemSprite is not null && itemSprite != Guid.Empty)
        {
            itemEntity.SetSprite(itemSprite.Value);
        }
        else
        {
            if (item.ItemDropImage.HasImage)
            {
                itemEntity.SetSprite(item.ItemDropImage);
            }
            else
            {
                itemEntity.SetSprite(library.DefaultItemFloorSprite);
            }
        }

        // Ties the pickup to its item asset; forceAcquired is passed straight through with it.
        itemEntity.SetInventoryItem(itemAssetGuid, forceAcquired);

        if (item.OnDropSound is not null)
        {
            SoundServices.Play(item.OnDropSound.Value, itemEntity);
        }

        // The "drop" animation event is skipped while the game is paused.
        if (!Game.Instance.IsPaused)
        {
            itemEntity.SendAnimationEventMessage("drop");
        }
        
        return itemEntity;
    }

    /// <summary>
    /// The first unit of each stack flies along `direction`; every further unit gets a randomly
    /// rotated direction. A stack of 3 gives one straight drop and two random ones. Because the
    /// first drop happens before the loop, a stack whose quantity is 0 still drops once. The
    /// coroutine then waits for a ChestDisappearMessage before finishing.
    /// </summary>
    public static IEnumerator<Wait> PopItemsAndDisappear(World world, ImmutableArray<ItemStack> items, Vector2 center, Vector2 direction)
    {
        foreach (var item in items)
        {
            DropSinglePickup(world, item.Item.Guid, center, direction);
            for (int i = 0; i < item.Quantity - 1; i++)
            {
                DropSinglePickup(world, item.Item.Guid, center, direction.Rotate(Game.Random.NextAngle()));
            }
        }

        yield return Wait.ForMessage<ChestDisappearMessage>();
    }

    /// <summary>
    /// Same spawning pattern as PopItemsAndDisappear, but it ends immediately after the drops, with
    /// no wait.
    /// </summary>
    public static IEnumerator<Wait> PopItems(World world, ImmutableArray<ItemStack> items, Vector2 center, Vector2 direction)
    {
        foreach (var item in items)
        {
            DropSinglePickup(world, item.Item.Guid, center, direction);
            for (int i = 0; i < item.Quantity - 1; i++)
            {
                DropSinglePickup(world, item.Item.Guid, center, direction.Rotate(Game.Random.NextAngle()));
            }
        }

        yield break;
    }

    /// <summary>
    /// Like PopItems, but each pickup uses the given sprite and forceAcquired value through
    /// DrophItemWithSprite.
    /// </summary>
    public static IEnumerator<Wait> PopItemsWithSprite(World world, ImmutableArray<ItemStack> items, Guid sprite, Vector2 center, Vector2 direction, bool forceAcquired)
    {
        foreach (var item in items)
        {           
            DrophItemWithSprite(world, item.Item.Guid, sprite, center, direction, forceAcquired);
            for (int i = 0; i < item.Quantity - 1; i++)
            {
                DrophItemWithSprite(world, item.Item.Guid, sprite, center, direction.Rotate(Game.Random.NextAngle()), forceAcquired);
            }
        }

        yield break;
    }
        
    /// <summary>
    /// Returns a point on the edge of the source's collider box, on the side facing targetPosition,
    /// by snapping one axis to that edge. The collider comes from the entity itself, otherwise from
    /// a child named "Solid". With no collider, the source's global position is returned unchanged.
    /// Example: a box spanning X 10..30 with the target to the right gives X = 30 and keeps the
    /// original Y.
    /// </summary>
    public static Vector2 FindEdgeFrom(Entity source, Vector2 targetPosition)
    {
        Vector2 position = source.GetGlobalPosition();
        
        var collider = source.TryGetCollider() ?? (source.TryFetchChild("Solid")?.TryGetCollider());

        var boundingBox = collider?.GetBoundingBox(position);

        if (boundingBox is Rectangle rectangle)
        {
            var direction = targetPosition - position;
        
            switch (DirectionHelper.FromVectorWith4Directions(direction))
            {
                case Direction.Right:
                    // If approaching from the right, set the position to the right edge
                    position.X = rectangle.Right;
                    break;
                case Direction.Left:
                    // If approaching from the left, set the position to the left edge
                    position.X = rectangle.Left;
                    break;
                case Direction.Up:
                    // If approaching from above, set the position to the top edge
                    position.Y = rectangle.Top;
                    break;
                case Direction.Down:
                    // If approaching from below, set the position to the bottom edge
                    position.Y = rectangle.Bottom;
                    break;
            }
        }
        
        return position;
    }
    

    /// <summary>
    /// Drops `quantity` copies of an item, 0.1 seconds apart, in a fan that alternates sides and
    /// widens. Angle = 30 * ((i + angleIteration) / 2 + 1), with the sign flipping each time. With
    /// angleIteration 0, items go at +30, -45, +60, -75 degrees. Passing a non-zero angleIteration
    /// continues the fan from a later step.
    /// </summary>
    public static IEnumerator<Wait> DropItemsWithAngleIteration(World world, Vector2 fromPosition, int quantity, ItemAsset item, Vector2 toPosition, int angleIteration = 0)
    {
        var initialDirection = (toPosition - fromPosition).Normalized();
        float angleIncrement = 30f;
        bool rotateLeft = true;

        for (int i = 0; i < quantity; i++)
        {
            // Calculate the rotation angle for the current iteration
            float rotationAngle = angleIncrement * (((float)(i + angleIteration) / 2.0f) + 1f) * (rotateLeft ? 1 : -1);
            rotateLeft = !rotateLeft; // Toggle for next iteration

            // Rotate the direction vector by the calculated angle
            Vector2 rotatedDirection = initialDirection.Rotate(rotationAngle * Calculator.DegToRad);

            // Ensure line of sight
            int count = 0;
            // While the cell-length ray in the chosen direction has no line of sight, the
            // direction turns a further 30 degrees. After 12 failures (a full turn), the origin
            // moves to toPosition, and that stays in effect for every later item. After 24
            // failures the loop gives up and drops in whatever direction it reached.
            while (!PhysicsServices.HasLineOfSight(world, fromPosition, fromPosition + (rotatedDirection * Grid.CellSize), 17))
            {
                rotatedDirection = rotatedDirection.Rotate(angleIncrement * Calculator.DegToRad);
                count++;
                if (count >= 12)
                {
                    fromPosition = toPosition;
                }

                if (count >= 24)
                {
                    break;
                }
            }

            // Drop the item in the calculated direction
            Drop(world, fromPosition, fromPosition + rotatedDirection, item, Game.Random.Next(45, 140));

            // Wait a little bit before dropping the next item
            yield return Wait.ForSeconds(0.1f);
        }
    }

    #region Internal
    /// <summary>
    /// False when either guid is empty; otherwise true if any entry in the chest's saved item list
    /// has that asset guid, whatever its quantity.
    /// </summary>
    internal static bool ChestHasItem(Guid chest, Guid requiresItem)
    {
        if (requiresItem == Guid.Empty || chest == Guid.Empty)
        {
            return false;
        }

        return SaveServices.GetOrCreateSave().FetchAndInitializeChestItems(chest).Any(x => x.AssetGuid == requiresItem);
    }

    /// <summary>
    /// Creates the prefab, sets both ignore timers to 0.75 seconds after Game.Now, then places it
    /// and applies the starting velocity.
    /// </summary>
    internal static Entity DropItemPrefab(World world, Vector2 position, Vector2 velocity, PrefabAsset prefab)
    {
        var entity = prefab.CreateAndFetch(world);
        entity.SetIgnoreUntil(Game.Now + 0.75f);
        entity.SetIgnoreTriggersUntil(Game.Now + 0.75f);
        entity.SetGlobalPosition(position);
        entity.SetVelocity(velocity);

        return entity;
    }

    /// <summary>
    /// Sums the item across the main chest, every int-linked chest (resolved against info.World)
    /// and every guid-linked chest. Unset sources add nothing.
    /// </summary>
    internal static int GetChestItemQuantity(InventoryInformation info, Guid item)
    {
        int total = 0;
        if (info.Chest is not null)
        {
            total += GetChestItemQuantity(info.Chest.Value, item);
        }

        if (info.LinkedChests is not null)
        {
            foreach (var linked in info.LinkedChests)
            {
                total += GetChestItemQuantity(new WorldEntityInfo(info.World, linked), item);
            }
        }
        
        if (info.LinkedChestsGuid is not null)
        {
            foreach (var linked in info.LinkedChestsGuid)
            {
                total += GetChestItemQuantity(linked, item);
            }
        }
        return total;
    }

    /// <summary>
    /// Adds up the quantity of every stack of the item in a chest addressed by asset guid, so split
    /// stacks such as 5 and 3 count as 8.
    /// </summary>
    internal static int GetChestItemQuantity(Guid chestAssetGuid, Guid item)
    {
        var items = SaveServices.GetOrCreateSave().FetchAndInitializeChestItems(chestAssetGuid);
        int total = 0;
        foreach (var i in items)
        {
            if (i.AssetGuid == item)
            {
                total += i.Quantity;
            }
        }

        return total;
    }

    /// <summary>
    /// Same sum for a chest addressed by world and entity, passing Guid.Empty as the asset guid.
    /// </summary>
    internal static int GetChestItemQuantity(WorldEntityInfo info, Guid item)
    {
        var items = SaveServices.GetOrCreateSave().FetchAndInitializeChestItems(info, Guid.Empty);
        int total = 0;
        foreach (var i in items)
        {
            if (i.AssetGuid == item)
            {
                total += i.Quantity;
            }
        }

        return total;
    }

    /// <summary>
    /// Consumes up to `quantity` from the chest and writes the edited list back to the save.
    /// Returns how many could not be taken from this chest, so 0 means fully paid.
    /// </summary>
    internal static int RemoveChestItem(Guid chestAssetGuid, Guid itemGuid, int quantity)
    {
        var save = SaveServices.GetOrCreateSave();

        var items = save.FetchAndInitializeChestItems(chestAssetGuid).ToList();

        int left = RemoveItems(itemGuid, quantity, ref items);

        save.SetChestItems(null, chestAssetGuid, items);
        return left;
    }

    /// <summary>
    /// World-entity variant of the guid overload; the list is saved back through the same info with
    /// Guid.Empty as the asset guid.
    /// </summary>
    internal static int RemoveChestItem(WorldEntityInfo info, Guid itemGuid, int quantity)
    {
        var save = SaveServices.GetOrCreateSave();

        var items = save.FetchAndInitializeChestItems(info).ToList();

        int left = RemoveItems(itemGuid, quantity, ref items);

        save.SetChestItems(info, Guid.Empty, items);
        return left;
    }

    /// <summary>
    /// Walks the list in order and takes from each matching stack until `needed` reaches zero.
    /// Emptied stacks stay in the list with quantity 0 rather than being removed. Example: needing
    /// 5 from stacks of 3 and 4 leaves 0 and 2 and returns 0. Needing 9 zeroes both stacks and
    /// returns 2.
    /// </summary>
    private static int RemoveItems(Guid itemGuid, int quantity, ref List<RuntimeItem> items)
    {
        int newIndex = 0;
        int needed = quantity;
        for (int i = 0; i < items.Count; i++)
        {
            var item = items[i];
            if (item.AssetGuid == itemGuid)
            {
                if (item.Quantity > needed)
                {
                    items[newIndex] = new(item.AssetGuid, item.Quantity - needed);
                    needed = 0;
                } 
                else
                {
                    items[newIndex] = new(item.AssetGuid, 0);
                    needed -= item.Quantity;
                }

                if (needed == 0)
                {
                    // We're finished removing the items.
                    break;
                }
            }

            newIndex++;
        }

        return needed;
    }
    #endregion

    /// <summary>
    /// Only the three armour slots map to an index, namely their enum value minus one; every other
    /// slot gives -1. ToArmour adds the one back, so the two round-trip for armour.
    /// </summary>
    public static int ToIndex(this EquipmentSlot slot)
    {
        return slot switch
        {
            EquipmentSlot.Armour_Hat => (int)slot - 1,
            EquipmentSlot.Armour_Chest => (int)slot - 1,
            EquipmentSlot.Armour_Boots => (int)slot - 1,
            _ => -1
        };
    }

    /// <summary>
    /// True only for the hat, chest and boots armour slots.
    /// </summary>
    public static bool IsArmour(this EquipmentSlot slot)
    {
        return slot switch
        {
            EquipmentSlot.Armour_Hat => true,
            EquipmentSlot.Armour_Chest => true,
            EquipmentSlot.Armour_Boots => true,
            _ => false
        };
    }

    /// <summary>
    /// The armour slots plus Sword; any other slot cannot be equipped.
    /// </summary>
    public static bool CanEquip(this EquipmentSlot slot)
    {
        return slot switch
        {
            EquipmentSlot.Armour_Hat => true,
            EquipmentSlot.Armour_Chest => true,
            EquipmentSlot.Armour_Boots => true,
            EquipmentSlot.Sword => true,
            _ => false
        };
    }

    /// <summary>
    /// Inverse of ToIndex for armour, with no range check on the index.
    /// </summary>
    public static EquipmentSlot ToArmour(int index)
    {
        return (EquipmentSlot)(index + 1);
    }

    /// <summary>
    /// Describes one item being granted. Only Id is required; the rest default to a single found
    /// item with no target, no notification override and no flags.
    /// </summary>
    public readonly struct AcquiredItemInformation
    {
        public Guid Id { get; }
        public int Quantity { get; init; } = 1;
        public Entity? Target { get; init; } = null;
        public Item? Item { get; init; } = null;
        public Entity? ItemEntity { get; init; } = null;

        public ItemFoundType Type { get; init; } = ItemFoundType.Found;
        public bool ForceSkipNotification { get; init; } = false;

        public ItemFoundProperties Flags { get; init; } = ItemFoundProperties.None;

        public AcquiredItemInformation(Guid itemGuid)
        {
            Id = itemGuid;
        }

        /// <summary>
        /// Uses the Item set on the struct when present, otherwise loads it from the asset with Id.
        /// Null if neither is available.
        /// </summary>
        public Item? FetchItem()
        {
            return Item ?? Game.Data.TryGetAsset<ItemAsset>(Id)?.Item;
        }
    }

    /// <summary>
    /// Grants one item to the target with the default notification behaviour, returning the save's
    /// result.
    /// </summary>
    public static bool AddItemToInventory(this World world, Entity target, Guid guid)
    {
        var item = new AcquiredItemInformation(guid)
        {
            Target = target
        };

        return SaveServices.GetOrCreateSave().AddItemToInventoryAndNotify(world, item);
    }

    /// <summary>
    /// Grants one item silently: it sets ForceSkipNotification and also flags both sound and
    /// notification to be skipped.
    /// </summary>
    public static bool AddItemToInventoryAndNotNotify(World world, Entity target, Guid guid)
    {
        var item = new AcquiredItemInformation(guid)
        {
            Target = target,
            ForceSkipNotification = true,
            Flags = ItemFoundProperties.SkipSound | ItemFoundProperties.SkipNotification
        };

        return SaveServices.GetOrCreateSave().AddItemToInventoryAndNotify(world, item);
    }

    /// <summary>
    /// Names the storage that counts alongside the player's inventory. World identifies the world
    /// that the int ids in LinkedChests belong to; Chest and LinkedChestsGuid address chests by
    /// asset guid. Every source is optional.
    /// </summary>
    public readonly struct InventoryInformation
    {
        public Guid World { get; }
        public Guid? Chest { get; init; } = null;
        public int[]? LinkedChests { get; init; } = null;
        public Guid[]? LinkedChestsGuid { get; init; } = null;

        /// <summary>
        /// World is taken from the given world's guid; the chest fields keep their null defaults
        /// until set with init.
        /// </summary>
        public InventoryInformation(World world)
        {            
            World = Guid.Empty;
            World = world.Guid();
        }
    }

    /// <summary>
    /// True only if every stack is covered; stops at the first missing stack. An empty list counts
    /// as satisfied.
    /// </summary>
    public static bool HasItems(RoadSaveData save, ImmutableArray<ItemStack> items, InventoryInformation info)
    {
        foreach (var stack in items)
        {
            if (!HasItemStack(save, stack, info))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Player inventory plus the main chest plus every linked chest of both kinds, added as one
    /// total.
    /// </summary>
    public static int TotalItems(RoadSaveData save, Guid itemGuid, InventoryInformation info)
    {
        var playerItems = save.GetItemQuantity(itemGuid);
        var chestItems = 0;
        if (info.Chest is not null)
        {
            chestItems = GetChestItemQuantity(info.Chest.Value, itemGuid);
        } 

        var linkedChestsItems = 0;
        if (info.LinkedChests is not null)
        {
            foreach (var linked in info.LinkedChests)
            {
                linkedChestsItems += GetChestItemQuantity(new WorldEntityInfo(info.World, linked), itemGuid);
            }
        }

        var linkedChestsGuids = 0;
        if (info.LinkedChestsGuid is not null)
        {
            foreach (var linked in info.LinkedChestsGuid)
            {
                linkedChestsGuids += GetChestItemQuantity(linked, itemGuid);
            }
        }

        return playerItems + chestItems + linkedChestsItems + linkedChestsGuids;
    }

    /// <summary>
    /// Checks for at least one of the item by wrapping the guid in a stack of quantity 1.
    /// </summary>
    public static bool HasItemStack(RoadSaveData save, Guid item, InventoryInformation info)
    {
        return HasItemStack(save, new ItemStack(new AssetRef<ItemAsset>(item), 1), info);
    }

    /// <summary>
    /// Tries the player's own count first so that chests are only read when the player alone falls
    /// short.
    /// </summary>
    public static bool HasItemStack(RoadSaveData save, ItemStack item, InventoryInformation info)
    {
        if (save.GetItemQuantity(item.Item.Guid) >= item.Quantity)
        {
            return true;
        }

        if (TotalItems(save, item.Item.Guid, info) >= item.Quantity)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Pays each stack from the player first, then from chests. Example: needing 5 with 2 on the
    /// player removes 2 and asks the main chest for 3. If the main chest has 1, the remaining 2 are
    /// sought in the linked chests in order. Without a main chest, remaining keeps the negative
    /// player shortfall, which is non-zero, so linked chests are still tried.
    /// </summary>
    public static void RemoveItems(World world, ImmutableArray<ItemStack> items, InventoryInformation info)
    {
        var save = SaveServices.GetOrCreateSave();
        foreach (var item in items)
        {
            var needed = item.Quantity;

            var playerHas = save.GetItemQuantity(item.Item.Guid);
            var remaining = playerHas - needed;
            // If remaining >= 0 it means that the player had more than the needed so we only remove the needed
            if (remaining >= 0)
            {
                save.RemoveItem(world, item.Item.Guid, item.Quantity);
            } 
            else
            {
                save.RemoveItem(world, item.Item.Guid, playerHas);
                needed -= playerHas;
                if (info.Chest is not null)
                {
                    // We only remove the needed amount on the chest since this is the closest chest.
                    remaining = RemoveChestItem(info.Chest.Value, item.Item.Guid, needed);
                    needed = remaining;
                }

                if (remaining != 0 && info.LinkedChests is not null)
                {
                    foreach (var linked in info.LinkedChests)
                    {
                        // We only remove the needed amount on the chest since this is the closest chest.
                        remaining = RemoveChestItem(new WorldEntityInfo(info.World, linked), item.Item.Guid, needed);
                        needed = remaining;
                        
                        if (remaining == 0)
                        {
                            // We're done spending items.
                            break; 
                        }
                    }
                }

                if (remaining != 0 && info.LinkedChestsGuid is not null)
                {
                    foreach (var linked in info.LinkedChestsGuid)
                    {
                        // We only remove the needed amount on the chest since this is the closest chest.
                        remaining = RemoveChestItem(linked, item.Item.Guid, needed);
                        needed = remaining;
                        if (remaining == 0)
                        {
                            // We're done spending items.
                            break; // we're done spending items.
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// When there is no slot limit, or free slots remain, the whole new quantity fits. When every
    /// slot is used, only the unused room in existing stacks of the same item counts. Example: max
    /// stack 10 with stacks of 7 and 10 gives 3.
    /// </summary>
    public static int GetAvailableSpace(List<RuntimeItem> items, int? limit, RuntimeItem newItem)
    {
        if (limit is null || items.Count < limit)
        {
            return newItem.Quantity;
        }

        var maxStack = newItem.Item.MaxStack;
        int available = 0;
        for (int i = 0; i < items.Count; i++)
        {
            RuntimeItem item = items[i];
            if (item.AssetGuid != newItem.AssetGuid)
            {
                continue;
            }

            available += maxStack - item.Quantity;
        }

        return available;
    }

    /// <summary>
    /// Sums matching entries across stacks for each requirement and stops scanning once enough is
    /// found. Returns false on the first requirement that falls short.
    /// </summary>
    public static bool HasItemsOnRuntimeList(ImmutableArray<RuntimeItem> items, ImmutableArray<ItemStack> itemsToBeChecked)
    {
        foreach (var el in itemsToBeChecked)
        {
            int stackCount = 0;

            foreach (var item in items)
            {
                if (item.AssetGuid == el.Item.Guid)
                {
                    stackCount += item.Quantity;
                }

                if (stackCount >= el.Quantity)
                {
                    break;
                }
            }

            if (stackCount < el.Quantity)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Tops up partially filled stacks of the same item in list order, then appends whatever is
    /// left as a new entry. Example: max stack 10, an existing 8, adding 5 makes the existing stack
    /// 10 and appends a stack of 3.
    /// </summary>
    public static void AddToRuntimeList(List<RuntimeItem> items, RuntimeItem newItem)
    {
        int maxStack = newItem.Item.MaxStack;

        for (int i = 0; i < items.Count; i++)
        {
            RuntimeItem item = items[i];
            if (item.AssetGuid != newItem.AssetGuid || item.Quantity >= maxStack)
            {
                continue;
            }

            // Each edited entry is written back with items[i] = item so the change lands in the
            // list itself.
            int newQuantity = item.Quantity + newItem.Quantity;
            if (newQuantity <= maxStack)
            {
                item.Quantity = newQuantity;
                items[i] = item;
                return;
            }

            // Set the item quantity to the max stack
            item.Quantity = maxStack;
            items[i] = item;
            
            // Decrease the quantity to add
            int left = newQuantity - maxStack;
            newItem.Quantity = left;
        }

        // A leftover of zero can only come from an incoming quantity of zero, since a partial
        // top-up always leaves more than zero; such items are logged and not added.
        if (newItem.Quantity == 0)
        {
            GameLogger.Warning($"How is the item {newItem.Item.LocalizedItemName} quantity zero?");
            return;
        }

        items.Add(newItem);

        return;
    }

    /// <summary>
    /// Only activities with a single requirement are indexed, so the item fully identifies the
    /// activity. A later activity that uses the same item overwrites an earlier one.
    /// </summary>
    private static void InitializeItemToBreakActivityCache()
    {
        var locationBreakActivitiesAsset = LibraryServices.GetRoadLibrary().BreakActivitiesTracker.TryAsset;
        if (locationBreakActivitiesAsset is null)
        {
            return;
        }

        var cacheBuilder = ImmutableDictionary.CreateBuilder<Guid, Guid>();

        foreach (var location in locationBreakActivitiesAsset.Locations)
        {
            foreach (var activity in location.Activities)
            {
                var activityAsset = Game.Data.TryGetAsset<BreakActivityAsset>(activity.Guid);
                if (activityAsset is null)
                {
                    continue;
                }

                if (activityAsset.Requirements.Length != 1)
                {
                    continue;
                }

                if (activityAsset.Requirements[0].Quantity != 1)
                {
                    // This mapping method only works if one item is needed.
                    continue;
                }

                cacheBuilder[activityAsset.Requirements[0].Item.Guid] = activity.Guid;
            }
        }

        ItemToBreakActivityCache = cacheBuilder.ToImmutable();
    }

    /// <summary>
    /// Plant recipes are those whose kind includes the Plant flag and that have at least one
    /// requirement. Each recipe is keyed by its first requirement's item, treated as the seed, and
    /// when two recipes share a seed the last one seen wins.
    /// </summary>
    private static void InitializeSeedAndRecipesCache()
    {
        static bool isPlantCandidate(CraftingRecipeAsset c)
        {
            if (!c.Kind.HasFlag(WorkbenchKind.Plant))
            {
                return false;
            }

            if (c.Requirements.Length == 0)
            {
                GameLogger.Warning("No requirements for planting " + c.Name + "?");
                return false;
            }

            return true;
        }

        var plantRecipes = Game.Data.FilterAllAssets(typeof(CraftingRecipeAsset))
            .Select((c) => (CraftingRecipeAsset)c.Value)
            .Where(isPlantCandidate);

        var cacheBuilder = ImmutableDictionary.CreateBuilder<Guid, Guid>();
        
        foreach (var recipe in plantRecipes)
        {
            cacheBuilder[recipe.Requirements[0].Item.Guid] = recipe.Guid;
        }

        _seedToRecipeCache = cacheBuilder.ToImmutable();
    }

    /// <summary>
    /// A recipe listed on several workbenches ends up mapped to the last workbench visited.
    /// </summary>
    private static void InitializeRecipesToWorkbenchIdCache()
    {
        var tracker = LibraryServices.GetRoadLibrary().WorkbenchTracker.TryAsset;
        if (tracker is null)
        {
            return;
        }

        var cacheBuilder = ImmutableDictionary.CreateBuilder<Guid, WorkbenchId>();
        
        foreach (var workbench in tracker.Workbenches)
        {
            foreach (var recipe in workbench.Recipes)
            {
                cacheBuilder[recipe.Guid] = workbench.Id;
            }
        }

        _recipesToWorkbenchCache = cacheBuilder.ToImmutable();
    }

    /// <summary>
    /// Like the workbench cache, a later location overwrites an earlier one for the same activity.
    /// </summary>
    private static void InitializeBreakActivityToLocationCache()
    {
        var tracker = LibraryServices.GetRoadLibrary().BreakActivitiesTracker.TryAsset;
        if (tracker is null)
        {
            return;
        }

        var cacheBuilder = ImmutableDictionary.CreateBuilder<Guid, BreakActivityLocationId>();
        
        foreach (var location in tracker.Locations)
        {
            foreach (var activity in location.Activities)
            {
                cacheBuilder[activity.Guid] = location.Id;
            }
        }

        _breakActivityToLocationCache = cacheBuilder.ToImmutable();
    }

    /// <summary>
    /// Rebuilds both caller-owned collections from scratch. Stacks of the same asset merge into one
    /// entry, and itemsToIndex gives that entry's position in `items`. Example: chest stacks A×5,
    /// B×2, A×3 become items [A×8, B×2] with A→0 and B→1.
    /// </summary>
    public static void FetchChestItems(Guid g, ref List<RuntimeItem> items, ref Dictionary<Guid, int> itemsToIndex)
    {
        var save = SaveServices.GetOrCreateSave();
        
        items.Clear();
        itemsToIndex.Clear();
        
        var saveItems = save.FetchAndInitializeChestItems(g);
        foreach (var item in saveItems)
        {
            // We setup a list that shows all the inventories that are displaying at once.

            // This will be the index of the item in the current menu (not the index in the chest)
            if (!itemsToIndex.TryGetValue(item.AssetGuid, out int index))
            {
                // Register where it is on our menu list
                itemsToIndex.Add(item.AssetGuid, items.Count);

                // Add it as a new item so we can use the runtime item quantity as a counter (since we can't modify 
                // current items, we create a new RuntimeItem here)
                items.Add(new(item.AssetGuid, item.Quantity));
            }
            else
            {
                // We can modify this struct since it is a RuntimeItem (and not the same one we save to disk)
                var addTo = items[index];
                // Only the merged copy in this list changes; the chest's saved entries are left as
                // they were.
                items[index] = addTo with { Quantity = addTo.Quantity + item.Quantity };
            }
        }
    }

    /// <summary>
    /// Looser than HasRequirements. It is true if nothing is required, if a health value is set and
    /// the save's health is at or below it, or if any single required item is present, even one
    /// unit. Other conditions such as money are not considered.
    /// </summary>
    public static bool HasAtLeastOneRequirement(CraftingRecipeAsset recipe, InventoryInformation chestInfo)
    {
        if (recipe.Requirements.Length == 0 && recipe.OtherRequirements is null)
        {
            return true;
        }

        var save = SaveServices.GetOrCreateSave();

        if (recipe.OtherRequirements is OtherRequirements requirements)
        {
            if (requirements.Health is int health)
            {
                if (save.Health <= health)
                {
                    return true;
                }
            }
        }

        foreach (var item in recipe.Requirements)
        {
            if (HasItemStack(save, item with { Quantity = 1 }, chestInfo))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A recipe with no items and no other requirements is always craftable. Otherwise the other
    /// requirements are checked before the item counts.
    /// </summary>
    public static bool HasRequirements(CraftingRecipeAsset recipe, InventoryInformation chestInfo)
    {
        if (recipe.Requirements.Length == 0 && recipe.OtherRequirements is null)
        {
            return true;
        }

        var save = SaveServices.GetOrCreateSave();

        if (recipe.OtherRequirements is OtherRequirements requirements)
        {
            if (!HasRequirements(save, requirements))
            {
                return false;
            }
        }

        // The player has enough items and other conditions.
        if (!HasItems(save, recipe.Requirements, chestInfo))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same rules as the recipe overload, applied to a break activity's requirements.
    /// </summary>
    public static bool HasRequirements(BreakActivityAsset activity, InventoryInformation chestInfo)
    {
        if (activity.Requirements.Length == 0 && activity.OtherRequirements is null)
        {
            return true;
        }

        var save = SaveServices.GetOrCreateSave();

        if (activity.OtherRequirements is OtherRequirements requirements)
        {
            if (!HasRequirements(save, requirements))
            {
                return false;
            }
        }

        // The player has enough items and other conditions.
        if (!HasItems(save, activity.Requirements, chestInfo))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Each set value is a threshold. Health and rounded stamina must be strictly above it, the
    /// clothes condition must be met, and mortgage points and gold must be at least the value.
    /// Example: a health value of 2 passes at health 3 and fails at 2. Unset fields are skipped.
    /// </summary>
    private static bool HasRequirements(RoadSaveData save, OtherRequirements otherRequirements)
    {
        if (otherRequirements.Health is int healthMax)
        {
            // The player has too much health.
            if (save.Health <= healthMax)
            {
                return false;
            }
        }

        if (otherRequirements.Stamina is int staminaMax)
        {
            // The player has too much stamina
            if (save.StaminaRounded <= staminaMax)
            {
                return false;
            }
        }

        if (otherRequirements.Clothes is ClothesRequirement clothes)
        {
            // Player has not met the clothes requirement
            if (!PlayerServices.IsMet(clothes))
            {
                return false;
            }
        }

        if (otherRequirements.MortgagePoints is int mortgage)
        {
            if (save.MortgagePoints < mortgage)
            {
                return false;
            }
        }

        if (otherRequirements.Money is int money)
        {
            if (save.GoldPoints < money)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Removes the items and then applies the other costs. Nothing here checks HasRequirements
    /// first.
    /// </summary>
    public static void SpendRecipe(World world, CraftingRecipeAsset recipe, InventoryInformation chestInfo)
    {
        RemoveItems(world, recipe.Requirements, chestInfo);

        if (recipe.OtherRequirements is OtherRequirements otherRequirements)
        {
            SpendOtherRequirements(world, otherRequirements);
        }
    }

    /// <summary>
    /// Break activity counterpart of SpendRecipe, with the same order: items first, then other
    /// costs.
    /// </summary>
    public static void SpendBreakActivity(World world, BreakActivityAsset activity, InventoryInformation chestInfo)
    {
        RemoveItems(world, activity.Requirements, chestInfo);

        if (activity.OtherRequirements is OtherRequirements otherRequirements)
        {
            SpendOtherRequirements(world, otherRequirements);
        }
    }

    /// <summary>
    /// Health is taken as non-lethal damage, and mortgage points and gold are spent. Stamina and
    /// clothes are conditions only and cost nothing.
    /// </summary>
    public static void SpendOtherRequirements(World world, OtherRequirements requirements)
    {
        var save = SaveServices.GetOrCreateSave();

        if (requirements.Health is int health)
        {
            var player = world.TryGetUniqueEntityPlayer();
            save.NonLethalDamagePlayer(world, health);
        }

        if (requirements.MortgagePoints is int mortgage)
        {
            save.SpendMortgagePoints(mortgage);
        }

        if (requirements.Money is int money)
        {
            save.SpendGold(money);
        }
    }

    /// <summary>
    /// Returns false and changes nothing when the entity has no sprite. Otherwise it swaps the
    /// portrait, preferring the entity's own on-sell override over the item's drop image.
    /// </summary>
    public static bool SetSlotSpriteForSellmart(Entity e, Item item)
    {
        if (e.TryGetSprite() is not SpriteComponent sprite)
        {
            return false;
        }

        if (e.TryGetOverrideItemForSellShopSprite() is OverrideItemForSellShopSpriteComponent changeTo)
        {
            e.SetSprite(sprite.WithPortrait(changeTo.OnSell));
        }
        else
        {
            e.SetSprite(sprite.WithPortrait(item.ItemDropImage));
        }

        return true;
    }

    /// <summary>
    /// The purchasable of a stand: the entity's own, else the nearest one up its parents.
    /// </summary>
    public static PurchasableComponent? DeepFetchPurchasable(this Entity e) =>
        e.TryGetPurchasable() ?? e.TryFetchParent()?.DeepFetchPurchasable();

    /// <summary>
    /// Empty-slot counterpart: uses the override's OnEmpty portrait, or else the library shop's
    /// empty slot image.
    /// </summary>
    public static bool SetEmptySlotSpriteForSellmart(Entity e)
    {
        if (e.TryGetSprite() is not SpriteComponent sprite)
        {
            return false;
        }

        var library = LibraryServices.GetRoadLibrary();

        if (e.TryGetOverrideItemForSellShopSprite() is OverrideItemForSellShopSpriteComponent changeTo)
        {
            e.SetSprite(sprite.WithPortrait(changeTo.OnEmpty));
        }
        else
        {
            e.SetSprite(sprite.WithPortrait(new(library.Shop.EmptyItemSlot, string.Empty)));
        }

        return true;
    }

    /// <summary>
    /// Unequips the item from its slot before dropping it, so it does not stay equipped after
    /// leaving the inventory. The pickup heads to a random point half a cell from the player at
    /// speed 60. The result is whether the save removed one unit; a missing asset returns false
    /// before anything is touched.
    /// </summary>
    public static bool DropInventoryItem(World world, Entity player, Guid itemGuid)
    {
        var asset = Game.Data.TryGetAsset<ItemAsset>(itemGuid);
        if (asset is null)
        {
            return false;
        }

        var item = asset.Item;

        var save = SaveServices.GetOrCreateSave();
        save.UnequipItem(world, itemGuid, item.Slot);

        ItemServices.Drop(world, player.GetGlobalPosition(), player.GetGlobalPosition() + Calculator.RandomPointInCircleEdge() * Grid.HalfCellSize, asset, 60);

        return save.RemoveItem(world, itemGuid, 1);
    }

    /// <summary>
    /// Enables each menu option whose item may move to a chest and disables flagged ones. Options
    /// are matched to items by index, up to the shorter of the two lengths, and any options beyond
    /// that are left untouched.
    /// </summary>
    public static void CheckAvailabilityForPlayerItemsInChest(ref MenuInfo menu, List<RuntimeItem> items)
    {
        for (int i = 0; i < menu.Options.Length && i < items.Count; i++)
        {
            RuntimeItem item = items[i];
            if (item.Item.Flags.HasFlag(ItemFlags.DoNotAllowMoveToChest))
            {
                menu.Options[i] = new(false);
                continue;
            }

            menu.Options[i] = new(true);
        }
    }

    /// <summary>
    /// Tiers not named below, as well as Common itself, give the Common label.
    /// </summary>
    public static string FetchItemTier(Item item)
    {
        string tier = RoadGame.Resources.Items.Common;

        if (item.Tier is ItemTier.Uncommon)
        {
            tier = RoadGame.Resources.Items.Uncommon;
        }
        else if (item.Tier is ItemTier.Unique)
        {
            tier = RoadGame.Resources.Items.Unique;
        }
        else if (item.Tier is ItemTier.Key)
        {
            tier = RoadGame.Resources.Items.Key;
        }
        else if (item.Tier is ItemTier.Modifier)
        {
            tier = RoadGame.Resources.Items.ModifierItemKind;
        }

        return tier;
    }

    /// <summary>
    /// An entry with no properties is always added. Otherwise both sighting flags are checked, and
    /// a chance below 1 is rolled. A chance of 1 or more is never rolled and always passes.
    /// </summary>
    public static bool ShouldAddItem(RoadSaveData save, OpenChestInteraction.ItemsInChestWithChance item)
    {
        if (item.Properties is ChestAsset.ItemsInChestProperties properties)
        {
            if (properties.Flags.HasFlag(ItemsInChestFlags.OnlyAfterSawOnce))
            {
                if (!save.FoundItemBefore(item.Guid))
                {
                    return false;
                }
            }

            if (properties.Flags.HasFlag(ItemsInChestFlags.OnlyIfNeverSeen))
            {
                if (save.FoundItemBefore(item.Guid))
                {
                    return false;
                }
            }

            if (properties.Chance < 1)
            {
                if (!Game.Random.TryWithChanceOf(properties.Chance))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// The freeze covers the whole coroutine and is disposed when it ends. The animation wait only
    /// happens when OnConsumeItem started one.
    /// </summary>
    public static IEnumerator<Wait> DoConsumeItem(World world, Entity player, Guid itemGuid)
    {
        using var __ = new FreezeForCutscene(world, FreezeForCutsceneFlags.StopPlayer | FreezeForCutsceneFlags.AllowDamage);

        var save = SaveServices.GetOrCreateSave();

        if (OnConsumeItem(player, itemGuid))
        {
            yield return Wait.ForMessage<AnimationCompleteMessage>(player, 10);
        }

        // A pending effect stored on the player takes precedence and is cleared once applied; only
        // without it does the item's own consume effect apply.
        if (player.TryGetPendingItemEffect() is PendingItemEffectComponent pendingEffect)
        {
            ApplyItemEffect(world, player, pendingEffect.Effect);
            player.RemovePendingItemEffect();
        }
        else
        {
            // Fallback
            if (Game.Data.TryGetAsset<ItemAsset>(itemGuid) is ItemAsset item)
            {
                if (item.Item.OnConsumed?.PlayerEffect is PlayerEffect effect)
                {
                    ApplyItemEffect(world, player, effect);
                }
            }
        }

        // Particles are spawned after the effect is applied.
        ShowEffectsAfterItemConsumed(world, player, itemGuid);
    }

    /// <summary>
    /// Picks the animation and sound for the item's consume kind, which defaults to Pill when
    /// unset. Returns false only when the item asset is missing.
    /// </summary>
    private static bool OnConsumeItem(Entity player, Guid itemGuid)
    {
        var item = Game.Data.TryGetAsset<ItemAsset>(itemGuid);
        if (item is null)
        {
            return false;
        }

        var effect = item.Item.OnConsumed?.Kind ?? ConsumeKind.Pill;

        // The consume kind is stored under the "FoodType" sound parameter before any animation
        // plays.
        SaveServices.SetSoundValue<ConsumeKind>("FoodType", effect);

        var save = SaveServices.GetOrCreateSave();

        bool giveNewDishesAchievement = false;

        Guid sfxAnim;
        string animName;
        switch (effect)
        {
            case ConsumeKind.Bandage:
                {
                    sfxAnim = LibraryServices.TryGetAnimation(PlayerAnimation.Heal);
                    animName = "heal";
                    break;
                }
            case ConsumeKind.Drink:
            case ConsumeKind.Slurpy:
                {
                    sfxAnim = LibraryServices.TryGetAnimation(PlayerAnimation.Drink);
                    animName = "drink";
                    giveNewDishesAchievement = true;
                    break;
                }
            case ConsumeKind.Wear:
                {
                    sfxAnim = LibraryServices.TryGetAnimation(PlayerAnimation.Backpack);
                    animName = "backpack";
                    break;
                }
            case ConsumeKind.Crunchy:
            case ConsumeKind.Syringe:
            case ConsumeKind.Pill:
            default:
                {
                    sfxAnim = LibraryServices.TryGetAnimation(PlayerAnimation.Eat);
                    animName = "eat";
                    giveNewDishesAchievement = true;
                    break;
                }
        }

        // Only drink and eat animations count toward the new-dishes tracking; Bandage and Wear do
        // not. The sound plays when the save reports the item as newly consumed.
        if (giveNewDishesAchievement)
        {
            // Give new dishes achievement
            if (save.OnItemConsumed(itemGuid))
            {
                SoundServices.Play(LibraryServices.GetSoundDatabase().Items.NewDishEaten, player);
            }
        }

        // A standing player is stopped and turned down, and the animation plays once. A sitting
        // player keeps position and gets the "_sit" variant, so "drink" becomes "drink_sit".
        var animOptions = AnimationOverloadProperties.None;
        if (!player.HasIsSitting())
        {
            player.StopMoving();
            player.SetFacing(Direction.Down);

            animOptions |= AnimationOverloadProperties.PlayOnce;
        }
        else
        {
            animName += "_sit";
        }

        

        player.PlayAnimationOverload(animName, animOptions, 0, sfxAnim);
        return true;
    }

    /// <summary>
    /// Only the first requirement is considered; null when the activity has none.
    /// </summary>
    public static Guid? GetRequiredItemForBreakActivity(BreakActivityAsset breakActivity)
    {
        if (breakActivity.Requirements.Length > 0)
        {
            return breakActivity.Requirements[0].Item.Guid;
        }

        return null;
    }

    /// <summary>
    /// Drink uses the drink particles; every other kind, Slurpy included, uses the eat particles.
    /// The particle entity is attached at local zero to the target's owner when that owner exists
    /// in the world, otherwise to the target. Returns false if the asset or the prefab is missing.
    /// </summary>
    public static bool ShowEffectsAfterItemConsumed(World world, Entity target, Guid itemGuid)
    {
        var item = Game.Data.TryGetAsset<ItemAsset>(itemGuid);
        if (item is null)
        {
            return false;
        }

        var effect = item.Item.OnConsumed?.Kind ?? ConsumeKind.Pill;

        var library = LibraryServices.GetRoadLibrary();

        Guid effectGuid = effect switch
        {
            ConsumeKind.Drink => library.Particles.Drink,
            _ => library.Particles.Eat,
        };

        var entity = Game.Data.TryGetPrefab(effectGuid)?.CreateAndFetch(world);
        if (entity is null)
        {
            return false;
        }

        if (target.TryGetOwner() is OwnerComponent owner)
        {
            if (world.TryGetEntity(owner.Owner) is Entity owningEntity)
            {
                entity.SetPosition(Vector2.Zero);
                entity.Reparent(owningEntity);
                return true;
            }
        }

        entity.SetPosition(Vector2.Zero);
        entity.Reparent(target);

        return true;
    }
}
