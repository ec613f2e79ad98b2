/*
 * Adds Speed × delta time each frame to every entity's stored scrolling distance. The second
 * system also moves the entity to its origin plus that distance.
 */
using System.Numerics;
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Attributes;
using Murder.Core.Graphics;
using Murder.Utilities;
using Road.Components.Graphics;
using Road.Core;

namespace Road.Systems.Effects;

[EditorSystem]
[Filter(typeof(ScrollingSpriteComponent), typeof(Bang.Components.PositionComponent))]
internal class ScrollingSpriteSystem : IUpdateSystem
{
    public void Update(Context context)
    {
        foreach (var e in context.Entities)
        {
            Vector2 distance = e.TryGetScrollingSpriteDistance()?.Distance ?? Vector2.Zero;
            Vector2 speed = e.GetScrollingSprite().Speed;
            distance += speed * Game.DeltaTime;
            e.SetScrollingSpriteDistance(distance);
        }
    }
}

[Filter(typeof(ScrollingOnlyComponent), typeof(Bang.Components.PositionComponent))]
internal class ScrollingOnlySystem : IUpdateSystem
{
    public void Update(Context context)
    {
        foreach (var e in context.Entities)
        {
            Vector2 distance = e.TryGetScrollingSpriteDistance()?.Distance ?? Vector2.Zero;
            ScrollingOnlyComponent sprite = e.GetScrollingOnly();
            distance += sprite.Speed * Game.DeltaTime;
            // The position is rounded to whole units, but the stored distance stays unrounded so
            // slow speeds still add up. At 10 units per second and 60 frames per second, each
            // frame adds about 0.17 and the position steps by 1 roughly every six frames.
            e.SetPosition((Vector2)(sprite.Origin + distance).Round());
            e.SetScrollingSpriteDistance(distance);
        }
    }
}
