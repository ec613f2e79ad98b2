/*
 * Runs a one-shot camera pan once an interact message arrives. The player is hidden and the camera
 * snaps to its follow target, then it is moved by hand from there to this entity's "end" anchor
 * over Duration seconds. It then waits for a button press before handing the camera back and
 * showing the player again.
 */
using Murder.Utilities;
using Murder;
using Bang.StateMachines;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Services;
using Road.Components;
using Road.Systems;
using Murder.Components;
using Bang.Systems;
using Bang.Contexts;
using Bang.Components;
using Road.StateMachines;
using Bang.Entities;
using System.Numerics;
using Murder.Utilities.Attributes;
using System.Collections.Immutable;
using Bang.Interactions;
using Murder.Messages;
using Murder.Messages.Physics;
using Murder.Core.Physics;
using Murder.Diagnostics;
using Murder.Assets;
using Road.Messages;
using Murder.Core.Sounds;
using static System.Text.Encoding;
using Murder.Attributes;
using Bang;
using Road.Services;

namespace Road.StateMachines;


public class PanShotStateMachine : StateMachine
{
    public readonly float Duration = 5.0f;
    public PanShotStateMachine() : base()
    {
        State(WaitToStart);
    }

    public IEnumerator<Wait> WaitToStart()
    {
        // Wait to be called by something, like a trigger
        yield return Wait.ForMessage<InteractMessage>();

        // Getting player
        Entity player = World.GetUniqueEntityPlayer();
        // getting camera
        Entity camera = World.GetUniqueEntityCameraFollow();

        // Hide player
        player.SetAlpha(0);

        // Teleport style snaps the camera to its follow target, which gives the pan a known start
        // point.
        camera.SetCameraFollow(true, CameraStyle.Teleport);

        yield return Wait.ForSeconds(1);

        // Follow is turned off before the camera's position is set by hand below.
        camera.SetCameraFollow(false);

        Vector2 startPosition = camera.GetPosition().ToVector2();
        Vector2 target = CinematicServices.GetAnchorPosition(Entity, "end");

        // Uses Game.Now, the scaled clock. E.g. with Duration 5, 2.5 s in the eased progress is
        // 0.5 and the camera is halfway.
        float startedAt = Game.Now;

        while (startedAt + Duration > Game.Now)
        {
            float time = Calculator.ClampTime(Game.Now - startedAt, Duration);
            Vector2 position = Calculator.Lerp(startPosition, target, Ease.CubeInOut(time));
            camera.SetPosition(position);

            yield return Wait.NextFrame;
        }



        // Checks once per frame until that input is pressed, and consumes the press.
        while (!Game.Input.PressedAndConsume(105))
            yield return Wait.NextFrame;

        camera.SetCameraFollow(true);
        yield return Wait.ForSeconds(1);

        player.SetAlpha(1);
    }
}
