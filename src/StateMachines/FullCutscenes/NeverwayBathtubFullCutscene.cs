/*
 * A full-screen bathtub cutscene with a single layer. After a StartMessage it freezes the player,
 * hides the UI and fades, shows "bathtub", and advances its animation after two seconds. It then
 * waits for a NextMessage, fades back over 0.75 s, hides the layer and destroys its entity.
 */
using Bang.Entities;
using Road.Services;
using Murder.Services;
using Murder.Utilities;
using System.Collections.Generic;
using Murder.Components;
using Bang.Components;
using Bang.StateMachines;
using Bang;
using Murder.Diagnostics;
using Road.Assets;
using Road.Core;
using Murder.Assets.Graphics;
using Murder.Core;
using Murder.Assets;
using Murder.Core.Geometry;
using Murder.Core.Dialogs;
using Murder.Attributes;
using Murder.Serialization;
using Murder.Utilities.Attributes;
using Murder.Core.Sounds;
using Murder.Messages;
using Road.Messages;
using Road.Components;

namespace Road.StateMachines.FullCutscenes;

public class NeverwayBathtubFullCutscene : FullCutsceneStateMachine
{
    public NeverwayBathtubFullCutscene()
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

        using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        using (var hideUi = new HideUiForCutscene(World))
        {
            Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], FadeType.Out, 0.5f, reverseCoverage: 0.91f);

            Show("bathtub");

            yield return Wait.ForSeconds(2.0f);
            // Steps the bathtub animation once, two seconds after the layer appears.
            AdvanceAnimation("bathtub");

            // From here the cutscene waits for a NextMessage with no time limit.
            yield return Wait.ForMessage<NextMessage>();

            Entity.SetFadeScreenWithSolidColor(Palette.Colors[1], FadeType.In, 0.75f);

            yield return Wait.ForSeconds(1.0f);

            Hide("bathtub");
        }

        // Runs after both using blocks have released the freeze and UI hiding.
        Entity.Destroy();
        yield break;
    }
}
