/*
 * Runs a training-area boss encounter as a chain of states. It waits for a StartMessage and parks
 * the NPC hidden at an anchor. When the trigger target is interacted with, it plays an intro, then
 * runs the fight until the shadow target stops being active, and then plays a win sequence. The
 * intro and the win hold a cinematic border and a player freeze only inside their using blocks.
 * Targets, anchors and the Windows child are fetched by name from this entity. The win ends by
 * swapping every tracked respawnable enemy for the shadow prefab.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Components.Enemies;
using Road.Core;
using Road.Core.Ui;
using Road.Messages;
using Road.Services;
using System.Collections.Immutable;

namespace Road.StateMachines;

public class DigitalTrainingBossCutscene : CutsceneStateMachine
{
    /// <summary>
    /// Prefab used both for newly created enemies and for in-place replacement in
    /// ReplaceAllEnemiesByShadow; every rebuilt tracker entry records this id.
    /// </summary>
    [GameAssetId<PrefabAsset>]
    public readonly Guid ShadowEnemyPrefab = Guid.Empty;
    
    public DigitalTrainingBossCutscene() 
    {
        // The machine starts idle and does nothing until a StartMessage arrives.
        State(WaitUntilFirstPart);
    }

    IEnumerator<Wait> WaitUntilFirstPart()
    {
        yield return Wait.ForMessage<StartMessage>();
        yield return GoTo(Prepare);
    }

    IEnumerator<Wait> Prepare()
    {
        // The NPC is placed and then deactivated, so it sits hidden in position; WaitUntilArrive
        // fetches and places it again before activating it.
        var fang = NpcServices.FetchAndInitializeNpc(World, NpcId.Sword, ClothesKind.Casual);
        fang.SetPosition(FetchRequiredAnchor("fang1", "Prepare"));
        fang.SetFacing(Direction.Down);
        
        fang.Deactivate();

        yield return GoTo(WaitUntilArrive);
    }

    private IEnumerator<Wait> WaitUntilArrive()
    {
        var trigger = FetchRequiredTarget("trigger", "WaitUntilArrive");
        // Waits for an interaction on the trigger target specifically, not on this entity.
        yield return Wait.ForMessage<InteractMessage>(trigger);

        var fang = NpcServices.FetchAndInitializeNpc(World, NpcId.Sword, ClothesKind.Casual);
        fang.SetPosition(FetchRequiredAnchor("fang1", "WaitUntilArrive"));
        fang.SetFacing(Direction.Down);

        var player = World.TryGetUniqueEntityPlayer();
        // With no player the state re-enters itself after a frame, which starts it over from the
        // top, so it again waits for a new interaction on the trigger.
        if (player == null)
        {
            GameLogger.Error("Unable target for boss cutscene.");

            yield return Wait.NextFrame;
            yield return GoTo(WaitUntilArrive);
            yield break;
        }

        var door1 = FetchRequiredTarget("door1", "WaitUntilArrive");
        var door2 = FetchRequiredTarget("door2", "WaitUntilArrive");
        var shadow = FetchRequiredTarget("shadow", "WaitUntilArrive");
        var camera = World.GetUniqueEntityCameraFollow();
        var windows = FetchRequiredChild("Windows", "WaitUntilArrive");

        var save = SaveServices.GetOrCreateSave();
        // Border and freeze are disposed when this block exits, right after the shadow is
        // activated; the glitch fade and unpause below run without them.
        using (var border = new CinematicBorder(World))
        using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        {
            player.SetMoveTo(FetchRequiredAnchor("fiona", "WaitUntilArrive"));
            fang.Activate();
            fang.SetDisableDropShadow();
            // The drop shadow stays disabled during the appear animation and is restored only
            // after its AnimationCompleteMessage.
            EntityServices.PlayAnimationOverload(fang, "appear", AnimationOverloadProperties.PauseUntilComplete);
            yield return Wait.ForMessage<AnimationCompleteMessage>(fang);
            fang.RemoveDisableDropShadow();

            // Polls each frame until the player's walk to the anchor ends, so the facing and the
            // refill below apply at the destination.
            while(RoadEntityServices.IsMoving(player))
            {
                yield return Wait.NextFrame;
            }

            player.SetFacing(Direction.Up);
            // Health and stamina are set to their modified maximums and two buffs are removed
            // before the fight.
            save.SetPlayerHealth(World, save.MaxHealthWithModifier);
            save.SetStamina(World, save.MaxStaminaWithModifiers, StaminaAlertStyle.NoAlert);

            var roadLibrary = LibraryServices.GetRoadLibrary();
            save.RemoveBuff(World, player, roadLibrary.Buffs.Poisoned);
            save.RemoveBuff(World, player, roadLibrary.Buffs.TummyAche);

            yield return Wait.ForSeconds(0.5f);
            yield return Wait.ForRoutine(Talk(_dialogs[0]));
            yield return Wait.ForSeconds(0.5f);

            // The original sprite is kept so the slow-walk prefixes set next can be undone near
            // the end of the intro.
            var agentSprite = fang.GetAgentSprite();

            fang.SetAgentSprite(agentSprite.WithIdleAndWalkPrefix("idle_", "walk_slow_"));
            fang.SetOverrideAgentSpeed(30f);
            // The move starts before the dialogue, so the NPC walks while the line plays and the
            // loop below only waits for whatever walking remains.
            fang.SetMoveTo(FetchRequiredAnchor("fang2", "WaitUntilArrive"));

            yield return Wait.ForRoutine(Talk(_dialogs[1]));

            while(RoadEntityServices.IsMoving(fang))
            {
                yield return Wait.NextFrame;
            }

            fang.SetFacing(Direction.Down);

            yield return Wait.ForSeconds(1f);

            yield return Wait.ForRoutine(Talk(_dialogs[2]));

            fang.SetDisableDropShadow();
            // Completion of this disappear animation is awaited only later, so the doors, sound,
            // music and zoom below start while it plays.
            EntityServices.PlayAnimationOverload(fang, "disappear", AnimationOverloadProperties.HideComponents);

            windows.SendStartMessage();
            door1.Activate();
            door1.SendCloseMessage();
            door2.Activate();
            door2.SendCloseMessage();

            var sounds = LibraryServices.GetSoundDatabase();
            SoundServices.Play(sounds.Digital.Load);

            var ex = FetchRequiredTarget("ex", "WaitUntilArrive");
            
            ex.Activate();
            EntityServices.PlaySpriteAnimation(ex, "fade_in", "idle");
            RoadSoundServices.Music(sounds.Music.IntroBreakup, 1);

            // The current follow setting is saved and restored after the next dialogue; this zoom
            // from 1 to 1.1 is undone by the 1.1-to-1 zoom further down.
            var previousCamera = camera.GetCameraFollow();
            camera.SetCameraFollow(true);
            RoadEffectServices.StartZoom(World, 1, 1.1f, 3.0f);

            yield return Wait.ForMessage<AnimationCompleteMessage>(fang);
            fang.Deactivate();

            yield return Wait.ForSeconds(2f);

            yield return Wait.ForRoutine(Talk(_dialogs[3]));

            RoadEffectServices.StartZoom(World, 1.1f, 1, 0.1f);

            door1.SendOpenMessage();
            door2.SendOpenMessage();
            camera.RemoveIdTarget();
            camera.SetCameraFollow(previousCamera);

            windows.SendStartMessage();

            // Unlike the first appearance, this one is not awaited, so the sound and the fade out
            // of ex run alongside it.
            fang.Activate();
            EntityServices.PlayAnimationOverload(fang, "appear", AnimationOverloadProperties.PauseUntilComplete);
            fang.RemoveDisableDropShadow();
            fang.SetFacing(Direction.Down);

            SoundServices.Play(sounds.Digital.Unload);

            EntityServices.PlaySpriteAnimationOnce(ex, "fade_out");
            yield return Wait.ForMessage<AnimationCompleteMessage>(ex);
            ex.Deactivate();

            SoundServices.Stop(sounds.Music.IntroBreakup);
            RoadSoundServices.Music(default, 2, -1);

            yield return Wait.ForRoutine(Talk(_dialogs[4]));

            RoadEffectServices.SetGlitch(0.15f);
            SoundServices.Play(sounds.Digital.Load);

            // Uses the query that includes deactivated entities, so every TrainingComponent entity
            // is switched on, even one that was inactive.
            var busses = World.GetActivatedAndDeactivatedEntitiesWith(typeof(TrainingComponent));
            foreach(var bus in busses)
            {
                bus.Activate();
            }

            fang.RemoveOverrideAgentSpeed();
            // Restores the sprite captured before the slow walk.
            fang.SetAgentSprite(agentSprite);

            windows.SendStartMessage();
            fang.SetDisableDropShadow();
            EntityServices.PlayAnimationOverload(fang, "disappear", AnimationOverloadProperties.HideComponents);

            yield return Wait.ForMessage<AnimationCompleteMessage>(fang);
            fang.Deactivate();
            door1.SendCloseMessage();
            door2.SendCloseMessage();

            yield return Wait.ForSeconds(1f);

            RoadEffectServices.SetGlitch(0.25f);

            // The shadow is activated but paused; the pause is lifted only after two more seconds,
            // once the glitch has been set back to zero.
            shadow.Activate();
            shadow.SetAgentPause();
        }

        yield return Wait.ForSeconds(1f);
        RoadEffectServices.SetGlitch(0f);
        yield return Wait.ForSeconds(1f);

        shadow.RemoveAgentPause();

        yield return GoTo(Fight);
    }

    private IEnumerator<Wait> Fight()
    {
        // The first value is set back to false once the shadow stops being active.
        SaveServices.SetGameplayValue("IsFightingShadowOnTraining", true);
        SaveServices.SetGameplayValue("AttackedWithGhostDash", false);

        var blockPlayerDeath = World.TryGetUniqueEntityBlockPlayerDeath();
        // The block-death entity, if present, is off for the fight and back on afterwards; when it
        // is absent, both calls do nothing.
        blockPlayerDeath?.Deactivate();

        var watcher = FetchRequiredTarget("watcher", "Fight");
        watcher.Activate();

        var player = World.TryGetUniqueEntityPlayer();
        // The extra dialogue plays only if the player has _dialogs[0] on record, with automatic
        // advance on; WinFight removes that automatic setting before its own dialogue.
        if (DialogueServices.HasDialogue(World, player!, _dialogs[0]))
        {
            Entity.SetAutomaticNextDialogue();
            yield return Wait.ForRoutine(Talk(_dialogs[6]));
        }

        var shadow = EntityServices.FetchTarget(Entity, World, "shadow");
        // Checked each frame; if no shadow target is found, the loop ends at once and the state
        // moves on to WinFight.
        while (shadow is not null && shadow.IsActive)
        {
            yield return Wait.NextFrame;
        }

        SaveServices.SetGameplayValue("IsFightingShadowOnTraining", false);
        watcher.Deactivate();
        blockPlayerDeath?.Activate();
        RoadSoundServices.Music(LibraryServices.GetSoundDatabase().Music.TrainingHookshot);

        yield return GoTo(WinFight);
    }

    private IEnumerator<Wait> WinFight()
    {
        var player = World.TryGetUniqueEntityPlayer();
        var fang = NpcServices.FindEntityWithNpcId(World, NpcId.Sword);

        // Ends the routine with no further state if either is missing, so the doors closed during
        // the intro stay closed and the reward is never shown.
        if (player == null || fang == null)
        {
            GameLogger.Error("Unable target for boss cutscene.");
            yield break;
        }
        
        // Kill shooter before anything else.
        var shooter = EntityServices.FetchTarget(Entity, World, "shooter");

        // The shooter is killed with no death animation before the bullets are cleared.
        if (shooter is not null)
        {
            if (shooter.IsActive)
            {
                shooter.SendFatalDamageMessage(FatalDamageFlags.NoAnimation);
            }
        }

        // Only projectiles in view are handled; each loses its damage dealer before fatal damage
        // is sent to it.
        var bullets = World.GetEntitiesWith(typeof(ProjectileComponent), typeof(InCameraComponent));
        foreach(var bullet in bullets)
        {
            bullet.RemoveDamageDealer();
            bullet.SendFatalDamageMessage();
        }

        fang.Activate();
        fang.RemoveDisableDropShadow();
        EntityServices.PlayAnimationOverload(fang, "appear", AnimationOverloadProperties.PauseUntilComplete);
        yield return Wait.ForMessage<AnimationCompleteMessage>(fang);

        var reward = FetchRequiredTarget("reward", "WinFight");
        var windows = FetchRequiredChild("Windows", "WinFight");

        using (var border = new CinematicBorder(World))
        using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        {
            yield return Wait.ForSeconds(0.5f);
            // The vector points from player to NPC, so the player turns toward the NPC and the
            // reversed direction turns the NPC back; for example, Right for the player gives Left
            // for the NPC.
            var facing = (fang.GetGlobalPosition() - player.GetPosition().ToVector2());
            var playerDirection = DirectionHelper.FromVector(facing);

            RoadEntityServices.StopMoving(player);
            player.SetFacing(playerDirection);
            yield return Wait.ForSeconds(0.25f);

            playerDirection = DirectionHelper.Reverse(playerDirection);

            fang.SetFacing(playerDirection);
            yield return Wait.ForSeconds(0.2f);

            Entity.RemoveAutomaticNextDialogue();
            // Skipping is blocked until the first NextDialogMessage; then the voice line plays and
            // skipping is allowed again.
            var dialogue = StartTalkOn(_dialogs[5]);
            dialogue.SetDoNotAllowToSkipDialogue();

            yield return Wait.ForMessage<NextDialogMessage>(dialogue);
            yield return Wait.NextFrame;
            yield return Wait.ForSeconds(0.2f);

            var fionaLine = PlayerServices.FindSwordEvent("words/oh-fiona");
            if (fionaLine.HasValue)
            {
                SoundServices.PlayFromListenerPosition(fionaLine.Value, 0f);
            }

            dialogue.RemoveDoNotAllowToSkipDialogue();
            // The dialogue counts as over once its entity no longer holds a state machine.
            while(dialogue.HasStateMachine())
            {
                yield return Wait.NextFrame;
            }

            fang.SetDisableDropShadow();
            EntityServices.PlayAnimationOverload(fang, "disappear", AnimationOverloadProperties.HideComponents);
            yield return Wait.ForMessage<AnimationCompleteMessage>(fang);
            fang.Deactivate();
            fang.RemoveDisableDropShadow();
                
            windows.SendStartMessage();

            reward.Activate();
            EntityServices.PlaySpriteAnimation(reward, "axe_appear", "axe");

            var trigger = FetchRequiredTarget("trigger", "WinFight");
            // Drops the area focus on the trigger and sets the camera back to following.
            trigger.RemoveFocusCameraOnArea();

            var camera = World.GetUniqueEntityCameraFollow();
            camera.SetCameraFollow(true);
            camera.RemoveIdTarget();
        }

        // Waits until something else deactivates the reward before opening the doors.
        while (reward.IsActive)
        {
            yield return Wait.NextFrame;
        }

        var door1 = FetchRequiredTarget("door1", "WinFight");
        var door2 = FetchRequiredTarget("door2", "WinFight");
        door1.SendOpenMessage();
        door2.SendOpenMessage();

        ReplaceAllEnemiesByShadow(World);
    }

    private void ReplaceAllEnemiesByShadow(World world)
    {
        // Without the tracker entity, nothing is replaced and the projectiles are left alone.
        var allEnemiesTracker = world.TryGetUniqueEntityAllEnemiesRespawnerTracker();

        if (allEnemiesTracker is null)
        {
            return;
        }

        var enemies = allEnemiesTracker.GetAllEnemiesRespawnerTracker().Enemies;

        ImmutableDictionary<int, RespawnableEnemyIdentifier>.Builder newEnemies = ImmutableDictionary.CreateBuilder<int, RespawnableEnemyIdentifier>();
        // First step, give enemies their identification and position:
        foreach (var (id, enemy) in enemies)
        {
            Entity? enemyEntity = world.TryGetEntity(enemy.EntityId);
            // Missing or inactive enemies get a new shadow entity with the same enemy id, paused
            // during cutscenes; active ones are replaced through AssetServices.ReplaceEntity.
            if (enemyEntity == null || !enemyEntity.IsActive)
            {
                enemyEntity = AssetServices.Create(world, ShadowEnemyPrefab);
                enemyEntity.SetEnemyId(id);
                enemyEntity.SetPauseEnemyOnCutscene();
            }
            else
            {
                AssetServices.ReplaceEntity(world, enemyEntity, ShadowEnemyPrefab);
            }
            // The tracker entry is rebuilt with the new prefab and entity id.
            newEnemies[id] = enemy with { 
                Prefab = ShadowEnemyPrefab, 
                EntityId = enemyEntity.EntityId 
            };
            // Every entity is moved to the stored Position; for example, the entry under key 3
            // ends up with the shadow prefab, the new entity's id, and that entity at entry 3's
            // position.
            enemyEntity.SetGlobalPosition(enemy.Position);
        }

        // The builder holds one entry per original key, so the new tracker keeps the same key set.
        allEnemiesTracker.SetAllEnemiesRespawnerTracker(newEnemies.ToImmutable());

        // Second step, remove every projectiles:
        var projectiles = world.GetEntitiesWith(typeof(EnemyDeathInfoComponent));
        foreach(var projectile in projectiles)
        {
            // The boss will take care of it.
            if (projectile.HasInCamera())
            {
                continue;
            }            
            // Out-of-view EnemyDeathInfoComponent entities are destroyed, and in-view ones are
            // kept.
            projectile.Destroy();
        }

        // Death tracking is removed only after the respawner tracker has been swapped.
        allEnemiesTracker.RemoveAllEnemiesDeathTracker();
    }
}
