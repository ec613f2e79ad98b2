/*
 * Shows a full-screen card when a StartMessage arrives and hides it after a second one. The player
 * is frozen and the UI hidden while the card is up.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Attributes;
using Murder.Components;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;
using System.Numerics;

namespace Road.StateMachines;

public class GoToIslandFullCutscene : FullCutsceneStateMachine
{
    public GoToIslandFullCutscene()
    {
        State(Start);
    }

    public IEnumerator<Wait> Start()
    {
        yield return Wait.ForMessage<StartMessage>();
        
        InitializeOnScreen();

        using var freeze = new FreezeForCutscene(World, flags: FreezeForCutsceneFlags.StopPlayer);
        using var hideUi = new HideUiForCutscene(World);
        
        // Fades in from a solid color so the card appears over the dimmed scene.
        Entity!.SetFadeScreenWithSolidColor(Palette.Colors[1], FadeType.FadeOut, 0.5f, 0.91f);
        
        Entity.SetFullCutsceneShown(0);
        
        Show("card-bg");
        Show("card");

        yield return Wait.NextFrame;

        // The second start message ends the card: the screen fades out and both sprites are
        // hidden.
        yield return Wait.ForMessage<StartMessage>();

        Entity!.SetFadeScreenWithSolidColor(Palette.Colors[1], FadeType.FadeIn);

        yield return Wait.ForSeconds(0.5f);
        
        Hide("card-bg");
        Hide("card");
    }
}
