/*
 * Ways an entity affects buildings; None, zero, is the default mode.
 */
namespace Road.Components;

public enum AffectBuildingsMode
{
    None,
    Block,
    DestroySelf,
    HarvestSelf,
}
