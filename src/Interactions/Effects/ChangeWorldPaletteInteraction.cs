/*
 * Swaps the palette name on the unique world custom palette entity when triggered, and logs a
 * warning if no such entity exists.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Diagnostics;
using Road.Components.Effects;

namespace Road.Interactions.Effects;

public readonly struct ChangeWorldPaletteInteraction : IInteraction
{
    public readonly string newPalette;
    public void Interact(World world, Entity interactor, Entity interacted)
    {
        var worldPaletteEntity      = world.TryGetUniqueEntityWorldCustomPalette();
        
        if (worldPaletteEntity is not null)
        {
            var worldPalette      = worldPaletteEntity.GetWorldCustomPalette();
            // The component is immutable, so a changed copy is made here and written back with the
            // set call below.
            worldPalette = worldPalette with { Palette = newPalette };
            
            worldPaletteEntity.SetWorldCustomPalette(worldPalette);
        }
        else
        {
            GameLogger.Warning("No WorldCustomPaletteComponent found!");
        }
    }
}
