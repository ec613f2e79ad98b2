/*
 * Quest flags; ImmediatelyStart is bit 0, and None is zero.
 */
namespace Road.Core.Npcs;

[Flags]
public enum QuestProperties
{
    None = 0,
    ImmediatelyStart = 1 << 0,
}
