/*
 * Runs the bed cutscene as a state machine that starts in Idle and loops back to it after most
 * sequences. Idle waits until OnMessage receives OnBreakActivityChosenMessage, which clears
 * _waitingForInteraction and starts hiding the UI. Idle then hides the player and branches. A
 * daytime nap advances time, plays a sleep animation on the bed and moves to GetUp. A night sleep
 * may hand off to another flow; otherwise SleepAtNight picks a prologue, dialogue or silent
 * variant, and each of these normally ends in SaveAndPrepareToWakeup. That state runs the
 * end-of-day summary, saves, advances the day and reloads the world. _isHidingUi is shared between
 * the message handler and several states, which dispose it.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Components.Graphics;
using Road.Messages;
using Road.Services;
using System.Collections.Generic;
using Road.Assets;
using System.Numerics;
using Road.Core;
using Murder.Core.Sounds;

namespace Road.StateMachines.Cutscenes;

public class SleepCutscene : CutsceneStateMachine
{
    /// <summary>
    /// Played when falling asleep at night and stopped in SaveAndPrepareToWakeup after the scene
    /// switch.
    /// </summary>
    [SerializeAttribute]
    private readonly SoundEventId _snoreSound;

    /// <summary>
    /// Created by OnMessage when the bed is chosen. Disposed at the start of Idle, in GetUp and
    /// near the end of SaveAndPrepareToWakeup.
    /// </summary>
    private HideUiForCutscene? _isHidingUi = null;

    /// <summary>
    /// Set by Idle and cleared only by OnMessage. While it is true, Idle waits one frame at a time.
    /// </summary>
    private bool _waitingForInteraction = false;

    protected override bool PersistStateOnSave => false;

    /// <summary>
    /// Name under which the EndOfDaySummary entity is attached as a child, so a later sleep reuses
    /// that entity instead of creating another.
    /// </summary>
    private readonly string _summaryChild = "Summary";

    public SleepCutscene()
    {
        State(Idle);
    }


    public IEnumerator<Wait> Idle()
    {
        // Wait until we reach a state where we should go to sleep.
        Entity player = World.GetUniqueEntityPlayer();

        // The bed is this entity's parent. Without it no animation can play, so the routine stops
        // after logging.
        Entity? bed = Entity.TryFetchParent();
        if (bed == null)
        {
            GameLogger.Error("Where is the bed? Did we change targets again?");
            yield break;
        }

        // Drops any UI hide left over from an earlier cycle, so OnMessage starts from a null field
        // when the bed is chosen again.
        _isHidingUi?.Dispose();
        _isHidingUi = null;

        _waitingForInteraction = true;
        while (_waitingForInteraction) // At this point the player picked an interaction with a bed, and we need skip the bed frame.
        {
            yield return Wait.NextFrame;
        }

        // The player is made invisible because the bed sprite plays the player's sleep animation
        // from here on.
        Entity.RemoveHighlight();
        player.SetAlpha(0);

        // Disposed when this routine ends, including when it ends by transferring to another state
        // with GoTo.
        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);

        RoadSaveData save = SaveServices.GetOrCreateSave();

        // Read before AdvanceTime, so a nap that moves the clock into night is still handled as a
        // nap rather than a night sleep.
        bool isNight = save.Time.Slot == TimeSlot.Night;
        if(!isNight)
        {
            // NapOnBed stays true until GetUp resets it.
            SaveServices.SetGameplayValue("NapOnBed", true);
            save.AdvanceTime(World);
        }

        if (isNight) // If it is night this needs to be done fast.
        {
            // When a skip applies, the bed gets its next message one frame later and the machine
            // returns to Idle, so no night-sleep sequence runs.
            if (CheckIfSkip(bed))
            {
                yield return Wait.NextFrame;
                bed.SendNextMessage();
                yield return GoTo(Idle);
            }

            if (save.GameplayBlackboard.Sword)
            {
                WakeupServices.ActivateSwordByBed(World, bed);
            }
            yield return GoTo(SleepAtNight);
        }

        // Check if it is just a nap.
        bool hasClothes = PlayerServices.GetPlayerClothes() is not PlayerClothes.None;
        // Day nap: the chosen animation reflects whether the player currently wears clothes, then
        // GetUp follows after 2.5 seconds.
        bed.PlaySpriteAnimation(PlayerServices.GetPlayerSleepAnimation(hasClothes));
        yield return Wait.ForSeconds(2.5f);

        yield return GoTo(GetUp);
        yield break;
    }

    /// <summary>
    /// Returns true for two reasons: the bed has the skip-sleeping marker, or it is moth day. In
    /// the moth-day case a separate SleepUntilNeverwayCutscene is spawned on a new entity to take
    /// over the sleep.
    /// </summary>
    private bool CheckIfSkip(Entity bed)
    {
        if (bed.HasSkipSleeping())
        {
            // We should skip this dialog for this bed.
            return true;
        }

        if (StoryServices.IsMothToday())
        {
            World.AddEntity(new PositionComponent(),
                new StateMachineComponent<SleepUntilNeverwayCutscene>(new SleepUntilNeverwayCutscene(bed)));

            return true;
        }
        return false;
    }

    /// <summary>
    /// Routing example: StoryProgression 0 goes to the prologue; 1 without having seen Opus goes to
    /// the silent variant; 1 with Opus seen, or 2 and above, goes to the dialogue variant.
    /// </summary>
    private IEnumerator<Wait> SleepAtNight()
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        // Sleeping until saved.
        if (save.GameplayBlackboard.StoryProgression == 0)
        {
            // PROLOGUE
            yield return GoTo(SleepAtFirstNight);
        } else if (save.QuestBlackboard.HasPlayerSeenOpus || save.GameplayBlackboard.StoryProgression >= 2)
        {
            // Our camera has been shown for the first time.
            yield return GoTo(SleepAtNightWithDialogue);
        }
        else
        {
            yield return GoTo(SleepAtNightNoDialogue);

        }

        yield break;
    }
    
    /// <summary>
    /// Default bed sleep if it is nighttime
    /// </summary>
    /// <returns></returns>
    private IEnumerator<Wait> SleepAtNightNoDialogue()
    {
        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);

        Entity? chair = Entity.TryFetchParent();
        GameLogger.Verify(chair is not null);

        bool hasClothes = PlayerServices.GetPlayerClothes() is not PlayerClothes.None; // We need it to keep this snapshot!
        chair.PlaySpriteAnimation(PlayerServices.GetPlayerSleepAnimation(hasClothes));

        yield return Wait.ForSeconds(1);

        SoundServices.Play(_snoreSound);

        RoadSaveData save = SaveServices.GetOrCreateSave();
        // Midnight is set before the fade, so the save made later records the late time.
        save.AdvanceToMidnight(World);

        if (save.GameplayBlackboard.StoryProgression == 0)
        {
            SoundServices.Stop(SoundLayer.Music, true);
        }

        // Fades to half the palette colour, capped at 0.61 opacity, so the room stays partly
        // visible. The first-night version caps at 1.
        Entity.SetFadeScreenWithSolidColor(3, Palette.Colors[1] * 0.5f, FadeType.Out, duration: 0.5f, max: 0.61f);
        yield return Wait.ForSeconds(1);

        yield return GoTo(SaveAndPrepareToWakeup);
    }

    /// <summary>
    /// Bed sleep if it is nighttime and it has tutorial messages
    /// </summary>
    /// <returns></returns>
    private IEnumerator<Wait> SleepAtNightWithDialogue()
    {
        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);

        bool hasClothes = PlayerServices.GetPlayerClothes() is not PlayerClothes.None; // We need it to keep this snapshot!
        Entity chair = Entity.TryFetchParent()!;
        Entity player = World.GetUniqueEntityPlayer();

        RoadSaveData save = SaveServices.GetOrCreateSave();
        bool isNight = save.Time.Slot == TimeSlot.Night;

        // If it is not night and the combined time values are above 0, only the animation plays
        // and this routine ends without moving to another state.
        if (!isNight && save.TimeBlackboard.TimeValue + save.TimeBlackboard.SpecificTimeValue > 0)
        {
            chair.PlaySpriteAnimation(PlayerServices.GetPlayerSleepAnimation(hasClothes));
            yield break;
        }

        // A player who has not started sleeping yet gets the first-night sequence instead.
        if (!save.GameplayBlackboard.StartedSleep)
        {
            yield return GoTo(SleepAtFirstNight);
            yield break;
        }
        yield return Wait.NextFrame;
        // Using nameof keeps the key in step with the blackboard property name. The frame waits on
        // either side separate the flag change from the surrounding steps.
        SaveServices.SetGameplayValue(nameof(Road.Core.Dialogs.GameplayBlackboard.SleptAtNight), true);
        yield return Wait.NextFrame;

        chair.PlaySpriteAnimation(PlayerServices.GetPlayerSleepAnimation(hasClothes));

        yield return Wait.ForSeconds(2.5f);

        yield return GoTo(SaveAndPrepareToWakeup);
    }

    private IEnumerator<Wait> SleepAtFirstNight()
    {

        Entity player = World.GetUniqueEntityPlayer();

        // The bed is the parent entity, as in Idle. Verify only logs when it is missing.
        Entity? bed = Entity.TryFetchParent()!;
        GameLogger.Verify(bed is not null);

        Entity camera = World.GetUniqueEntityCameraFollow();

        // Locks the camera for the scene. The full-game path unlocks it before saving; the demo
        // path instead switches it to LockedAbove in EndOfDemo.
        camera.SetCameraFollow(true, CameraStyle.Locked);

        PlayerClothes clothes = PlayerServices.GetPlayerClothes();

        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);

        using var border = new CinematicBorder(World);
        
        bed.PlaySpriteAnimation("no-sleep-loop");

        yield return Wait.ForSeconds(3);

        var save = SaveServices.GetOrCreateSave();

        // Turns the advance-time prompt off before the dialogue plays.
        SaveServices.SetGameplayValue("ShowAdvanceTimeUiPrompt", false);
        yield return Wait.ForRoutine(Talk(_dialogs[1]));

        bed.PlaySpriteAnimation("sleeping");
        RoadSoundServices.Music(default, 2);

        yield return Wait.ForSeconds(2);

        // Runs before the demo check, so both branches continue at midnight.
        save.AdvanceToMidnight(World);

        if (RoadGame.DEMO)
        {
            yield return GoTo(EndOfDemo);
        }
        else
        {
            SoundServices.Play(_snoreSound);
            Entity.SetFadeScreenWithSolidColor(3, Palette.Colors[1] * 0.5f, FadeType.Out, duration: 0.5f, max: 1f);
            yield return Wait.ForSeconds(2);

            camera.SetCameraFollow(true);
            yield return GoTo(SaveAndPrepareToWakeup);
        }
        yield break;
    }

    private IEnumerator<Wait> SaveAndPrepareToWakeup()
    {
        using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        using (var hideUi = new HideUiForCutscene(World))
        {
            // Reuses the summary child if it already exists; otherwise a new one is created and
            // attached, so at most one summary hangs under this entity.
            Entity? summary = Entity.TryFetchChild(_summaryChild);
            if (summary == null)
            {
                summary = World.AddEntity(new StateMachineComponent<EndOfDaySummary>());

                Entity.AddChild(summary.EntityId, _summaryChild);
            }

            var save = SaveServices.GetOrCreateSave();

            GameLogger.Log($"Went to sleep at {save.Time.TimeRatio}({save.Time.Slot})");

            // The summary is treated as finished once its entity no longer has a state machine.
            while (summary.HasStateMachine())
            {
                yield return Wait.NextFrame;
            }

            // The save entity is created now but only started after AdvanceDay and a 0.1 second
            // wait, so it saves the new day's data.
            Entity? save_game = SaveServices.CreateSaveGame(World);
            Entity.SetFadeScreenWithSolidColor(3, Palette.Colors[1], FadeType.Out, duration: 0.5f, max: 0);
            yield return Wait.ForSeconds(0.5f);

            // Normally this is 0, the first day's morning will be delayed for the tutorial.
            float timeOffset = 0;
            // Example: in the prologue, or on the first island day, the new day starts with an
            // offset of 0.34 instead of 0. The quest flag is cleared, so this happens only once.
            if (save.GameplayBlackboard.StoryProgression == 0 ||
                save.QuestBlackboard.IsFirstDayAtIsland)
            {
                timeOffset = 0.34f;
                SaveServices.SetQuestValue("IsFirstDayAtIsland", false);
            }

            // Palette baking happens only when the active scene uses a RoadRenderContext, and is
            // followed by one frame before the day advances.
            if (Game.Instance.ActiveScene?.RenderContext is RoadRenderContext rc)
            {
                rc.BakePaletteIfExists(100, 500, true);
                rc.BakePaletteIfExists(101, 501, true);

                yield return Wait.NextFrame;
            }
            
            save.AdvanceDay(World, timeOffset, AdvanceTimeFlags.None);

            // Give the save game the updated save data.
            yield return Wait.ForSeconds(0.1f);
            Entity.RemoveCustomDraw();
            save_game.SendStartMessage();

            // Waits until the save entity is destroyed or its state machine is gone.
            while (!save_game.IsDestroyed && save_game.HasStateMachine())
            {
                yield return Wait.NextFrame;
            }

            // The next morning starts in this world loaded again from the save, where the wake-up cutscene wakes the player.
            LevelServices.SwitchScene(World.Guid());

            // The computer target, if there is one, has its muted events restored for the new
            // morning.
            Entity? computer = EntityServices.TryFindTarget(Entity, World, "Computer");
            computer?.RemoveMuteEvents();

            // The fade-in is skipped when an entity marked do-not-fade exists.
            if (World.TryGetUniqueEntityDoNotFade() == null)
            {
                Entity.SetFadeScreenWithSolidColor(3, Palette.Colors[1], FadeType.In, duration: 0.5f, max: 0);
            }
            SoundServices.Stop(_snoreSound);

            // Releases the UI hide that OnMessage created. The local hideUi is disposed separately
            // when this block ends.
            _isHidingUi?.Dispose();
        }

        // After the freeze and UI hide are released, the routine waits two seconds, clears the
        // custom draw and the fade, and returns to Idle.
        yield return Wait.ForSeconds(2);
        Entity.RemoveCustomDraw();
        Entity.RemoveFadeScreenWithSolidColor();

        yield return GoTo(Idle);
    }

    private IEnumerator<Wait> GetUp()
    {
        Entity player = World.GetUniqueEntityPlayer();

        // GetUp needs the parent bed to reposition the player, so it stops with an error if the
        // bed is missing.
        Entity? bed = Entity.TryFetchParent();
        if (bed == null)
        {
            GameLogger.Error("Unable to bed for sleeping?");
            yield break;
        }

        // Just get up again.
        if(PlayerServices.GetPlayerClothes() is PlayerClothes.None)
        {
            bed.PlaySpriteAnimation("no-sleep");
        }

        WakeupServices.InitializePlayerPosition(World, bed, BedProperties.Normal);
        // Resets both sleep flags, so the next interaction starts as a fresh sleep rather than a
        // nap in progress.
        SaveServices.SetGameplayValue("StartedSleep", false);
        SaveServices.SetGameplayValue("NapOnBed", false);

        _isHidingUi?.Dispose();

        using (var border = new CinematicBorder(World))
        using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        {
            // The dialogue and the wake-up routine both run under the cinematic border and the
            // freeze, which are released together afterwards.
            yield return Wait.ForRoutine(Talk(_dialogs[2]));

            yield return Wait.ForRoutine(WakeupServices.Wakeup(bed, player, BedProperties.Normal));
        }

        WakeupServices.OnFinished(World, WakeupFlags.StartMusic);

        yield return Wait.ForSeconds(3);

        yield return GoTo(Idle);
    }



    protected override void OnMessage(IMessage message)
    {
        // The base handler always runs first. Only OnBreakActivityChosenMessage is handled here,
        // and only while Idle is waiting, so a repeated message cannot create a second UI hide.
        base.OnMessage(message);

        switch (message)
        {
            case OnBreakActivityChosenMessage:
                if (_waitingForInteraction)
                {
                    _waitingForInteraction = false;
                    _isHidingUi = new HideUiForCutscene(World);
                }
                break;
        }
    }

    /// <summary>
    /// Demo ending: the camera pans 50 units toward negative Y over 5 seconds with cubic easing,
    /// then the screen fades out and the end-of-demo world loads.
    /// </summary>
    private IEnumerator<Wait> EndOfDemo()
    {
        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);

        using var hideUi = new HideUiForCutscene(World);

        // Handle the camera movement
        Entity camera = World.GetUniqueEntityCameraFollow();
        camera.SetCameraFollow(true, CameraStyle.LockedAbove);

        Vector2 startPosition = camera.GetPosition().ToVector2();
        Vector2 endPosition = startPosition + new Vector2(0, -50);

        float startTime = Game.Now;
        float duration = 5;
        while (startTime + duration > Game.Now)
        {
            // Time since the start is clamped against the duration before easing, so the last
            // frame of the loop does not move past the end position.
            float t = Calculator.ClampTime(Game.Now - startTime, duration);
            var position = Calculator.Lerp(startPosition, endPosition, Ease.CubeInOut(t));
            camera.SetPosition(position);
            yield return Wait.NextFrame;
        }

        // Fades fully out over 2 seconds, then waits 2.5 seconds so the fade completes before the
        // scene switch.
        Entity.SetFadeScreenWithSolidColor(3, Palette.Colors[1], FadeType.Out, duration: 2, max: 0);
        yield return Wait.ForSeconds(2.5f);

        LevelServices.SwitchScene(LibraryServices.GetRoadLibrary().EndOfDemoWorld);
    }
}
