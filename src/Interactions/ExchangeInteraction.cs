/*
 * Moves shop stock between ItemForSellComponent slots and the player's CartComponent, and starts
 * blueprint placement from a workbench. Adding takes one unit from a slot and increments the
 * matching cart stack or appends a new one; RemoveItemsFromCart returns one item's whole stack to
 * its slot, and RemoveAllFromCart returns every stack by mapping item guids to slots through a
 * static dictionary. The cart component is removed instead of being left empty.
 * BlueprintInteraction spawns the FinalAsset prefab at the workbench, copies its id targets and
 * gives it the building asset and recipe.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Assets;
using Murder.Attributes;
using Murder.Utilities;
using Road.Services;
using Murder.Services;
using Road.Assets;
using Road.Components;
using Murder.Diagnostics;
using Murder.Core.Sounds;
using Road.Messages;
using Murder;

namespace Road.Interactions;

public readonly struct AddToCartInteraction : IInteraction
{
    public void Interact(World world, Entity interactor, Entity? interacted)   
    {
        if (interacted is null)
        {
            return;
        }

        // The success result is ignored here; the sounds report the outcome.
        AddToCart(interactor, interacted);
    }

    /// <summary>
    /// Returns true only when one unit moved. Example: a slot of 3 and a cart of [A x2] become a
    /// slot of 2 and a cart of [A x3].
    /// </summary>
    public static bool AddToCart(Entity player, Entity? item)
    {
        if (item is null)
        {
            return false;
        }

        if (item.TryGetItemForSell() is not ItemForSellComponent component)
        {
            return false;
        }

        var uiSoundDatabase = LibraryServices.GetUiSoundDatabase();

        // just exchange for now
        if (component.Quantity <= 0)
        {
            // An empty slot plays the error sound and leaves both the slot and the cart unchanged.
            SoundServices.Play(uiSoundDatabase.HarvestError);
            return false;
        }

        // Remove from quantity!
        item.SetItemForSell(component with
        {
            Quantity = component.Quantity - 1,
        });

        // add on the inventory
        if (player.TryGetCart() is not CartComponent cartComponent)
        {
            // The first add creates the cart with a single stack of 1.
            cartComponent = new CartComponent([new(new(component.Item), 1)]);
            player.SetCart(cartComponent);
        }
        else
        {
            // find if we are adding one of the same items on the shopping basket
            bool found = false;
            // The first stack with the same item guid is incremented; adding through this method
            // never creates a second stack for that guid.
            for (int i = 0; i < cartComponent.Items.Length; i++)
            {
                var stack = cartComponent.Items[i];
                if (stack.Item.Guid == component.Item)
                {
                    // SetItem returns a new array, and the new component replaces the old one on
                    // the player.
                    player.SetCart(cartComponent with
                    {
                        Items = cartComponent.Items.SetItem(i, stack with
                        {
                            Quantity = stack.Quantity + 1,
                        }),
                    });
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                // we didn't have this item in the inventory, so lets add one of it
                player.SetCart(cartComponent with
                {
                    Items = cartComponent.Items.Add(new(new(component.Item), 1))
                });
            }
        }

        SoundServices.Play(uiSoundDatabase.UseItem);
        return true;
    }

    /// <summary>
    /// True when any stack holds the item, whatever its quantity.
    /// </summary>
    public static bool HasItemOnCart(Entity player, Guid item)
    {
        if (player.TryGetCart() is not CartComponent cartComponent)
        {
            return false;
        }

        for (int i = 0; i < cartComponent.Items.Length; i++)
        {
            if (cartComponent.Items[i].Item.Guid == item)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Static and shared by every call; it is cleared before and after each use, so it holds
    /// nothing between calls.
    /// </summary>
    private static readonly Dictionary<Guid, Entity> _itemToShopSlotCache = [];

    public static bool RemoveAllFromCart(World world, Entity player)
    {
        if (player.TryGetCart() is not CartComponent cartComponent)
        {
            return false;
        }

        _itemToShopSlotCache.Clear();
        var items = world.GetEntitiesWith(typeof(ItemForSellComponent));
        foreach (var item in items)
        {
            var itemForSell = item.GetItemForSell();
            // If two slots sell the same item, the last one enumerated receives the returned
            // stock.
            _itemToShopSlotCache[itemForSell.Item] = item;
        }

        for (int i = 0; i < cartComponent.Items.Length; i++)
        {
            var stack = cartComponent.Items[i];
            // add all the items back into the shop car
            if (!_itemToShopSlotCache.TryGetValue(stack.Item.Guid, out var shopSlot))
            {
                // A stack without a slot is skipped while the remaining stacks are still returned.
                GameLogger.Warning($"How do we not have {stack.Item.Guid} for sale?");
                continue;
            }
            // add once again the items back into the car
            var itemForSell = shopSlot.GetItemForSell();
            // Example: a slot of 2 and a cart stack of 3 leave the slot at 5.
            shopSlot.SetItemForSell(itemForSell with
            {
                Quantity = itemForSell.Quantity + stack.Quantity
            });
        }
        _itemToShopSlotCache.Clear();
        // The cart is removed as a whole, and the method returns true even if no stack found its
        // slot.
        player.RemoveCart();

        return true;
    }

    /// <summary>
    /// Returns the whole stack for this slot's item, not one unit. Example: a cart of [A x3, B x1]
    /// loses A, leaving [B x1], and the slot gains 3.
    /// </summary>
    public static bool RemoveItemsFromCart(Entity player, Entity item)
    {
        if (item.TryGetItemForSell() is not ItemForSellComponent component)
        {
            return false;
        }

        if (player.TryGetCart() is not CartComponent cartComponent)
        {
            return false;
        }

        bool found = false;
        for (int i = 0; i < cartComponent.Items.Length; i++)
        {
            var stack = cartComponent.Items[i];
            if (stack.Item.Guid == component.Item)
            {
                // remove from the shopping cart
                found = true;
                // Removing the last stack drops the CartComponent instead of leaving an empty
                // array.
                if (cartComponent.Items.Length == 1)
                {
                    player.RemoveCart();
                }
                else
                {
                    player.SetCart(cartComponent with
                    {
                        Items = cartComponent.Items.RemoveAt(i)
                    });
                }

                // add once again the items back into the car
                item.SetItemForSell(component with
                {
                    Quantity = component.Quantity + stack.Quantity
                });
                break;
            }
        }

        // False when the slot's item was not in the cart, in which case neither component changes.
        if (!found)
        {
            return false;
        }

        return true;
    }
}

public readonly partial struct BlueprintInteraction : IInteraction
{
    /// <summary>
    /// This is the final item which will be used in preview.
    /// </summary>
    [Serialize]
    [Tooltip("This is the final item which will be used in preview.")]
    public readonly AssetRef<PrefabAsset> FinalAsset;

    /// <summary>
    /// This is the asset which will be instantiated in the world once the item is set.
    /// </summary>
    [Serialize]
    [Tooltip("This is the asset which will be instantiated in the world once the item is set.")]
    public readonly AssetRef<PrefabAsset> BuildingAsset;

    /// <summary>
    /// Recipe used to create this blueprint
    /// </summary>
    [Serialize]
    [Tooltip("Recipe used to create this blueprint.")]
    public readonly AssetRef<Road.Assets.Inventory.CraftingRecipeAsset> Recipe;

    public BlueprintInteraction() { }

    /// <summary>
    /// The interacted entity must be the workbench, since the preview takes its position and
    /// targets.
    /// </summary>
    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        if (interacted is null)
        {
            GameLogger.Error($"Blueprint won't work correctly if we don't have a reference to the workbench.");
            return;
        }

        // The preview is the final asset; it takes the workbench's targets so its 'Blueprint Area'
        // can be found, and the blueprint component starts the placement.
        if (AssetServices.TryCreate(world, FinalAsset.Guid) is not Entity preview)
        {
            return;
        }

        preview.SetGlobalPosition(interacted.GetGlobalPosition());
        // Targets are copied only when the workbench has them; the blueprint is set on the preview
        // either way.
        if (interacted.TryGetIdTargetCollection() is Murder.Components.IdTargetCollectionComponent targets)
        {
            preview.SetIdTargetCollection(targets);
        }
        preview.SetBlueprint(BuildingAsset, Recipe);
    }

    /// <summary>
    /// wipGuid becomes BuildingAsset, the asset instantiated once placed, and previewGuid becomes
    /// FinalAsset, the preview; Recipe keeps its default.
    /// </summary>
    public BlueprintInteraction(Guid wipGuid, Guid previewGuid)
    {
        AssetRef<PrefabAsset> finalAsset = new(wipGuid);
        AssetRef<PrefabAsset> baseAsset = new(previewGuid);
        BuildingAsset = finalAsset;
        FinalAsset = baseAsset;
    }
}
