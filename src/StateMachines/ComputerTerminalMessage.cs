/*
 * Holds a text colour index and an optional delay, defaulting to zero.
 */
namespace Road.StateMachines;

public struct ComputerTerminalMessage(int color, float delay = 0f)
{
    public int Color = color;
    public float Delay = delay;
}
