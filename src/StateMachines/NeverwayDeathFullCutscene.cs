/*
 * Drives a death cutscene that advances one step per StartMessage. The first message starts it,
 * the second swaps "die" for "die_loop", the third fades out and hides the loop, and the fourth
 * ends the routine. The player freeze and UI hide are both declared with using var and last until
 * that end.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Components;
using Road.Core;
using Road.Messages;
using Road.Services;
using Murder.Utilities;
using Murder.Diagnostics;
using Murder.Services;

using Murder.Assets.Graphics;
using Murder.Assets;

namespace Road.StateMachines;
public class NeverwayDeathFullCutscene : FullCutsceneStateMachine
{
    // This is global state - never initialize variables *here*!
    public NeverwayDeathFullCutscene()
    {
        State(Start);
    }

    /// <summary>
    /// This will make the cutscene run once. This is useful for making the player trigger the first interaction.
    /// </summary>
    public IEnumerator<Wait> Start()
    {
        yield return Wait.ForMessage<StartMessage>();

        InitializeOnScreen();

        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        using var hideUi = new HideUiForCutscene(World);

        // The UI zoom starts only when a road render context is present.
        if (RoadRenderServices.TryGetRoadRenderContext() != null)
        {
            RoadEffectServices.StartUiZoom(World, 1.1f, 1, 4, false);
        }

        Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], fadeType: Murder.Components.FadeType.In, 0.5f, 0.91f);

        Entity.SetFullCutsceneShown(0);
        
        Show("die");
        // A frame passes before each wait, so waiting begins on a later frame than the step that
        // just ran.
        yield return Wait.NextFrame;
        yield return Wait.ForMessage<StartMessage>();
        Hide("die");
  
        Show("die_loop");
        yield return Wait.NextFrame;

        yield return Wait.ForMessage<StartMessage>();

        Entity.SetFadeScreenWithSolidColor(3, Palette.Colors[1], fadeType: Murder.Components.FadeType.Out, 0, 0);
        
        Hide("die_loop");
        yield return Wait.NextFrame;
        yield return Wait.ForMessage<StartMessage>();
    }
}
