using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Services;
using Murder.Utilities;
using Road.Core;
using Road.Core.Graphics;
using Road.Services;

namespace Road.Interactions.Effects;

/// <summary>
/// Adds a main palette layer at Priority and a mask layer at Priority + 1, and can remove both
/// after RemoveAfter seconds.
/// </summary>
public readonly struct CustomPaletteInteraction
    : IInteraction
{
    /// <summary>
    /// The name of the palette
    /// </summary>
    public string Name { get; init; } = string.Empty;

    /// <summary>
    /// Higher number means more priority.
    /// </summary>
    public int Priority { get; init; } = 200;

    /// <summary>
    /// The palette for the main layer of the effect. Use "" if you don't want to modify the layer
    /// </summary>
    public string MainPalette { get; init; } = string.Empty;

    /// <summary>
    /// The palette for the mask layer of the effect. Use "" if you don't want to modify the layer
    /// </summary>
    public string MaskPalette { get; init; } = string.Empty;

    /// <summary>
    /// The duration of the transition through the new effect (in seconds).
    /// </summary>
    public float FadeDuration { get; init; } = 0.8f;

    /// <summary>
    /// How long before the palette should be erased (in seconds).
    /// If the value is 0 the palette will stay forever and you'll have to remove it yourself.
    /// </summary>
    public float RemoveAfter { get; init; } = 0f;

    /// <summary>
    /// Declared so the property initializers run. default(CustomPaletteInteraction) still leaves
    /// them at zero and null.
    /// </summary>
    public CustomPaletteInteraction() { }

    public void Interact(World world, Entity interactor, Entity interacted)
    {
        UpdatePalettes(world);
    }

    /// <summary>
    /// This function will only apply the palettes if there's no other palette layer occupying this priority number
    /// </summary>
    public void UpdatePalettes(World world)
    {
        // Does nothing unless the active scene renders through a RoadRenderContext.
        if (Game.Instance.ActiveScene?.RenderContext is not RoadRenderContext render)
        {
            return;
        }

        // An empty or whitespace name leaves the main layer untouched.
        if (!string.IsNullOrWhiteSpace(MainPalette))
        {
            // A live layer already at this priority wins. A missing one, or one with a destruction
            // time set, is baked and replaced.
            if (! (render.PaletteLayers.TryGetValue(Priority, out var main) && main.DestructionTime is null))
            {
                render.BakePaletteIfExists(Priority, 300);
                render.AddPaletteLayer(Priority, new PaletteLayer(Name, new SinglePalette(MainPalette), PaletteTarget.Main, FadeDuration));
            }
        }

        if (!string.IsNullOrWhiteSpace(MaskPalette))
        {
            // The mask follows the same rule one slot higher. For example, Priority 200 puts the
            // mask at 201, so another palette at Priority 201 would share that slot.
            if (!(render.PaletteLayers.TryGetValue(Priority + 1, out var mask) && mask.DestructionTime is null))
            {
                render.BakePaletteIfExists(Priority + 1, 301);
                render.AddPaletteLayer(Priority + 1, new PaletteLayer(Name, new SinglePalette(MaskPalette), PaletteTarget.Mask, FadeDuration));
            }
        }


        // Zero keeps the layers until they are removed by hand, for example with
        // RemoveCustomPaletteInteraction.
        if (RemoveAfter != 0)
        {
            CoroutineServices.RunCoroutine(world, RemovePaletteAfter(RemoveAfter, Priority));
        }
    }

    /// <summary>
    /// Clears both slots, priority and priority + 1, whatever layer occupies them when the wait
    /// ends.
    /// </summary>
    private static IEnumerator<Wait> RemovePaletteAfter(float time, int priority)
    {
        var render = Game.Instance.ActiveScene?.RenderContext as RoadRenderContext;

        if (render is null)
        {
            yield break;
        }
        
        yield return Wait.ForSeconds(time);

        render.RemovePaletteLayer(priority);
        render.RemovePaletteLayer(priority + 1);
    }
}
