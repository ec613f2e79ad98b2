/*
 * Makes kickable entities return to a remembered position. The first time an entity is tracked,
 * its current position is stored. On later tracking, at startup or when its kickable component is
 * reactivated, the stored position is restored.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Microsoft.Xna.Framework.Content;
using Murder.Components;
using Murder.Utilities;
using Road.Components;
using Road.Components.Effects;
using System.Collections.Immutable;

namespace Road.Systems;

[Filter(typeof(PositionComponent), typeof(CanBeKickedComponent))]
[Watch(typeof(CanBeKickedComponent))]
public class ResetKickSystem : IReactiveSystem, IStartupSystem
{
    public void Start(Context context)
    {
        foreach (var e in context.Entities)
        {
            Track(e);
        }
    }
    public void OnActivated(World world, ImmutableArray<Entity> entities)
    {
        foreach (var e in entities)
        {
            Track(e);
        }
    }

    void Track(Entity e)
    {
        if (e.TryGetPersistPositionOnLoad() is {} p)
        {
            e.SetPosition(p.Position);
        }
        else
        {
            // No stored position yet, so the current one becomes the spot to return to later.
            e.SetPersistPositionOnLoad(e.GetPosition().ToVector2());
        }
    }

    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
    }
    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
    }
    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
    }
}
