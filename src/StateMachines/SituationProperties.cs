/*
 * Bit flags for situations: IgnoreNpcUi is 1 and FaceNpc is 16, leaving bits 1 to 3 unused.
 */
using System;

namespace Road.StateMachines;

[Flags]
public enum SituationProperties
{
    None       = 0,
    IgnoreNpcUi = 1,
    FaceNpc    = 1 << 4
}
