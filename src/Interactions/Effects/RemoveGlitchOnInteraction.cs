/*
 * Removes the distorted area from the interactor's parent, then installs a custom draw that clears
 * the glitch and destroys that parent.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Core.Graphics;
using Road.Services;

namespace Road.Interactions.Effects;

public readonly struct RemoveGlitchOnInteraction: IInteraction
{
    public void Interact(World world, Entity interactor, Entity interacted)
    {
        var area = interactor.TryFetchParent();

        area?.RemoveDistortedArea();

        interactor.SetCustomDraw(r =>
        {
            r.SetGlitch(0);

            area?.Destroy();
        });
    }
}
