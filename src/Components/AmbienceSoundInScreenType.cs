/*
 * Ambience sound kinds for the screen; ShadowMonster is the only member.
 */
namespace Road.Components;

public enum AmbienceSoundInScreenType
{
    ShadowMonster,
}
