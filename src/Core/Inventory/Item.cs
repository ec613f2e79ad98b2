using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Microsoft.Xna.Framework;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Serialization;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Interactions;
using Road.Services;
using System.Collections.Immutable;
using Bang;
using Road.Core.Sounds;

namespace Road.Core.Inventory;

/// <summary>
/// This struct encompasses anything an item can do in the game, on an asset level. 
/// A ModifierComponent has all features the Item does, except those relevant for the inventory system.
/// </summary>
public readonly struct Item
{
    /// <summary>
    /// Icon to represent the item in the inventory grid/other places with much space.
    /// Should be 34x34.
    /// </summary>
    private readonly Portrait _bigItemPortrait = new(Guid.Empty, string.Empty);

    /// <summary>
    /// Icon to represent the item in the hotbar.
    /// Should be 30x30.
    /// </summary>
    [Bang.Serialize]
    private readonly Portrait _smallInventoryPortrait = new(Guid.Empty, string.Empty);

    /// <summary>
    /// Optional image to be used in the shop sell screen, or to show image on the book.
    /// </summary>
    private readonly Portrait _itemDropImage = new(Guid.Empty, string.Empty);

    /// <summary>
    /// Name of item displayed in game.
    /// </summary>
    public readonly LocalizedString LocalizedItemName = new();

    /// <summary>
    /// Description of the item used when describing the items. Keep this short if you can.
    /// </summary>
    [Multiline]
    public readonly LocalizedString? LocalizedDescription = null;

    /// <summary>
    /// Dialogue used to describe the item.
    /// </summary>
    [Bang.Serialize, ShowFirstLine]
    public SituationComponent? DialogueDescription { get; init; } = null;

    /// <summary>
    /// Tier used by 'shuffle' effects.
    /// </summary>
    public readonly ItemTier Tier = ItemTier.Common;

    /// <summary>
    /// Type of item.
    /// </summary>
    public readonly ItemKind Kind = ItemKind.None;

    /// <summary>
    /// Parameters for this item.
    /// </summary>
    public readonly ItemFlags Flags = ItemFlags.None;

    /// <summary>
    /// Used when item is sold in the shop.
    /// </summary>
    [Tooltip("Used when item is sold in the shop."), Slider(0, 100)]
    public readonly int Price = 0;

    /// <summary>
    /// Used if items are required to buy this item.
    /// </summary>
    [Tooltip("Used if items are required to buy this item.")]
    public readonly ImmutableArray<ItemStack>? PriceInItems = null;

    /// <summary>
    /// If more than zero this item can be sold by the player.
    /// </summary>
    [Tooltip("If more than zero this item can be sold by the player."), Slider(0, 100)]
    public readonly int SellPrice = 0;

    /// <summary>
    /// Maximum stack size for the item.
    /// </summary>
    [Tooltip("Maximum stack size for the item."), Slider(1, 10)]
    public readonly int MaxStack = 10;

    /// <summary>
    /// Category of this item.
    /// </summary>
    public readonly ItemCategory Category = ItemCategory.Resource;

    /// <summary>
    /// When equipped, what slot will it take?
    /// </summary>
    public readonly EquipmentSlot Slot = EquipmentSlot.None;

    /// <summary>
    /// Optional. When the item is consumed, what are the actions that should be performed?
    /// </summary>
    [Default("On consumed...")]
    public readonly ItemAction? OnConsumed = null;

    /// <summary>
    /// Optional. What to do with this item when it's picked up?
    /// </summary>
    [Bang.Serialize, Tooltip("Optional interaction when the item is picked up."), Default("Add pick up interaction")]
    private readonly ItemActionOnlyInteraction? _onPickup = null;

    /// <summary>
    /// Optional. Extra reaction when the item is first picked up.
    /// </summary>
    [Bang.Serialize, Tooltip("Optional interaction when the item is picked up for the first time."), Default("On first pick up")]
    private readonly ItemActionOnlyInteraction? _onFirstTimePickup = null;

    /// <summary>
    /// Optional. Extra reaction when the item is dropped.
    /// </summary>
    [Bang.Serialize, Tooltip("Optional interaction when the item is dropped."), Default("Add drop interaction")]
    private readonly ItemActionOnlyInteraction? _onDrop = null;


    /// <summary>
    /// Optional. When there's a skill that is triggered by this item.
    /// </summary>
    [Bang.Serialize, GameAssetId<SkillAsset>]
    public readonly Guid Skill = Guid.Empty;
    
    /// <summary>
    /// Buff applied when equipped.
    /// </summary>
    [Bang.Serialize, Default("Add attribute modifiers"), GameAssetId<BuffAsset>]
    public readonly Guid EquippedBuff = Guid.Empty;

    /// <summary>
    /// Overrides the default cursor pickup sound.
    /// </summary>
    [Default("Override sound on pick up")]
    public readonly SoundEventId? OnPickupSound = null;

    /// <summary>
    /// Default sound when the player drops an item.
    /// </summary>
    [Default("Drop sound")]
    public readonly SoundEventId? OnDropSound = null;

    /// <summary>
    /// If this item is a crop, and therefore can be planted.
    /// </summary>
    [Tooltip("Whether this item can be planted")]
    public readonly bool IsCrop = false;

    /// <summary>
    /// If this item is a present, and therefore can be gifted to others.
    /// </summary>
    [Tooltip("Whether this item can be gifted")]
    public readonly bool IsPresent = false;

    /// <summary>
    /// Won't show the notification when it's picked up.
    /// </summary>
    public readonly bool HideNewItemNotification = false;

    /// <summary>
    /// When the player is sitting (via sit interaction), the player can still use this item.
    /// </summary>
    public readonly bool CanUseWhileSitting = false;

    /// <summary>
    /// Deny the consumption of the item while the player is wearing any of the following parts.
    /// Useful for preventing going club crazy.
    /// </summary>
    public readonly PlayerClothesFlags ForbidWhileWearing = PlayerClothesFlags.None;
    
    /// <summary>
    /// Optional dialogue used to trigger dialogue when we see this description
    /// </summary>
    [Default("Add dialogue when seeing description"), ShowFirstLine]
    public SituationComponent? TriggerDialogueOnDescription { get; init; } = null;

    /// <summary>
    /// Optional interactions used when the description is displayed.
    /// </summary>
    [Default("Trigger when seeing description"), ShowFirstLine]
    public ImmutableArray<IInteractiveComponent>? TriggerOnDescription { get; init; } = null;

    /// <summary>
    /// Optional interactions used when we trigger the 'equipped effect'
    /// </summary>
    [Default("Trigger on equipped"), ShowFirstLine]
    public ItemActionOnlyInteraction? TriggerOnEquipped { get; init; } = null;
    
    /// <summary>
    /// Whether this item can feed pets when equipped.
    /// </summary>
    [Default("Can feed pets")]
    public PetFoodInformation? PetFood { get; init; } = null;

    /// <summary>
    /// Sprite used in the inventory grid.
    /// </summary>
    [Bang.Serialize]
    public Portrait BigInventoryIcon { get => _bigItemPortrait; init => _bigItemPortrait =value; }

    /// <summary>
    /// Sprite used in the hotbar.
    /// </summary>
    public Portrait SmallInventoryIcon { get => _smallInventoryPortrait; init => _smallInventoryPortrait = value; }

    /// <summary>
    /// Optional sprite used when displaying the item.
    /// </summary>
    [Tooltip("Optional image, usually shown when displaying item in shop.")]
    public Portrait ItemDropImage { get => _itemDropImage; init => _itemDropImage = value; }

    /// <summary>
    /// Can we drop this item to the world when using the debug inventory?
    /// </summary>
    public bool CanBeDropped => !Flags.HasFlag(ItemFlags.DoNotAllowDrop) && Kind != ItemKind.Key && Tier != ItemTier.Key && Tier != ItemTier.Modifier;

    public Item()
    {
    }

    /// <summary>
    /// Create an item.
    /// </summary>
    /// <param name="bigInventoryIcon">Big Inventory icon for inventory.</param>
    /// <param name="smallInventoryIcon">Small inventory icon for hot bar.</param>
    /// <param name="itemDropImage">Optional image shown when displaying items in other situations.</param>
    /// <param name="itemName">Name of the item in the game.</param>
    /// <param name="description">Description of the item.</param>
    /// <param name="dialogueDescription">Dialogue used to describe this item.</param>
    /// <param name="price">Price to buy.</param>
    /// <param name="sellPrice">Price to sell.</param>
    /// <param name="tier">Rarity of the item.</param>
    /// <param name="category">Category of item.</param>
    /// <param name="slot">If we were to equip this item, the equipment slot used.</param>
    /// <param name="onConsume">Optional action when we use this item.</param>
    /// <param name="onPickup">Optional action when we pick up this item.</param>
    /// <param name="onDrop">Optional action when we drop this item.</param>
    /// <param name="skill">Optional skill to assign while item is being held.</param>
    /// <param name="pickupSound">Sound triggered when this item is picked up.</param>
    public Item(Portrait bigInventoryIcon, Portrait smallInventoryIcon, Portrait itemDropImage, LocalizedString itemName, 
       LocalizedString? description, SituationComponent? dialogueDescription, int price, int sellPrice, ItemTier tier, 
       ItemCategory category, EquipmentSlot slot, ItemAction? onConsume, ItemActionOnlyInteraction? onPickup, 
       ItemActionOnlyInteraction? onDrop, Guid skill, Guid buff, SoundEventId? pickupSound, bool isCrop, bool isPresent)
    {
        // The constructor assigns through the init accessors for the big icon and drop image but
        // writes the hotbar field directly; fields not passed here keep their declared defaults,
        // so first-pickup actions, flags, kind and drop sound stay empty.
        BigInventoryIcon = bigInventoryIcon; 
        _smallInventoryPortrait = smallInventoryIcon;
        ItemDropImage = itemDropImage;
        LocalizedItemName = itemName;
        LocalizedDescription = description;
        DialogueDescription = dialogueDescription;
        OnConsumed = onConsume;
        Skill = skill;
        _onPickup = onPickup;
        _onDrop = onDrop;
        Tier = tier;
        Price = price;
        SellPrice = sellPrice;
        Category = category;
        Slot = slot;
        EquippedBuff = buff;
        OnPickupSound = pickupSound;
        IsCrop = isCrop;
        IsPresent = isPresent;
    }

    /// <summary>
    /// Runs the first-pickup actions only; the ordinary pickup actions are a separate call, so a
    /// first pickup that should also do both needs both methods called.
    /// </summary>
    public void DoFirstTimePickupAction(World world, Entity interactor, Entity interacted)
    {
        _onFirstTimePickup?.Act(world, interactor, interacted);
    }

    public void DoPickupAction(World world, Entity interactor, Entity interacted)
    {
        // Does nothing when no pickup interaction was authored.
        _onPickup?.Act(world, interactor, interacted);
    }
    public void DoDropAction(World world, Entity interactor, Entity interacted)
    {
        _onDrop?.Act(world, interactor, interacted);
    }

    public string FetchFormattedItemName()
    {
        // The formatted text is returned even when formatting changes nothing; callers always get
        // the blackboard-resolved name.
        BlackboardHelpers.FormatText(LocalizedItemName, BlackboardHelpers.FormatTextFlags.AllFormatting, out string formattedName);
        return formattedName;
    }

    /// <summary>
    /// Use item while it's "equipped", e.g. on the hotbar.
    /// </summary>
    internal void Interact(World world, Guid itemGuid, Entity interacted, Entity player)
    {
        // Fail if we can't consume
        if (OnConsumed is not ItemAction action)
        {
            // Items without an OnConsumed action cannot be used at all, so no effect, refresh or
            // removal happens.
            return;
        }

        // Override use if provided.
        if (action.OverrideUse.HasValue)
        {
            // Do the use first to make sure any change to the PlayerEffects is saved.
            foreach (var use in action.OverrideUse!.Value)
            {
                // Override interactions fully replace the default consume interaction; the two
                // never both run.
                use.Interact(world, player, interacted);
            }
        }
        else
        {
            // The default path consumes through an interaction keyed by the asset guid rather than
            // by this struct.
            ConsumeItemInteraction consume = new(itemGuid);
            consume.Interact(world, player, interacted);
        }

        // Trigger feedback for the player
        if (action.PlayerEffect is PlayerEffect effectApplied)
        {
            // With DelayEffects the effect is stored on the player to apply later; otherwise only
            // a refresh is sent, and nothing is sent when no PlayerEffect is set.
            if (action.Flags.HasFlag(ItemActionFlags.DelayEffects))
            {
                player.SetPendingItemEffect(effectApplied);
            }
            else
            {
                player.SendRefreshMessage();
            }
            
        }

        // Consume item if it's to be consumed
        if (action.Flags.HasFlag(ItemActionFlags.Consume))
        {
            // Removal of one unit happens last, after the use and the effects, and only when the
            // Consume flag is set; items without it are reusable.
            SaveServices.GetOrCreateSave().RemoveItem(world, itemGuid, 1);
        }
    }
}
