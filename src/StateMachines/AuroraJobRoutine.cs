/*
 * Seats Aurora at the Table target. Go turns off the table's button interaction and hides it,
 * places Aurora at the table's position playing a looping occupied animation, and activates her
 * Study interaction child. It then idles. Skip restores the table and deactivates Study, and moves
 * Aurora to the Studying anchor facing down.
 */
using System.Collections.Generic;
using Bang.Components;
using Bang.StateMachines;
using Murder.Attributes;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Services;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using Bang;
using Bang.Entities;
using Murder;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class AuroraJobRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        // Disable interaction while Aurora is here
        var table = FetchRequiredTarget("Table");
        table.SetDisableInteractOnButtonPress();
        // Alpha 0 hides the table while Aurora plays an animation taken from the table's own
        // sprite in its place.
        table.SetAlpha(0);
        
        var tableSprite = table.GetSprite();
        var actor = FetchRequiredActor(NpcId.Aurora, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        // The animation asset comes from the table sprite's AnimationGuid, not from Aurora's own
        // sprite.
        actor.PlayAnimationOverload("occupied", AnimationOverloadProperties.Loop | AnimationOverloadProperties.PauseUntilComplete, 5, tableSprite.AnimationGuid);
        actor.RemoveSkipOverridingDialogue();
        actor.SetPosition(table.GetPosition());
        var interaction = actor.TryFetchChild("Interaction");
        // Both fetches are null-conditional, so a missing Interaction or Study child is passed
        // over without error.
        interaction?.TryFetchChild("Study")?.Activate();
               
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
        // Skip reverses Go: removes the overloads, deactivates the Study interaction and
        // restores the table's interaction and alpha.
        var actor = FetchRequiredActor(NpcId.Aurora, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        actor.RemoveAnimationOverload();
        actor.RemoveDisableDropShadow();
        // Skip places Aurora at the Studying anchor, not at the table position Go used.
        actor.SetPosition(FetchRequiredAnchor("Studying"));
        actor.SetFacing(Direction.Down);
        
        var interaction = actor.TryFetchChild("Interaction");
        interaction?.TryFetchChild("Study")?.Deactivate();
        
        var table = FetchRequiredTarget("Table");
        table.RemoveAnimationOverload();
        table.RemoveDisableInteractOnButtonPress();
        table.RemoveAlpha();
    }
}
