/*
 * Origins for stopping a skill; Any is zero, so it is the default.
 */
namespace Road.Components;

public enum StopSelectedSkillOrigin
{
    Any,
    Buff,
    Story,
    Busy,
    Map,
    Sword,
    Dash,
    Skill,
}
