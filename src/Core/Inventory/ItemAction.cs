using Bang.Interactions;
using Microsoft.Xna.Framework;
using Murder.Assets;
using Murder.Attributes;
using Road.Core.Graphics;
using Road.Core.Sounds;
using System.Collections.Immutable;

namespace Road.Core.Inventory;

/// <summary>
/// This struct encompasses the actions that happen when an item is used.
/// </summary>
public readonly struct ItemAction
{
    /// <summary>
    /// Name of the action when hovering items
    /// This is used to be shown when we hover the item, e.g. "Eat" for food items
    /// introducing the player to how we interact with this item now
    /// </summary>
    public readonly LocalizedString LocalizedActionName = new();

    /// <summary>
    /// Which kind of consume do we use for the sound effect playback.
    /// </summary>
    public readonly ConsumeKind Kind = ConsumeKind.Crunchy;
    /// <summary>
    /// Parameters for this interaction. Items is always going to be assumed.
    /// </summary>
    public readonly ItemActionFlags Flags = ItemActionFlags.None;

    /// <summary>
    /// When this is provided, the use action will trigger these.
    /// Only use this if you really need a custom action here. 
    /// Mostly used to do custom action when using legacy game
    /// items (eg. wing pants, the lantern)
    /// </summary>
    [Bang.Serialize, Default("Override")]
    public readonly ImmutableArray<IInteractiveComponent>? OverrideUse = null;

    /// <summary>
    /// Whether this item modifies the Player Effect when used/consumed.
    /// </summary>
    [Tooltip("Effect applied on interaction")]
    public readonly PlayerEffect? PlayerEffect = null;

    /// <summary>
    /// Needed so the field initialisers run when the struct is created with new().
    /// </summary>
    public ItemAction()
    {
    }
}

/// <summary>
/// A list of interactions run together for pickup, drop or equip hooks.
/// </summary>
public readonly struct ItemActionOnlyInteraction
{
    /// <summary>
    /// All the actions triggered when we pick the item up.
    /// </summary>
    [Bang.Serialize, Tooltip("Actions which will be triggered.")]
    private readonly ImmutableArray<IInteractiveComponent> _actions = ImmutableArray<IInteractiveComponent>.Empty;

    public ItemActionOnlyInteraction()
    {
    }

    public void Act(Bang.World world, Bang.Entities.Entity interactor, Bang.Entities.Entity interacted)
    {
        // Actions run in authored order; an empty list does nothing.
        foreach (var use in _actions)
        {
            use.Interact(world, interactor, interacted);
        }
    }
}
