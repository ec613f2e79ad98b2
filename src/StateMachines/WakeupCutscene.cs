/*
 * Plays the wake-up scene by the "Bed" target when the save's blackboard asks for a wake-up or a
 * bed nap, and otherwise stops at once. Go places the player at the bed and moves on to DoScene,
 * which runs the wake-up dialog. When napping, DoScene adds a nap dialog with a fade through
 * palette colour 1. Stopping runs OnStopImpl, which finishes the wake-up with music and resets the
 * bed through Skip.
 */
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;
using Bang;

namespace Road.StateMachines;

public class WakeupCutscene : RoutineStateMachine
{
    /// <summary>
    /// False opts this routine out of keeping its state when saving.
    /// </summary>
    protected override bool PersistStateOnSave => false;

    public WakeupCutscene() { }

    protected override IEnumerator<Wait> Go()
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        if (!save.GameplayBlackboard.ShouldWakeUp && !save.GameplayBlackboard.NapOnBed)
        {
            yield return Stop();
        }

        Entity bed = FetchRequiredTarget("Bed", "Go");
        WakeupServices.InitializePlayerPosition(World, bed, BedProperties.Normal);
        yield return GoTo(DoScene);
    }

    public IEnumerator<Wait> DoScene()
    {
        Entity bed = FetchRequiredTarget("Bed", "Go");
        Entity player = World.GetUniqueEntityPlayer();

        RoadSaveData save = SaveServices.GetOrCreateSave();

        using FreezeForCutscene __ = new(World, FreezeForCutsceneFlags.StopPlayer);
        using CinematicBorder _ = new(World);
        // With NapOnBed set but ShouldWakeUp clear, the dialogs and fades are skipped and the
        // player is only turned to match the bed's facing.
        if (save.GameplayBlackboard.ShouldWakeUp)
        {
            yield return TalkOnce("talk");

            if (!save.GameplayBlackboard.NapOnBed)
            {
                yield return Wait.ForSeconds(1f);
            }
            else
            {
                // this means the player is taking a nap on the bed
                // so show a long dialog of hinting that a parallel world is being entered
                yield return TalkOnce("talkNap");
                EffectsServices.FadeIn(World, 2, Road.Core.Palette.Colors[1]);
                yield return Wait.ForSeconds(2.2f);
                // The bed is reset while the screen is faded, before the overlay is drawn.
                Skip();
                yield return Wait.ForSeconds(0.2f);
                MakeSureScreenIsFadeOut(RoadRenderServices.GetRoadRenderContextForCutscene());
                yield return Wait.ForSeconds(2.8f);
            }

            // Lower foreground
            EffectsServices.FadeOut(World, 0.6f, Road.Core.Palette.Colors[1]);

            yield return Wait.ForSeconds(0.5f);
        }

        player.SetFacing(bed.GetFacing());
        Skip();
        // Stopping finishes the wake-up (OnStopImpl), as the early stop in Go does.
        yield return Stop();
    }

    protected void MakeSureScreenIsFadeOut(RenderContext render)
    {
        // Fills the whole camera area, from 0,0 to its width and height, on the UI batch in the
        // same colour as the fade.
        RenderServices.DrawRectangle(render.UiBatch, new Rectangle(0, 0, render.Camera.Width, render.Camera.Height), Road.Core.Palette.Colors[1]);
    }

    protected override void Skip()
    {
        Entity bed = FetchRequiredTarget("Bed", "Skip");
        WakeupServices.Reset(World, bed);
    }

    protected override void OnStopImpl()
    {
        WakeupServices.OnFinished(World, flags: WakeupFlags.StartMusic);
        Skip();
    }
}
