/*
 * Parks or restores the interactor's shopping cart, depending on SaveCart. When saving, the cart
 * is moved onto the entity found as "cart" relative to the interacted one, stamped with the
 * current day, and taken off the interactor. When restoring, a pending cart on the interacted
 * entity goes back to the interactor only if it was saved that same day, and it is removed either
 * way.
 */
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Diagnostics;
using Murder.Services;
using Road.Components;
using Road.Services;

namespace Road.Interactions
{
    public readonly struct SaveCartOnExitInteraction : IInteraction
    {
        public readonly bool SaveCart;

        // Need to keep this default constructor for compatibility reasons.
        public SaveCartOnExitInteraction()
        {
            SaveCart = false;
        }

        public void Interact(Bang.World world, Entity interactor, Entity interacted)
        {
            if (interacted == null)
            {
                GameLogger.Warning("Unable to save shopping cart if entity is null.");
                return;
            }

            var save = SaveServices.GetOrCreateSave();

            if (SaveCart)
            {
                // If the interactor has no cart, nothing changes.
                if (interactor.TryGetCart() is CartComponent cart)
                {
                    var target = EntityServices.FetchTarget(interacted, world, "cart");
                    if (target is null)
                    {
                        GameLogger.Warning("Missing cart target for saving pending cart.");
                        return;
                    }

                    target?.SetPendingCart(cart, save.Time.Day);
                    interactor.RemoveCart();
                }
            }
            else
            {
                if (interacted.TryGetPendingCart() is PendingCartComponent pendingCart)
                {
                    // A cart saved on an earlier day is thrown away instead of restored.
                    if (pendingCart.SavedOnDay == save.Time.Day)
                    {
                        interactor.SetCart(pendingCart.Cart);
                    }

                    interacted.RemovePendingCart();
                }
            }
        }
    }
}
