using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Messages;
using Road.Services;
using Murder.Attributes;
using Murder.Utilities.Attributes;

namespace Road.StateMachines;

//current script for doors. Presses button, opens door with cutscene(optional), and waits a set amount of time before closing.
public class TimedDoorStateMachine : CutsceneStateMachine
{
    /// <summary>
    /// Serialized so that the first-time camera cutscene plays only once per save.
    /// </summary>
    [Serialize]
    [HideInEditor]
    bool _openedBefore = false;
    
    //how long will the door say open for
    public readonly float StayOpenForSeconds;

    protected override bool PersistStateOnSave => false;

    public TimedDoorStateMachine()
    {
        State(WaitBeforeOpen);
    }

    public IEnumerator<Wait> WaitBeforeOpen()
    {
        yield return Wait.ForMessage<InteractMessage>();
        yield return GoTo(StartOpening);
    }

    //pause while interaction fades away
    public IEnumerator<Wait> StartOpening()
    {
        // GoTo ends this state, so the OpenWithTimer line below runs only when the door has been
        // opened before.
        if(!_openedBefore)
        {
            yield return Wait.ForSeconds(0.5f);
            yield return GoTo(OpenWithCutscene);
        }

        yield return GoTo(OpenWithTimer);
    }
    
    //if it's the first time, make sure to set the camera onto the door, and then pan to the player
    public IEnumerator<Wait> OpenWithCutscene()
    {
        using var border = new CinematicBorder(World);
        using var disableControl = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        // Set before the first wait, so even an interrupted cutscene counts as the first opening.
        _openedBefore = true;

        var cameraComponent = World.GetUniqueEntityCameraFollow();
        yield return Wait.ForSeconds(1); //wait for fade out

        //transfer camera to door
        var door = FetchRequiredTarget("door");
        cameraComponent.SetIdTarget(door.EntityId);
        // The camera follows the door by id until RemoveIdTarget hands it back to the player.
        cameraComponent.SetCameraFollow(true, CameraStyle.DeadZone);
        yield return Wait.ForSeconds(1);

        //start door open
        door.SendOpenMessage();
        yield return Wait.ForSeconds(2); //wait for the door to finish opening

        //transfer camera to player
        cameraComponent.RemoveIdTarget();
        cameraComponent.SetCameraFollow(true);

        // OpenWithTimer sends the open message again; the door is already open, so this only
        // restarts the stay-open timer.
        yield return GoTo(OpenWithTimer);
    }

    //open door for flat time
    public IEnumerator<Wait> OpenWithTimer()
    {
        //start door open
        var door = FetchRequiredTarget("door");
        door.SendOpenMessage();
    
        yield return Wait.ForSeconds(StayOpenForSeconds);

        //send close signal
        door.SendCloseMessage();

        // in case something is in the way, we send the reset to allow the button to be used again
        var button = Entity.TryFetchParent();
        button?.SendResetMessage();
        
        yield return GoTo(WaitBeforeOpen);
    }
}
