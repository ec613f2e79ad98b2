/*
 * Full-screen door view: waits for a start message, shows every image, lets the movement stick
 * tween the view around, then fades out and tears down once the next message has fired.
 */
using System.Numerics;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Utilities;
using Road.Components;
using Road.Core;
using Road.Core.Input;
using Road.Messages;
using Road.Services;

namespace Road.StateMachines;

public partial class MagicDoorFullStateMachine
{
    /// <summary>
    /// Once a StartMessage arrives, shows the door's images full screen; the movement axis nudges
    /// the view around while it shows, and a NextMessage closes it.
    /// </summary>
    public IEnumerator<Wait> Start()
    {
        // Nothing is set up until the StartMessage arrives.
        yield return Wait.ForMessage<StartMessage>();
        InitializeOnScreen();

        // Both the freeze and the hidden UI are disposed when the routine finishes, which gives
        // control and the UI back.
        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        using var hideUi = new HideUiForCutscene(World);

        Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], FadeType.SolidToTransparent, 0.5f, 0.91f);
        Entity.SetFullCutsceneShown(-50);

        foreach (FullCutsceneImageInformation image in _images)
        {
            Show(image.Id);
        }

        // Skips a frame before reading input for the first time.
        yield return Wait.NextFrame;

        while (!_nextMessageFired)
        {
            // A full push on the stick gives an offset of 10 units, e.g. right gives (10, 0).
            Vector2 target = Game.Input.GetAxis(InputAxis.Movement).Value * 10;
            // A tween is only built when the target changes, and it runs for half a second from
            // the previous target to the new one.
            if (target != _offsetAxis)
            {
                _cameraTween = new CutsceneCameraTween
                {
                    CameraStartTime = Game.NowUnscaled,
                    CameraStartPosition = _offsetAxis,
                    CameraDestination = target,
                    CameraDuration = 0.5f
                };
                _offsetAxis = target;
            }

            yield return Wait.NextFrame;
        }

        // Turns the screen solid first, so the images are hidden out of sight.
        Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], FadeType.TransparentToSolid, 0f, 0.91f);
        yield return Wait.ForSeconds(0.1f);

        foreach (FullCutsceneImageInformation image in _images)
        {
            Hide(image.Id);
        }

        End();
        // After End, fades back from solid and waits half a second before the state finishes.
        Entity.SetFadeScreenWithSolidColor(3, Palette.Colors[1], FadeType.SolidToTransparent, 0f, 0.9f);
        yield return Wait.ForSeconds(0.5f);
    }
}
