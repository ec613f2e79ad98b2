using Bang.Components;

namespace Road.Components;

/// <summary>
/// Current and maximum health, and what happens on death.
/// </summary>
public struct HealthComponent : IComponent
{
    public int Health;
    public int MaxHealth;
    public readonly OnDeathAction OnDeathAction;

    /// <summary>
    /// Health over maximum health, 0 when there is no maximum.
    /// </summary>
    public readonly float Ratio => MaxHealth <= 0 ? 0 : (float)Health / MaxHealth;

    public HealthComponent(int health, int maxHealth, OnDeathAction onDeathAction = OnDeathAction.DoNothing)
    {
        Health = health;
        MaxHealth = maxHealth;
        OnDeathAction = onDeathAction;
    }

    /// <summary>
    /// Adds <paramref name="amount"/> to the health, up to the maximum.
    /// </summary>
    public readonly HealthComponent Heal(int amount) => this with { Health = Math.Clamp(Health + amount, 0, MaxHealth) };

    /// <summary>
    /// Multiplies both the health and the maximum by <paramref name="factor"/>.
    /// </summary>
    public readonly HealthComponent Rescale(int factor) => this with { Health = Health * factor, MaxHealth = MaxHealth * factor };
}
