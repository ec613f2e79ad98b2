/*
 * Lets an interactable switch the player's outfit to TargetClothes. On each interaction it sets
 * two sound values according to whether the target is the virtual outfit. When the saved clothes
 * id differs, it also stores the new id, reinitializes the player, starts the Windows child and
 * flashes a brief glitch.
 */
using Bang.StateMachines;
using Murder.Messages;
using Road.Core;
using Road.Core.Dialogs;
using Road.Messages;
using Road.Services;
using Bang;
using Bang.Entities;
using Road.Assets;

namespace Road.StateMachines;

public class DigitalTrainingChangeClothesCutscene : CutsceneStateMachine
{
    public readonly PlayerClothes TargetClothes = PlayerClothes.PlayerHoodieWithBackpack;

    public DigitalTrainingChangeClothesCutscene()
    {
        State(Watch);
    }

    IEnumerator<Wait> Watch()
    {
        while (true)
        {
            yield return Wait.ForMessage<InteractMessage>();
            var id = (int)TargetClothes;
            // These sound values are written on every interaction, even when the outfit already
            // matches.
            if (TargetClothes == PlayerClothes.PlayerVirtual)
            {
                // Make things glitchier.
                SaveServices.SetSoundValue("Unrealism", true);
                SaveServices.SetSoundValue("VirtualClothes", 1);
            }
            else
            {
                SaveServices.SetSoundValue("Unrealism", false);
                SaveServices.SetSoundValue("VirtualClothes", 0);
            }

            // The enum cast to int is compared with the saved id, so repeating the same outfit
            // skips the reinitialize and the glitch.
            if (SaveServices.GetOrCreateSave().GameplayBlackboard.FionaClothes != id)
            {
                SaveServices.SetGameplayValue(nameof(GameplayBlackboard.FionaClothes), id);
                RoadEffectServices.SetGlitch(0.3f);
                var player = World.TryGetUniqueEntityPlayer();
                if (player is not null)
                {
                    PlayerServices.InitializePlayer(World, player);
                }
                
                var windows = Entity.TryFetchChild("Windows");
                if (windows is not null)
                {
                    windows.SendStartMessage();
                }
                // The 0.3 glitch lasts 0.15 seconds before it is cleared.
                yield return Wait.ForSeconds(0.15f);
                RoadEffectServices.SetGlitch(0f);
            }
            yield return Wait.NextFrame;
        }
    }
}
