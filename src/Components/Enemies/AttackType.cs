/*
 * Enemy attack types; None, zero, is the default, and JumpOver is the only attack.
 */
namespace Road.Components.Enemies;

public enum AttackType
{
    None,
    JumpOver,
}
