/*
 * Bit flags for the crafting UI: ForceShowAll is 1 and IsCurious is 2, so together they make 3.
 */
using System;
namespace Road.Interactions.Ui;

[Flags]
public enum CraftingUiFlags
{
    None            = 0,
    ForceShowAll    = 1,
    IsCurious       = 2
}
