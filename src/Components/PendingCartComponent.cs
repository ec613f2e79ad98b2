using Bang.Components;
using Murder.Utilities.Attributes;

namespace Road.Components;

/// <summary>
/// A pending cart entity can be loose in the world or being stored on a player's back.
/// </summary>
[RuntimeOnly]
public readonly struct PendingCartComponent : IComponent
{
    /// <summary>
    /// A copy of the cart's contents, kept with the day it was saved so its age can be checked.
    /// </summary>
    public readonly CartComponent Cart;
    public readonly int SavedOnDay;
    public PendingCartComponent(CartComponent cart, int day) => (Cart, SavedOnDay) = (cart, day);
}
