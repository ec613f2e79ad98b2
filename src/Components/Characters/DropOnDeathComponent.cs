using Road.Core.Inventory;
using Murder.Core.Geometry;
using Murder.Services;
using Bang.Components;
using System.Collections.Immutable;
using Murder.Core;

namespace Road.Components.Characters;

/// <summary>
/// This code can be used in any enemy. If they die, it drops something.
/// </summary>
public readonly struct DropOnDeathComponent : IComponent
{
    /// <summary>
    /// Zero offset and no XP by default.
    /// </summary>
    public readonly Point Offset = Point.Zero;
    
    public int Xp { get; init; } = 0;

    public ImmutableArray<DropChance> Items { get; init; } = ImmutableArray<DropChance>.Empty;

    public DropOnDeathComponent()
    {        
    }
}

public readonly struct DropChance
{
    /// <summary>
    /// Chance 1 by default; null OnlyWhen and Flags mean neither is set.
    /// </summary>
    public readonly float Chance = 1;
    public readonly ItemStack ItemStack = new();
    
    public readonly ImmutableArray<ICondition>? OnlyWhen = null;

    public readonly DropChanceFlags? Flags = null;

    /// <summary>
    /// Drops that follow a single dropped item, rolled from where it lands.
    /// </summary>
    public readonly ImmutableArray<DropChance> Continuation = ImmutableArray<DropChance>.Empty;

    public DropChance()
    {        
    }
}
