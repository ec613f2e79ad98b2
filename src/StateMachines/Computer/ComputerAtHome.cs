/*
 * Drives a home computer entity between an idle state and an unread-mail state by comparing the
 * save's read-email count with its received-email count. The idle state polls for new mail once a
 * second and switches to the unread state when any arrives. The unread state shows the "email"
 * animation overload. Both states toggle the "Interaction" child each second, depending on whether
 * DayTimeTrackerSystem is active.
 */
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Services;
using Road.Assets;
using Road.Core;
using Road.Services;
using Road.Systems;
using Bang.Entities;

namespace Road.StateMachines.Computer;

public class ComputerAtHome : StateMachine
{
    public ComputerAtHome() : base()
    {
        State(Update);
    }

    private IEnumerator<Wait> Update()
    {
        var save = SaveServices.GetOrCreateSave();
        // A count mismatch means some received mail is still unread, for example 3 received and 2
        // read.
        if(save.EmailsRead.Count != save.EmailsReceivedWithDate.Count)
        {
            yield return GoTo(WaitUntilRead);
        }
        else
        {
            Entity.RemoveAnimationOverload();
        }
        while(true)
        {
            if(SaveServices.FetchLatestEmails(World))
            {
                yield return GoTo(WaitUntilRead);
            }
            CheckIfAllowInteraction();
            yield return Wait.ForSeconds(1.0f);
        }
    }

    private IEnumerator<Wait> WaitUntilRead()
    {
        var save = SaveServices.GetOrCreateSave();
        Entity.SetAnimationOverload("email", true);
        
        // The counts are checked only on entry; after that, the loop below never rechecks them and
        // only refreshes the interaction child.
        if(save.EmailsRead.Count == save.EmailsReceivedWithDate.Count)
        {
            Entity.RemoveAnimationOverload();
            yield return GoTo(Update);
        }
        while (true)
        {
            CheckIfAllowInteraction();
            yield return Wait.ForSeconds(1.0f);
        }
    }

    private void CheckIfAllowInteraction()
    {
        // We don't need to interact with the computer if there's no game time
        // (just for a debug scenario)
        if(!World.IsSystemActive(typeof(DayTimeTrackerSystem)))
        {
            Entity.TryFetchChild("Interaction")?.Deactivate();
        }
        else
        {
            Entity.TryFetchChild("Interaction")?.Activate();
        }
    }
}
