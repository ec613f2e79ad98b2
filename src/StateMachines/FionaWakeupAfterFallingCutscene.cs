/*
 * Runs the wake-up cutscene that follows the fall: it starts in WaitUntilWakeup, blocks until an
 * InteractMessage reaches it, and then moves to the Wakeup state.
 */
using Bang.StateMachines;
using Murder.Attributes;
using Murder.Messages;
using Murder.Serialization;
using Bang.Entities;
using Bang.StateMachines;
using System.Collections.Generic;
using Murder.Services;
using Road.Messages;
using Road.Services;
using Murder.Data;
using Bang;
using Road.Components;
using static Road.Services.MapServices;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core;
using Murder.Diagnostics;
using Murder.Utilities;
using Road.Core;
using Road.Assets;

namespace Road.StateMachines;

public partial class FionaWakeupAfterFallingCutscene : CutsceneStateMachine
{
    /// <summary>
    /// False keeps the current state out of saved data.
    /// </summary>
    protected override bool PersistStateOnSave => false;
    public FionaWakeupAfterFallingCutscene()
    {
        State(WaitUntilWakeup);
    }
    
    private IEnumerator<Wait> WaitUntilWakeup()
    {
        yield return Wait.ForMessage<InteractMessage>();

        yield return GoTo(Wakeup);
    }
}
