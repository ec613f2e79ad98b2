using Bang.Components;
using Murder.Components;
using Road.Core;

namespace Road.Components;

/// <summary>
/// Deals <see cref="Info"/> to what it collides with, and is removed as <see cref="Remove"/> says
/// once its uses run out.
/// </summary>
public struct DamageDealerComponent : IComponent
{
    public DamageInfo Info;

    /// <summary>
    /// How many ticks (or hits) the dealer lasts once it starts counting down.
    /// </summary>
    public readonly int Duration;

    /// <summary>
    /// Ticks left; zero or less means the countdown has not started.
    /// </summary>
    public int CurrentDuration;

    public readonly RemoveStyle Remove;

    public DamageDealerComponent(DamageInfo damage, int numberOfUsesBeforeRemoval = 1, RemoveStyle removeStyle = RemoveStyle.Destroy)
        : this(damage, numberOfUsesBeforeRemoval, 0, removeStyle) { }

    public DamageDealerComponent(DamageInfo damage, int duration, int currentDuration, RemoveStyle remove)
    {
        Info = damage;
        Duration = duration;
        CurrentDuration = currentDuration;
        Remove = remove;
    }

    /// <summary>
    /// The same dealer with its countdown cleared, so it starts again from <see cref="Duration"/>.
    /// </summary>
    public DamageDealerComponent Reset() => this with { CurrentDuration = 0 };
}
