/*
 * Unique record, not saved with the entity, of a World reference and a position. Both are set only
 * by the constructor, and the position is zero otherwise.
 */
using Bang.Components;
using Bang;
using Murder.Attributes;
using System.Numerics;

namespace Road.Components.Util;

[Unique]
[DoNotPersistEntityOnSave]
public readonly struct FastTransitionRecallComponent : IComponent
{
    public readonly World PreviousWorld;
    public readonly Vector2 PreviousPosition = Vector2.Zero;

    public FastTransitionRecallComponent(World worldGuid, Vector2 playerPosition)
    {
        PreviousWorld = worldGuid;
        PreviousPosition = playerPosition;
    }

}
