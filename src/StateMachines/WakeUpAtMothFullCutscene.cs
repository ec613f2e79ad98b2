/*
 * Plays a wake-up scene: it stops all sounds, freezes the player, hides the UI and shows "bg",
 * then adds "eyes" after 5 seconds. It fades out and hides both 3.5 seconds later, and after 2
 * more seconds, 10.5 in all, switches to the Neverway death world.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Attributes;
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

/// <summary>
/// The attribute keeps this cutscene entity from being persisted when the game saves.
/// </summary>
[DoNotPersistEntityOnSave]
public class WakeUpAtMothFullCutscene : FullCutsceneStateMachine
{
    // This is global state - never initialize variables *here*!
    public WakeUpAtMothFullCutscene()
    {
        State(Start);
    }


    public IEnumerator<Wait> Start()
    {
        InitializeOnScreen();

        SoundServices.StopAll();
        
        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        using var hideUi = new HideUiForCutscene(World);

        EffectsServices.FadeOut(World, 0.5f, Palette.Colors[1]);

        Show("bg");

        yield return Wait.ForSeconds(5f);
        Show("eyes");

        yield return Wait.ForSeconds(3.5f);
        
        Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], fadeType: Murder.Components.FadeType.Out, 0, 0.91f);
        
        Hide("bg");
        Hide("eyes");

        yield return Wait.ForSeconds(2f);

        LevelServices.SwitchScene(LibraryServices.GetRoadLibrary().NeverwayDeathWorld);
    }
}
