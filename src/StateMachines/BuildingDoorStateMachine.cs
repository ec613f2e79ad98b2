using Bang.Components;
using Bang.Entities;
using Murder.Services;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;

namespace Road.StateMachines;

/// <summary>
/// The door of a building: open while the building is open, by the opening times on its sign and
/// its status, checked on start and on every time slot change.
/// </summary>
public class BuildingDoorStateMachine : DoorStateMachine
{
    protected override void OnStart()
    {
        // Time slot changes only reach entities that track them.
        Entity.SetTimeSlotChangeTracker();
        Request(IsBuildingOpen());
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        if (message is OnTimeSlotChangeMessage)
        {
            Request(IsBuildingOpen());
        }
    }

    private bool IsBuildingOpen()
    {
        if (Entity.HasNpcDoorForceClose())
        {
            return false;
        }

        Entity sign = Entity.TryFetchChild("Sign") ?? Entity;
        if (sign.TryGetNpcDoorOpenTimes() is not NpcDoorOpenTimesComponent times || times.ForceClose)
        {
            return false;
        }

        BuildingStatus status = (sign.TryGetBuildingStatus() ?? Entity.TryGetBuildingStatus())?.Status ?? BuildingStatus.Closed;
        switch (status)
        {
            case BuildingStatus.Opened:
                return true;

            case BuildingStatus.OpenSoon:
            case BuildingStatus.ForceClosed:
            case BuildingStatus.OutOfService:
                return false;
        }

        TimeSlotFlags now = SaveServices.GetOrCreateSave().Time.Slot.ToSlotFlag();
        return (MapServices.FetchOpenedTimesToday(times) & now) != 0;
    }
}
