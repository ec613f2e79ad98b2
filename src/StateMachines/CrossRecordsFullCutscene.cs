/*
 * Plays a single-frame cutscene after the entity is interacted with. It shows six layered images,
 * including a mask, behind a FadeOut, then waits for NextMessage. It then fades to the solid
 * colour, hides the images and destroys the entity. Freezing and UI hiding are scoped to the image
 * sequence, so they end before the destroy.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Core;
using Road.Messages;
using Road.Services;
using System.Collections.Immutable;

namespace Road.StateMachines;

/// <summary>
/// Play cutscene, fades in and out with mask 
/// </summary>
public class CrossRecordsFullCutscene : FullCutsceneStateMachine
{
    public CrossRecordsFullCutscene()
    {
        State(WaitToStart);
    }

    public IEnumerator<Wait> WaitToStart()
    {
        // Wait until we interact with the machine
        yield return Wait.ForMessage<InteractMessage>();

        yield return GoTo(Start);
    }

    public IEnumerator<Wait> Start()
    {
        InitializeOnScreen();

        using (var freeze = new FreezeForCutscene(World))
        using (var hideUi = new HideUiForCutscene(World))
        {
            Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], FadeType.FadeOut);

            Show("gore");
            Show("gore_front");
            Show("bg");
            Show("window");
            Show("no17");
            Show("mask");

            yield return Wait.ForMessage<NextMessage>();

            Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], FadeType.FadeInToOut, duration: 0.75f);
            // Waits a full second, a quarter second past the 0.75-second fade, before hiding the
            // images.
            yield return Wait.ForSeconds(1f);
            Hide("gore");
            Hide("gore_front");
            Hide("bg");
            Hide("window");
            Hide("no17");
            Hide("mask");
        }

        // Destroying the entity runs the base OnDestroyed, which turns off the cutscene palette
        // and removes the custom draw.
        Entity.Destroy();
    }
}
