/*
 * Message with a flag for whether the day advanced; the parameterless constructor sets it to
 * false.
 */
using Bang.Components;

namespace Road.Messages;

public readonly struct OnTimeSlotChangeMessage : IMessage
{
    public readonly bool AdvancedDay;

    public OnTimeSlotChangeMessage()
    {
        AdvancedDay = false;
    }
    public OnTimeSlotChangeMessage(bool advancedDay)
    {
        AdvancedDay = advancedDay;
    }
}
