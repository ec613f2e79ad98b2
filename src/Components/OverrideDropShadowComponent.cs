/*
 * Overrides a drop shadow with an optional offset and flags. Offset stays null and Flags stays
 * None unless a constructor sets them.
 */
using System.Numerics;
using Bang.Components;
using Murder.Core.Geometry;
using Murder.Utilities.Attributes;

namespace Road.Components;

public readonly struct OverrideDropShadowComponent : IComponent
{
    public readonly Point? Offset = null;
    
    public readonly DropShadowFlags Flags = DropShadowFlags.None;

    public OverrideDropShadowComponent()
    {
    }

    public OverrideDropShadowComponent(Point offset)
    {
        Offset = offset;
    }    
    
    public OverrideDropShadowComponent(DropShadowFlags flags)
    {
        Flags = flags;
    }    
    
    /// <summary>
    /// Chains to the Point constructor, so (2, -1) stores Offset (2, -1) and leaves Flags at None.
    /// </summary>
    public OverrideDropShadowComponent(int x, int y) : this(new Point(x, y))
    {
    }   
}
