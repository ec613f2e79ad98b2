/*
 * Watches for the player to be inside this entity's area after the training boss has been
 * defeated, then corrupts the area once. A glitch and a palette layer are applied. After one
 * second, every entity with TrainingCorruptedComponent, active or deactivated, is activated. The
 * "pole" target is deactivated if found, and the glitch is cleared.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Diagnostics;
using Murder.Services;
using System.Collections.Generic;
using Murder.Components;
using System.Collections.Immutable;
using Bang;
using Murder.Attributes;
using Murder.Core;
using Road.Components;
using Road.Services;
using Road.Core.Graphics;
using Murder.Save;
using Road.Assets;
using Road.Core;

namespace Road.StateMachines;

public class DigitalTrainingCorruptionStateMachine : StateMachine
{
    public DigitalTrainingCorruptionStateMachine()
    {
        State(Watch);
    }

    IEnumerator<Wait> Watch() 
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        // Polled every frame, and both conditions must hold at the same moment. The save is
        // fetched once, so the flag is reread from that same object.
        while (!save.GameplayBlackboard.DefeatedBossAtTrainingArea || !Entity.HasPlayerInside())
        {
            yield return Wait.NextFrame;
        }
        yield return GoTo(Corrupt);
    }
    
    IEnumerator<Wait> Corrupt()
    {
        // The glitch at 0.25 lasts through the one-second wait below and is reset to 0 at the end
        // of Corrupt.
        RoadEffectServices.SetGlitch(0.25f);
        (Game.Instance.ActiveScene?.RenderContext as RoadRenderContext)?.AddPaletteLayer(250, new PaletteLayer("Digital Weird", new SinglePalette("palette_digital_2"), PaletteTarget.Main, 0.25f));

        yield return Wait.ForSeconds(1);    
        var got = World.GetActivatedAndDeactivatedEntitiesWith(typeof(TrainingCorruptedComponent));
        foreach(var corrupt in got)
        {
            corrupt.Activate();
        }

        // The null-conditional skips deactivation when no "pole" target resolves.
        EntityServices.FetchTarget(Entity, World, "pole")?.Deactivate();

        RoadEffectServices.SetGlitch(0f);
    }
}
