using Bang.Components;
using Murder.Serialization;
using Road.Core;

namespace Road.Components;

public readonly struct FactionComponent : IComponent
{
    /// <summary>
    /// None by default. FactionWhenApplyingDamage stays null, since no constructor sets it.
    /// </summary>
    public readonly Factions Faction = Factions.None;

    /// <summary>
    /// This is used for Bang interactions.
    /// This is how we know which team was the source that damaged.
    /// </summary>
    public readonly Factions? FactionWhenApplyingDamage = null;

    public FactionComponent() { }

    public FactionComponent(Factions faction) => Faction = faction;
}
