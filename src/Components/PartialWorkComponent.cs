/*
 * Holds a remaining work amount, an optional day time and the amount the work started with.
 */
using Bang.Components;
using Road.Core;

namespace Road.Components;

public readonly struct PartialWorkComponent(float amount) : IComponent
{
    public readonly float Amount = amount;
    public readonly DayTime? Time = null;

    // Original amount
    public readonly float OriginalAmount = amount;

    public PartialWorkComponent(float amount, DayTime? time) : this(amount) { Time = time; }

    /// <summary>
    /// The primary constructor sets OriginalAmount to amount, and this body then overwrites it.
    /// Regrowing from 10 to 4 therefore keeps OriginalAmount at 10.
    /// </summary>
    private PartialWorkComponent(float amount, DayTime? time, float originalAmount) : this(amount) { OriginalAmount = originalAmount; Time = time; }

    public PartialWorkComponent RegrowWithAmountOf(float amount) => new PartialWorkComponent(amount, Time, OriginalAmount);
}
