/*
 * Centralises the player character's setup, appearance and reactive barks. Creating or resetting
 * the player goes through InitializePlayer, which reads the clothes value stored on the save's
 * gameplay blackboard and picks the matching sprite. Most bark methods share one pattern: they
 * return early once a one-time flag on the save is set, try a sword voice line through
 * PlaySwordEvent on a random chance, fall back to a player animation event if that fails, and then
 * set the flag. PlaySwordEvent gates every sword line on quest progress, an active dialog line and
 * the sword character's presence. A static dictionary and timestamps on the save carry state
 * between calls.
 */
using System.Numerics;
using System.Collections.Generic;
using System.Collections.Immutable;
using Bang.Entities;
using Bang.Systems;
using Bang.Components;
using Bang;
using Bang.StateMachines;
using Murder.Assets;
using Murder.Services;
using Murder.Components;
using Murder.Components.Graphics;
using Murder.Utilities;
using Murder.Core.Sounds;
using Murder.Core;
using Murder.Diagnostics;
using Murder.Core.Geometry;
using Murder.Core.Dialogs;
using Road.Core;
using Road.Components;
using Road.Components.Interactions;
using Road.Assets;
using Road.Messages;
using Road.StateMachines;
using Road.StateMachines.Skills;
using Road.Core.Ui;
using Murder.Core.Physics;
using Murder.Core.Graphics;
using Murder.Utilities.Attributes;
using Road.Core.Skills;
using Road.Core.Inventory;
using System.Collections;
using Murder.Core.Input;
using Bang.Contexts;
using Murder;
using Bang.Interactions;
using Road.Core.Dialogs;

namespace Road.Services;

public static class PlayerServices
{
    /// <summary>
    /// Gets or create a new player.
    /// </summary>
    public static Entity GetOrCreatePlayer(this World world) =>
        world.TryGetUniqueEntityPlayer() ?? CreatePlayer(world);

    /// <summary>
    /// Create a new player.
    /// </summary>
    public static Entity CreatePlayer(World world)
    {
        // The player is built from the prefab stored in the road library, so any change to that
        // asset changes every freshly created player.
        RoadLibraryAsset lib = LibraryServices.GetRoadLibrary();
        Entity e = AssetServices.Create(world, lib.Player);
        
        return InitializePlayer(world, e, NpcInitializeFlags.None);
    }

    /// <summary>
    /// Brings an existing or new player entity in line with the save by resetting it to the prefab
    /// when needed, applying the clothes sprite, reactivating a pocket skill and refreshing
    /// effects, in that order.
    /// </summary>
    public static Entity InitializePlayer(World world, Entity e, NpcInitializeFlags flags = NpcInitializeFlags.None)
    {
        // An entity without a position has never been placed, so it is rebuilt from the prefab
        // just as when ForceReset is passed. Otherwise its current components are kept.
        if (!e.HasPosition() || flags.HasFlag(NpcInitializeFlags.ForceReset))
        {
            RoadLibraryAsset lib = LibraryServices.GetRoadLibrary();
            AssetServices.ReplaceEntity(world, e, lib.Player);
            // The refresh message goes out right after the replacement so that listeners see the
            // rebuilt components before clothes and skills are applied below.
            e.SendRefreshMessage();
        }

        RoadSaveData save = SaveServices.GetOrCreateSave();

        // The clothes are stored as a number on the blackboard and cast to the enum, so the stored
        // value must match a PlayerClothes member for a sprite to be found.
        PlayerClothes clothes = (PlayerClothes)save.GameplayBlackboard.FionaClothes;

        UpdatePlayerClothes(clothes, e);

        if (save.IsPocketActive)
        {
            // A pocket skill is only re-sent an Activate cast when the pocket is active and a
            // skill actually sits in the Pocket_Hands slot. An empty slot does nothing.
            var currentSkill = save.TryGetSkillAt(EquipmentSlot.Pocket_Hands);
            if (currentSkill is { })
            {
                e.SendSkillCastMessage(SkillCastState.Activate);
            }
        }

        UpdatePlayerEffectsIfNeeded(save, clothes, e);


        return e;
    }

    /// <summary>
    /// The clothes parameter is ignored. Each call only removes the force-animation-on-chance
    /// component from the player.
    /// </summary>
    public static void UpdatePlayerEffectsIfNeeded(RoadSaveData save, PlayerClothes __, Entity player)
    {
        player.RemoveForceAnimationOnChance();
    }

    /// <summary>
    /// Looks up the idle sprite for the given clothes. When there is none, it logs an error and
    /// returns before touching the drop shadow or the sprite, so the entity keeps its previous
    /// look.
    /// </summary>
    private static void UpdatePlayerClothes(PlayerClothes target, Entity e)
    {
        AgentSpriteComponent? sprite = LibraryServices.GetPlayerStyles().GetAgentSprite(target, PlayerAnimation.Idle);
        
        if (sprite == null)
        {
            GameLogger.Error($"Missing sprite for player with clothes {target}.");
            return;
        }
        // Only the virtual outfit disables the drop shadow. Every other outfit removes the marker,
        // so switching away from virtual brings the shadow back.
        if (target == PlayerClothes.PlayerVirtual)
        {
            e.SetDisableDropShadow();
        }
        else
        {
            e.RemoveDisableDropShadow();
        }

        e.SetAgentSprite(sprite.Value);
    }

    /// <summary>
    /// Resolves the sprite for the clothes currently saved and the requested animation. When there
    /// is no sprite, it logs an error and returns a default component rather than throwing.
    /// </summary>
    public static AgentSpriteComponent GetPlayerSpriteComponent(PlayerAnimation animation)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        PlayerStyleAsset player = LibraryServices.GetPlayerStyles();
        PlayerClothes clothes = (PlayerClothes)save.GameplayBlackboard.FionaClothes;

        AgentSpriteComponent? sprite = player.GetAgentSprite(clothes, animation);
        
        if (sprite == null)
        {
            GameLogger.Error($"Missing sprite for player with clothes {clothes}.");
            return default;
        }

        return sprite.Value;
    }

    /// <summary>
    /// Maps the flag straight onto the enum's underlying values, 1 when sitting and 0 otherwise, so
    /// the enum must keep those values for this overload to choose correctly.
    /// </summary>
    public static AgentSpriteComponent GetPlayerSpriteComponent(bool isSitting) =>
        GetPlayerSpriteComponent((PlayerAnimation)(isSitting ? 1 : 0));

    /// <summary>
    /// Picks an animation name from the crash flag and the saved clothes. For example, a crash in
    /// city clothes gives "crashed-city", a crash in anything else gives "crashed", and a normal
    /// sleep always gives "sleeping" whatever the clothes.
    /// </summary>
    public static string GetPlayerSleepAnimation(bool isCrash)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        PlayerClothes clothes = (PlayerClothes)save.GameplayBlackboard.FionaClothes;

        if (!isCrash)
        {
            return "sleeping";
        }

        if (clothes == PlayerClothes.PlayerCity)
        {
            return "crashed-city";
        }

        return "crashed";
    }

    /// <summary>
    /// The crash flag is checked first, so pajamas only matter for a normal wake-up. For example, a
    /// crash in pajamas gives "crash-wake-up" and not "wake_up_pj".
    /// </summary>
    public static string GetPlayerWakeupAnimation(bool isCrash)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        PlayerClothes clothes = (PlayerClothes)save.GameplayBlackboard.FionaClothes;

        if (isCrash)
        {
            if (clothes == PlayerClothes.PlayerCity)
            {
                return "crash-wakeup-city";
            }

            return "crash-wake-up";
        }

        if (clothes == PlayerClothes.PlayerPajamas)
        {
            return "wake_up_pj";
        }

        return "wake up";
    }

    /// <summary>
    /// Clears the movement and posture modifiers, then resets the sprite to the standing variant
    /// for the current clothes, so a player who was sitting no longer shows the sitting sprite.
    /// </summary>
    public static void RemovePlayerModifiers(Entity player)
    {
        player.RemoveAgentSpeedMultiplier();

        player.RemoveIsSitting();
        player.RemoveStrafing();
        player.RemoveStopSelectedSkills();
        player.SetAgentSprite(GetPlayerSpriteComponent(false));
    }

    /// <summary>
    /// Ends any cutscene before spawning the soul-bond UI effect, then gives it a state machine
    /// bound to the NPC and returns the entity to the caller.
    /// </summary>
    public static Entity TriggerSoulbond(World world, NpcId with, Vector2 offset)
    {
        var skin = LibraryServices.GetUiSkin();

        CinematicServices.ResumeFromCutscene(world);

        var entity = AssetServices.Create(world, skin.SoulboundUi.GameplayEffect);
        entity.SetStateMachine(new StateMachineComponent<SoulBondStateMachine>(new SoulBondStateMachine(with)));

        // The effect sits at a fixed (-2, -35) from the caller's offset. For example, an offset of
        // (10, 0) places it at (8, -35).
        entity.SetPosition(new Vector2(-2, -35) + offset);
        return entity;
    }

    /// <summary>
    /// Whether or not a character clothes is within the requirements of a skill.
    /// </summary>
    public static bool IsMet(this ClothesRequirement clothes)
    {
        // Requires takes precedence over Forbids. When both are set, only Requires is checked, and
        // when neither is set, the requirement always counts as met.
        RoadSaveData save = SaveServices.GetOrCreateSave();
        PlayerClothes current = (PlayerClothes)save.GameplayBlackboard.FionaClothes;

        if (clothes.Requires is PlayerClothes required)
        {
            return current == required;
        }
        else if (clothes.Forbids is PlayerClothes forbidden)
        {
            return current != forbidden;
        }

        return true;
    }

    /// <summary>
    /// Whether or not the player is getting busy for a cutscene
    /// </summary>
    public static bool IsPlayerBusy(this Entity player)
    {
        // Any one of the four components is enough to count the player as busy.
        return player.HasIsSitting() || player.HasIsLeaning() || player.HasDisableAgent() || player.HasAgentPauseRuntime();
    }

    /// <summary>
    /// Whether or not the player is wearing an specific cloth or any of multiple.
    /// </summary>
    public static bool IsPlayerWearing(PlayerClothesFlags flags)
    {
        // An empty flag set can never match, so it returns false before reading the save.
        if (flags == 0)
        {
            return false;
        }

        var save = Road.Services.SaveServices.GetOrCreateSave();
        if (save == null)
        {
            return false;
        }

        // Converts the single current outfit to a flag and masks it. For example, asking for
        // PlayerCity or PlayerPajamas while wearing city clothes gives a nonzero intersection and
        // returns true.
        PlayerClothesFlags currentFlag = ((PlayerClothes)save.GameplayBlackboard.FionaClothes).AsFlag();

        return (flags & currentFlag) != 0;
    }

    /// <summary>
    /// Gets the player clothes as a flag.
    /// </summary>
    public static PlayerClothesFlags AsFlag(this PlayerClothes clothes) => clothes switch
    {
        PlayerClothes.PlayerPajamas => PlayerClothesFlags.PlayerPajamas,
        PlayerClothes.PlayerCity => PlayerClothesFlags.PlayerCity,
        PlayerClothes.PlayerVirtual => PlayerClothesFlags.PlayerVirtual,
        PlayerClothes.PlayerBloodied => PlayerClothesFlags.PlayerBloodied,
        _ => PlayerClothesFlags.PlayerHoodieWithBackpack
    };

    /// <summary>
    /// Whether or not a character clothes is within the requirements of a skill.
    /// </summary>
    public static bool IsMet(this BuffsRequirements buffs)
    {
        // Owning the required buff passes at once, without the forbidden list being checked.
        // Lacking it does not fail on its own: the check then goes on to the forbidden buffs and
        // passes unless one of them is held.
        var save = Road.Services.SaveServices.GetOrCreateSave();

        if (buffs.Requires is {} requires)
        {
            if (save.HasBuff(requires))
            {
                return true;
            }
        }
        
        if (buffs.ForbidsBuffs is { } forbidsBuffs)
        {
            // Any single forbidden buff that is held fails the requirement, and an empty list
            // passes.
            foreach (var forbids in forbidsBuffs)
            {
                if (save.HasBuff(forbids))
                {
                    return false;
                }
            }
            return true;
        }

        return true;
    }

    public static PlayerClothes GetPlayerClothes() => (PlayerClothes)SaveServices.GetOrCreateSave().GameplayBlackboard.FionaClothes;

    /// <summary>
    /// Moves the player and snaps the camera-follow entity only when it would otherwise have to
    /// travel far, so short moves still ease the camera.
    /// </summary>
    public static void ForcePlayerPosition(World world, Entity player, Vector2 position)
    {
        player.SetPosition(position);
            
        if (world.TryGetUniqueEntityCameraFollow() is Entity cameraFollow)
        {
            // Squared lengths are compared to avoid a square root. The camera only jumps when it
            // is more than three grid cells away from the new position.
            if ((cameraFollow.GetPosition().ToVector2() - position).LengthSquared() > MathF.Pow(3 * Grid.CellSize, 2))
            {
                // The camera is placed 25 units up and left of the player rather than exactly on
                // it.
                cameraFollow.SetPosition(position + new Vector2(-25, -25));
            }
                
        }
    }

    /// <summary>
    /// Sets the village music flag on the gameplay blackboard through its name, so renaming the
    /// property keeps this in sync.
    /// </summary>
    public static void AfterSlotAdvance()
    {
        SaveServices.SetGameplayValue(nameof(RoadSaveData.GameplayBlackboard.VillageMusicPlaying), true);
    }

    /// <summary>
    /// Plays only the sound part of a player sprite event, and only when a save exists and no
    /// dialog line entity is on screen, so barks never talk over dialog.
    /// </summary>
    public static void PlayPlayerEvent(World world, string id)
    {
        RoadSaveData? save = SaveServices.TryGetSave();
        if (save is null) return;

        if (world.TryGetUniqueEntityLine() is not null)
        {
            return;
        }

        // An id that is missing from the event table, or an entry without a sound, is silently
        // ignored.
        if (LibraryServices.GetPlayerEvents().Events.TryGetValue(id, out SpriteEventInfo info))
        {
            if (info.Sound is SoundEventId @event)
            {
                SoundServices.PlayFromListenerPosition(@event);
            }
        }

        return;
    }

    /// <summary>
    /// Checks if it's something that came from the player.
    /// </summary>
    public static bool IsFromPlayer(World world, Entity dealer)
    {
        // Tries three sources in turn: the dealer itself, the root of its parent chain, and the
        // entity named as its owner. An owner id that no longer resolves to an entity counts as
        // not from the player.
        if (dealer.HasPlayer())
        {
            return true;
        }
        var root = EntityServices.FindRootEntity(dealer);
        if (root.HasPlayer())
        {
            return true;
        }

        if (dealer.TryGetOwner() is { } ownerReference)
        {
            if(world.TryGetEntity(ownerReference.Owner) is Entity owner)
            {
                return owner.HasPlayer();
            }
        }

        return false;
    }

    /// <summary>
    /// The blackboard flags are checked in a fixed order, so noodles win over eggs when both are
    /// set, and soup is the fallback when neither is.
    /// </summary>
    public static Guid FavoriteFood(RoadSaveData save)
    {
        var lib = LibraryServices.GetRoadLibrary();
        if (save.GameplayBlackboard.FavoriteNoodles)
            return lib.Quests.FavoriteNoodles;
        if (save.GameplayBlackboard.FavoriteEggs)
            return lib.Quests.FavoriteEggs;

        return lib.Quests.FavoriteSoup;
    }

    /// <summary>
    /// Records a poison death at most once. The flag is only written when it is still false and the
    /// save currently has the poisoned buff.
    /// </summary>
    public static void RecordStatusAfterDying()
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        RoadLibraryAsset roadLib = LibraryServices.GetRoadLibrary();

        if (!save.StateBlackboard.DidFionaEverDieFromPoison)
        {
            if (save.HasBuff(roadLib.Buffs.Poisoned))
            {
                SaveServices.SetStateValue(nameof(StateBlackboard.DidFionaEverDieFromPoison), true);
            }
        }
    }

    /// <summary>
    /// Shows the stamina-fail sweat effect on a named "sweat" child, reusing the child when it
    /// still exists and creating it otherwise. A coin flip mirrors the sprite so that repeats look
    /// different.
    /// </summary>
    public static void Sweat(Entity player, World world)
    {
        RoadLibraryAsset roadLib = LibraryServices.GetRoadLibrary();
        
        ImageFlip flip = Game.Random.FlipACoin() ? ImageFlip.Horizontal : ImageFlip.None; 
        Entity? child = player.TryFetchChild("sweat");
        if (child is not null)
        {
            // The reused child gets its destroy-on-animation-complete component again and is
            // reactivated so that it replays.
            child.SetDestroyOnAnimationComplete(DestroyOnAnimationCompleteFlags.Destroy);
            child.SetFlipSprite(flip);
            child.Activate();
        }
        else
        {
            // A new child is marked as not persisted on save, so saved games never contain sweat
            // effects.
            child = world.AddEntity(
                new PositionComponent(),
                new SpriteComponent(roadLib.Effects.StaminaFail)
                {
                    YSortOffset = 100,
                    RotateWithFacing = true
                },
                new FlipSpriteComponent(flip),
                new DestroyOnAnimationCompleteComponent(DestroyOnAnimationCompleteFlags.Destroy),
                new DoNotPersistEntityOnSaveComponent());
            player.AddChild(child.EntityId, "sweat");
        }
    }

    /// <summary>
    /// Interrupts everything the player might be doing. Each lookup may find nothing, which is why
    /// every call is null-conditional, and a null player still clears the skill and the pressed
    /// interaction.
    /// </summary>
    public static void ResetPlayerSkillOrDashOrInteractions(World world, Entity? player)
    {
        Entity? lastSkill = world.TryFindSkillEntity(EquipmentSlot.Pocket_Hands);
        // The deactivate cast is sent before Destroy, which gives the skill a chance to react
        // while the entity still exists.
        lastSkill?.SendSkillCastMessage(SkillCastState.DeactivateAndDestroy);
        lastSkill?.Destroy();

        Entity? lastPressing = world.TryFindCurrentlyPressing();
        lastPressing?.SendInterruptMessage();

        player?.RemoveDashing();

        Entity? sword = player?.TryFetchChild("Sword");
        sword?.SendInterruptMessage();
    }

    /// <summary>
    /// Returns true only when a sword line was found and scheduled, and callers use that result to
    /// decide whether to fall back to a player animation.
    /// </summary>
    public static bool PlaySwordEvent(World world, string id, SwordEventFlags flags = SwordEventFlags.None)
    {
        RoadSaveData save = SaveServices.TryGetSave();
        // Quest progress must be above 1, so values 0 and 1 block every sword line even when
        // BypassChecks is passed.
        if (save is null || save.QuestBlackboard.SwordQuestProgress <= 1)
        {
            return false;
        }

        // An active dialog line blocks the bark before the bypass flag is even considered.
        if (world.TryGetUniqueEntityLine() is not null)
        {
            return false;
        }

        if (!flags.HasFlag(SwordEventFlags.BypassChecks))
        {
            // Fang needs to be out of his sword for these conditions.
            if (!save.GameplayBlackboard.IsFangHere)
            {
                return false;
            }

            if (save.GameplayBlackboard.IsInsideSimulation)
            {
                return false;
            }
        }
        
        SoundEventId? @event = FindSwordEvent(id);
        if (@event is { })
        {
            var skin = LibraryServices.GetUiSkin();
            // Reuses the existing balloon UI entity when one is present and otherwise creates it
            // from the skin, so repeated barks share a single balloon.
            Entity? balloon = world.TryGetUniqueEntityFangUiBalloon() ?? AssetServices.TryCreate(world, skin.Fang.BalloonUi);
            if (balloon is not null)
            {
                EntityServices.PlaySpriteAnimation(balloon, ["appear", "happy"]);
            }

            balloon?.SetDoNotPersistEntityOnSave();
            balloon?.RemoveAlpha();
            // Setting it again restarts the two-second wait on every bark, so a balloon that is reused
            // keeps showing for the full time.
            balloon?.SetWaitForSecondsBefore(2);

            // The sound starts 0.3 seconds after the balloon appears, with DoNotPause so that it
            // still fires while the game is paused.
            CoroutineServices.FireAfter(world, 0.3f, () =>
            {
                _ = SoundServices.PlayFromListenerPosition(@event.Value, _swordEventDuration);
            },
            CoroutineFlags.DoNotPause);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Looks up a sword event by id and returns its sound, or null when the id is unknown or the
    /// entry has no sound.
    /// </summary>
    public static SoundEventId? FindSwordEvent(string id)
    {
        if (LibraryServices.GetSwordEvents().Events.TryGetValue(id, out SpriteEventInfo info))
        {
            if (info.Sound is SoundEventId @event)
            {
                return @event;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the id of a line to play, or null, and checks the conditions in priority order so
    /// the first match wins. The hookshot and fishing cases set their flag before returning, so
    /// each of them fires only once.
    /// </summary>
    public static string? CheckForFangEvent(World world, RoadSaveData save)
    {
        if (save.StateBlackboard.FangSomeonesHere)
        {
            return "map/someoneshere";
        }
        // When equipping the hookshot
        RoadLibraryAsset roadLib = LibraryServices.GetRoadLibrary();
        if (save.StateBlackboard.EquippedHookshot && save.IsItemEquipped(roadLib.Quests.Hookshot) && !save.StateBlackboard.FangTalkedAboutEquippedHookshot)
        {
            SaveServices.SetStateValue(nameof(StateBlackboard.FangTalkedAboutEquippedHookshot), true);
            return "gameplay/hookshot";
        }

        // This branch returns nothing. It only starts a delayed coroutine, then falls through to
        // the fishing check, so a fishing line can still be returned in the same call.
        if (CombatServices.IsHappyAboutKillingEnemy(save.StateBlackboard.EnemyKilledKind) && save.StateBlackboard.KilledThemAll is true && save.StateBlackboard.AlmostDied is false)
        {
            // The cooldown is measured from the last combat-over bark. With a last bark at 100, a
            // new one can only be scheduled once Game.Now passes 340.
            if (Game.Now > save.Sword_LastTimeBarkedCombatOver + _cooldownEndOfCombatBark)
            {
                CoroutineServices.RunCoroutine(world, WaitToBarkOnFinishedEnemies(world, save, save.StateBlackboard.EnemyKilledKind), CoroutineFlags.None);
            }
        }

        // The 50% roll happens each time this is called, so a successful fishing result may take
        // several calls before it is mentioned.
        if (save.StateBlackboard.SucceededFishing is true && save.StateBlackboard.FangTalkedAboutSucceededFishing is false && Game.Random.TryWithChanceOf(0.5f))
        {
            SaveServices.SetStateValue(nameof(StateBlackboard.FangTalkedAboutSucceededFishing), true);
            return Game.Random.Next(3) switch
            {
                0 => "words/wow-impressed",
                1 => "words/nailedit-impressed",
                _ => "words/thatsit-impressed"
            };
        }


        return default;
    }

    /// <summary>
    /// Passed to the sound service as the duration of each sword line.
    /// </summary>
    const int _swordEventDuration = 10;

    /// <summary>
    /// Minimum gap, in Game.Now units, between combat-over barks. It is checked both when the
    /// coroutine is scheduled and again after its wait.
    /// </summary>
    private static readonly int _cooldownEndOfCombatBark = 240;

    /// <summary>
    /// Waits two units of Game.Now, then checks again that combat is still over, that the killed
    /// kind has not changed, that the cooldown has passed and that the world is not frozen. Only
    /// then does it bark, on a 15% chance.
    /// </summary>
    public static IEnumerator<Wait> WaitToBarkOnFinishedEnemies(World world, RoadSaveData save, ThreatKind kind)
    {
        var waitUntil = Game.Now + 2;
        while (Game.Now <= waitUntil)
        {
            yield return Wait.NextFrame;
        }

        // Rechecking here stops a stale bark when a new fight started or another bark already ran
        // while this coroutine was waiting.
        if (save.SoundBlackboard.IsPlayerInCombat || save.StateBlackboard.EnemyKilledKind != kind || Game.Now <= (save.Sword_LastTimeBarkedCombatOver + _cooldownEndOfCombatBark))
        {
            yield return Wait.Stop;
        }

        if (world.TryGetUniqueEntityFreezeWorld() is not null)
        {
            yield return Wait.Stop;
        }

        if (!Game.Random.TryWithChanceOf(0.15f))
        {
            yield return Wait.Stop;
        }

        string? id = null;

        // Cute and harmless kinds leave the id null, so killing them never produces a bark, while
        // unlisted kinds share the common pool.
        switch (kind)
        {
            case ThreatKind.Boss:
            case ThreatKind.Scary:
                id = Game.Random.Next(3) switch
                {
                    0 => "fight/whatelse",
                    1 => "fight/itsoveritsover",
                    _ => "fight/worthit",
                }; 
                break;

            case ThreatKind.Cute:
            case ThreatKind.Harmless:
                break;

            case ThreatKind.Common:
            default:
                id = Game.Random.Next(4) switch
                {
                    0 => "words/nailedit-impressed",
                    1 => "fight/worthit",
                    2 => "words/thatsit-impressed",
                    _ => "fight/whatelse"
                };
                break;
        }
        
        if (id is null)
        {
            yield return Wait.Stop;
            yield break;
        }

        // The cooldown timestamp only moves when the line really played, so a blocked bark does
        // not delay the next attempt.
        if (PlaySwordEvent(world, id, SwordEventFlags.None))
        {
            save.Sword_LastTimeBarkedCombatOver = Game.Now;
        }
    }

    /// <summary>
    /// Fires at most once per save, and only after a death has been recorded. The flag is set
    /// whether the sword spoke or the player reaction played.
    /// </summary>
    public static void BarkOnAlmostDied(RoadSaveData save, World world, Entity player)
    {
        if (save.StateBlackboard.TalkedAlmostDying)
        {
            return;
        }

        if (!save.GameplayBlackboard.HasDied)
        {
            return;
        }

        bool fangHasBarked = false;
        if (save.GameplayBlackboard.IsFangHere && Game.Random.TryWithChanceOf(0.5f))
        {
            string? id = Game.Random.Next(3) switch
            {
                0 => "gameplay/fionaloosing-stillhere",
                1 => "gameplay/fionaloosing-almostthere",
                _ => "gameplay/fionaloosing-dontdieyet",
            };
            if (PlaySwordEvent(world, id, SwordEventFlags.None))
            {
                fangHasBarked = true;
            }
        }

        // The player's death reaction is the fallback when the 50% roll fails or PlaySwordEvent
        // refuses.
        if (!fangHasBarked)
        {
            player.SendAnimationEventMessage("reaction-death");
        }
        SaveServices.SetStateValue(nameof(StateBlackboard.TalkedAlmostDying), true);
    }

    /// <summary>
    /// The id stays empty when it is neither morning nor afternoon, so nothing plays then. An
    /// afternoon after a death uses the four-line pool, and any other afternoon uses the single
    /// afternoon line.
    /// </summary>
    public static void BarkOnWakeUp(RoadSaveData save, World world)
    {
        if (save.GameplayBlackboard.IsFangHere)
        {
            string id = "";
            if (save.GameplayBlackboard.IsMorning)
            {
                id = Game.Random.Next(4) switch
                {
                    0 => "gameplay/wakeup-goodmorning",
                    1 => "gameplay/wakeup-hi",
                    2 => "words/wellwellwell",
                    _ => "emote/balloon-oh",
                };
            }
            else if (save.GameplayBlackboard.IsAfternoon) 
            { 
                if (save.GameplayBlackboard.DiedYesterday)
                {
                    id = Game.Random.Next(4) switch
                    {
                        0 => "gameplay/finishedbattle-okletsgo",
                        1 => "gameplay/wakeup-herewegoagain",
                        2 => "words/wellwellwell",
                        _ => "emote/balloon-oh",
                    };
                }
                else
                {
                    id = Game.Random.Next(1) switch
                    {
                        _ => "gameplay/wakeup-afternoon",
                    };
                }
            }

            if (!string.IsNullOrEmpty(id))
            { 
                PlaySwordEvent(world, id);
            }
        }
    }

    /// <summary>
    /// Barks when the backpack has already reached its limit.
    /// </summary>
    public static void ComplainOnBackpackNoSpace(RoadSaveData save, World world, Entity target)
    {
        // Nothing happens while the inventory limit is 7 or less, or once this complaint has
        // already been made.
        if (save.InventoryLimit <= 7 || save.GameplayBlackboard.ComplainedInventoryFull is true)
        {
            return;
        }

        // The conditions short-circuit, so PlaySwordEvent is attempted only when the sword is
        // present and the 25% roll passes. Any failure along that chain plays the player's
        // no-space reaction instead.
        if (!save.GameplayBlackboard.IsFangHere || !Game.Random.TryWithChanceOf(0.25f) || !PlaySwordEvent(world, "gameplay/inventory-full"))
        {
            target.SendAnimationEventMessage("reaction-no-space");
        }
        
        SaveServices.SetGameplayValue(nameof(GameplayBlackboard.ComplainedInventoryFull), true);
    }

    /// <summary>
    /// Barks when the player tried to access the skills but the sword was somewhere else.
    /// </summary>
    public static void ComplainCantUseSword(RoadSaveData save, Entity target)
    {
        // Throttles this reaction to one per 5 units of Game.Now. The timestamp is updated even
        // when no target was given, which still starts a new cooldown.
        if (Game.Now <= save.Sword_LastTimeBarkedCantUse + 5)
        {
            return;
        }
            
        if (target is not null)
        {
            target.SendAnimationEventMessage("frustrated");
        }

        save.Sword_LastTimeBarkedCantUse = Game.Now;
    }

    /// <summary>
    /// Barks when the player is carrying too much.
    /// </summary>
    public static void ComplainOnEncumbered(RoadSaveData save, Entity target)
    {
        // One-time reaction that is also held back during combat. Since the flag is not set in
        // that case, it can still fire after the fight.
        if (save.GameplayBlackboard.ComplainedEncumbered || save.SoundBlackboard.IsPlayerInCombat)
        {
            return;
        }

        if (target is not null)
        {
            target.SendAnimationEventMessage("reaction-encumbered");
        }

        SaveServices.SetGameplayValue(nameof(GameplayBlackboard.ComplainedEncumbered), true);
    }

    /// <summary>
    /// Plays the error sound and the too-tired UI warning, lets the tired complaint run, then calls
    /// SpendStamina with an amount of 0 and the AlertIfLow style.
    /// </summary>
    public static void PlayTooTiredWarning(UiSkinAsset skin, RoadSaveData save, World world, Entity player)
    {
        SoundServices.Play(LibraryServices.GetUiSoundDatabase().HarvestError);

        player.SendInteractionUiWarningMessage(skin.TooTired.Guid);

        PlayerServices.ComplainOnTired(save, world, player);
        save.SpendStamina(world, 0, StaminaAlertStyle.AlertIfLow);
    }

    /// <summary>
    /// Same pattern as the other one-time barks: a 50% chance of a random sword line out of five,
    /// the player's tired reaction as the fallback, and the flag set in both cases.
    /// </summary>
    public static void ComplainOnTired(RoadSaveData save, World world, Entity target)
    {
        if (save.GameplayBlackboard.ComplainedCantInteractNoStamina)
        {
            return;
        }

        bool fangHasBarked = false;

        if (save.GameplayBlackboard.IsFangHere && Game.Random.TryWithChanceOf(0.5f))
        {
            string? id = Game.Random.Next(5) switch
            {
                0 => "gameplay/fionatired-dontpushtoofar",
                1 => "gameplay/fionatired-fangtired",
                2 => "gameplay/fionatired-stopfortoday",
                3 => "gameplay/fionatired-takeabreak",
                _ => "gameplay/fionatired-youlooktired",
            };

            if (PlaySwordEvent(world, id, SwordEventFlags.None))
            {
                fangHasBarked = true;
            }
        }

        if (!fangHasBarked)
        { 
            target.SendAnimationEventMessage("reaction-interact-tired");
        }
        
        SaveServices.SetGameplayValue(nameof(GameplayBlackboard.ComplainedCantInteractNoStamina), true);
    }

    /// <summary>
    /// Plays the player's cannot-interact reaction once per save and then sets the flag.
    /// </summary>
    public static void ComplainCantInteractWithoutItem(RoadSaveData save, Entity target)
    {
        if (save.GameplayBlackboard.ComplainedCantInteractWithoutItem)
        {
            return;
        }

        target.SendAnimationEventMessage("reaction-cant-interact");

        SaveServices.SetGameplayValue(nameof(GameplayBlackboard.ComplainedCantInteractWithoutItem), true);
    }

    /// <summary>
    /// Picks one of two animation ids with equal chance, then marks the complaint as done.
    /// </summary>
    public static void ComplainCantInteractWithoutKeyItem(RoadSaveData save, Entity target)
    {
        if (save.GameplayBlackboard.ComplainedCantInteractWithoutKeyItem)
        {
            return;
        }

        string animation = Game.Random.Next(2) == 0 ? "words/cant-interact-nope" : "words/cant-interact-ugh";

        target.SendAnimationEventMessage(animation);

        SaveServices.SetGameplayValue(nameof(GameplayBlackboard.ComplainedCantInteractWithoutKeyItem), true);
    }

    /// <summary>
    /// One-time player reaction for trying to interact while wearing pajamas.
    /// </summary>
    public static void ComplainCantInteractOnPajamas(RoadSaveData save, Entity target)
    {
        if (save.GameplayBlackboard.ComplainedPajamas)
        {
            return;
        }

        target.SendAnimationEventMessage("reaction-pajamas");

        SaveServices.SetGameplayValue(nameof(GameplayBlackboard.ComplainedPajamas), true);
    }

    /// <summary>
    /// Counts repeated failed interactions per entity id. The dictionary is static, so the counts
    /// outlive a single world and are only cleared once the generic complaint flag is set.
    /// </summary>
    private static readonly Dictionary<int, int> _targetsComplainedInARoll = new();

    /// <summary>
    /// Stays silent for the first two failures on the same target and only tries to bark from the
    /// third onward. For example, counts go 0→1 and return, 1→2 and return, then 2→3 and go on to
    /// the bark attempt.
    /// </summary>
    public static void ComplainCantInteractGeneric(RoadSaveData save, World world, Entity target)
    {
        if (save.GameplayBlackboard.ComplainedCantInteractGeneric)
        {
            if (_targetsComplainedInARoll.Count > 0)
            {
                _targetsComplainedInARoll.Clear();
            }
            return;
        }

        if (!_targetsComplainedInARoll.TryGetValue(target.EntityId, out int count))
        {
            count = 0;
        }
        _targetsComplainedInARoll[target.EntityId] = count + 1;

        if (count < 2)
        {
            return;
        }

        bool fangHasBarked = false;

        if (save.GameplayBlackboard.IsFangHere && Game.Random.TryWithChanceOf(0.5f))
        {
            string? id = Game.Random.Next(4) switch
            {
                0 => "gameplay/interaction-doesntwork",
                1 => "gameplay/interaction-doesntworkwhisper",
                2 => "gameplay/interaction-notdoinganything",
                _ => "gameplay/interaction-notgoingtowork",
            };

            if (PlaySwordEvent(world, id, SwordEventFlags.None))
            {
                fangHasBarked = true;
            }
        }

        // Unlike the other complaints there is no player fallback here, and the flag is only set
        // when the sword actually spoke, so failed attempts keep retrying on later calls.
        if (!fangHasBarked)
        {
            return;
        }

        SaveServices.SetGameplayValue(nameof(GameplayBlackboard.ComplainedCantInteractGeneric), true);
    }

    /// <summary>
    /// Skips the complaint when no player exists or a dialog line is showing, so skipping through
    /// dialog is never treated as a failed interaction.
    /// </summary>
    public static void ComplainCantInteractOnUi(RoadSaveData save, World world)
    {
        if (save.GameplayBlackboard.ComplainedCantInteractOnUi)
        {
            return;
        }

        // Don't complain about skipping the dialog
        if (world.TryGetUniqueEntityPlayer() is not { } player || world.TryGetUniqueEntityLine() is not null)
        {
            return;
        }

        bool fangHasBarked = false;

        if (save.GameplayBlackboard.IsFangHere && Game.Random.TryWithChanceOf(0.5f))
        {
            string? id = Game.Random.Next(4) switch
            {
                0 => "gameplay/interaction-doesntwork",
                1 => "gameplay/interaction-doesntworkwhisper",
                2 => "gameplay/interaction-notdoinganything",
                _ => "gameplay/interaction-notgoingtowork",
            };

            if (PlaySwordEvent(world, id, SwordEventFlags.None))
            {
                fangHasBarked = true;
            }
        }

        // This roll is independent of the sword bark. Either of the two can set the flag, and both
        // may fire in the same call.
        if (Game.Random.TryWithChanceOf(0.25f))
        {
            player.SendAnimationEventMessage("maybe");
            fangHasBarked = true;
        }

        if (!fangHasBarked)
        {
            return;
        }

        SaveServices.SetGameplayValue(nameof(GameplayBlackboard.ComplainedCantInteractOnUi), true);
    }

    /// <summary>
    /// One-time reaction to stealing from a chest, using the same short-circuit chain as the
    /// backpack complaint: a 25% chance of the sword line, or otherwise the player's stealing
    /// reaction.
    /// </summary>
    public static void BarkStealChest(RoadSaveData save, World world, Entity target)
    {
        if (save.GameplayBlackboard.TalkedStealingChest)
        {
            return;
        }

        if (!save.GameplayBlackboard.IsFangHere || !Game.Random.TryWithChanceOf(0.25f) || !PlaySwordEvent(world, "gameplay/fionasteals"))
        {
            target.SendAnimationEventMessage("reaction-stealing");
        }
        
        SaveServices.SetGameplayValue(nameof(GameplayBlackboard.TalkedStealingChest), true);
    }

    /// <summary>
    /// Plays the sound directly and not through PlaySwordEvent, so the quest progress, dialog line
    /// and balloon steps are skipped. The flag is only set when the sound exists and a player
    /// entity is present.
    /// </summary>
    public static void BarkFangMentionsHimselfOnPause(World world)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        if (save.GameplayBlackboard.FangMentionedHimselfOnPause)
        {
            return;
        }

        if (save.GameplayBlackboard.IsFangHere)
        {
            SoundEventId? @event = FindSwordEvent("social/menu-fang");
            if (@event is not null && world.TryGetUniqueEntityPlayer() is not null)
            {
                SoundServices.PlayFromListenerPosition(@event.Value);
                SaveServices.SetGameplayValue(nameof(GameplayBlackboard.FangMentionedHimselfOnPause), true);
            }
        }
    }

    /// <summary>
    /// Same direct-sound pattern as the pause mention above, using its own one-time flag.
    /// </summary>
    public static void BarkFangMentionsFionaBloodOnPause(RoadSaveData save, World world)
    {
        if (save.GameplayBlackboard.FangMentionedFionaBloodiedOnPause)
        {
            return;
        }

        if (save.GameplayBlackboard.IsFangHere)
        {
            SoundEventId? @event = FindSwordEvent("social/menu-fiona-blood");
            if (@event is not null && world.TryGetUniqueEntityPlayer() is not null)
            {
                SoundServices.PlayFromListenerPosition(@event.Value);
                SaveServices.SetGameplayValue(nameof(GameplayBlackboard.FangMentionedFionaBloodiedOnPause), true);
            }
        }
    }


    /// <summary>
    /// Needs a player entity in the world, then plays the curious reaction once per save.
    /// </summary>
    public static void BarkInterestingWorkbench(RoadSaveData save, World world)
    {
        if (world.TryGetUniqueEntityPlayer() is not { } player || save.GameplayBlackboard.TalkedInterestingWorkbench)
        {
            return;
        }

        player.SendAnimationEventMessage("curious");

        SaveServices.SetGameplayValue(nameof(GameplayBlackboard.TalkedInterestingWorkbench), true);
    }

    /// <summary>
    /// The null check at the top already guarantees a player, so the fallback reaction always plays
    /// when the sword did not speak.
    /// </summary>
    public static void BarkInterestingChest(RoadSaveData save, World world, Entity? player)
    {
        if (player is null || save.GameplayBlackboard.TalkedInterestingChest)
        {
            return;
        }

        bool fangHasBarked = false;

        if (save.GameplayBlackboard.IsFangHere && Game.Random.TryWithChanceOf(0.25f))
        {
            string? id = Game.Random.Next(1) switch
            {
                _ => "gameplay/chest-thatsnew",
            };

            if (PlaySwordEvent(world, id, SwordEventFlags.None))
            {
                fangHasBarked = true;
            }
        }

        if (!fangHasBarked && player is not null)
        {
            player.SendAnimationEventMessage("reaction-find");
        }

        SaveServices.SetGameplayValue(nameof(GameplayBlackboard.TalkedInterestingChest), true);
    }

    public static void BarkWeirdChest(RoadSaveData save, World world, Entity? player)
    {
        if (player is null || save.GameplayBlackboard.TalkedGrossChest)
        {
            return;
        }

        bool fangHasBarked = false;

        if (save.GameplayBlackboard.IsFangHere && Game.Random.TryWithChanceOf(0.5f))
        {
            // Next(3) yields 0, 1 or 2, so one of the first three ids is chosen.
            string? id = Game.Random.Next(3) switch
            {
                0 => "gameplay/chest-itsdead",
                1 => "gameplay/chest-neverseenthat",
                2 => "gameplay/chest-thatssomething",
                _ => "gameplay/ohok",
            };

            if (PlaySwordEvent(world, id, SwordEventFlags.None))
            {
                fangHasBarked = true;
            }
        }

        if (!fangHasBarked && player is not null)
        {
            player.SendAnimationEventMessage("reaction-looting-weird");
        }

        SaveServices.SetGameplayValue(nameof(GameplayBlackboard.TalkedGrossChest), true);
    }

    /// <summary>
    /// Picks one of two fight lines with equal chance and forwards the caller's flags, so
    /// BypassChecks can be passed through to PlaySwordEvent.
    /// </summary>
    public static bool BarkOnSwordHitIntenseFight(World world, SwordEventFlags flags)
    {
        string id = Game.Random.Next(2) == 0 ? "fight/worthit" : "fight/hahyourloss";
        return PlaySwordEvent(world, id, flags);
    }

    /// <summary>
    /// The 50% roll happens before the crops are scanned. The flag is set only when a line really
    /// played, so a blocked bark can try again later.
    /// </summary>
    public static void BarkForgotWater(RoadSaveData save, World world, ImmutableArray<Entity> cropEntities)
    {
        if (save.GameplayBlackboard.FangMentionedWatering is true || !save.GameplayBlackboard.IsFangHere || !Game.Random.TryWithChanceOf(0.5f))
        {
            return;
        }

        int count = 0;
        // Counting stops at 2 because the only choice left is between one plant and several.
        foreach (var entity in cropEntities)
        {
            if (WateringCan.HasToWaterPlant(entity))
            {
                count++;
                if (count > 1)
                {
                    break;
                }
            }
        }

        if (count == 0)
        {
            return;
        }

        var id = count == 1 ? "farming/forgotwaterone" : "farming/forgotwaterseveral";

        if (!PlaySwordEvent(world, id, SwordEventFlags.None))
        {
            return;
        }

        SaveServices.SetGameplayValue(nameof(GameplayBlackboard.FangMentionedWatering), true);
    }


    public static void BarkComplainMortgage(World world)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        if (save.PaidLastMortgage || save.GameplayBlackboard.ComplainedAboutMortgage)
        {
            return;
        }

        CoroutineServices.FireAfter(world, 0.75f, () => PlayPlayerEvent(world, "words/ironic-great"));

        SaveServices.SetGameplayValue(nameof(GameplayBlackboard.ComplainedAboutMortgage), true);
    }

    /// <summary>
    /// Has no one-time flag, so it can react on every failed catch: a 50% chance of a sword line,
    /// otherwise the frustrated animation.
    /// </summary>
    public static void BarkOnFishFailed(World world, Entity player)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();

        bool fangHasBarked = false;
        if (save.GameplayBlackboard.IsFangHere && Game.Random.TryWithChanceOf(0.5f))
        {
            string id = Game.Random.Next(2) == 0 ? "fight/uhoh" : "words/tryagain-annoyed";
            if (PlaySwordEvent(world, id))
            {
                fangHasBarked = true;
            }
        }

        if (!fangHasBarked)
        {
            player.SendAnimationEventMessage("frustrated");
        }
    }

    /// <summary>
    /// Has an empty body, so calling it has no effect.
    /// </summary>
    public static void BarkOnEnterPoison(World world, Entity __)
    {
    }

    /// <summary>
    /// One-time reaction to being poisoned that is skipped while health is below 5. Since the flag
    /// is not set in that case, it can still fire later at higher health.
    /// </summary>
    public static void BarkOnPoisoned(RoadSaveData save, World world, Entity player)
    {
        if (player is null || save.StateBlackboard.TalkedPoisoned)
        {
            return;
        }

        if (save.Health < 5)
        {
            return;
        }

        bool fangHasBarked = false;
        if (save.GameplayBlackboard.IsFangHere && Game.Random.TryWithChanceOf(0.5f))
        {
            string id = Game.Random.Next(1) switch
            {
                _ => "gameplay/ohno",
            };
            if (PlaySwordEvent(world, id))
            {
                fangHasBarked = true;
            }
        }

        if (!fangHasBarked && player is not null)
        {
            player.SendAnimationEventMessage("emote/groan");
        }

        SaveServices.SetStateValue(nameof(StateBlackboard.TalkedPoisoned), true);
    }
}
