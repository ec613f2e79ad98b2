using Bang.Entities;
using Bang.StateMachines;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Messages;
using Road.Core;
using Road.Services;

namespace Road.StateMachines;

public partial class DigitalTrainingMonicaSoulbond
{
    /// <summary>
    /// Waits for the player to talk to Monica; after her first lines she keeps the follow-up
    /// dialogue and the scene waits for the water.
    /// </summary>
    private IEnumerator<Wait> InteractFirst()
    {
        Entity? monica = NpcServices.FindEntityWithNpcId(World, NpcId.Monica);
        if (monica is null)
        {
            GameLogger.Error("Unable target for monica soulbond.");
            yield break;
        }

        Entity target = NpcServices.InteractionTarget(monica);
        yield return Wait.ForMessage<InteractMessage>(target);

        using (new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        using (new CinematicBorder(World))
        {
            yield return Wait.ForRoutine(Talk(_dialogs[0]));
        }

        target.SetOverrideSituation(SituationOrigin.Cutscene, FollowUpMonicaDialogue);
        yield return GoTo(WaitUntilWater);
    }
}
