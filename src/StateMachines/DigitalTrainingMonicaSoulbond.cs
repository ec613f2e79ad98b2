/*
 * Plays a scripted scene that starts when the player interacts with the "Water" child of the
 * "tile" target. The player walks to the water, talks with Monica and watches a plant grow. Monica
 * and every Monica prop are then removed, and the Sword NPC is rebuilt from its saved profile and
 * fades in through a glitch before disappearing. Everything runs in one coroutine that yields Wait
 * values. The cutscene freeze and cinematic border are disposed when their using blocks end, so
 * the door close, glitch reset and final cutscene start happen after the player is released.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;
using Road.Systems.Ui;
using System.Numerics;

namespace Road.StateMachines;

public partial class DigitalTrainingMonicaSoulbond : CutsceneStateMachine
{
    /// <summary>
    /// Run against the water entity once the player reaches the water anchor; it is called with a
    /// null-conditional, so leaving it unset skips that step.
    /// </summary>
    public readonly IInteractiveComponent WaterInteraction = default!;

    public readonly SituationComponent FollowUpMonicaDialogue = new SituationComponent();

    public DigitalTrainingMonicaSoulbond() : base()
    {
        State(InteractFirst);
    }
    
    /// <summary>
    /// Every actor is looked up before anything changes, so one missing entity logs an error and
    /// ends the routine before the water is activated, and the scene never starts.
    /// </summary>
    private IEnumerator<Wait> WaitUntilWater()
    {
        Entity tile = FetchRequiredTarget("tile");
        Entity? water = tile.TryFetchChild("Water");
        Entity? fang = NpcServices.FindEntityWithNpcId(World, NpcId.Sword);
        Entity? monica = NpcServices.FindEntityWithNpcId(World, NpcId.Monica);
        Entity? player = World.TryGetUniqueEntityPlayer();

        // Safeguard
        if (water == null || fang == null || monica == null || player == null)
        {
            GameLogger.Error("Unable target for monica soulbond.");
            yield break;
        }

        water.Activate();
        // The water is activated only after the checks pass, and its InteractMessage is what
        // starts the scene.
        yield return Wait.ForMessage<Murder.Messages.InteractMessage>(water);

        Entity computer = FetchRequiredChild("Windows");
        Entity camera = World.GetUniqueEntityCameraFollow();

        // The freeze stops the player until this block ends, including when the routine ends early
        // inside it.
        using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        {
            camera.SetIdTarget(monica.EntityId);
            camera.SetCameraFollow(true, CameraStyle.TowardsTarget);
            
            player.SetMoveTo(FetchRequiredAnchor("water"));
            // Polls every frame so the facing change and the water interaction happen only after
            // the player has arrived at the anchor.
            while (player.IsMoving())
            {
                yield return Wait.NextFrame;
            }
            
            // Looks at water
            player.SetFacing(Direction.Left);

            yield return Wait.ForSeconds(0.25f);

            WaterInteraction?.Interact(World, player, water);

            using (var border = new CinematicBorder(World))
            {
                yield return Wait.ForSeconds(1.5f);
                
                monica.PlayAnimationOverload(["knee_up_se", "idle_e"], AnimationOverloadProperties.IgnoreProgress);

                yield return Wait.ForSeconds(2f);
                
                yield return Wait.ForSeconds(0.5f);


                Vector2 p1 = player.GetGlobalPosition();
                // Turns the player toward Monica from the vector between them; if Monica stands to
                // the player's right, the vector points right and the player faces right.
                Direction direction = DirectionHelper.FromVector(monica.GetGlobalPosition() - p1);
                player.SetFacing(direction);
                yield return Wait.ForRoutine(Talk(_dialogs[1]));
                
                // The zoom values are undone later by the call that passes the same values in
                // reverse order.
                RoadEffectServices.StartZoom(World, 1f, 1.15f, 4f);

                yield return Wait.ForSeconds(1.5f);
                
                monica.PlayAnimationOverload(["knee_down_se", "knee_se"], AnimationOverloadProperties.IgnoreProgress);
                
                yield return Wait.ForSeconds(2f);

                // The plant is optional, so each call on it is null-conditional.
                Entity? plant = tile.TryFetchChild("Plant");
                plant?.PlaySpriteAnimation("ready");
                plant?.SendAnimationEventMessage("grow");

                monica.PlayAnimationOverload(["knee_up_se", "idle_s"], AnimationOverloadProperties.IgnoreProgress);

                yield return Wait.ForSeconds(2.5f);
                monica.PlayAnimationOverload("idle_e", AnimationOverloadProperties.IgnoreProgress);
                
                yield return Wait.ForRoutine(Talk(_dialogs[2]));
                RoadSoundServices.Music(null, -1, 0);
                monica.Deactivate();
                computer.SendStartMessage();
                SoundServices.Play(LibraryServices.GetSoundDatabase().Digital.Unload, 0);
                
                if (plant != null)
                {
                    // Stops the sound tied to the plant's "ready" event, if it has one, once
                    // Monica is gone.
                    if (plant.TryGetSoundForEvent("ready") is Murder.Core.Sounds.SoundEventId je)
                        SoundServices.Stop(je);
                }

                // Deactivates every entity carrying MonicaPropComponent, not only those under this
                // cutscene's targets.
                var monicaProps = World.GetEntitiesWith(typeof(MonicaPropComponent));
                foreach (Entity dmg in monicaProps)
                {
                    dmg.Deactivate();
                }

                Entity post_glitch = FetchRequiredTarget("post_glitch");
                post_glitch.Activate();
                post_glitch.PlaySpriteAnimation("fade_in", "idle");

                FetchRequiredTarget("ground").SendInteractMessage();

                
                var saveData = SaveServices.GetOrCreateSave();
                NpcProfileAsset? fangProfile = saveData.GetProfile(NpcId.Sword);

                // Without a Sword profile in the save, the routine ends here. The using blocks
                // still dispose the border and freeze, but the door, glitch reset and final
                // cutscene steps are skipped.
                if (fang == null || fangProfile == null)
                    yield break;

                fang.Activate();

                // The Sword entity is replaced with the profile's prefab first and placed at the
                // "fang" anchor afterwards, so the position applies to the replaced entity.
                AssetServices.ReplaceEntity(World, fang, fangProfile.Prefab);
                fang.SetPosition(FetchRequiredAnchor("fang"));

                fang.PlayAnimationOverload(["appear", "idle_s"], AnimationOverloadProperties.IgnoreProgress);
                camera.SetIdTarget(fang.EntityId);
                camera.SetCameraFollow(true);

                RoadEffectServices.StartZoom(World, 1.15f, 1, 0.1f);
                // The glitch steps down from 0.5 to 0.25 to 0 over 0.4 seconds while the dialogue
                // UI system is off.
                RoadEffectServices.SetGlitch(0.5f);

                World.DeactivateSystem<DialogueUiSystem>();
                
                yield return Wait.ForSeconds(0.15f);

                RoadEffectServices.SetGlitch(0.25f);

                yield return Wait.ForSeconds(0.25f);

                RoadEffectServices.SetGlitch(0);
                yield return Wait.ForSeconds(1f);

                player.SetFacing(Direction.Up);

                yield return Wait.ForSeconds(0.25f);

                World.ActivateSystem<DialogueUiSystem>();
                // Waits one frame after reactivating the dialogue UI system so it is running
                // before the next Talk starts.
                yield return Wait.NextFrame;

                yield return Wait.ForRoutine(Talk(_dialogs[3]));
                yield return Wait.ForSeconds(1f);

                computer.SendStartMessage();

                Entity? bed = FetchRequiredTarget("points");
                bed.Activate();
                bed.PlaySpriteAnimation("bond_appear", "bond");

                yield return Wait.ForSeconds(2f);

                yield return Wait.ForRoutine(Talk(_dialogs[4]));
                computer.RemoveAutomaticNextDialogue();
                computer.SendStartMessage();


                RoadEffectServices.SetGlitch(0.2f);

                // The drop shadow stays off while the disappear animation plays and is restored
                // only after the entity is deactivated.
                fang.SetDisableDropShadow(); // Get rid of the drop shadow!
                fang.PlayAnimationOverload("disappear", AnimationOverloadProperties.Persistent | AnimationOverloadProperties.Interruptable);

                fang.TryFetchChild("Interaction")?.Deactivate();

                // The camera target is dropped before the freeze and border are released.
                camera.RemoveIdTarget();
            }
        }

        FetchRequiredTarget("door").SendCloseMessage();
        yield return Wait.ForSeconds(0.5f);
        
        RoadEffectServices.SetGlitch(0f);

        // Waits for the disappear animation to finish, but no more than 2.5 seconds, so the scene
        // cannot hang if the message never arrives.
        yield return Wait.ForMessage<Murder.Messages.AnimationCompleteMessage>(fang, timeout: 2.5f);
        fang.Deactivate();
        fang.RemoveDisableDropShadow();

        FetchRequiredTarget("cutscene").SendStartMessage();

        yield return Wait.ForSeconds(2f);
        computer.SendNextDialogMessage();
    }
}
