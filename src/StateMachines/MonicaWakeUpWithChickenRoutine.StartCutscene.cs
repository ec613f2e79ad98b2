using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Services;
using Road.Core;
using Road.Services;

namespace Road.StateMachines;

public partial class MonicaWakeUpWithChickenRoutine
{
    /// <summary>
    /// The player opened the door: Monica offers the chicken, then heads to Thomas's garden, with
    /// the chicken if the player accepted it.
    /// </summary>
    protected IEnumerator<Wait> StartCutscene()
    {
        Entity monica = FetchRequiredActor(NpcId.Monica, caller: nameof(StartCutscene));
        using (new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        using (new CinematicBorder(World))
        {
            if (World.TryGetUniqueEntityPlayer() is Entity player)
            {
                monica.TurnFaceTowards(player, 0.25f);
            }

            if (_dialogs.Length > 0)
            {
                yield return Wait.ForRoutine(Talk(_dialogs[0]));
            }
        }

        if (SaveServices.GetOrCreateSave().GameplayBlackboard.AcceptedChickenFromMonica)
        {
            yield return GoTo(GoToThomasWithChicken);
        }
        else
        {
            yield return GoTo(GoToThomas);
        }
    }
}
