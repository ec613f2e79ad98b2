/*
 * Runtime-only component, kept on save, that stores a position for loading; the position is zero
 * unless one is given.
 */
using Bang.Components;
using Murder.Attributes;
using System.Numerics;
using Murder.Components;
using Murder.Utilities.Attributes;
using Murder.Serialization;

namespace Road.Components
{   
    [RuntimeOnly, PersistOnSave]
    public readonly struct PersistPositionOnLoadComponent : IComponent
    {
        public readonly Vector2 Position = Vector2.Zero;

        public PersistPositionOnLoadComponent()
        {
        }

        public PersistPositionOnLoadComponent(Vector2 position)
        {
            Position = position;
        }
    }
}
