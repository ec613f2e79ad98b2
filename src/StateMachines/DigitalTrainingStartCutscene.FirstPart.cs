using Bang.Entities;
using Bang.StateMachines;
using Murder.Messages;
using Road.Components;
using Road.Services;

namespace Road.StateMachines;

public partial class DigitalTrainingStartCutscene
{
    /// <summary>
    /// The opening of the training: once the player reaches "trigger1", the scene holds the player
    /// and plays the opening lines (the dialogues before the fourth one, the one SecondPart uses).
    /// </summary>
    IEnumerator<Wait> FirstPart()
    {
        Entity trigger = FetchRequiredTarget("trigger1", nameof(FirstPart));
        yield return Wait.ForMessage<InteractMessage>(trigger);

        using (var _ = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        using (var border = new CinematicBorder(World))
        {
            for (int i = 0; i < _dialogs.Length && i < 4; i++)
            {
                yield return Wait.ForRoutine(Talk(_dialogs[i]));
            }
        }

        yield return GoTo(SecondPart);
    }
}
