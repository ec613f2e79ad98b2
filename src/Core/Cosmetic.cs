/*
 * Cosmetic kinds with explicit values: None is zero and Blood is one.
 */
using Bang.Contexts;
using Bang.Entities;
using Road.Components.Characters;
using Road.Core.Inventory;

namespace Road.Core;

public enum Cosmetic
{
    None = 0,
    Blood = 1,
}
