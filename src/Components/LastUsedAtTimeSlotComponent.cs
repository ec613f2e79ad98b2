/*
 * Persisted, editor-hidden record of a time counted in slots, set only through its constructor.
 */
using Bang.Components;
using Murder.Attributes;

namespace Road.Components;

[HideInEditor, PersistOnSave]
public readonly struct LastUsedAtTimeSlotComponent : IComponent
{
    public readonly int TimeUsedInSlots;

    public LastUsedAtTimeSlotComponent(int timeUsedInSlots)
    {
        TimeUsedInSlots = timeUsedInSlots;
    }
}
