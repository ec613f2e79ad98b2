/*
 * A runtime-only record of a lean: the time it was added and the target entity id, which defaults
 * to -1.
 */
using Bang.Components;
using Murder;
using Murder.Utilities.Attributes;

namespace Road.Components;

[RuntimeOnly]
public readonly struct IsLeaningComponent : IComponent
{
    public readonly float AddedAt = 0f;
    public readonly int TargetEntity = -1;
    public IsLeaningComponent(float addedAt, int targetEntity) => (AddedAt, TargetEntity) = (addedAt, targetEntity);
}
