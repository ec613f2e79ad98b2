/*
 * Keeps a runtime-only, capped history of attacks on an entity, each entry recording the attacker
 * id, the time and the attack type.
 */
using Bang.Components;
using Murder.Utilities.Attributes;
using System.Collections.Immutable;

namespace Road.Components.Enemies;

[RuntimeOnly]
public readonly struct UnderAttackHistoryComponent : IComponent
{
    public readonly ImmutableArray<UnderAttackEntry> Entries;

    public UnderAttackHistoryComponent(ImmutableArray<UnderAttackEntry> entries)
    {
        Entries = entries;
    }

    /// <summary>
    /// Returns a new component and leaves this one unchanged, so the caller must store the result.
    /// </summary>
    public UnderAttackHistoryComponent AddEntry(UnderAttackEntry entry)
    {
        // Caps growth at 64: once there are 64 or more entries, the oldest one at index 0 is
        // dropped before appending, so 64 entries stay at 64.
        if (Entries.Length >= 64)
        {
            return new UnderAttackHistoryComponent(Entries.RemoveAt(0).Add(entry));
        }
        
        return new UnderAttackHistoryComponent(Entries.Add(entry));
    }
}

public readonly struct UnderAttackEntry
{
    public readonly int AttackerId;
    public readonly float TimeOfAttack;
    public readonly AttackType AttackType;

    public UnderAttackEntry(int attackerId, float timeOfAttack, AttackType attackType)
    {
        AttackerId = attackerId;
        TimeOfAttack = timeOfAttack;
        AttackType = attackType;
    }
}
