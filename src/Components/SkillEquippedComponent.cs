/*
 * Runtime skill-equip state holding SkillEquippedFlags and StopSelectedFlags, both None by
 * default; the init properties let copies made through a with expression change either one.
 */
using Bang.Components;
using Murder.Utilities.Attributes;

namespace Road.Components;

[RuntimeOnly]
public readonly struct SkillEquippedComponent : IComponent
{
    public SkillEquippedFlags Flags { get; init; } = SkillEquippedFlags.None;

    public StopSelectedFlags Stop { get; init; } = StopSelectedFlags.None;

    public SkillEquippedComponent() { }

    public SkillEquippedComponent(SkillEquippedFlags flags) => Flags = flags;

    public SkillEquippedComponent(SkillEquippedFlags flags, StopSelectedFlags stop)
    {
        Flags = flags;
        Stop = stop;
    }
}
