/*
 * Plays a timed cutscene after interaction. Four images appear together, the fx layer is removed
 * after about three seconds, and the rest hold for six more. A one-second fade then runs before
 * the entity is destroyed. Freezing and UI hiding end as the using blocks close, just before
 * Entity.Destroy.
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
using Road.Services;
using System.Collections.Immutable;

namespace Road.StateMachines;

/// <summary>
/// Cutscene that plays when opening Hunter's bugging config 
/// </summary>
public class HunterOpenCocoonCutscene : FullCutsceneStateMachine
{
    public HunterOpenCocoonCutscene()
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
            Show("fx");
            Show("bg");
            Show("hunter");
            Show("bug");

            // Counting from the start, fx goes at 3.01 seconds, the fade starts at 9.01 and the
            // entity is destroyed at 10.01.
            yield return Wait.ForSeconds(3.01f);
            Hide("fx");

            yield return Wait.ForSeconds(6);

            Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], FadeType.FadeInToOut, duration: 1f);

            yield return Wait.ForSeconds(1);
        }

        Entity.Destroy();
    }
}
