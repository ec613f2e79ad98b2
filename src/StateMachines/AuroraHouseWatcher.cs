/*
 * Shows or hides the window entities on a house roof depending on IsUsingBedroom, and checks again
 * after every time-slot change. Check waits a frame, toggles the windows, then hands off to
 * WatchForChanges, which waits on OnTimeSlotChangeMessage. OnMessage also switches back to Check
 * on that same message, so each change starts a fresh evaluation.
 */
using System;
using System.Collections.Generic;
using Bang.StateMachines;
using Bang.Entities;
using Murder.Attributes;
using Road.Messages;
using Bang.Components;
using Murder.Components;
using Murder.Serialization;
using Murder.Assets;
using Murder.Utilities;
using Bang;
using static Murder.Services.EntityServices;
using Murder.Utilities.Attributes;
using Bang.Contexts;
namespace Road.StateMachines;


public partial class AuroraHouseWatcher : CutsceneStateMachine
{
    [GameAssetId<WorldAsset>]
    public readonly Guid Bedroom = Guid.Empty;

    public AuroraHouseWatcher()
    {
        State(Check);
    }

    IEnumerator<Wait> WatchForChanges() {
        while(true) {
            yield return Wait.ForMessage<OnTimeSlotChangeMessage>();
            yield return Wait.NextFrame;
        }
    }

    IEnumerator<Wait> Check() {
        // The one-frame wait moves the bedroom check past the frame in which the state is entered.
        yield return Wait.NextFrame;
        if (IsUsingBedroom()) {
            ToggleWindows(true);
        } else {
            ToggleWindows(false);
        }
                    
        yield return GoTo(WatchForChanges);
    }

    void ToggleWindows(bool activate) {
        // The windows sit under the "roof-2" child of the "roof" target. If that child is missing,
        // nothing is toggled in either direction.
        var passage = FetchRequiredTarget("roof", nameof(ToggleWindows));
        var roof = passage.TryFetchChild("roof-2");
        if (roof == null) {
            return;
        }

        if (activate) {
            // Each window child is optional, and a missing one is skipped without affecting the
            // others.
            roof.TryFetchChild("Window")?.Activate();
            roof.TryFetchChild("Window-mask")?.Activate();
            roof.TryFetchChild("window-light")?.Activate();
        } else {
            roof.TryFetchChild("Window")?.Deactivate();
            roof.TryFetchChild("Window-mask")?.Deactivate();
            roof.TryFetchChild("window-light")?.Deactivate();
        }

    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        switch(message) {
            case OnTimeSlotChangeMessage:
                SwitchState(Check);
                break;
        }
    }
}
