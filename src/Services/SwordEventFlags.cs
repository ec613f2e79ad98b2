/*
 * Bit flags for sword events; BypassChecks (1) is the only option beyond None.
 */
using System;

namespace Road.Services;

[Flags]
public enum SwordEventFlags
{
    None = 0,
    BypassChecks = 1,
}
