using Bang.Components;
using Murder.Attributes;
using Murder.Utilities.Attributes;

namespace Road.Components;

/// <summary>
/// Marks an enemy as part of a battle area.
/// </summary>
[RuntimeOnly, DoNotPersistOnSave]
public readonly struct BattleAreaEnemyComponent : IComponent
{
    /// <summary>
    /// Holds the entity id of the owning battle area, so it is runtime-only.
    /// </summary>
    public readonly int BattleArea;

    public BattleAreaEnemyComponent(int battleArea)
    {
        BattleArea = battleArea;
    }
}
