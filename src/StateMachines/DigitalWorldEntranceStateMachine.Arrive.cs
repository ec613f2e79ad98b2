using Bang.StateMachines;
using Road.Components;
using Road.Services;

namespace Road.StateMachines;

public partial class DigitalWorldEntranceStateMachine
{
    /// <summary>
    /// The arrival: the player is still invisible (OnStart hides them, Part2 shows them) while the
    /// sword's first lines play; then the sequence moves on to Part2.
    /// </summary>
    public IEnumerator<Wait> Arrive()
    {
        using (new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        using (new CinematicBorder(World))
        {
            yield return Wait.ForSeconds(1f);
            yield return Wait.ForRoutine(Talk(_firstPartSwordInteraction));
            yield return Wait.ForSeconds(0.5f);
        }

        yield return GoTo(Part2);
    }
}
