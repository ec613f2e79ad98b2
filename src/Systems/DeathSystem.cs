/*
 * Handles a FatalDamageMessage on an entity. It first runs any on-death interaction. If the player
 * killed an enemy, it records the kill and may grant the Aurora bubble buff with an effect. If the
 * dying entity is a child of the player, it handles the player's death, which can end early or
 * start a game-over cutscene; otherwise it schedules delayed kill and near-death bookkeeping.
 * Unless a player-death branch returned, it then applies the HealthComponent's OnDeathAction,
 * which may drop money through DropXp and destroy, message or interact with the entity or its
 * parent. GameOver and GameOverFromFirstDeath are coroutines that chain waits, effects, saving and
 * a scene switch, drawing the death portrait through FionaDeath on a transition entity that is not
 * persisted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Numerics;
using System.Runtime.CompilerServices;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Components.Damage;
using Road.Components.Interactions;
using Road.Components.Characters;
using Road.Core;
using Road.Core.Graphics;
using Road.Services;
using Road.StateMachines;
using Road.ThirdParty;

namespace Road.Systems;

/// <summary>
/// Registered through the Messager attribute for FatalDamageMessage; OnMessage casts every message
/// it receives to that type.
/// </summary>
[Messager(typeof(FatalDamageMessage))]
class DeathSystem : IMessagerSystem
{
    public void OnMessage(World world, Entity entity, IMessage message)
    {
        // root decides the enemy and projectile checks, while parent is the entity checked for the
        // player component, so a player's Health child reports the player as its parent.
        var root = entity.FindRootEntity();
        var parent = entity.TryFetchParent();

        var fatal = (FatalDamageMessage)message;

        // The on-death interaction runs before every other step, including the early returns of
        // the player path. With a SimpleInteraction it is invoked directly with the entity as both
        // interactor and target; otherwise the entity sends an interact message to itself.
        if (entity.TryGetInteractOnDeath() is InteractOnDeathComponent interactOnDeath)
        {
            if (interactOnDeath.SimpleInteraction is IInteractiveComponent simple)
            {
                simple.Interact(world, entity, entity);
            }
            else
            {
                entity.SendInteractMessage(entity);
            }
        }

        bool wasEnemy = false;
        Entity? fromEntity = world.TryGetEntity(fatal.FromId);
        // A kill counts only when the killer still exists and has the player component, and the
        // root is an enemy that is not a projectile; wasEnemy later gates the delayed kill
        // bookkeeping.
        if (fromEntity is not null && fromEntity.HasPlayer() && !root.HasProjectile() && root.HasIsEnemy())
        {
            // Then player has killed an enemy.
            wasEnemy = true;
            SaveServices.RecordJourney(JourneyKind.Kill);

            // Now check if we should create a bubble and give regen.
            RoadSaveData save = SaveServices.GetOrCreateSave();
            RoadLibraryAsset a = LibraryServices.GetRoadLibrary();
            // The bubble is granted only when the can-create buff is held, its cooldown buff is
            // absent and the activated buff is not already on, so repeated kills do not stack it.
            if (save.HasBuff(a.SoulbondInfo.AuroraCanCreateBubbleBuff) &&
                !save.HasBuff(a.SoulbondInfo.AuroraCanCreateBubbleCooldown) &&
                !save.HasBuff(a.SoulbondInfo.AuroraActivatedBubbleBuff))
            {
                save.AddBuff(world, fromEntity, a.SoulbondInfo.AuroraActivatedBubbleBuff);

                // The effect is created at the origin, removes itself when its animation
                // completes, and is then reparented onto the killer.
                var vfx = world.AddEntity(new IComponent[]
                {
                    new PositionComponent(Vector2.Zero),
                    new SpriteComponent(a.SoulbondInfo.AuroraBubbleRegainAnimation),
                    new DestroyOnAnimationCompleteComponent()
                });
                SoundServices.Play(LibraryServices.GetSoundDatabase().Buff.BubbleAppear);
                vfx.Reparent(fromEntity);
            }

        }

        // AnimationName holds comma-separated animation names that are passed to the parent as a
        // sequence; nothing plays when there is no parent.
        if (entity.TryGetPlayAnimationOnParentOnDeath() is PlayAnimationOnParentOnDeathComponent animComponent)
        {
            if (parent is not null)
            {
                parent.PlaySpriteAnimation(animComponent.AnimationName.Split(','));
            }
        }

        // May be null; both the player-death path and the delayed callback handle that case.
        var player = world.TryGetUniqueEntityPlayer();

        // Player-death path. If this block finishes without returning, execution still continues
        // to the OnDeathAction handling below.
        if (parent?.HasPlayer() == true)
        {
            SaveServices.RecordJourney(JourneyKind.Death);
            PlayerServices.ResetPlayerSkillOrDashOrInteractions(world, player);

            var save = SaveServices.GetOrCreateSave();

            // A BlockPlayerDeath entity takes over: it gets a start message, a respawn is
            // recorded, and the method returns before input is disabled, any cutscene starts or
            // any OnDeathAction runs.
            var blockPlayer = world.TryGetUniqueEntityBlockPlayerDeath();
            if (blockPlayer is not null)
            {
                blockPlayer.SendStartMessage();
                save.RecordJourney(JourneyKind.Respawned);

                return;
            }

            // This also returns before any cutscene or OnDeathAction; the logged warning treats
            // this combination as unexpected.
            if (parent.HasClampHealthOnOne())
            {
                GameLogger.Warning("How did we got a fatal message when we're clamping the health?");
                return;
            }

            SaveServices.GetOrCreateSave().TutorialBlackboard.Clear();

            // Input is turned off before the cutscene coroutine starts, so the player cannot act
            // during the game over; the health child takes no more hits, as in a cutscene.
            world.DeactivateSystem<PlayerInputSystem>();
            entity.SetIndestructible();
            PlayerServices.RecordStatusAfterDying();

            // TotalOfDeaths is read after RecordStatusAfterDying. A value of 0 selects the
            // first-death cutscene; any other value runs the regular GameOver with no flags.
            if (save.GameplayBlackboard.TotalOfDeaths == 0)
            {// First death!
                CoroutineServices.RunCoroutine(world, GameOverFromFirstDeath(world, parent));
            }
            else
            {
                CoroutineServices.RunCoroutine(world, GameOver(world, parent, fatal, GameOverProperties.None));
            }

        }
        else
        {
            var save = SaveServices.GetOrCreateSave();
            // Read once, at death time, and captured by the delayed callback; for example, a save
            // with Health 1 counts as low and one with Health 2 does not.
            bool isLowOnHealth = save.Health <= 1;

            // Always track enemy kill, in-case a future trophy cares for them. 
            ThreatKind kind = root.TryGetIsEnemy()?.Threat ?? ThreatKind.Common;
            // The proximity check runs only for a player kill while a player entity exists;
            // otherwise the value stays false.
            bool isNearbyEnemyAlive = wasEnemy && player is not null && CombatServices.IsNearbyEnemyAlive(world, player, root.EntityId);
            // Bookkeeping is scheduled when the player killed this enemy and either no enemy is
            // near right now or health is low. For example, a kill at Health 3 with another enemy
            // nearby schedules nothing.
            if (wasEnemy && (!isNearbyEnemyAlive || isLowOnHealth))
            {
                // Wait to ensure that this enemy is dead.
                CoroutineServices.FireAfter(world, 0.5f, () =>
                {
                    // player, root, kind, save and isLowOnHealth are captured at the moment of
                    // death, and the callback runs 0.5 s later. The activity check ends the
                    // callback if the player entity was deactivated during that delay.
                    if (player is null || !player.IsActive)
                    {// Don't do anything, because the player has died. It'll be reported by another system.
                        return;
                    }

                    // Recomputed after the delay; EnemyKilledKind and KilledThemAll are written
                    // only when it comes back false.
                    isNearbyEnemyAlive = CombatServices.IsNearbyEnemyAlive(world, player, root.EntityId);

                    if (!isNearbyEnemyAlive)
                    {
                        SaveServices.SetStateValue("EnemyKilledKind", kind);
                        SaveServices.SetStateValue("KilledThemAll", true);
                    }

                    // The bark and the AlmostDied value depend on the health read at death time,
                    // not on the health at callback time.
                    if (isLowOnHealth)
                    {
                        PlayerServices.BarkOnAlmostDied(save, world, player);
                        SaveServices.SetStateValue("AlmostDied", true);
                    }
                });
            }
        }

        // KeepXp suppresses every DropXp call in the switch below, but not the destroy, message or
        // interact actions.
        bool keepXp = fatal.Flags.HasFlag(FatalDamageFlags.KeepXp);

        // in case the xp is applied to a corpse, just drop xp and don't bother destroying it, it is an entity without assets without anything 
        // that could derive the behaviour described below.
        var mayBeCorpse = entity.TryGetHealth();
        if (mayBeCorpse is null)
        {
            // Could it be?
            Entity? maybeResursion = entity.TryFetchChild("Health");
            // When the HealthComponent sits on a child named Health, that component decides the
            // action. A missing parent is then replaced by the entity itself, so DestroyParent
            // destroys the entity and MessageParent stops at its self-check.
            if (maybeResursion is not null)
            {
                mayBeCorpse = maybeResursion.TryGetHealth();

                // All of this is a dangerous hack to allow all of this actions without actually losing the references to the actions.
                parent ??= entity;
            }
        }

        if (mayBeCorpse is HealthComponent health)
        {
            // Unknown values fall through to DoNothing and return without dropping XP or touching
            // any entity.
            switch (health.OnDeathAction)
            {
                default:
                case OnDeathAction.DoNothing:
                    return;
                // Requires a parent; XP drops at the parent's position before the parent is
                // destroyed.
                case OnDeathAction.DestroyParent:
                    if (parent is null)
                    {
                        return;
                    }
                    if (!keepXp)
                    {
                        DropXp(world, parent);
                    }
                    parent.Destroy();
                    break;
                // Drops XP on the parent, or on the entity when it has no parent, and does nothing
                // else in this method.
                case OnDeathAction.MessageSelf:
                    if (!keepXp)
                    {
                        DropXp(world, parent ?? entity);
                    }
                    break;
                case OnDeathAction.MessageParent:
                    // The identity check keeps the message from being sent back to the entity that
                    // received it; XP drops at the parent before the message is forwarded.
                    if (parent is null || parent.EntityId == entity.EntityId)
                    {
                        return;
                    }

                    if (!keepXp)
                    {
                        DropXp(world, parent);
                    }
                    parent.SendMessage(message);
                    break;
                // XP drops at the entity itself, then the entity is destroyed.
                case OnDeathAction.DestroySelf:
                    if (!keepXp)
                    {
                        DropXp(world, entity);
                    }
                    entity.Destroy();
                    break;
                // XP drops only when a parent exists; the interact message names the player as
                // interactor, or the entity itself when there is no player.
                case OnDeathAction.InteractSelf:
                    if (!keepXp && parent is not null)
                    {
                        DropXp(world, parent);
                    }
                    entity.SendInteractMessage(player ?? entity);
                    break;
            }
        }
    }

    /// <summary>
    /// Spawns the DropOnDeath rewards at the entity's global position, gated by a flag on the map
    /// cell underneath it, and may add a bonus money drop from the Helena buff.
    /// </summary>
    private void DropXp(World world, Entity entity)
    {
        RoadLibraryAsset a = LibraryServices.GetRoadLibrary();
        // Check what cell we're in, to see if we should drop an item.
        Map map = world.GetUniqueMap().Map;
        
        Point cell = entity.GetGlobalPosition().ToCellPoint();
        // dont drop items for cpu, and use another check in case the character spawned in the cpu core
        bool dontDropItems = map.At(cell.X, cell.Y).HasFlag(16);

        // Drop an item if any.
        int xp = 0;
        // Without DropOnDeath nothing drops and xp stays 0, so the bonus below cannot trigger. In
        // a flagged cell the coroutine still starts, but with xp 0 it drops nothing.
        if (entity.TryGetDropOnDeath() is DropOnDeathComponent dropXp)
        {
            if (!dontDropItems)
            {
                xp = dropXp.Xp;
            }

            CoroutineServices.RunCoroutine(world, DropItems(world,
                a,
                entity.GetGlobalPosition() + dropXp.Offset,
                xp,
                dropXp.Items));
        }

        // Check if we should duplicate money:
        RoadSaveData save = SaveServices.GetOrCreateSave();
        // Bonus money needs a positive xp, the buff and a 50% roll. The amount is half the xp
        // rounded up: xp 5 gives ceil(2.5) = 3, and xp 1 gives 1.
        if (xp > 0)
        {
            if (save.HasBuff(a.SoulbondInfo.HelenaMoneyChanceBuff))
            {
                if (Murder.Game.Random.TryWithChanceOf(0.5f))
                {
                    int money = Math.Max(1, Calculator.CeilToInt(xp / 2f));
                    CoroutineServices.RunCoroutine(world, DropMoney(world,
                        a,
                        entity.GetGlobalPosition(),
                        money));
                }
            }
        }

    }

    /// <summary>
    /// Drops one HelenaMoneyDrop prefab per xp point. Each drop waits 100 ms first, so xp 5 spreads
    /// five drops over 0.5 s.
    /// </summary>
    private IEnumerator<Wait> DropItems(World world, RoadLibraryAsset library, Vector2 position, int xp, ImmutableArray<DropChance> items)
    {
        PrefabAsset? moneyAsset = Game.Data.TryGetAsset<PrefabAsset>(library.SoulbondInfo.HelenaMoneyDrop);

        // If the prefab asset is missing, the coroutine ends with nothing dropped.
        if (moneyAsset == null)
            yield break;

        for (int i = 0; i < xp; i++)
        {
            yield return Wait.ForMs(100);
            // The index and total go to DistributedDirection, so each drop gets its own direction
            // within the set.
            ItemServices.DropItemPrefab(world, position, Game.Random.DistributedDirection(i, xp), moneyAsset);
        }
    }

    /// <summary>
    /// Follows the same pattern as DropItems for the bonus amount, passing 40 and 80 as extra
    /// arguments to DistributedDirection.
    /// </summary>
    private IEnumerator<Wait> DropMoney(World world, RoadLibraryAsset library, Vector2 position, int money)
    {
        PrefabAsset? moneyAsset = Game.Data.TryGetAsset<PrefabAsset>(library.SoulbondInfo.HelenaMoneyDrop);

        if (moneyAsset == null)
            yield break;

        for (int i = 0; i < money; i++)
        {
            yield return Wait.ForMs(100);
            ItemServices.DropItemPrefab(world, position, Game.Random.DistributedDirection(i, money, 40f, 80f), moneyAsset);
        }
    }

    /// <summary>
    /// Regular game-over coroutine, run with the player entity. The flags can skip the corpse, the
    /// corpse drawing, the day advance or the end-of-day summary. Before the SkipAdvanceDay check,
    /// about 7.08 s pass: 0.08 (only with a RoadRenderContext), then 1.5, 0.5, 0.5, 2.5, one frame,
    /// 1 and 1, plus any ForceCorpseOnKill ExtraWait.
    /// </summary>
    public static IEnumerator<Wait> GameOver(World world, Entity player, FatalDamageMessage? fatalDamageMessage, GameOverProperties flags)
    {
        var library = LibraryServices.GetRoadLibrary();
        var save = SaveServices.GetOrCreateSave();
        // This entity is excluded from saves. It carries the FionaDeath custom draw and, later,
        // the fade sprite that fades that drawing out.
        var transition = world.AddEntity(new DoNotPersistEntityOnSaveComponent());

        RoadRenderContext? renderContext = Game.Instance.ActiveScene?.RenderContext as RoadRenderContext;
        // The border is disposed and recreated after PersistWorld, and disposed again on each exit
        // path.
        CinematicBorder border = new CinematicBorder(world, false);

        SaveServices.SetGameplayValue("VillageMusicPlaying", false);
        SoundServices.Stop(SoundLayer.Music, true);

        Portrait dead = library.PlayerAnimations.Dead;

        Vector2 playerDeathPosition = player.GetGlobalPosition();
        player.StopMoving();

        Entity? corpse = null;
        bool skipDrawingCorpseOnEnd = flags.HasFlag(GameOverProperties.SkipDrawingCorpseOnEnd);
        // A corpse is created only when SkipCorpse is not set and the player has a HasCorpse
        // component; the camera is then pointed at it.
        if (!flags.HasFlag(GameOverProperties.SkipCorpse) && player.TryGetHasCorpse() is HasCorpseComponent corpseComponent)
        {
            corpse = AssetServices.Create(world, corpseComponent.Corpse);
            corpse.SetGlobalPosition(playerDeathPosition);

            if (fatalDamageMessage is FatalDamageMessage fatalMessage)
            {
                // Maybe it's from a boss, so we need to use the special boss cutscene.
                Entity? fromEntity = world.TryGetEntity(fatalMessage.FromId);
                if (fromEntity is not null)
                {
                    // When the killer has ForceCorpseOnKill, its animations play on the corpse and
                    // its ExtraWait is waited. The corpse then stays on screen, because both the
                    // death portrait and the corpse destruction are skipped.
                    if (fromEntity.TryGetForceCorpseOnKill() is ForceCorpseOnKillComponent killedBy)
                    {
                        corpse.PlaySpriteAnimation(killedBy.PlayAnimations);
                        yield return Wait.ForSeconds(killedBy.ExtraWait);
                        skipDrawingCorpseOnEnd = true;
                    }
                }
            }

            var cameraGuy = world.GetUniqueEntityCameraFollow();
            cameraGuy.SetIdTarget(corpse.EntityId);
            cameraGuy.SetCameraFollow(playerDeathPosition.ToPoint());
        }

        // A short glitch flash with camera shake: full glitch for 0.08 s, then 0.1. This is
        // skipped entirely when the active scene has no RoadRenderContext.
        if (renderContext is not null)
        {
            RoadEffectServices.SetGlitch(renderContext, 1);
            renderContext.Camera.Shake(0.2f, 0.8f);

            yield return Wait.ForSeconds(0.08f);

            RoadEffectServices.SetGlitch(renderContext, 0.1f);
        }

        // Show a epic animation of Fiona descending.
        yield return Wait.ForSeconds(1.5f);
        if (!skipDrawingCorpseOnEnd)
        {
            // With a 1 s delay, the portrait's movement toward the screen centre begins about 2 s
            // after this call (see FionaDeath).
            FionaDeath(transition, dead, playerDeathPosition, 1f, 1f, false);
        }

        SaveServices.SaveAndApplyDeathStatus(world);

        yield return Wait.ForSeconds(0.5f);

        if (!skipDrawingCorpseOnEnd)
        {
            corpse?.Destroy();
        }

        // Cover everything
        EffectsServices.FadeIn(world, 1f, Palette.Colors[1], 0.5f, fadeAnimation: "full-screen-wipe-reverse");

        StopPlayingSounds? swSounds = null;
        // The unique Line entity, if there is one, is destroyed while the screen is covered.
        Entity? ex = world.TryGetUniqueEntityLine();
        if (ex is not null)
        {
            ex.Destroy();
        }
        yield return Wait.ForSeconds(0.5f);

        // World sounds are stopped only when the day will advance; the StopPlayingSounds object is
        // disposed after the 2.5 s wait.
        if (!flags.HasFlag(GameOverProperties.SkipAdvanceDay))
        {
            swSounds = new StopPlayingSounds(world);
            SoundServices.Stop(SoundLayer.World, fadeOut: true);
        }

        yield return Wait.ForSeconds(2.5f);

        swSounds?.Dispose();

        // The world is persisted, then one frame passes before the border is replaced.
        SaveServices.PersistWorld(world);

        yield return Wait.NextFrame;

#pragma warning disable CA2000 // Dispose objects before losing scope
        border.Dispose();
#pragma warning restore CA2000 // Dispose objects before losing scope

        // The locals are reset here; corpse is later reused to hold the save display entity.
        dead = default;
        corpse = null;
        swSounds = null;

        // Go to the next scene.
        border = new CinematicBorder(world, false);
        SaveServices.SetSoundValue("MasterBusQuantampDrive", 1f);

        // Reveal
        yield return Wait.ForSeconds(1);
        RoadEffectServices.SetGlitch(0);
        yield return Wait.ForSeconds(1);

        // With SkipAdvanceDay the cutscene ends here, after the reveal, without advancing the day
        // or switching scenes.
        if (flags.HasFlag(GameOverProperties.SkipAdvanceDay))
        {
#pragma warning disable CA2000 // Dispose objects before losing scope
            border.Dispose();
#pragma warning restore CA2000 // Dispose objects before losing scope
            yield break;
        }

        // The respawn world is captured here, before the summary, and is used for the final scene
        // switch.
        Guid currentWorld = LibraryServices.GetCurrentRespawnWorld();
        save.TrackCurrentWorld(currentWorld);
        // On a moth day the death drawing fades over 1 s and the scene switches to the Neverway
        // death world instead. No summary, day advance or quick save happens on that path.
        if (StoryServices.IsMothToday())
        {
            transition.SetFadeSprite(Game.NowUnscaled, Game.NowUnscaled + 1f);
            yield return Wait.ForSeconds(1);
            LevelServices.SwitchScene(library.NeverwayDeathWorld);
#pragma warning disable CA2000 // Dispose objects before losing scope
            border.Dispose();
#pragma warning restore CA2000 // Dispose objects before losing scope
            yield break;
        }

        Entity? stateMachine = null;

        // The summary state machine entity is polled each frame until it is destroyed or loses its
        // state machine.
        if (!flags.HasFlag(GameOverProperties.SkipEndOfDaySummary))
        {
            stateMachine = world.AddEntity(new StateMachineComponent<EndOfDaySummary>());
            // This waits frame by frame until the summary state machine ends: it destroys its entity.
            while (!stateMachine.IsDestroyed && stateMachine.HasStateMachine())
            {
                yield return Wait.NextFrame;
            }
            stateMachine = null;
        }

        // Save
        corpse = SaveServices.DisplaySave(world);

        // The day advances by 0.34 with no flags, then the death drawing fades out over 1 s.
        save.AdvanceDay(world, 0.34f, AdvanceTimeFlags.None);

        // Advance the day so we start cool
        transition.SetFadeSprite(Game.NowUnscaled, Game.NowUnscaled + 1f);

        yield return Wait.ForSeconds(1.25f);

        SaveServices.QuickSave();
        // The quick save happens first, then the save display entity is interacted with, one
        // second before the switch to the respawn world.
        corpse.SendInteractMessage();

        yield return Wait.ForSeconds(1);

        LevelServices.SwitchScene(currentWorld);

#pragma warning disable CA2000 // Dispose objects before losing scope
        border.Dispose();
#pragma warning restore CA2000 // Dispose objects before losing scope
        corpse = null;
        yield break;
    }

    /// <summary>
    /// A cutscene for the first death, where we apply a special palette and give the player a unique experience.
    /// </summary>
    public static IEnumerator<Wait> GameOverFromFirstDeath(World world, Entity player)
    {
        // Unlike GameOver, this takes no flags. It creates a corpse whenever the player has a
        // HasCorpse component, never shows the end-of-day summary, and switches scene after a
        // fixed 6 s hold.
        var library = LibraryServices.GetRoadLibrary();
        var save = SaveServices.GetOrCreateSave();
        var transition = world.AddEntity(new DoNotPersistEntityOnSaveComponent());

        RoadRenderContext? renderContext = Game.Instance.ActiveScene?.RenderContext as RoadRenderContext;
        CinematicBorder border = new CinematicBorder(world, false);

        SaveServices.SetGameplayValue("VillageMusicPlaying", false);

        Portrait dead = library.PlayerAnimations.Dead;

        Vector2 playerDeathPosition = player.GetGlobalPosition();
        player.StopMoving();

        GameLogger.Log("I died after obtaining the sword.");
        SaveServices.SetSoundValue("MusicAct", 4);
        save.ResumeTimeAfterNeverway(world);

        Entity? corpse = null;
        if (player.TryGetHasCorpse() is HasCorpseComponent corpseComponent)
        {
            corpse = AssetServices.Create(world, corpseComponent.Corpse);
            corpse.SetGlobalPosition(playerDeathPosition);

            // Move camera to corpse position
            var cameraGuy = world.GetUniqueEntityCameraFollow();

            cameraGuy.SetIdTarget(corpse.EntityId);
            cameraGuy.SetCameraFollow(playerDeathPosition.ToPoint());
        }

        if (renderContext is not null)
        {
            // Neverway is reset to 0 before the glitch flash.
            renderContext.Neverway = 0f;
            RoadEffectServices.SetGlitch(renderContext, 1f);
            renderContext.Camera.Shake(0.2f, 0.8f);

            yield return Wait.ForSeconds(0.08f);

            RoadEffectServices.SetGlitch(renderContext, 0.1f);
        }

        // Show a epic animation of Fiona descending.
        yield return Wait.ForSeconds(1.5f);
        // Passing firstDeath as true makes FionaDeath move more slowly, stop higher on screen, and
        // shrink, fade and rotate the portrait as it descends.
        FionaDeath(transition, dead, playerDeathPosition, 1f, 1f, true);

        // The descent sound plays on the ambience layer 1 s later, independently of this
        // coroutine's waits.
        CoroutineServices.FireAfter(world, 1f, static () =>
        {
            SoundServices.Play(LibraryServices.GetSoundDatabase().Cutscenes.FirstDeathFionaDescends, SoundLayer.Ambience);
        });
        SaveServices.SaveAndApplyDeathStatus(world);

        yield return Wait.ForSeconds(0.5f);

        corpse?.Destroy();

        // Cover everything
        EffectsServices.FadeIn(world, 1f, Palette.Colors[1], 0.5f, fadeAnimation: "full-screen-wipe-reverse");

        StopPlayingSounds? stopPlayingSound = null;

        Entity? ex = world.TryGetUniqueEntityLine();
        if (ex is not null)
        {
            ex.Destroy();
        }
        yield return Wait.ForSeconds(0.4f);

        // After 0.4 s, while the screen is covered, two dark palette layers are added: one for the
        // main target and one for the mask.
        renderContext?.AddPaletteLayer(300, new PaletteLayer("Neverway", new SinglePalette("palette_neverway_dark"), PaletteTarget.Main, 0.25f));
        renderContext?.AddPaletteLayer(301, new PaletteLayer("Creepy Mask", new SinglePalette("palette_neverway_dark"), PaletteTarget.Mask, 0.1f));

        // Time to enter the desolated world

        yield return Wait.ForSeconds(0.1f);

        stopPlayingSound = new StopPlayingSounds(world);
        // World sounds stop here without a fade.
        SoundServices.Stop(SoundLayer.World, false);
        yield return Wait.ForSeconds(2.5f);
        stopPlayingSound?.Dispose();

        SaveServices.PersistWorld(world);

        yield return Wait.NextFrame;

#pragma warning disable CA2000 // Dispose objects before losing scope
        border.Dispose();
#pragma warning restore CA2000 // Dispose objects before losing scope

        dead = default;
        corpse = null;
        stopPlayingSound = null;

        // Go to the next scene.
        border = new CinematicBorder(world, false);
        SaveServices.SetSoundValue("MasterBusQuantampDrive", 1f);
        // A fixed 6 s hold, after which the death drawing is removed and the glitch is cleared.
        yield return Wait.ForSeconds(6);

        transition.RemoveCustomDraw();
        RoadEffectServices.SetGlitch(0);

        // The day advance and quick save happen right before switching to the respawn world, with
        // no moth-day check and no summary.
        Guid currentWorld = LibraryServices.GetCurrentRespawnWorld();
        save.TrackCurrentWorld(currentWorld);
        save.AdvanceDay(world, 0.34f, AdvanceTimeFlags.None);
        SaveServices.QuickSave();
        // Immediately go to the next day
        LevelServices.SwitchScene(currentWorld);

        // Enter THE NEXT DAY

        border.Dispose();
    }

    /// <summary>
    /// Bit flags for GameOver that can be combined with |; None runs the full sequence.
    /// </summary>
    [Flags]
    public enum GameOverProperties : int
    {
        None = 0,
        SkipAdvanceDay = 1 << 0,
        SkipCorpse = 1 << 1,
        SkipDrawingCorpseOnEnd = 1 << 2,
        Unused1 = 1 << 3,
        SkipEndOfDaySummary = 1 << 4,
    }

    /// <summary>
    /// Installs a custom draw on effect that runs every frame until the draw is removed. It draws
    /// playerDeathAnim moving from the player's screen position toward the screen centre, timed
    /// from start, which is the current time plus delay.
    /// </summary>
    public static void FionaDeath(Bang.Entities.Entity effect, Portrait playerDeathAnim, Vector2 playerPosition, float delay, float zoom, bool firstDeath)
    {
        float start = Game.NowUnscaled + delay;
        effect.SetCustomDraw((render) =>
        {
            // age is counted from start, so it is negative during the delay. The glitch is forced
            // to 0 on every draw while this drawing is active.
            float age = Game.NowUnscaled - start;
            RoadEffectServices.SetGlitch(render, 0);

            // Movement progress, eased cube-in, begins 1 s after start and lasts 10 s on a first
            // death or 5 s otherwise.
            float t = Calculator.ClampTime(age - 1f, firstDeath ? 10 : 5, EaseKind.CubeIn);
            // Used only on a first death: a circ-out value starting 0.8 s after start and running
            // over 8 s. At 1 it halves the scale, makes the colour fully transparent and rotates
            // the portrait by π/4.
            float verticalMovementLerp = firstDeath ? Calculator.ClampTime(age - 0.8f, 8f, EaseKind.CircOut) : 0;

            // Both points are in scaled screen pixels. The target sits 10 pixels (first death) or
            // 30 pixels below the centre, times the viewport scale, and the interpolated point is
            // rounded to whole pixels.
            Vector2 playerScreenPosition = render.Camera.WorldToScreenPosition(playerPosition) * render.Viewport.Scale;
            Vector2 screenCenter = (Vector2)(render.Viewport.Size * 0.5f) + (Vector2)new Point(0, firstDeath ? 10 : 30) * render.Viewport.Scale;
            Vector2 position = (Vector2)Vector2.Lerp(playerScreenPosition, screenCenter, t).Point();

            // The fade-in is measured from the moment FionaDeath was called (start minus delay)
            // over 0.1 s. A FadeSprite on effect multiplies it by one minus the eased fade
            // progress, so the 1 s fade set in GameOver brings it to 0.
            float fadeInAlpha = Calculator.ClampTime(Game.NowUnscaled - (start - delay), 0.1f);
            if (effect.TryGetFadeSprite() is FadeSpriteComponent fade)
            {
                fadeInAlpha *= 1 - Calculator.ClampTime(Game.NowUnscaled - fade.FadeStartTime, fade.FadeEndTime - fade.FadeStartTime, EaseKind.CircOut);
            }
            // Drawn in batch 10 with the subpixel offset added; scale, colour and rotation combine
            // the zoom with the first-death descent values.
            RenderServices.DrawPortrait(render.GetBatch(10), playerDeathAnim, position + render.SubPixelOffset, new DrawInfo(0) { Scale = render.Viewport.Scale * zoom * (1 - verticalMovementLerp * 0.5f), Color = Color.White * fadeInAlpha * (1 - verticalMovementLerp), Rotation = verticalMovementLerp * MathF.PI * 0.25f });
        });
    }
}
