/*
 * Bit flags for the take-a-break option: HideOnNotAllowed 1, HideOnCooldown 2, DoNotHighlight 4.
 */
using System;

namespace Road.StateMachines;

[Flags]
public enum TakeABreakRules
{
    None = 0,
    HideOnNotAllowed = 1,

    HideOnCooldown = 1 << 1,

    DoNotHighlight = 1 << 2
}
