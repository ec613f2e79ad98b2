/*
 * A full-screen Lancelot cutscene. After a StartMessage it stops the player, hides the UI, starts
 * a 0.5 s screen fade and shows three layers. It holds them until a NextMessage, fades over 0.75
 * s, waits a second, hides the layers and destroys its own entity.
 */
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;
using Murder;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using System.Collections.Generic;

namespace Road.StateMachines.FullCutscenes;

public class DigitalTrainingLancelotFullCutscene : FullCutsceneStateMachine
{
    public DigitalTrainingLancelotFullCutscene()
    {
        State(WaitToStart);
    }
    public IEnumerator<Wait> WaitToStart()
    {
        yield return Wait.ForMessage<StartMessage>();
        yield return GoTo(Start);
    }
    public IEnumerator<Wait> Start()
    {
        InitializeOnScreen();

        // Both using blocks end before Entity.Destroy, so the freeze and UI hiding are released
        // first.
        using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        using (var hideUi = new HideUiForCutscene(World))
        {
            Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], FadeType.Out, 0.5f, reverseCoverage: 0.91f);

            Show("lancelot_bg");
            Show("lancelot_fg");
            Show("lancelot");

            yield return Wait.ForMessage<NextMessage>();
            Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], FadeType.In, 0.75f);

            // The one-second wait outlasts the 0.75 s fade before the layers are hidden.
            yield return Wait.ForSeconds(1.0f);

            Hide("lancelot_bg");
            Hide("lancelot_fg");
            Hide("lancelot");
        }

        Entity.Destroy();
        yield break;
    }
}
