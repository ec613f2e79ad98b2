/*
 * Skill cast states valued 0 to 2; a default value reads as Deactivate.
 */
namespace Road.Messages;

public enum SkillCastState
{
    Deactivate = 0,
    Activate,
    DeactivateAndDestroy,
}
