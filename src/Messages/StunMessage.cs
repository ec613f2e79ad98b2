/*
 * Stun message holding a chance, a duration and a resistance-pierce flag. Its constructor chains
 * to this(), so every field starts zeroed before being assigned.
 */
using Bang.Components;

namespace Road.Messages;
public readonly struct StunMessage : IMessage
{
    public readonly float Duration;
    public readonly float Chance;

    public readonly bool PierceResistance;

    public StunMessage(float chance, float duration, bool pierce) : this()
    {
        Chance = chance; 
        Duration = duration;
        PierceResistance = pierce;
    }
}
