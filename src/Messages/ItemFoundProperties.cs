/*
 * Bit flags that each skip one part of finding an item: sound 1, notification 2, first-time
 * interaction 4.
 */
using System;

namespace Road.Messages;

[Flags]
public enum ItemFoundProperties
{
    None = 0,

    SkipSound                   = 1,

    SkipNotification            = 2,

    SkipFirstTimeInteraction    = 4,
}
