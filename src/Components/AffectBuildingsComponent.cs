/*
 * Holds how an entity affects buildings, defaulting to Block when the parameterless constructor is
 * used.
 */
using Bang.Components;

namespace Road.Components;

public readonly struct AffectBuildingsComponent: IComponent
{
    public readonly AffectBuildingsMode Mode = AffectBuildingsMode.Block;

    public AffectBuildingsComponent() { }

    public AffectBuildingsComponent(AffectBuildingsMode mode) => Mode = mode;
}
