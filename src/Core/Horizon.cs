/*
 * Declares the InstantEffect interface and KeyKind, whose only member is White.
 */
using Road.Core.Inventory;

namespace Road.Core;

public interface InstantEffect
{
    void Apply(Bang.World world, Bang.Entities.Entity interacted, Assets.RoadSaveData save);
}

public enum KeyKind
{
    White,
}
