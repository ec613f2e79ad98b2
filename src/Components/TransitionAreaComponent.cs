/*
 * Component naming a target world asset and an entrance id; Requires makes any entity that has it
 * also need a ColliderComponent.
 */
using Bang.Components;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;

namespace Road.Components;

[Requires(typeof(ColliderComponent))]
public readonly struct TransitionAreaComponent(Guid targetWorld, string targetEntranceId) : IComponent
{
    [GameAssetId(typeof(WorldAsset))]
    public readonly Guid TargetWorld = targetWorld;
    public readonly string TargetEntranceId = targetEntranceId;
}
