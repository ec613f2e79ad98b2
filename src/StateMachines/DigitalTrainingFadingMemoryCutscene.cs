/*
 * Same trigger-area cutscene as the cross flashback, except the time the player must stay inside
 * comes from WaitForSeconds, 4 by default. After that time the camera locks onto the "camera"
 * anchor and zooms in, the player faces this entity, the "Sprite" child fades out and the
 * enter/exit component is removed. The camera then zooms back and follows the player.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Services;
using System.Collections.Generic;
using Murder.Messages;
using Murder.Serialization;
using System.Collections.Immutable;
using Bang;
using Murder.Components.Graphics;
using Murder.Assets.Graphics;
using Murder.Helpers;
using Road.Core;
using Road.Interactions;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Assets;
using Murder.Utilities;
using Road.Core.Graphics;
using Road.Services;
using Murder.Core.Dialogs;
using System.Reflection.Metadata.Ecma335;
using Murder.Core;

namespace Road.StateMachines;

public class DigitalTrainingFadingMemoryCutscene : CutsceneStateMachine
{
    /// <summary>
    /// Seconds the player must remain inside without leaving. The comparison is strict: with 4 and
    /// entry at Now = 10, the loop breaks on the first frame after 14.
    /// </summary>
    public readonly float WaitForSeconds = 4;

    public DigitalTrainingFadingMemoryCutscene()
    {
        State(WaitToStart);
    }

    IEnumerator<Wait> WaitToStart()
    {
        // -1 marks that the player is not inside; leaving the area resets it, so the timer
        // restarts on re-entry.
        float playerEnteredAt = -1;
        while (true)
        {
            if (Entity.HasPlayerInside())
            {
                if (playerEnteredAt == -1)
                {
                    playerEnteredAt = Game.Now;
                }
                if (Game.Now > playerEnteredAt + WaitForSeconds)
                {
                    break;
                }
            }
            else
            {
                playerEnteredAt = -1;
            }
            yield return Wait.NextFrame;
        }

        yield return GoTo(StartCutscene);
    }

    IEnumerator<Wait> StartCutscene()
    {
        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        using var border = new CinematicBorder(World);

        var player = World.GetUniqueEntityPlayer();
        var camera = World.GetUniqueEntityCameraFollow();

        camera.SetCameraFollow(FetchRequiredAnchor("camera").ToPoint());
        // Zooms from 1 to 1.1. The 5 equals the 1 + 4 seconds waited before the fade, independent
        // of WaitForSeconds.
        RoadEffectServices.StartZoom(World, 1f, 1.1f, 5, false);

        yield return Wait.ForSeconds(1);

        // Vector from the player to this entity, converted to a facing.
        var dir = Entity.GetPosition().ToVector2() - player.GetPosition().ToVector2();
        player.SetFacing( DirectionHelper.FromVector(dir) );

        yield return Wait.ForSeconds(4f);

        var spr = FetchRequiredChild("Sprite");
        EntityServices.PlaySpriteAnimation(spr, "fade_out", "hidden");
        // Removed after the fade starts; the zoom back to 1 over 0.75 and the camera release
        // follow one second later.
        Entity.RemoveOnEnterOnExit();
        yield return Wait.ForSeconds(1);
        RoadEffectServices.StartZoom(World, 1.1f, 1f, 0.75f, false);
        camera.SetCameraFollow(true);
    }
}
