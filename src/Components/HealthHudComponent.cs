/*
 * Unique runtime record of the last health value, passed in through its constructor and zero by
 * default.
 */
using Bang.Components;
using Murder.Attributes;
using Murder.Utilities.Attributes;

namespace Road.Components;

[Unique, RuntimeOnly, DoNotPersistEntityOnSave]
public readonly struct HealthHudComponent : IComponent
{
    public readonly int LastHealth = 0;

    public HealthHudComponent(int lastHealth)
    {
        LastHealth = lastHealth;
    }
}
