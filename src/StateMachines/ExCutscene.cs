/*
 * Plays the break-up cutscene once the player interacts with the trigger, then moves the game to
 * the island world. A single coroutine drives it: it walks the player and the ex to anchors, runs
 * five dialogs, and gives and later removes the hoodie. It then cuts through several
 * fade-separated time skips, each of which enables another stage of trash. At the end it rewrites
 * save state, moves the inventory into a chest and queues the world transition. Player freezing
 * and the cinematic border are held by `using` scopes until the routine finishes.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Ai;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Systems;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Components;
using Road.Core;
using Road.Core.Graphics;
using Road.Data;
using Road.Interactions;
using Road.Services;
using Road.Systems;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.StateMachines;

public class ExCutscene : CutsceneStateMachine
{
    /// <summary>
    /// Played when the break-up scene starts; its start time sets the pacing of the later zoom.
    /// </summary>
    public readonly SoundEventId Music = default;
    
    [Target]
    public readonly string Ex = string.Empty;

    [Serialize]
    private readonly AcquireItemInteraction _acquireHoodie = new();
    
    [GameAssetId<WorldAsset>]
    [Serialize]
    public readonly Guid TargetWorld = Guid.Empty;
    
    [GameAssetId<GameAsset>]
    public readonly Guid MealTableDirty = Guid.Empty;

    /// <summary>
    /// Unscaled game time at which the music started, read later to stretch the break-up zoom.
    /// </summary>
    float _startedBreakupSceneAt = 0f;

    public ExCutscene()
    {
        // Initial state; nothing runs until the first interaction.
        State(WaitUntilTrigger);
    }

    public IEnumerator<Wait> WaitUntilTrigger()
    {
        // The first interaction only arms the cutscene; UI sounds are stopped before switching to
        // Start.
        yield return Wait.ForMessage<InteractMessage>();
        SoundServices.Stop(SoundLayer.UI, true);
        yield return GoTo(Start);
    }

    public IEnumerator<Wait> Start()
    {
        var ex = FetchRequiredTarget(Ex);
        ex.Activate();

        var wallRoof = FetchRequiredTarget("Roof");
        var bed = FetchRequiredTarget("Bed");
        var palette = FetchRequiredTarget("Palette");
        
        var fullChild = Entity.TryFetchChild("Full");
        var trigger = Entity.TryFetchChild("Trigger");
        
        // If either child is missing, the routine logs and ends here, but the ex has already been
        // activated above.
        if (fullChild is null || trigger is null)
        {
            GameLogger.Error("Unable to find trigger for ExCutscene");
            yield break;
        }
        trigger.Activate();
        // The real start waits for a second interaction on the now-active Trigger child.
        yield return Wait.ForMessage<InteractMessage>(trigger);
        
        var player = World.GetUniqueEntityPlayer();

        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        using var border = new CinematicBorder(World);
        
        player.SetMoveTo(Entity.GetAnchorPosition("Fiona"));
        // Polls each frame until pathing ends, so the facing change below happens only after
        // arrival.
        while (player.IsMoving())
        {
            yield return Wait.NextFrame;
        }
        
        yield return Wait.ForSeconds(0.5f);
        player.SetFacing(Direction.DownLeft);

        yield return Wait.ForSeconds(1);
        _startedBreakupSceneAt = Game.NowUnscaled;
        SoundServices.Play(Music);

        // `_dialogs` needs at least five entries, because indices 0 to 4 are used across the
        // scene.
        yield return Wait.ForRoutine(Talk(_dialogs[0]));
        
        // Ex arrive now

        ex.SetMoveTo(Entity.GetAnchorPosition("Ex"));
        yield return Wait.ForSeconds(0.5f);
        
        player.SetFacing(Direction.Left);
        
        while (ex.IsMoving())
        {
            yield return Wait.NextFrame;
        }
        ex.SetFacing(Direction.Right);
        
        yield return Wait.ForRoutine(Talk(_dialogs[1]));

        ex.SetMoveTo(Entity.GetAnchorPosition("Ex_closer"));
        // The fixed two-second wait runs before polling, so the hoodie handoff happens no sooner
        // than two seconds after the ex starts moving, even if the ex arrives earlier.
        yield return Wait.ForSeconds(2f);
        while (ex.IsMoving())
        {
            yield return Wait.NextFrame;
        }
        _acquireHoodie.Interact(World, ex, player);
        
        yield return Wait.ForSeconds(1f);
        yield return Wait.ForRoutine(Talk(_dialogs[2]));
        
        yield return Wait.ForSeconds(1f);
        ex.TurnFaceTowards(Direction.Down, duration: 0.35f);
        
        yield return Wait.ForSeconds(2.25f);
        ex.TurnFaceTowards(Direction.Right, duration: 0.25f);
        yield return Wait.ForSeconds(1.75f);
        
        yield return Wait.ForRoutine(Talk(_dialogs[3]));
        
        // move Fiona

        player.SetPathfind(Entity.GetAnchorPosition("Inside0"), algorithm: PathfindAlgorithmKind.Direct);
        while (player.IsMoving())
        {
            yield return Wait.NextFrame;
        }

        var overrideCurl = LibraryServices.TryGetAnimation(PlayerAnimation.Curl);
        // Plays "curl" and then "curled", with the curl animation asset as the override.
        player.PlayAnimationOverload(new[] { "curl", "curled" }.ToImmutableArray(),
            AnimationOverloadProperties.Disable | AnimationOverloadProperties.PreventSpinningOverload, 0,
            overrideCurl);
        ex.Deactivate();
        
        // Break-up
        float workingAt = 8;
        float waitFor = 6;

        // Pads the zoom so the break-up lasts at least 41 seconds after the music starts. For
        // example, if 30 seconds have passed, addSlow is 11, so the zoom runs for 19 seconds and
        // the wait for 17. At 41 seconds or more, the base 8 and 6 are kept.
        float extra = Game.NowUnscaled - _startedBreakupSceneAt;
        if (extra < 41)
        {
            float addSlow = (41 - extra);
            workingAt += addSlow;
            waitFor += addSlow;
        }
        
        RoadEffectServices.StartZoom(World, 1, 1.2f, workingAt);
        SaveServices.SetSoundValue("BreakupProgression", 2);

        yield return Wait.ForSeconds(waitFor);
        
        // Includes deactivated entities, so trash hidden now can be switched on stage by stage
        // later.
        var trash = World.GetActivatedAndDeactivatedEntitiesWith(typeof(TrashComponent));

        // Both the dynamic-in-camera and camera-follow systems are turned off, and stay off for
        // the rest of the routine, before the camera is placed by hand for each time skip.
        World.DeactivateSystem<DynamicInCameraSystem>();
        
        var save = SaveServices.GetOrCreateSave();
        // NotifySolidFade is set to true before each fade-in and false before each fade-out for
        // the rest of the routine.
        save.NotifySolidFade = true;
        Entity!.SetFadeScreenWithSolidColor(3, Palette.Colors[1], FadeType.FadeIn);

        yield return Wait.ForSeconds(0.5f);
        
        var world = (MonoWorld)World;

        Camera2D camera = world.Camera;
        
        // Half the view size. Subtracting it from an anchor centers the camera on that anchor.
        var cameraOffset = new Vector2(camera.Width, camera.Height) / 2;
        World.DeactivateSystem<CameraFollowSystem>();
        SoundServices.Stop(SoundLayer.Ambience, true);
        SoundServices.Stop(SoundLayer.Music, true);
        
        var render = Game.Instance.ActiveScene?.RenderContext as RoadRenderContext;
        var nightPalette = palette.TryFetchChild("Night");
        var dayPalette = palette.TryFetchChild("Day");
        dayPalette?.Deactivate();
        // Both day and night palette children are turned off, and two baked palette layers are
        // added under keys 400 and 401. The same keys are removed after the first skip, so they
        // must stay in step.
        if (nightPalette is not null && render is not null)
        {
            nightPalette.Deactivate();
            render.BakePaletteIfExists(400, 300);
            render.AddPaletteLayer(400, new PaletteLayer(Name, new SinglePalette("palette_apartment"), PaletteTarget.Main));
            render.BakePaletteIfExists(401, 300);
            render.AddPaletteLayer(401, new PaletteLayer(Name, new SinglePalette("palette_dusk"), PaletteTarget.Mask));
        }
        
        RoadEffectServices.StartZoom(World, 1.15f, 1, 0.1f);
        
        yield return Wait.ForSeconds(0.5f);
        
        wallRoof.RemoveFadeWhenInArea();
        
        Vector2 initial = Entity.GetAnchorPosition("Inside2");

        // The player is moved while the screen is fully faded, so the jump is never visible.
        camera.Position = initial - cameraOffset;
        player.SetGlobalPosition(initial);
        player.SetFacing(Direction.Down);
        player.SetAnimationOverload("looking_down", true, true);
        
        wallRoof.SetAlpha(1f);

        // Each time skip enables the next trash progression: stage 0 here, then 1, 2 and 3.
        EnableTrash(trash, 0);
        
        save.NotifySolidFade = false;
        Entity!.SetFadeScreenWithSolidColor(3, Palette.Colors[1], FadeType.FadeOut);

        yield return Wait.ForSeconds(5);
        
        save.NotifySolidFade = true;
        Entity!.SetFadeScreenWithSolidColor(3, Palette.Colors[1], FadeType.FadeIn, 1f);

        yield return Wait.ForSeconds(1);  
        
        SoundServices.Stop(SoundLayer.Ambience, true);
        SoundServices.Stop(SoundLayer.Music, true);
        dayPalette?.Activate();
        // Restores the palette children and drops the layers added earlier, so later skips render
        // with the normal palette.
        if (nightPalette is not null && render is not null)
        {
            nightPalette.Activate();
            render.RemovePaletteLayer(400);
            render.RemovePaletteLayer(401);
        }
        
        EnableTrash(trash, 1);

        var table = FetchRequiredTarget("table");
        
        AssetServices.ReplaceEntity(World, table, MealTableDirty);
        
        // Waits one frame after replacing the table before fading back in.
        yield return Wait.NextFrame;
        
        save.NotifySolidFade = false;
        Entity!.SetFadeScreenWithSolidColor(3, Palette.Colors[1], FadeType.FadeOut, 1f);

        {
            SaveServices.SetGameplayValue("FionaClothes", 0);
            
            // Re-initializes the player after the clothes value changes; the same pair of calls is
            // repeated at the wake-up.
            PlayerServices.InitializePlayer(World, player, NpcInitializeFlags.None);
           
            var anchor = Entity.GetAnchorPosition("Inside3");

            camera.Position = anchor - cameraOffset;
            player.SetGlobalPosition(anchor);
            player.SetFacing(Direction.Up);
            player.RemoveAnimationOverload();
            
            wallRoof.SetAlpha(0f);
        }
        
        yield return Wait.ForSeconds(5f);

        save.NotifySolidFade = true;
        Entity!.SetFadeScreenWithSolidColor(3, Palette.Colors[1], FadeType.FadeIn, 1f);

        yield return Wait.ForSeconds(1);
        
        EnableTrash(trash, 2);
        
        save.NotifySolidFade = false;
        Entity!.SetFadeScreenWithSolidColor(3, Palette.Colors[1], FadeType.FadeOut, 1f);
        
        SoundServices.Stop(SoundLayer.Ambience, true);
        SoundServices.Stop(SoundLayer.Music, true);
        
        {
            // The player is hidden and parked on the bed while the bed itself plays the sleepless
            // animation.
            var position = bed.GetGlobalPosition();

            camera.Position = position - cameraOffset;
            player.SetAlpha(0);
            player.SetGlobalPosition(position);
            
            bed.PlaySpriteAnimation("no-sleep");
        }

        yield return Wait.ForSeconds(5f);
            
        save.NotifySolidFade = true;
        Entity!.SetFadeScreenWithSolidColor(3, Palette.Colors[1], FadeType.FadeIn, 1f);

        yield return Wait.ForSeconds(1);
        
        EnableTrash(trash, 3);

        // thief
        var thief = FetchRequiredTarget("thief");
        // The thief is shown only for the wake-up skip and deactivated before the final dialog.
        thief.Activate();
        thief.SetInCamera();
        
        save.NotifySolidFade = false;
        Entity!.SetFadeScreenWithSolidColor(3, Palette.Colors[1], FadeType.FadeOut, 1f);
        
        SoundServices.Stop(SoundLayer.Ambience, true);
        SoundServices.Stop(SoundLayer.Music, true);

        // wake up
        {
            SaveServices.SetGameplayValue("FionaClothes", 2);
            
            PlayerServices.InitializePlayer(World, player, NpcInitializeFlags.None);
            
            var position = Entity.GetAnchorPosition("Inside");

            camera.Position = position - cameraOffset;
            player.SetAlpha(1);
            player.SetGlobalPosition(position);
            bed.PlaySpriteAnimation("empty");
            player.SetFacing(Direction.Left);
            player.SetAnimationOverload("tired", false);
            // Waits for the tired animation to report completion before the idle overload replaces
            // it.
            yield return Wait.ForMessage<AnimationCompleteMessage>(player);
            player.SetAnimationOverload("tired_idle", true);
        }
        
        yield return Wait.ForSeconds(2.5f);
        Entity!.SetFadeScreenWithSolidColor(3, Palette.Colors[1], FadeType.FadeIn, 1f);
        yield return Wait.ForSeconds(1f);
        
        thief.Deactivate();

        // The Full child gets a start message before and after the last dialog. A full-screen
        // cutscene that waits for StartMessage twice, like GoToIslandFullCutscene, shows its card
        // on the first and hides it on the second.
        fullChild.SendStartMessage();

        yield return Wait.ForSeconds(2f);
        
        yield return Wait.ForRoutine(Talk(_dialogs[4]));

        fullChild.SendStartMessage();
        
        yield return Wait.ForSeconds(1f);
        
        SoundServices.Stop(SoundLayer.Music, true);
        SoundServices.Stop(SoundLayer.Ambience, true);
        SoundServices.Stop(SoundLayer.UI, true);
        
        // The hoodie is removed before the inventory is read, so it is not carried into the chest.
        save.RemoveItem(world, _acquireHoodie.Guid, 1);

        var inventory = save.FetchItems();
 
        var library = LibraryServices.GetRoadLibrary();
        TutorialServices.CheckBeforeMovingToIsland();
        
        // Items are fetched first, copied into the after-moving chest and only then cleared from
        // the inventory; reversing this order would lose them.
        save.SetChestItems(default, library.ChestAfterMoving, inventory);
        save.RemoveAllInventoryItems(World);

        var food = PlayerServices.FavoriteFood(save);
        // Adds three of the player's favorite food to the same chest.
        save.AddChestItems(default, library.ChestAfterMoving, [new ChestAsset.ItemsInChest(food, 3)]);

        SaveServices.SetGameplayValue("VillageMusicPlaying", false);
        SaveServices.SetGameplayValue("StoryProgression", 1);
        SaveServices.SetGameplayValue("DayMovedToIsland", 1);
        SaveServices.SetGameplayValue("PlayedIntroduction", false);
        SaveServices.SetQuestValue("IsFirstDayAtIsland", true);
        SaveServices.SetGameplayValue("FionaClothes", 1);
        
        SaveServices.SetSoundValue("IsTutorial", false);

        var toDelete = save.GetAllPendingTodo();

        // Every pending to-do is completed before the move.
        foreach (var todo in toDelete)
        {
            ToDoServices.CompleteTodo(world, todo, false);
        }
        
        save.RemoveCalendarEvent(library.Calendar.PickThingsWork);
        SaveServices.CompleteTutorial(Core.Blackboards.Tutorial.Sword);
        // The sword tutorial is marked complete and then requested again.
        SaveServices.RequestTutorial(Core.Blackboards.Tutorial.Sword);
        
        save.HealPlayerInstantly(World, save.MaxHealthWithModifier);
        
        save.MortgageOwned = 10018;

        save.SkipToIslandTime(World);
        // The save records the next world before the transition is queued.
        SaveServices.TrackNextWorldAndSave(TargetWorld, false);
        Game.Instance.QueueWorldTransition(TargetWorld);
        // Keeps the routine alive after queuing, so the freeze and border scopes end only after
        // this wait.
        yield return Wait.ForSeconds(3f);
    }
    
    /// <summary>
    /// Activates and places in camera only the trash whose progression equals the given stage.
    /// Entities at other stages are left as they are.
    /// </summary>
    private void EnableTrash(ImmutableArray<Entity> entities, int progression)
    {
        foreach (var ent in entities)
        {
            if (ent.GetTrash().Progression == progression)
            {
                ent.Activate();
                ent.SetInCamera();
            }
        }
    }
}
