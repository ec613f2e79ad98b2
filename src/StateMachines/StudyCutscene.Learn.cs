using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Road.Components;
using Road.Services;

namespace Road.StateMachines;

public partial class StudyCutscene
{
    /// <summary>
    /// Studies through the break: holds the player while the time screen shows, then advances the
    /// slot and waits for the next activity.
    /// </summary>
    public IEnumerator<Wait> Learn()
    {
        yield return Wait.NextFrame;

        using var border = new CinematicBorder(World);
        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);

        while (World.TryGetUniqueAdvanceTimeUiShowing() is not null)
        {
            yield return Wait.NextFrame;
        }

        yield return Wait.ForSeconds(1);

        PlayerServices.AfterSlotAdvance();
        _onRecipeLearned = null;
        yield return GoTo(Idle);
    }
}
