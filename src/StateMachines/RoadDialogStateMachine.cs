/*
 * Starts every dialog with BeforeTalk, which records a talk journey entry and then runs the dialog
 * under cinematic borders, a player freeze and a talk context for the situation's character.
 */
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Data;
using Murder.StateMachines;
using Road.Components;
using Road.Core;
using Road.Services;

namespace Road.StateMachines;

public class RoadDialogStateMachine : DialogStateMachine
{
    public RoadDialogStateMachine(bool destroyAfterDone = true) : base(destroyAfterDone)
    {
        State(BeforeTalk);
    }
    public RoadDialogStateMachine()
    {
        State(BeforeTalk);
    }
    public IEnumerator<Wait> BeforeTalk()
    {
        // These using declarations stay alive until the Talk routine ends, then dispose in reverse
        // order: tracker, freeze, borders.
        using var _ = new CinematicBorder(World);
        using var __ = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);

        var situation = Entity.GetSituation();
        using var ___ = new TalkContextTracker(situation.Character);

        SaveServices.RecordJourney(ThirdParty.JourneyKind.Talk, situation.Situation ?? "none");
        
        yield return Wait.ForRoutine(Talk());
    }
}
