/*
 * When the player uses a dresser, this toggles the saved clothes value and runs a coroutine that
 * plays the dresser's changing sequence. Interact takes the dresser's button-press component off
 * and passes it to the ChangeClothes coroutine, which puts it back as its last step. While the
 * component is off, the dresser cannot be pressed again. A state machine on the dresser is treated
 * as "already changing", so a second Interact during the sequence does nothing.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Road.Components;
using Road.Services;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using System.Collections.Generic;

namespace Road.Interactions;

public readonly struct ChangeClothesInteraction : IInteraction
{
    public void Interact(World world, Entity interactor, Entity interacted)
    {
        if (interacted == null)
        {
            GameLogger.Error("How is the dresser null when changing clothes?");
            return;
        }
        
        // Skip if we are changing clothes now
        if (interacted.HasStateMachine())
        {
            return;
        }
        
        // Remove the interactions while changing clothes
        interacted.RemoveHighlightSprite();
        // Keep the component before removing it, because ChangeClothes needs it to restore the
        // exact same button-press setup at the end.
        var interactOnButtonPress = interacted.GetInteractOnButtonPress();
        interacted.RemoveInteractOnButtonPress();

        // Get or set the clothes in the save
        var save = SaveServices.GetOrCreateSave();
        
        int clothesToChangeTo;
        // Clothes act as a toggle against 0. Example: the current value is 3 and the last value is
        // 0, so the target becomes 0 and the last value becomes 3. On the next use the current
        // value is 0, so the target becomes 3 and the last value becomes 0.
        if (save.GameplayBlackboard.FionaClothes == 0)
        {
            clothesToChangeTo = save.LastClothesBeforeChanging;
        }
        else
        {
            clothesToChangeTo = 0;
        }

        // Save the "last clothes" so that we can resume back
        save.LastClothesBeforeChanging = save.GameplayBlackboard.FionaClothes;
        // The order matters: the remembered value is read into clothesToChangeTo before the line
        // above overwrites it with the current clothes.
        SaveServices.SetGameplayValue("FionaClothes", clothesToChangeTo);

        InteractServices.ExtendInteraction(world, interacted, ChangeClothes(world, interactor, interacted, interactOnButtonPress));
    }

    public static IEnumerator<Wait> ChangeClothes(World world, Entity player, Entity interacted, InteractOnButtonPressComponent interactOnButtonPress)
    {
        // The freeze is disposed when this block ends. It covers walking, opening and the squish,
        // but not the 0.25 second pause, the closing animation or the restore of the interaction.
        using (var freeze = new FreezeForCutscene(world, FreezeForCutsceneFlags.StopPlayer))
        {
            // Walking only happens when the dresser has a "Target" child. Without one, the player
            // changes in place.
            if (interacted.TryFetchChild("Target")?.GetGlobalPosition() is { } result)
            {
                player.SetMoveTo(result);
                while (player.IsMoving())
                {
                    yield return Wait.NextFrame;
                }
                player.SetFacing(interacted.HasFlipSprite() ? Murder.Helpers.Direction.Right : Murder.Helpers.Direction.Left); // Re-assert the face. Only left-right matters to flipsprite
            }

            // Play the opening animation and wait for it to finish
            interacted.PlaySpriteAnimation(new[] { "open", "opened" });
            yield return Wait.ForMessage<AnimationCompleteMessage>(interacted);
            
            // Initialize the player
            PlayerServices.InitializePlayer(world, player, NpcInitializeFlags.None);
            player.SetSquish(Murder.Utilities.EaseKind.BackOut, Game.Now, 0.5f, 0.15f);
            yield return Wait.ForSeconds(0.5f);
        }
        
        yield return Wait.ForSeconds(0.25f);
        
        // Play the closing animation
        interacted.PlaySpriteAnimation(new[] { "close", "idle" });
        yield return Wait.ForMessage<AnimationCompleteMessage>(interacted);
        
        yield return Wait.ForSeconds(0.2f);
        // This reattaches the component saved by Interact. The dresser only becomes usable again
        // after the closing animation and the final 0.2 second wait.
        interacted.SetInteractOnButtonPress(interactOnButtonPress);
        
        yield return Wait.Stop;
    }
}
