/*
 * Carries attack timing: an attack speed where 100 uses the full BaseAttackTime, the total base
 * attack duration, and the delay before the attack lands.
 */
using Bang.Components;
using Murder.Attributes;

namespace Road.Components;

public readonly struct AttackSpeedComponent : IComponent
{
    [Tooltip("100 attack speed will use the full BaseAttackTime")]
    public readonly float AttackSpeed = 100;

    [Tooltip("Total base duration of the attack")]
    public readonly float BaseAttackTime = 1.7f;

    [Tooltip("Delay before attack lands")]
    public readonly float BaseSwingTime = .1f;

    public AttackSpeedComponent() { }
}
