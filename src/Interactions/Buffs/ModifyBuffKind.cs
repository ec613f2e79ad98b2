/*
 * Names the three ways a buff change can act: Add, Remove or RemoveAll.
 */
namespace Road.Interactions.Buffs;

public enum ModifyBuffKind
{
    Add,

    Remove,

    RemoveAll
}
