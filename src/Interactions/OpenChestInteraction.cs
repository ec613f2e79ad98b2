/*
 * Holds one chest's setup: icon, localized name, a ChestAsset id, flags, starting items, optional
 * empty and close interactions, and an optional capacity. Interact stops the interactor's
 * velocity, then runs the OpenChest coroutine for the chest entity with
 * CoroutineFlags.StopAfterEditor. The nested ItemsInChestWithChance describes one starting stack.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Components.Graphics;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Components;
using Road.Core;
using Road.Core.Inventory;
using Road.Services;
using Murder.Diagnostics;
using Murder.Messages;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Interactions;

[EventMessages(EventMessageAttributeFlags.OnlyTriggersSfxIfValidEvent, new string[] { "open", "close" }, new string[] { "_chestIcon" })]
public readonly partial struct OpenChestInteraction : IInteraction
{
    [Serialize]
    private readonly Portrait _chestIcon = new();

    [Serialize]
    private readonly LocalizedString _localizedChestName = new();

    // Id of a ChestAsset, selected through the asset picker.
    [GameAssetId<ChestAsset>, Serialize]
    private readonly Guid _chest = Guid.Empty;

    [Tooltip("Play 'open,opened' on parent and remove this interaction on empty")]
    public readonly bool DisableOnEmpty = false;

    [Tooltip("Play 'open,opened' on parent and remove this interaction on empty")]
    public readonly bool DoNotPersistOnEmpty = false;

    public readonly ChestFlags Flags = ChestFlags.None;

    // The default is an empty array, not a default ImmutableArray, so callers can enumerate it
    // without a null or default check.
    public ImmutableArray<ItemsInChestWithChance> StartingItems { get; init; } = ImmutableArray<ItemsInChestWithChance>.Empty;

    [Tooltip("Optional interactions that should be triggered when it's empty")]
    public readonly ImmutableArray<IInteractiveComponent>? OnEmptyInteractions = null;

    [Tooltip("Optional interactions that should be triggered when chest is closed")]
    public readonly ImmutableArray<IInteractiveComponent>? OnCloseInteractions = null;

    [Tooltip("How many items fit here")]
    public readonly int? Capacity = null;

    // The field initializers only run through this constructor, for example with new(). A
    // default(OpenChestInteraction) has all fields zeroed instead.
    public OpenChestInteraction() { }

    public void Interact(World world, Entity interactor, Entity interacted)
    {
        // Stop the movement.
        interactor.RemoveVelocity();

        // A null world or chest entity means no coroutine starts. The velocity has still been
        // removed at this point.
        if (interacted is not null && world is not null)
        {
            CoroutineServices.RunCoroutine(world, OpenChest(world, interacted), CoroutineFlags.StopAfterEditor);
        }
    }

    /// <summary>
    /// This is a custom definition of an item that can be put in the chest with a drop chance.
    /// </summary>
    public struct ItemsInChestWithChance
    {
        /// <summary>
        /// The item in the chest.
        /// </summary>
        [GameAssetId<ItemAsset>]
        public Guid Guid;

        /// <summary>
        /// How many in stack.
        /// </summary>
        public int Quantity;

        /// <summary>
        /// Any customization this item might have.
        /// </summary>
        public ChestAsset.ItemsInChestProperties? Properties;
        
        /// <summary>
        /// With this constructor, a new entry starts as one item with no properties. A
        /// default(ItemsInChestWithChance) would have a Quantity of 0 instead.
        /// </summary>
        public ItemsInChestWithChance()
        {
            Guid = Guid.Empty;
            Quantity = 1;
            Properties = null;
        }
    }
}
