/*
 * Stores the time an entity was attacked and the integer id of its attacker.
 */
using Bang.Components;

namespace Road.Components.Damage;

public readonly struct AttackedByComponent : IComponent
{
    public readonly float Time;
    public readonly int Attacker;

    public AttackedByComponent(float when, int attacker)
    {
        Time = when;
        Attacker = attacker;
    }
}
