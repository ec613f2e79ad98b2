using Bang.Components;
using Murder.Utilities.Attributes;
using Murder;

namespace Road.Components.Damage;

/// <summary>
/// A virus that damages every tick. It will last for ticksLeft ticks.
/// </summary>
[RuntimeOnly]
public readonly struct VirusComponent : IComponent
{
    public readonly int DamagePerTick;

    public readonly int TicksLeft;
    public readonly float TickInterval;
    
    /// <summary>
    /// Game time when the virus will deal damage again.
    /// </summary>
    public readonly float NextTick;

    /// <summary>
    /// The first tick is one interval from now; for an interval of 2 at time 10, NextTick is 12.
    /// </summary>
    public VirusComponent(int damage, int ticksLeft, float tickInterval) : this(damage, ticksLeft, tickInterval, Game.Now + tickInterval)
    {
    }
    
    public VirusComponent(int damage, int ticksLeft, float tickInterval, float nextTick)
    {
        DamagePerTick = damage;
        TicksLeft = ticksLeft;
        TickInterval = tickInterval;
        NextTick = nextTick;
    }

    /// <summary>
    /// Checks if the virus can still tick. If it can, it will return a new virus with updated NextTick value and one less TicksLeft.
    /// </summary>
    public VirusComponent? TryGetNextTick()
    {        
        // Stops at 0 ticks; a negative count never reaches 0 and keeps ticking.
        if (TicksLeft == 0)
        {
            return null;
        }

        // Counts down by one and moves the next tick one interval from now, not from the old
        // NextTick.
        return new VirusComponent(DamagePerTick, TicksLeft - 1, TickInterval, Game.Now + TickInterval);
    }

    internal VirusComponent RefreshTicks(int ticksLeft)
    {
        // Keeps NextTick, so the timing continues while the count is reset.
        return new VirusComponent(DamagePerTick, ticksLeft, TickInterval, NextTick);
    }
}
