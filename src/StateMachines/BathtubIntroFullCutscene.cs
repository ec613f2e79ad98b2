/*
 * Plays a four-scene intro cutscene driven by StartMessage. The first message starts it, and each
 * later message closes the scene on screen. Every scene opens with a FadeOut of palette colour 1.
 * On the next message it sets the save's NotifySolidFade, runs a FadeInToOut, waits, hides that
 * scene's images and clears the flag. The world freeze and hidden UI are held by using
 * declarations, so they last until the coroutine finishes after the final bath image is hidden.
 */
using Bang.Entities;
using Bang.StateMachines;
using Road.Assets;
using Road.Core;
using Road.Messages;
using Road.Services;

namespace Road.StateMachines;

/// <summary>
/// Plays on start bathtub cutscene on new start
/// </summary>
public class BathtubIntroFullCutscene : FullCutsceneStateMachine
{
    public BathtubIntroFullCutscene()
    {
        State(Start);
    }

    public IEnumerator<Wait> Start()
    {
        // Wait until we interact with the machine
        yield return Wait.ForMessage<StartMessage>();

        InitializeOnScreen();

        using var freeze = new FreezeForCutscene(World);
        using var hideUi = new HideUiForCutscene(World);

        Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], Murder.Components.FadeType.FadeOut);

        Entity.SetFullCutsceneShown(-50);
        Show("kitchen-bg");
        Show("kitchen-table");

        yield return Wait.NextFrame;
        yield return Wait.ForMessage<StartMessage>();

        RoadSoundServices.Music(LibraryServices.GetSoundDatabase().Music.Apartment);

        // The save is fetched once and reused. NotifySolidFade is true only from the start of each
        // FadeInToOut until its wait ends and the images have been swapped.
        var save = SaveServices.GetOrCreateSave();
        save.NotifySolidFade = true;

        Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], Murder.Components.FadeType.FadeInToOut);

        // One second waits out the fade-in so the kitchen images are hidden behind the solid
        // colour.
        yield return Wait.ForSeconds(1f);
        Hide("kitchen-bg");
        Hide("kitchen-table");

        save.NotifySolidFade = false;
        
        Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], Murder.Components.FadeType.FadeOut);

        Entity.SetFullCutsceneShown(-50);
        Show("bath-side-bg");
        Show("bath-side-curtains");
        Show("bath-side-bathtub");

        yield return Wait.NextFrame;
        yield return Wait.ForMessage<StartMessage>();
        
        save.NotifySolidFade = true;
        Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], Murder.Components.FadeType.FadeInToOut);
        
        yield return Wait.ForSeconds(1f);
        Hide("bath-side-bg");
        Hide("bath-side-curtains");
        Hide("bath-side-bathtub");

        save.NotifySolidFade = false;

        Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], Murder.Components.FadeType.FadeOut);
        
        // The card scene passes 0 to SetFullCutsceneShown, where the two earlier scenes pass -50
        // and the last scene passes 18.
        Entity.SetFullCutsceneShown(0);
        Show("card-bg");
        Show("card");
        yield return Wait.NextFrame;
        yield return Wait.ForMessage<StartMessage>();
        save.NotifySolidFade = true;

        Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], Murder.Components.FadeType.FadeInToOut);
        
        // As above, one second waits out the fade-in so the card is hidden behind the solid
        // colour.
        yield return Wait.ForSeconds(1f);
        Hide("card-bg");
        Hide("card");

        save.NotifySolidFade = false;
        
        Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], Murder.Components.FadeType.FadeOut);

        Entity.SetFullCutsceneShown(18);
        Show("bath");

        yield return Wait.NextFrame;
        yield return Wait.ForMessage<StartMessage>();

        save.NotifySolidFade = true;
        // The last transition shortens the fade to 0.75 seconds and waits exactly that long before
        // clearing the flag and hiding the bath.
        Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], Murder.Components.FadeType.FadeInToOut, 0.75f);
        yield return Wait.ForSeconds(0.75f);

        save.NotifySolidFade = false;

        Hide("bath");
    }
}
