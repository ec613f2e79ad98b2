/*
 * Emergency door that waits for a StartMessage to play its emergency animation. On the next
 * InteractMessage it plays close, waits half a second, shakes the camera and sends its parent a
 * close message if it has a parent.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Core;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Road.Messages;

namespace Road.StateMachines;

public class CrossEmergencyDoorStateMachine : StateMachine
{
    public CrossEmergencyDoorStateMachine()
    {
        State(WaitToActivate);

    }

    private IEnumerator<Wait> WaitToActivate()
    {
        yield return Wait.ForMessage<StartMessage>();

        EntityServices.PlaySpriteAnimation(Entity, "emergency");
        yield return GoTo(CloseOnTrigger);
    }
    
    private IEnumerator<Wait> CloseOnTrigger()
    {
        yield return Wait.ForMessage<InteractMessage>();
        
        EntityServices.PlaySpriteAnimation(Entity, "close");
        yield return Wait.ForSeconds(0.5f);
        ((MonoWorld)World).Camera.Shake(1f, 0.1f);
        if (Entity.TryFetchParent() is not Entity parent)
        {
            yield break;
        }
        parent.SendCloseMessage();
    }
}
