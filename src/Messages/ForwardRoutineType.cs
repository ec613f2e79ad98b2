/*
 * Ways to forward a routine, valued 0 to 3: Next, ImmediatelySkip, Stop, NextButDontStart.
 */
namespace Road.Messages;

public enum ForwardRoutineType
{
    Next,

    ImmediatelySkip,

    Stop,

    NextButDontStart
}
