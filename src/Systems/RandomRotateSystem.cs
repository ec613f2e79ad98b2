/*
 * Gives each entity a random facing once, when its random-rotation component is added; later
 * changes and removal are ignored.
 */
using Bang;
using Bang.Systems;
using Bang.Entities;
using Murder.Components;
using Road.Components;
using Murder;
using Murder.Helpers;
using Murder.Utilities;
using System.Collections.Immutable;

namespace Road.Systems;

[Watch(typeof(RandomRotationComponent))]
public class RandomRotateSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        foreach (var e in entities)
        {
            // The null-conditional means an entity without the component matches no case and keeps
            // its facing, as does any unlisted style.
            switch (e.TryGetRandomRotation()?.Style)
            {
                case RotateStyle.FullRotation:
                    // Picks a free angle between 0 and 2π radians rather than a fixed direction.
                    e.SetFacing(Game.Random.NextFloat(MathF.PI * 2));
                    break;
                case RotateStyle.All8:
                    e.SetFacing(DirectionHelper.Random());
                    break;
                case RotateStyle.Only4:
                    e.SetFacing(DirectionHelper.RandomCardinal());
                    break;
                case RotateStyle.Horizontal:
                    // A coin flip chooses between left and right only.
                    e.SetFacing(Game.Random.FlipACoin() ? Direction.Left : Direction.Right);
                    break;
                case RotateStyle.Vertical:
                    e.SetFacing(Game.Random.FlipACoin() ? Direction.Up : Direction.Down);
                    break;
            }
        }
    }

    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
    }

}
