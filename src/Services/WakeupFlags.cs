/*
 * Bit flags for waking up: StartMusic is 1 and StartMusicOnDoor is 2.
 */
using System;

namespace Road.Services;

[Flags]
public enum WakeupFlags
{
    None            = 0,
    StartMusic      = 1,
    StartMusicOnDoor = 1 << 1
}
