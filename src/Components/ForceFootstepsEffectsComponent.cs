/*
 * Forces a FloorKind for footstep effects; it is Default unless the constructor receives another
 * kind.
 */
using Bang.Components;
using Road.Core;

namespace Road.Components;

public readonly struct ForceFootstepsEffectsComponent : IComponent
{
    public readonly FloorKind Kind = FloorKind.Default;

    public ForceFootstepsEffectsComponent()
    {
    }

    public ForceFootstepsEffectsComponent(FloorKind kind)
    {
        Kind = kind;
    }
}
