using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Core;
using Road.Core;

namespace Road.Interactions.Effects;

public readonly struct RemoveCustomPaletteInteraction : IInteraction
{
    public int Priority { get; init; }

    /// <summary>
    /// Set this for layers added by CustomPaletteInteraction, whose mask layer sits at Priority +
    /// 1.
    /// </summary>
    public bool IncludePlusOne { get; init; }

    public void Interact(Bang.World world, Entity interactor, Entity interacted)
    {
        UpdatePalettes();
    }

    /// <summary>
    /// Removes the palette layer at this priority number, and the one above it if requested.
    /// </summary>
    public void UpdatePalettes()
    {
        // Does nothing outside a RoadRenderContext scene.
        if (Game.Instance.ActiveScene?.RenderContext is not RoadRenderContext render)
        {
            return;
        }

        render.RemovePaletteLayer(Priority);

        if (IncludePlusOne)
        {
            render.RemovePaletteLayer(Priority + 1);
        }
    }
}
