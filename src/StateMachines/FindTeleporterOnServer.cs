/*
 * Cutscene state machine that, when the referenced arrow staff component can be fetched, removes
 * the interaction block from the "elevator" target so that it can be used again, then stops.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Services;
using System.Numerics;
using Road.Components;

namespace Road.StateMachines;

public class FindTeleporterOnServer : CutsceneStateMachine
{
    [GameAssetId<SpriteAsset>]
    public readonly Guid SwordHologram = Guid.Empty;

    /// <summary>
    /// WaitUntilFound is the only state registered here, so execution begins there.
    /// </summary>
    public FindTeleporterOnServer() : base()
    {
        // Intro
        State(WaitUntilFound);
    }

    private IEnumerator<Wait> WaitUntilFound()
    {
        // Cutscene start
        var player = EntityServices.FetchTarget(Entity, World, "player")!;
        var staffReference = FetchReference<ArrowStaffOfDirectingReferenceComponent>();

        // The elevator is changed only when the reference is found; otherwise the state stops with
        // nothing altered.
        if (staffReference is ArrowStaffOfDirectingReferenceComponent staff )
        {
            // Make the Elevator Interactable Again
            var elevator = FetchRequiredTarget("elevator", "ReturnBack");
            elevator.RemoveDisableInteractOnButtonPress();
        }

        yield return Wait.Stop;
    }
    private IEnumerator<Wait> ReturnBack()
    {
        // Make the Elevator Interactable Again
        var elevator = FetchRequiredTarget("elevator", "ReturnBack");
        elevator.RemoveDisableInteractOnButtonPress();
        yield return Wait.Stop;
    }
}
