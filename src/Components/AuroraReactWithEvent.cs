/*
 * Returns the almost-died reaction key when the save's blackboard records a near death, and null
 * otherwise.
 */
using Bang;
using Road.Services;

namespace Road.Components;

public readonly struct AuroraReactWithEvent : IReactWithEvent
{
    public AuroraReactWithEvent()
    {
    }

    public string? React(World world)
    {
        var save = SaveServices.GetOrCreateSave();

        if (save.StateBlackboard.AlmostDied)
        {
            return "reaction-almost-died";
        }

        return null;
    }
}
