/*
 * Holds how an entity affects buildings once grown, defaulting to Block; the component is hidden
 * in the editor and kept in saves.
 */
using Bang.Components;
using Murder.Attributes;

namespace Road.Components;

[HideInEditor]
[PersistOnSave]
public readonly struct AffectedBuildingsOnGrownComponent: IComponent
{
    public readonly AffectBuildingsMode Mode = AffectBuildingsMode.Block;

    public AffectedBuildingsOnGrownComponent() { }

    public AffectedBuildingsOnGrownComponent(AffectBuildingsMode mode) => Mode = mode;
}
