/*
 * Moves the game into or out of the Neverway. Going in advances the save, adds palette layers 300
 * and 301 to the cutscene render context, and sets Neverway to 1. Coming out resumes time, removes
 * those same layer ids, and resets Neverway to 0.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;

using Road.Core.Graphics;
using Road.Assets;
using Road.Core;
using Road.Services;

namespace Road.Interactions;

public readonly struct SwitchFromNeverwayInteraction : IInteraction
{
    public readonly bool GoToNeverway = true;

    public SwitchFromNeverwayInteraction() { }

    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        var context = RoadRenderServices.GetRoadRenderContextForCutscene();

        if (GoToNeverway)
        {
            save.AdvanceToNeverway();

            context.AddPaletteLayer(300, new PaletteLayer("Neverway", new SinglePalette("palette_neverway_dark"), PaletteTarget.Main, 0.4f));
            context.AddPaletteLayer(301, new PaletteLayer("Creepy Mask", new SinglePalette("palette_neverway_dark"), PaletteTarget.Mask, 0.2f));
            context.Neverway = 1;
        }
        else
        {
            // Leaving acts only while the save's time slot is still Never; otherwise the current
            // time state is left alone.
            if (save.Time.Slot != TimeSlot.Never)
            {
                // Did something else change the game? We shouldn't touch any timelines here.
                return;
            }

            save.ResumeTimeAfterNeverway(world);
            context.RemovePaletteLayer(300);
            context.RemovePaletteLayer(301);
            context.Neverway = 0;
        }
    }
}
