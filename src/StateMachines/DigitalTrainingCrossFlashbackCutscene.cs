/*
 * Trigger-area cutscene that starts once the player has stayed inside this entity for more than
 * two seconds without leaving. The camera then locks onto the "camera" anchor and zooms in, and
 * the player turns toward the entity. The "Sprite" child fades out and the enter/exit component is
 * removed. Finally the zoom returns to 1 and the camera follows the player again.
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

public class DigitalTrainingCrossFlashbackCutscene : CutsceneStateMachine
{
    public DigitalTrainingCrossFlashbackCutscene()
    {
        State(WaitToStart);
    }

    IEnumerator<Wait> WaitToStart()
    {
        // -1 means the player is not currently inside; leaving resets it, so the two seconds must
        // be continuous. For example, entering at Now = 10 breaks the loop on the first frame
        // where Now exceeds 12.
        float playerEnteredAt = -1;
        while (true)
        {
            if (Entity.HasPlayerInside())
            {
                if (playerEnteredAt == -1)
                {
                    playerEnteredAt = Game.Now;
                }
                if (Game.Now > playerEnteredAt + 2f)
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
        // Freeze and border are declared with using, so they hold until StartCutscene returns.
        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        using var border = new CinematicBorder(World);

        var player = World.GetUniqueEntityPlayer();
        var camera = World.GetUniqueEntityCameraFollow();

        camera.SetCameraFollow(FetchRequiredAnchor("camera").ToPoint());
        // Zooms from 1 to 1.1. The 5 passed here equals the 1 + 4 seconds waited before the fade
        // starts.
        RoadEffectServices.StartZoom(World, 1f, 1.1f, 5, false);

        yield return Wait.ForSeconds(1);

        // Vector from player to this entity, turned into a facing so the player looks at it.
        var dir = Entity.GetPosition().ToVector2() - player.GetPosition().ToVector2();
        player.SetFacing( DirectionHelper.FromVector(dir) );

        yield return Wait.ForSeconds(4f);

        var spr = FetchRequiredChild("Sprite");
        EntityServices.PlaySpriteAnimation(spr, "fade_out", "hidden");
        // Runs right after starting the fade, before the final zoom-out and the release of the
        // camera.
        Entity.RemoveOnEnterOnExit();
        yield return Wait.ForSeconds(1);
        RoadEffectServices.StartZoom(World, 1.1f, 1f, 0.75f, false);
        camera.SetCameraFollow(true);
    }
}
