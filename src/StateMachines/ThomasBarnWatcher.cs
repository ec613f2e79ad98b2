/*
 * Opens or closes the barn door and shows or hides the pets owned by Thomas, based on the save's
 * time slot. OnStart adds a time-slot change tracker to the entity. CheckState runs Check once and
 * then waits on OnTimeSlotChangeMessage, while OnMessage calls Check on each such message. The
 * door's "emote" child serves as the state marker: deactivated means the door is open.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;

using static Murder.Services.EntityServices;
namespace Road.StateMachines;

public class ThomasBarnWatcher : CutsceneStateMachine
{
    public ThomasBarnWatcher()
    {
        State(CheckState);
    }

    protected override void OnStart()
    {
        Entity.SetTimeSlotChangeTracker();
    }

    public IEnumerator<Wait> CheckState()
    {
        Check();
        while(true) {
            yield return Wait.ForMessage<OnTimeSlotChangeMessage>();
            yield return Wait.NextFrame;
        }
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        switch(message) {
            case OnTimeSlotChangeMessage msg:
                Check();
                break;
        }
    }

    void Check()
    {
        var save = SaveServices.GetOrCreateSave();
        // For example, outside the first day and in the Night slot, opened is false, so the door
        // closes, the emote shows and the pets are deactivated.
        var opened = IsDoorOpened(save);

        var door = FetchRequiredTarget("barn-door", nameof(Check));

        // Already opened or closed; ignore.
        if (opened == IsDoorAlreadyOpened(door))
        {
            return;
        }

        // Fetching the pets
        var pets = World.GetActivatedAndDeactivatedEntitiesWith(typeof(NpcPetIdComponent));
        // The query includes deactivated entities so that hidden pets can be turned back on. Only
        // pets whose owner is Thomas are changed.
        if (opened)
        {
            door.SendOpenMessage();
            door.TryFetchChild("emote")?.Deactivate();
            foreach (var pet in pets)
            {
                if (pet.GetNpcPetId().Owner == NpcId.Thomas) {
                    pet.Activate();
                }
            }
        }
        else
        {
            door.SendCloseMessage();
            door.TryFetchChild("emote")?.Activate();

            foreach (var pet in pets)
            {
                if (pet.GetNpcPetId().Owner == NpcId.Thomas) {
                    pet.Deactivate();
                }
            }
        }
    }

    /// <summary>
    /// A door without an "emote" child always reads as closed. In that case Check never sends a
    /// close message, and it sends an open message on every check where opened is true.
    /// </summary>
    bool IsDoorAlreadyOpened(Entity door) =>
        door.TryFetchChild("emote") is Entity emote && emote.IsDeactivated;

    bool IsDoorOpened(RoadSaveData save) {
        // The first day on the island keeps the door open in every slot. After that, only the
        // Night slot closes it.
        if (save.QuestBlackboard.IsFirstDayAtIsland)  {
            return true;
        }

        if (save.Time.Slot == TimeSlot.Night) {
            return false;
        }

        return true;
    }
}
