/*
 * Runs the sword pickup at wake-up. The sword lies on the floor until the player walks into the
 * inside door trigger or presses input 11 while no freeze entity exists. Equip then plays the
 * pickup animation, equips the sword in the save, may run the entity's situation dialogue under a
 * cutscene freeze, and moves to Idle. OnMessage drives the other transitions: an interact marks a
 * manual pickup and goes to Equip, a NextMessage goes to Equip without that mark, and a
 * ResetMessage clears the situation and restarts WaitToPickUp.
 */
using System.Collections.Generic;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Components;
using Murder.Services;
using Murder.Utilities;
using Road.Services;
using Murder.Attributes;
using static Murder.Services.EntityServices;
using Road.Messages;
using Murder.Serialization;
using Road.Core.Inventory;
using Road.Assets;
using Bang.Contexts;
using Murder.Messages;

namespace Road.StateMachines;

public class EquipSwordOnWakeupCutscene : CutsceneStateMachine
{
    /// <summary>
    /// Set only by an InteractMessage and cleared on each entry to WaitToPickUp. It gates the
    /// wake-up bark in Equip.
    /// </summary>
    private bool _playerPickedUp = false;

    public EquipSwordOnWakeupCutscene()
    {
        State(WaitToPickUp);
    }

    protected IEnumerator<Wait> WaitToPickUp()
    {
        _playerPickedUp = false;
        // Picks one of the two floor animations at random.
        EntityServices.PlaySpriteAnimation(Entity, RandomExtensions.FlipACoin(Murder.Game.Random) ? "floor" : "floor_alt");
        // The waiting sprite draws on batch 1, and Equip puts it back on batch 0.
        Entity.SetCustomTargetSpriteBatch(1);
        Entity.RemoveAlpha();
        Entity.RemoveDisableInteractOnButtonPress();
        Entity.RemoveWasInteracted();
        // The returned save is discarded, so this call only makes sure a save exists before the
        // loop.
        SaveServices.GetOrCreateSave();

        // The loop ends when the player is inside this trigger, or when input 11 is pressed and
        // TryGetUniqueEntityFreezeWorld returns null.
        var insideDoorTrigger = FetchRequiredTarget("inside", nameof(WaitToPickUp));
        do
        {
            yield return Wait.NextFrame;
        }
        // If you enter the north/inside door, or you skip the cutscene, equip
        while (!insideDoorTrigger.HasPlayerInside() && !(Murder.Game.Input.Pressed(11) && World.TryGetUniqueEntityFreezeWorld() == null));
        yield return GoTo(Equip);
    }

    protected IEnumerator<Wait> Equip()
    {
        Entity.SetCustomTargetSpriteBatch(0);
        Entity.PlaySpriteAnimationOnce("floor-pickup");
        // The entity is destroyed, and its situation removed, once "floor-pickup" finishes.
        Entity.SetDestroyOnAnimationComplete(DestroyOnAnimationCompleteFlags.Destroy | DestroyOnAnimationCompleteFlags.RemoveSituation);
        Entity.SetDisableInteractOnButtonPress();
        Entity.SetWasInteracted();
        
        var save = SaveServices.GetOrCreateSave();

        var library = LibraryServices.GetRoadLibrary();
        save.EquipItem(World, EquipmentSlot.Sword, library.Sword);

        bool didTalkWithDaxter = false;
        if (Entity.TryGetSituation() is SituationComponent sit)
        {
            if (DialogueServices.HasDialogue(World, Entity, sit))
            {
                // Both using declarations live until the end of this block, so the freeze and the
                // cinematic border stay in place through the wait and the whole Talk routine.
                using var _ = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
                using CinematicBorder cinematicBorder = new(World, true);
                EntityServices.TurnFaceTowards(World.GetUniqueEntityPlayer(), Entity, 0.25F);
                
                // Holds for two seconds after the player turns, before the dialogue starts.
                yield return Wait.ForSeconds(2);

                yield return Wait.ForRoutine(Talk(sit));
            }
        }
        // The bark needs both a manual pickup through an interact and the IsFangHere flag on the
        // gameplay blackboard.
        if (!didTalkWithDaxter && save.GameplayBlackboard.IsFangHere && _playerPickedUp)
        {
            Road.Services.PlayerServices.BarkOnWakeUp(save, World);
        }

        yield return GoTo(Idle);
    }

    protected IEnumerator<Wait> Idle()
    {
        // Idle removes the situation and then yields forever, keeping the machine alive without
        // doing anything more.
        Entity.RemoveSituation();
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        switch (message)
        {
            case InteractMessage:
                _playerPickedUp = true;
                SwitchState(Equip);
                break;
            case NextMessage:
                SwitchState(Equip);
                break;
            case ResetMessage:
                Entity.RemoveSituation();
                SwitchState(WaitToPickUp);
                break;
        }
    }
}
