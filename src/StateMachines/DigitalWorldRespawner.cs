/*
 * Runs a repeating respawn cutscene: on each StartMessage the player vanishes, entities with
 * KillOnDeathComponent play their death animation, the player is reset at the "reset" anchor, and
 * health and stamina are refilled. Watch is the only state. It looks up the child, targets,
 * anchor, player and save once, then loops forever so the sequence replays on every new
 * StartMessage. If the player still has the first dialogue, a sword appears and the camera follows
 * it during that talk. CreateSwordDisappearing then swaps the sword for a prefab effect.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core.Ui;
using Road.Messages;
using Road.Services;
using System;
using System.Collections.Generic;
using System.Numerics;

namespace Road.StateMachines;

public class DigitalWorldRespawner : CutsceneStateMachine
{
    /// <summary>
    /// Prefab that CreateSwordDisappearing spawns at the sword's position; it removes itself once
    /// its "disappear" animation completes.
    /// </summary>
    [Serialize, GameAssetId<PrefabAsset>]
    readonly Guid _swordFxPrefab = Guid.Empty;

    public DigitalWorldRespawner() : base()
    {
        State(Watch);
    }

    public IEnumerator<Wait> Watch()
    {
        Entity computer = FetchRequiredChild("computer");
        Entity spawner = FetchRequiredTarget("spawner");
        Entity player = World.GetUniqueEntityPlayer();
        Vector2 respawnPosition = FetchRequiredAnchor("reset");
        RoadSaveData save = SaveServices.GetOrCreateSave();
        while (true)
        {
            yield return Wait.ForMessage<StartMessage>();
            // Declared inside the loop body, so the freeze is disposed at the end of each pass,
            // after health and stamina are restored, and the player stays stopped through the
            // whole sequence.
            using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);

            player.SetDisableDropShadow();
            player.PlayAnimationOverload("disappear", AnimationOverloadProperties.IgnoreProgress | AnimationOverloadProperties.OverridePrevious);
            yield return Wait.ForMessage<Murder.Messages.AnimationCompleteMessage>(player, 1);

            // The collection is kept for the destroy loop near the end of the pass. Until then
            // each entity only plays its death animation, with its state machine and corpse
            // removed.
            var enemies = World.GetEntitiesWith(typeof(KillOnDeathComponent));
            foreach (var e in enemies)
            {
                e.PlayAnimationOverload("death", AnimationOverloadProperties.IgnoreProgress | AnimationOverloadProperties.OverridePrevious);
                e.RemoveHasCorpse();
                e.RemoveStateMachine();
                e.SetDestroyOnAnimationComplete(Murder.Components.DestroyOnAnimationCompleteFlags.RemoveComponent);
            }

            computer.SendStartMessage();
            SaveServices.SetSoundValue("Unrealism", true);
            SaveServices.SetSoundValue("VirtualClothes", 1);
            SaveServices.SetSoundValue("MusicArrangement", 4);

            // The tracker may be absent, so the reset is sent only when one exists.
            var respawnerTracker = World.TryGetUniqueEntityAllEnemiesRespawnerTracker();
            respawnerTracker?.SendResetMessage();
                        
            PlayerServices.InitializePlayer(World, player, NpcInitializeFlags.ForceReset);
            player.SetGlobalPosition(respawnPosition);
            player.PlayAnimationOverload("appear", AnimationOverloadProperties.IgnoreProgress | AnimationOverloadProperties.OverridePrevious);
            player.SetFacing(Murder.Helpers.Direction.Up);

            yield return Wait.NextFrame;
            yield return Wait.ForMessage<Murder.Messages.AnimationCompleteMessage>(player, 2);

            Entity sword = FetchRequiredTarget("sword");
            // The sword scene runs only while the player has the first dialogue. The border is
            // disposed when this block ends.
            if (World.HasDialogue(player, _dialogs[0]))
            {
                using var border = new CinematicBorder(World);
                Entity camera = World.GetUniqueEntityCameraFollow();
                var previous = camera.GetCameraFollow();
                yield return Wait.ForSeconds(1);
                sword.Activate();
                sword.PlaySpriteAnimationOnce("appear");
                sword.SetGlobalPosition(FetchRequiredAnchor("sword"));
                camera.SetCameraFollow(true, sword);

                yield return Wait.ForSeconds(1.5f);
                yield return Wait.ForRoutine(Talk(_dialogs[0]));
                CreateSwordDisappearing(sword);

                // Puts the camera back on the follow target it had before it was pointed at the
                // sword.
                camera.SetCameraFollow(previous);

            }

            spawner.SendOnDeathMessage();

            foreach (var e in enemies)
            {
                e.Destroy();
            }
            // Refills health and stamina to their modified maxima as the last step, after the
            // reset and enemy cleanup, with no stamina alert.
            save.SetPlayerHealth(World, save.MaxHealthWithModifier);           
            save.SetStamina(World, (float)save.MaxStaminaWithModifiers, StaminaAlertStyle.NoAlert);
        }
    }

    /// <summary>
    /// Deactivates the sword instead of destroying it, so the same target can be activated again on
    /// a later pass.
    /// </summary>
    void CreateSwordDisappearing(Entity sword)
    {
        sword.Deactivate();
        var fx = World.Create(_swordFxPrefab);
        fx.SetPosition(sword.GetPosition());
        fx.PlaySpriteAnimationOnce("disappear");
        fx.SetDestroyOnAnimationComplete(Murder.Components.DestroyOnAnimationCompleteFlags.RemoveEntity);
    }
}
