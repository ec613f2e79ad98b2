/*
 * Empty marker that the Requires attribute pairs with a GuidToIdTargetCollectionComponent.
 */
using Bang.Components;
using Murder.Components;

namespace Road.Components;

[Requires(typeof(GuidToIdTargetCollectionComponent))]
public readonly struct BattleAreaComponent : IComponent
{
    public BattleAreaComponent() { }
}
