using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core;
using Murder.Services;
using Murder.Utilities;
using System.Numerics;

namespace Road.Systems;

/// <summary>
/// Moves the camera entity after its CameraFollowComponent: to the fixed target position when it
/// has one, otherwise to its secondary target or the player, and centres the world camera on it.
/// Perfect, Teleport, Locked and Absolute snap at once; the other styles ease towards the target at
/// the component's Speed (4 per second when unset). Cutscenes deactivate it to place the camera.
/// </summary>
[Filter(typeof(CameraFollowComponent))]
public class CameraFollowSystem : IUpdateSystem
{
    public void Update(Context context)
    {
        foreach (Entity e in context.Entities)
        {
            CameraFollowComponent follow = e.GetCameraFollow();
            if (!follow.Enabled)
            {
                continue;
            }

            Vector2? target = follow.TargetPosition is Murder.Core.Geometry.Point point
                ? point.ToVector2()
                : (follow.SecondaryTarget ?? context.World.TryGetUniqueEntityPlayer())?.GetGlobalPositionIfValid();
            if (target is not Vector2 goal)
            {
                continue;
            }

            Vector2 current = e.GetGlobalPositionIfValid() ?? goal;
            bool snap = follow.Style is CameraStyle.Perfect or CameraStyle.Teleport or CameraStyle.Locked or CameraStyle.Absolute;
            float speed = follow.Speed > 0 ? follow.Speed : 4;
            Vector2 next = snap ? goal : Vector2.Lerp(current, goal, Math.Clamp(speed * Game.DeltaTime, 0, 1));

            e.SetGlobalPosition(next);
            if (context.World is MonoWorld world)
            {
                world.Camera.Position = next - new Vector2(world.Camera.Width, world.Camera.Height) / 2f;
            }
        }
    }
}
