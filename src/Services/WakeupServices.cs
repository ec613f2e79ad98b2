/*
 * Drives the player's wake-up at a bed. InitializePlayerPosition places the hidden player at the
 * bed's wake point, decides whether the wake-up is a crash, sets facing and the sleep animation,
 * and records the crash in ForceCrashedOnBed. Wakeup is the coroutine that later plays the wake
 * animation and shows the player again. OnFinished clears the wake-up flags and picks the village
 * music state, WakeupAll applies the ending at once, and Reset returns the bed to its empty
 * animation.
 */
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Bang;
using Murder.Messages;
using Murder.Services;
using Murder;
using Murder.Utilities;
using Road.Assets;
using Murder.Helpers;
using Murder.Diagnostics;
using Murder.Core.Sounds;
using System.Numerics;
using Murder.Core.Geometry;
using Murder.Core;
using Bang.Components;
using Road.Core;
using Murder.Components;
using Murder.Assets;
using Murder.Core.Physics;
using Road.Components;
using Bang.Interactions;
using Murder.Save;
using Road.Services;

namespace Road.Services;

public static class WakeupServices
{
    public static void InitializePlayerPosition(World world, Entity player, Vector2 position)
    {
        player.SetPosition(position);

        // Find and update the cameras to focus on the player if the player is too far away.
        if (world.TryGetUniqueEntityCameraFollow() is Entity camera)
        {
            // Comparing squared lengths avoids a square root. The camera jumps only when it is
            // more than three grid cells from the player, and it lands offset by (-25, -25).
            if ((camera.GetPosition().ToVector2() - position).LengthSquared() > MathF.Pow(3 * Grid.CellSize, 2))
            {
                camera.SetPosition(position + new Vector2(-25, -25));
            }
        }
    }

    public static void InitializePlayerPosition(World world, Entity bed, BedProperties properties = BedProperties.Normal)
    {
        RoadSaveData saveData = SaveServices.GetOrCreateSave();

        if (saveData.GameplayBlackboard.HasDied)
        {
            // The player cannot afford to crash if they have died.
            properties |= BedProperties.ForceNoCrash;
        }

        if (world.TryGetUniqueEntityPlayer() is not Entity playerEntity)
        {
            throw new InvalidStateMachineException("Unable to find a player to initialize wake up.");
        }

        // A crash happens unless ForceNoCrash is set or the player wears no clothes. Because death
        // adds ForceNoCrash, a wake-up after death never crashes.
        bool willCrash = !(properties.HasFlag(BedProperties.ForceNoCrash) || PlayerServices.GetPlayerClothes() == PlayerClothes.None);

        // The bed hands the sword back unless this was a nap or KeepSword is set.
        if (!saveData.GameplayBlackboard.NapOnBed && !properties.HasFlag(BedProperties.KeepSword))
        {
            ActivateSwordByBed(world, bed);
        }

        // We need to fetch the position for waking up from the bed.
        Vector2? wakePosition = (willCrash ? bed.TryFetchChild("wake-crash") : bed.TryFetchChild("wake")).
            GetGlobalPositionIfValid();

        // Falling back to the bed's own position still places the player when the bed lacks the
        // child.
        if (wakePosition == null)
        {
            GameLogger.Warning("Missing position for player to wake up!");
            wakePosition = bed.GetPosition().ToVector2();
        }

        // Move the player there and make it visible!
        playerEntity.SetAlpha(0);
        // The alpha of 0 set above keeps the player hidden until Wakeup restores it to 1.
        InitializePlayerPosition(world, playerEntity, wakePosition.Value);

        // Use a separate facing for the direction the player should be facing.
        Direction newDirection = bed.GetGlobalPosition().X > playerEntity.GetGlobalPosition().X ? Direction.Left : Direction.Right;
        // Normally the player faces away from the bed, so a bed to the right gives Left. A crash
        // inverts this so the player faces the bed.
        playerEntity.SetFacing(willCrash ? newDirection.Invert() : newDirection);

        bed.PlaySpriteAnimation(PlayerServices.GetPlayerSleepAnimation(willCrash));

        // Stored so that Wakeup, which runs later, reuses this decision; OnFinished clears it
        // again.
        SaveServices.SetGameplayValue(nameof(saveData.GameplayBlackboard.ForceCrashedOnBed), willCrash);
        
        ApplyAfterWakeup(world);
    }

    public static IEnumerator<Wait> Wakeup(Entity bed, Entity player, BedProperties properties = BedProperties.Normal)
    {
        // A stored crash wins; otherwise the crash is decided again from the properties and the
        // clothes.
        bool willCrash = SaveServices.GetOrCreateSave().GameplayBlackboard.ForceCrashedOnBed;

        if (!willCrash)
        {
            // The player cannot afford to crash if they are not clothed.
            willCrash = !(properties.HasFlag(BedProperties.ForceNoCrash) || PlayerServices.GetPlayerClothes() == PlayerClothes.None);
        }

        bed.PlaySpriteAnimation(PlayerServices.GetPlayerWakeupAnimation(willCrash), "empty");
        
        // The player is shown only after the bed reports that its animation has completed.
        yield return Wait.ForMessage<AnimationCompleteMessage>(bed, 5);

        // The bed is ignored until four units past Game.Now.
        bed.SetIgnoreUntil(Game.Now + 4);
        player.SetAlpha(1);
    }

    public static void Reset(World world, Entity bed)
    {
        bed.PlaySpriteAnimation("empty");

        if (world.TryGetUniqueEntityPlayer() is Entity playerEntity)
        {
            playerEntity.RemoveAlpha();
        }

    }

    public static void ApplyAfterWakeup(World world)
    {
        // Clearing HasDied means the next InitializePlayerPosition no longer forces a crash-free
        // wake-up.
        SaveServices.SetGameplayValue("HasDied", false);
        SaveServices.SetGameplayValue("WakeUpAfterDeath", true);
        SaveServices.SetGameplayValue("StartedSleep", false);
        SaveServices.SetSoundValue("MusicAct", 1);
        

        RoadLibraryAsset roadLibrary = LibraryServices.GetRoadLibrary();
        ToDoServices.CompleteTodo(world, roadLibrary.Todo.WaterPlants, false, true);
    }

    public static void OnFinished(World world, WakeupFlags flags)
    {
        SaveServices.SetGameplayValue("ShouldWakeUp", false);
        SaveServices.SetGameplayValue("FinishedWakeUp", true);
        SaveServices.SetGameplayValue("ShowAdvanceTimeUiPrompt", true);
        SaveServices.SetQuestValue("IsWakingUp", false);
        SaveServices.SetGameplayValue("NapOnBed", false);
        SaveServices.SetGameplayValue("ForceCrashedOnBed", false);

        // With StartMusic and no StopDayTime entity, the village music starts. Otherwise the music
        // is marked unavailable unless StartMusicOnDoor is set; for example, StartMusic while
        // StopDayTime exists, without StartMusicOnDoor, marks it unavailable.
        if (flags.HasFlag(WakeupFlags.StartMusic) && world.TryGetUniqueEntityStopDayTime() == null)
        {
            SaveServices.SetGameplayValue("VillageMusicPlaying", true);
        }
        else if (!flags.HasFlag(WakeupFlags.StartMusicOnDoor))
        {
            SaveServices.SetGameplayValue("VillageMusicUnavailable", true);
        }

        GameLogger.Log("\uF017 Finished waking up.");
    }

    /// <summary>
    /// Ends any wake-up at once: the after-wakeup flags are applied, the player is shown again and
    /// the wake-up is marked finished (starting the village music when asked).
    /// </summary>
    public static void WakeupAll(World world, bool startMusic)
    {
        ApplyAfterWakeup(world);
        world.TryGetUniqueEntityPlayer()?.RemoveAlpha();
        OnFinished(world, startMusic ? WakeupFlags.StartMusic : WakeupFlags.None);
    }

    public static void ActivateSwordByBed(World world, Entity bed)
    {
        RoadSaveData saveData = SaveServices.GetOrCreateSave();

        // Without the Sword gameplay flag there is nothing to hand back.
        if (!saveData.GameplayBlackboard.Sword)
        {
            // Player cannot have a sword.
            return;
        }

        if (bed.FetchTarget(world, "sword") is not Entity swordEntity)
        {
            GameLogger.Warning("Unable to find sword target on wake up!");
            return;
        }

        // After interacting with the bed's sword target, the equipped sword slot is emptied as
        // well.
        swordEntity.SendInteractMessage();

        // We also need to force unequipping the sword.
        saveData.UnequipSlot(world, Road.Core.Inventory.EquipmentSlot.Sword);
    }
}
