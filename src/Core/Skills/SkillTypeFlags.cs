/*
 * Skill flags; Default is zero, Persist is bit 0 and Passive is bit 1.
 */
namespace Road.Core.Skills;

[Flags]
public enum SkillTypeFlags
{
    Default = 0,

    Persist = 1 << 0,
    Passive = 1 << 1,
}
