/*
 * A wake-up cutscene that runs on its own timer. With the player frozen and UI hidden, it shows
 * "mask" and "base", swaps base for "wake" after 2 s and wake for "wake-idle" after 7 s more,
 * holds 2 s, and then destroys its entity, about 11 s in total.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Dialogs;
using Murder.Core.Geometry;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;
using System.Collections.Generic;
using Murder.Core.Sounds;

namespace Road.StateMachines.FullCutscenes;

public class WakeUpAtHomeFullCutscene : FullCutsceneStateMachine
{
    public WakeUpAtHomeFullCutscene()
    {
        State(WaitToStart);
    }
    public IEnumerator<Wait> WaitToStart()
    {
        // Needs no StartMessage and goes straight to Start.
        yield return GoTo(Start);
    }
    public IEnumerator<Wait> Start()
    {
        InitializeOnScreen();

        using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        using (var hideUi = new HideUiForCutscene(World))
        {
            Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], FadeType.Out, 0.5f, reverseCoverage: 0.91f);

            // "mask" stays shown throughout and is never hidden in this routine.
            Show("mask");
            Show("base");

            yield return Wait.ForSeconds(2.0f);

            Hide("base");
            Show("wake");

            yield return Wait.ForSeconds(7.0f);

            Hide("wake");
            Show("wake-idle");

            yield return Wait.ForSeconds(2.0f);
        }

        // Destroyed only after the using blocks have released the freeze and UI hiding.
        Entity.Destroy();
        yield break;
    }
}
