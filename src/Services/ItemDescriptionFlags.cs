/*
 * Bit flags adding parts to an item description: inventory count (1) and whether it can be gifted
 * (2).
 */
using System;

namespace Road.Services;

[Flags]
public enum ItemDescriptionFlags
{
    None = 0,

    ShowInventoryCount = 1,

    ShowCanBeGifted = 2,
}
