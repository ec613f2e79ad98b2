/*
 * Drives the root door entity between a closed state and an open state. An interaction opens the
 * door, and it closes again when FionaClothes becomes zero or a wake-up or sleep flag is set in
 * the gameplay blackboard. Closing re-enables the button's interaction and opening disables it. A
 * CloseMessage forces the closed state at any time.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Assets;
using Murder.Core.Geometry;
using Murder.Services;
using Murder.Utilities;
using Murder.Components;
using System.Numerics;
using Bang.Systems;
using Microsoft.Xna.Framework.Graphics;
using Murder;
using Murder.Messages;
using Murder.Systems;
using Murder.Utilities.Attributes;
using Murder.Assets.Graphics;
using Murder.Components.Graphics;
using Murder.Diagnostics;
using Road.Messages;
using Microsoft.Xna.Framework;
using Bang.Interactions;
using Road.Assets;

using Road.Services;

namespace Road.StateMachines;

public class FrontDoorWatcher : StateMachine
{
    protected override bool PersistStateOnSave => false;

    public FrontDoorWatcher()
    {
        State(WaitClosedUntilOpen);
    }

    protected IEnumerator<Wait> WaitClosedUntilOpen()
    {
        Entity? door = EntityServices.FindRootEntity(Entity);

        Close(door, false);

        yield return Wait.ForMessage<InteractMessage>();
        yield return Wait.NextFrame;

        var save = SaveServices.GetOrCreateSave();

        // Opening also turns the village music on if it was found off.
        Open(save, door);

        yield return GoTo(WaitOpenedUntilClose);
    }

    //At this point its open, so wait until it should close again
    protected IEnumerator<Wait> WaitOpenedUntilClose()
    {
        Entity? door = EntityServices.FindRootEntity(Entity);
        var save = SaveServices.GetOrCreateSave();

        while (save.GameplayBlackboard.FionaClothes != 0)
        {
            // Any of these flags closes the door here, and the closed state then sends a close
            // message again when it starts.
            if (save.GameplayBlackboard.WakeUpAfterDeath || save.GameplayBlackboard.StartedSleep || save.GameplayBlackboard.ShouldWakeUp)
            {
                Close(door, true);
                break;
            }

            yield return Wait.NextFrame;
        }

        // This is also reached when FionaClothes is already zero; in that case no closed message
        // is sent, and the closed state's own close does the work.
        yield return GoTo(WaitClosedUntilOpen);
    }

    protected void Close(Entity door, bool alreadyClosed)
    {
        if (alreadyClosed)
        {
            door.SendClosedMessage();
        }
        else
        {
            door.SendCloseMessage();
        }

        // send interaction so that is stops the button from activating and updates the sprite animation
        door.SendInteractMessage(Entity);

        // Re-enabling the button's interaction pairs with Open disabling it, so the door can be
        // opened only from the closed state.
        Entity.RemoveDisableInteractOnButtonPress();
    }

    protected void Open(RoadSaveData save, Entity door)
    {
        door.SetToggleDoor(Components.ToggleDoorStyle.Open);
        
        // send interaction so that is stops the button from activating and updates the sprite animation
        door.SendInteractMessage(Entity);

        Entity.SetDisableInteractOnButtonPress();
        if (!save.GameplayBlackboard.VillageMusicPlaying)
        {
            SaveServices.SetGameplayValue(nameof(save.GameplayBlackboard.VillageMusicPlaying), true);
        }
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        if (message is CloseMessage)
        {
            Entity? door = EntityServices.FindRootEntity(Entity);
            Close(door, false);
            // SwitchState restarts the closed state, whose first step closes the door a second
            // time.
            SwitchState(WaitClosedUntilOpen);
        }

    }
}
