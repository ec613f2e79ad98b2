/*
 * Plays a full-screen cutscene of two layers, entering Start as soon as the state machine runs. It
 * fades in, shows the layers, waits for a NextMessage, fades out and then destroys its own entity.
 * WaitToStart holds the same sequence behind a StartMessage.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets.Inventory;
using Road.Core;
using Road.Messages;
using Road.Services;
using System.Collections;
using System.Collections.Generic;

namespace Road.StateMachines;
public class LunaInNeverwayEntranceFullCutscene : FullCutsceneStateMachine
{
    // This is global state - never initialize variables *here*!
    public LunaInNeverwayEntranceFullCutscene()
    {
        State(Start);
    }

    /// <summary>
    /// This will make the cutscene run once. This is useful for making the player trigger the first interaction.
    /// </summary>
    public IEnumerator<Wait> WaitToStart()
    {
        yield return Wait.ForMessage<StartMessage>();
        yield return GoTo(Start);
    }
    public IEnumerator<Wait> Start()
    {
        InitializeOnScreen();

        using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        using (var hideUi = new HideUiForCutscene(World))
        {
            Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], fadeType: Murder.Components.FadeType.In, 0.5f, 0.91f);

            Show("luna_bg");
            Show("luna");

            yield return Wait.ForMessage<NextMessage>();

            Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], fadeType: Murder.Components.FadeType.Out, 0.75f);
            // The one-second wait keeps both layers on screen while the fade-out runs.
            yield return Wait.ForSeconds(1);

            Hide("luna_bg");
            Hide("luna");
        }
        
        // The entity is destroyed only after the using block has released the player freeze and
        // the UI hide.
        Entity.Destroy();
    }
}
