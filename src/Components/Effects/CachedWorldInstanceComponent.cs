/*
 * Runtime-only, unsaved cache of a World instance together with the entity's last known world
 * position.
 */
using Bang;
using Bang.Components;
using Murder.Attributes;
using Murder.Utilities.Attributes;
using System.Numerics;

namespace Road.Components.Effects;

[RuntimeOnly, DoNotPersistOnSave]
public readonly struct CachedWorldInstanceComponent : IComponent
{
    public readonly World World;

    // Cache on movement
    public readonly Vector2 PreviousWorldPosition;
    
    public CachedWorldInstanceComponent(World world)
    {
        World = world;
    }

    /// <summary>
    /// The single-argument constructor leaves PreviousWorldPosition at the zero vector.
    /// </summary>
    public CachedWorldInstanceComponent(World world, Vector2 position) : this(world)
    {
        PreviousWorldPosition = position;
    }
}
