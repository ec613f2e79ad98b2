/*
 * At startup, if no entity has both a camera-follow and a position component, one is created that
 * tracks the player, so a camera entity always exists.
 */
using Murder;
using Murder.Components;
using Bang.Components;
using Bang.Contexts;
using Bang.Systems;

namespace Road.Systems;

[Filter(default(ContextAccessorKind), typeof(CameraFollowComponent), typeof(PositionComponent))]
public class CameraInitializerSystem : IStartupSystem
{
    public void Start(Context context)
    {
        if (!context.HasAnyEntity)
        {
            context.World.AddEntity([new CameraFollowComponent(trackPlayer: true), new PositionComponent()]);
        }
    }
}
