/*
 * Stores a cooldown start time and its duration, both supplied together by the constructor.
 */
using Bang.Components;
using Murder;

namespace Road.Components;

public readonly struct StaminaOnCooldownComponent : IComponent
{
    public readonly float Start;
    public readonly float Duration;
    public StaminaOnCooldownComponent(float start, float duration)
    {
        Start = start;
        Duration = duration;
    }
}
