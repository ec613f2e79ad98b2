/*
 * Provides fast world swaps that remember the previous world and player position, lookups for
 * cutscene anchor positions, cutscene skipping with fades, and a set of disposable scopes meant
 * for using blocks. The scopes freeze gameplay, pause or stop sounds, show cinematic borders,
 * point the camera at an entity, block time advancing, stop day time, pause the world and hide the
 * HUD. Each scope applies its effect in its constructor and undoes it in Dispose.
 * FreezeForCutscene, CinematicBorder and BlockContinueOnAdvanceTime share one unique entity per
 * world whose counter rises on construction and falls on Dispose, so with nested scopes only the
 * last Dispose fully restores. SkipCutscene starts a fade and a delta-time skip, which
 * ResumeFromCutscene ends; FreezeForCutscene calls ResumeFromCutscene when it fully unfreezes or
 * is given ForceStopSkip.
 */
using System;
using System.Collections.Generic;
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Road.Components.Util;
using Road.Core;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Components.Cutscenes;
using Murder.Core;
using Murder.Core.Cutscenes;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Save;
using Murder.Services;
using Murder.Systems;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using System.Numerics;

namespace Road.Services;

internal static class CinematicServices
{
    #region Scene Transition
    /// <summary>
    /// The constructor sets only NextWorld; Flags default to None and PlayerOffsetFromTarget to
    /// null unless set with init.
    /// </summary>
    public readonly struct FastTransitionInfo
    {
        public Guid NextWorld { get; init; } = Guid.Empty;
        public FastTransitionFlags Flags { get; init; } = FastTransitionFlags.None;
        public Vector2? PlayerOffsetFromTarget { get; init; } = null;
        public FastTransitionInfo(Guid nextWorld)
        {
            NextWorld = nextWorld;
        }
    }

    /// <summary>
    /// Values are single bits, so they combine; for example KeepCameraOffset | KeepPlayerFacing is
    /// 3, and HasFlag checks each bit separately.
    /// </summary>
    [Flags]
    public enum FastTransitionFlags
    {
        None = 0,
        KeepCameraOffset = 1 << 0,
        KeepPlayerFacing = 1 << 1,
        SkipAddingPlayer = 1 << 2,
        KeepPlayerAnimationOverload = 1 << 3,
    }
    /// <summary>
    /// Builds the next world from its saved asset with the current camera and adds a recall entity
    /// holding the current world and player position, which FastTransitionBack later reads. Facing,
    /// animation overload and offsets are carried over only as the flags ask. The new world is
    /// started before it is queued to replace the current world on the scene.
    /// </summary>
    public static void FastTransitionTo(World world, FastTransitionInfo info, out World nextWorld)
    {
        var roadWorld = (MonoWorld)world;
        nextWorld = Game.Data.CreateWorldInstanceFromSave(info.NextWorld, roadWorld.Camera);
        // The level-start fade-in is turned off so the swap shows no fade.
        nextWorld.DeactivateSystem<Road.Systems.Effects.FadeInOnLevelStart>(true);

        var player = world.TryGetUniqueEntityPlayer();
        // With no player in the current world, the recorded return position is Vector2.Zero.
        nextWorld.AddEntity(new FastTransitionRecallComponent(world, player?.GetGlobalPositionIfValid() ?? Vector2.Zero));

        if (!info.Flags.HasFlag(FastTransitionFlags.SkipAddingPlayer))
        {
            var playerNextWorld = PlayerServices.GetOrCreatePlayer(nextWorld);
            if (player != null && info.Flags.HasFlag(FastTransitionFlags.KeepPlayerFacing))
            {
                playerNextWorld.SetFacing(player.GetFacing());
            }
            // The overload is copied only when the flag is set and the old player actually has
            // one; otherwise the new player's overload is left as created.
            if (info.Flags.HasFlag(FastTransitionFlags.KeepPlayerAnimationOverload) && player?.TryGetAnimationOverload() is AnimationOverloadComponent animationOverload)
            {
                playerNextWorld.SetAnimationOverload(animationOverload);
            }
        }

        // disableFade stays null unless a camera offset or a target offset is requested, and only
        // then is an entity added to the new world.
        DisableSceneTransitionEffectsComponent? disableFade = null;
        if (player != null && info.Flags.HasFlag(FastTransitionFlags.KeepCameraOffset))
        {
            var camera = world.GetUniqueEntityCameraFollow();
            // For example, a player at (100, 50) with the camera at (80, 40) gives an offset of
            // (20, 10).
            Vector2 playerOffset = player.GetGlobalPosition() - camera.GetGlobalPosition();
            disableFade = new DisableSceneTransitionEffectsComponent() { PlayerOffsetFromCamera = playerOffset };
        }

        if (info.PlayerOffsetFromTarget != null)
        {
            // Reuses the component built for the camera offset, so both offsets end up on the same
            // entity.
            var effects = disableFade ?? new();
            effects.PlayerOffsetFromTarget = info.PlayerOffsetFromTarget;
            disableFade = effects;
        }
        if (disableFade != null)
        {
            nextWorld.AddEntity(disableFade);
        }

        nextWorld.Start();

        Game.Instance.QueueReplaceWorldOnCurrentScene((MonoWorld)nextWorld, false);
    }

    /// <summary>
    /// Returns to the stored world instance, not a fresh one, places the player at the recorded
    /// position and queues the swap. nextWorld comes back null, with an error logged and nothing
    /// queued, when there is no recall entity or its stored world is null.
    /// </summary>
    public static void FastTransitionBack(World world, out MonoWorld? nextWorld)
    {
        var recallHolder = world.TryGetUniqueEntityFastTransitionRecall();
        if (recallHolder == null)
        {
            GameLogger.Error("No FastTransitionRecallComponent found when trying to fast transition back!");
            nextWorld = null;
            return;
        }

        var recall = recallHolder.GetFastTransitionRecall();
        var roadWorld = (MonoWorld)world;

        nextWorld = (MonoWorld)recall.PreviousWorld;
        if (nextWorld == null)
        {
            GameLogger.Error("Unable to create previous world instance when fast transitioning back!");
            return;
        }

        // A player is created in the previous world if none is found there, then moved to where it
        // stood before the transition.
        PlayerServices.GetOrCreatePlayer(nextWorld).SetGlobalPosition(recall.PreviousPosition);
        nextWorld.DeactivateSystem<Road.Systems.Effects.FadeInOnLevelStart>(true);
        nextWorld.Start();

        Game.Instance.QueueReplaceWorldOnCurrentScene(nextWorld, false);
    }
    #endregion Scene Transition

    #region Cutscene Anchors
    /// <summary>
    /// Throws InvalidStateMachineException when the entity has no anchors component or no anchor
    /// with that name.
    /// </summary>
    public static Vector2 GetAnchorPosition(this Entity e, string name) =>
        e.TryGetAnchorPosition(name) ?? throw new InvalidStateMachineException($"Unable to acquire position for anchor {name}!");

    /// <summary>
    /// Tries to get the anchor position on this entity ot on their cutscene.
    /// </summary>
    /// <returns>Returns null if the entity is not part of a cutscene.</returns>
    public static Vector2? TryGetAnchorPositionFromCutscene(this Entity e, World world, string name)
    {
        // An entity without its own anchors falls back to its "cutscene" target, and null is
        // returned when that target is missing.
        Entity target = e;
        if (e.TryGetCutsceneAnchors() == null)
        {
            target = e.FetchTarget(world, "cutscene");
        }

        if (target == null)
        {
            return null;
        }

        return target.TryGetAnchorPosition(name);
    }

    /// <returns>Returns null if the entity is not part of a cutscene.</returns>
    public static Vector2? TryGetAnchorPosition(this Entity target, string name)
    {
        if (target.TryGetCutsceneAnchors() is not CutsceneAnchorsComponent anchors)
        {
            return null;
        }

        // Anchor positions are offsets from the entity's position; an entity at (10, 20) with an
        // anchor at (5, -3) gives (15, 17).
        Vector2 position = target.GetPosition().ToVector2();
        if (anchors.Anchors.TryGetValue(name, out Anchor anchor))
        {
            return position + anchor.Position;
        }

        return null;
    }
    #endregion Cutscene Anchors

    /// <summary>
    /// The StartedSkippingCutscene flag is set before the coroutine runs, so a second call made
    /// before the skip begins returns early too.
    /// </summary>
    public static void SkipCutscene(this World world)
    {
        // to avoid double skipping
        if (Game.Instance.IsSkippingDeltaTimeOnUpdate || Game.Instance.StartedSkippingCutscene)
        {
            return;
        }

        Game.Instance.StartedSkippingCutscene = true;
        world.RunCoroutine(SkipCutsceneRoutine(world));
    }

    /// <summary>
    /// The 0.8 second wait is slightly longer than the 0.75 second fade, so the screen is covered
    /// before the delta-time skip starts.
    /// </summary>
    private static IEnumerator<Wait> SkipCutsceneRoutine(World w)
    {
        // Starts a fade in and after 0.8 seconds it will skip the cutscene
        _ = EffectsServices.FadeIn(w, 0.75f, color: Palette.Colors[1]);
        yield return Wait.ForSeconds(0.8f);

        Game.Instance.SkipDeltaTimeOnUpdate();
    }


    /// <summary>
    /// Resume must be done before
    /// </summary>
    public static void ResumeFromCutscene(this World world)
    {
        // The fade-out uses the same palette color as the skip fade, and it runs only when
        // ResumeDeltaTimeOnUpdate returns true.
        if (Game.Instance.ResumeDeltaTimeOnUpdate())
        {
            _ = EffectsServices.FadeOut(world, 1f, color: Palette.Colors[1]);
        }
    }
}

/// <summary>
/// Freezes gameplay from construction until Dispose without pausing the world, by switching systems
/// off and changing the player's components. The first freeze creates the FreezeWorld entity, stops
/// the player and deactivates the gameplay systems; nested freezes only raise the count. The
/// default flag is StopPlayer.
/// </summary>
public struct FreezeForCutscene : IDisposable
{
    private readonly World _world;
    private readonly FreezeForCutsceneFlags _flags;
    public bool _restoreDayTime = false;

    public FreezeForCutscene(World world, FreezeForCutsceneFlags flags = FreezeForCutsceneFlags.StopPlayer)
    {
        _world = world;
        _flags = flags;
        Freeze();
    }

    public void Dispose()
    {
        Unfreeze();
    }

    private void Freeze()
    {
        // Pausing the world might break the game, so we'll just prevent everything else from happening
        var freeze = _world.TryGetUniqueEntityFreezeWorld();

        // Flag-driven steps down to the player setup run before the early return below, so they
        // apply to nested freezes as well.
        if (_flags.HasFlag(FreezeForCutsceneFlags.SkipFreezingEnemies))
        {
            _world.DeactivateSystem<Road.Systems.PauseEnemiesOnFreezeSystem>(true);
        }
        if (_flags.HasFlag(FreezeForCutsceneFlags.AllowSkip))
        {
            _world.ActivateSystem<Road.Systems.Cutscenes.SkipCutsceneSystem>();
        }
        if (_flags.HasFlag(FreezeForCutsceneFlags.ForceStopSkip))
        {
            _world.DeactivateSystem<Road.Systems.Cutscenes.SkipCutsceneSystem>();
            // ForceStopSkip also ends any running delta-time skip and fades back.
            CinematicServices.ResumeFromCutscene(_world);
        }

        if (!_flags.HasFlag(FreezeForCutsceneFlags.KeepEquippedSkills))
        {
            SkillServices.UnequipPocketSkill(_world);
        }

        // Make all enemies and such not change direction
        Entity? player = _world.TryGetUniqueEntityPlayer();
        if (player != null)
        {
            if (!_flags.HasFlag(FreezeForCutsceneFlags.AllowDamage))
            {
                // Without AllowDamage the player's Health child becomes indestructible until
                // Unfreeze removes it.
                player.TryFetchChild("Health")?.SetIndestructible();
            }

            player.TryFetchChild("Sword")?.SendInterruptMessage();

            // ForcePlayerCollider keeps the player from moving freely during the cutscene;
            // otherwise free movement is set.
            if (!_flags.HasFlag(FreezeForCutsceneFlags.ForcePlayerCollider))
            {
                player.SetFreeMovement();
            }
            else
            {
                player.RemoveFreeMovement();
            }
            // stop any and all motion,
            player.RemoveDisableAgent();
            player.RemoveAgentPauseRuntime();
        }
        bool showUi = _flags.HasFlag(FreezeForCutsceneFlags.ShowUi);
        // For a nested freeze the earliest start time is kept and ShowUi stays false if the
        // existing freeze hides UI. For example, an outer freeze at 10 s without ShowUi and an
        // inner one at 12 s with ShowUi gives start 10, count plus one and ShowUi false.
        if (freeze == null)
        {
            _world.AddEntity(new FreezeWorldComponent(Game.NowUnscaled, showUi));
        }
        else
        {
            var freezeComponent = freeze.GetFreezeWorld();
            if (!freezeComponent.ShowUi)
            {
                showUi = false;
            }
            freeze.SetFreezeWorld(Math.Min(freezeComponent.StartTime, Game.NowUnscaled), freezeComponent.Count + 1, showUi);
            // Returns here because the first freeze already stopped the player and deactivated the
            // systems.
            return;
        }

        if (player != null && _flags.HasFlag(FreezeForCutsceneFlags.StopPlayer))
        {
            player.RemoveVelocity();
            player.RemoveMoveTo();
            player.RemoveDashing();
        }

        // Don't pause the world, but deactivate the gameplay systems instead.
        _world.DeactivateSystem<Road.Systems.PlayerInputSystem>();
        _world.DeactivateSystem<Road.Systems.SitDownSystem>();
        if (!_flags.HasFlag(FreezeForCutsceneFlags.AllowDamage))
        {
            _world.DeactivateSystem<Road.Systems.Damage.DamageColliderSystem>();
        }
        _world.DeactivateSystem<Road.Systems.Player.PlayerTransitionAreaSystem>();
    }

    /// <summary>
    /// Lowers the shared count and restores only when the count would drop to zero or below. A
    /// count of 2 becomes 1 and returns, while a count of 1 destroys the entity and reactivates the
    /// systems.
    /// </summary>
    private void Unfreeze()
    {
        // A default-constructed value has a null _world, so its Dispose does nothing.
        if (_world == null)
        {
            return;
        }

        // Resumes the world if it's the last one
        var freezeHolder = _world.TryGetUniqueEntityFreezeWorld();
        if (freezeHolder != null)
        {
            var sameCount = freezeHolder.GetFreezeWorld().Count;
            if (sameCount - 1 <= 0)
            {
                freezeHolder.Destroy();
            }
            else
            {
                var freeze = freezeHolder.GetFreezeWorld();
                freezeHolder.SetFreezeWorld(Math.Min(freeze.StartTime, Game.NowUnscaled), sameCount - 1);
                return;
            }
        }

        // These systems are reactivated whatever flags the freeze used, and SkipCutsceneSystem is
        // always switched off.
        _world.ActivateSystem<Road.Systems.PauseEnemiesOnFreezeSystem>();
        _world.ActivateSystem<Road.Systems.PlayerInputSystem>();
        _world.ActivateSystem<Road.Systems.SitDownSystem>();
        _world.ActivateSystem<Road.Systems.Damage.DamageColliderSystem>();
        _world.ActivateSystem<Road.Systems.Player.PlayerTransitionAreaSystem>();
        _world.DeactivateSystem<Road.Systems.Cutscenes.SkipCutsceneSystem>();

        Entity? player = _world.TryGetUniqueEntityPlayer();
        if (player != null)
        {
            Entity? health = player.TryFetchChild("Health");
            if (health != null)
            {
                health.RemoveIndestructible();
                health.SetTemporaryInvulnerability(0.5f); // spawn with some invulnerability for a while :tf:
                // Free movement is removed only when the player has a Health child.
                player.RemoveFreeMovement();

                // With the indestructible state gone, a saved health of zero is now treated as a
                // death.
                if (SaveServices.GetOrCreateSave().Health == 0)
                {
                    health.SendFatalDamageMessage();
                }
            }
        }
        CinematicServices.ResumeFromCutscene(_world);
    }
}

/// <summary>
/// Pauses the World and UI sound layers and adds a MuteAllEvents entity when none exists. Dispose
/// resumes both layers and destroys whichever MuteAllEvents entity it finds.
/// </summary>
public struct PauseSounds : IDisposable
{
    private readonly World _world;

    public PauseSounds(World world)
    {
        _world = world;
        SoundServices.Pause(SoundLayer.World);
        SoundServices.Pause(SoundLayer.UI);

        var muteEntity = _world.TryGetUniqueEntityMuteAllEvents();
        if (muteEntity == null)
        {
            world.AddEntity(new MuteAllEventsComponent());
        }
    }

    public void Dispose()
    {
        // A default-constructed value has a null world, so Dispose only logs an error.
        if (_world == null)
        {
            GameLogger.Error("Initialized StopPlayingSounds incorrectly.");
            return;
        }

        SoundServices.Resume(SoundLayer.World);
        SoundServices.Resume(SoundLayer.UI);

        var muteEntity = _world.TryGetUniqueEntityMuteAllEvents();
        if (muteEntity != null)
        {
            muteEntity.Destroy();
        }
    }
}
/// <summary>
/// Force-stops all ambience sounds and deactivates their tracker system for the scope; Dispose only
/// reactivates the system and does not restart the stopped sounds itself.
/// </summary>
public struct StopPlayingSounds : IDisposable
{
    private readonly World _world;

    public StopPlayingSounds(World world)
    {
        _world = world;
        Road.Systems.AmbienceSoundInScreenTrackerSystem.ForceStopAll();
        _world.DeactivateSystem<Road.Systems.AmbienceSoundInScreenTrackerSystem>();
    }

    public void Dispose()
    {
        if (_world == null)
        {
            GameLogger.Error("Initialized StopPlayingSounds incorrectly.");
            return;
        }

        _world.ActivateSystem<Road.Systems.AmbienceSoundInScreenTrackerSystem>();
    }
}

/// <summary>
/// Shows a cinematic border for the scope through a counted border entity. The last Dispose
/// destroys the border, records its start and end times in the tracker and grants any charm
/// experience gathered in the gameplay blackboard.
/// </summary>
public struct CinematicBorder : IDisposable
{
    private readonly World _world;

    public CinematicBorder(World world) : this(world, true) { }
    public CinematicBorder(World world, bool show)
    {
        _world = world;
        Initialize(show);
    }

    public void Dispose()
    {
        Cleanup();
    }

    private void Initialize(bool show)
    {
        // Pausing the world might break the game, so we'll just prevent everything else from happening
        var cinematicBorder = _world.TryGetUniqueEntityCinematicBorder();
        if (cinematicBorder == null)
        {
            _world.AddEntity(new Road.Components.CinematicBorderComponent(Game.Now, show));
            return;
        }

        var border = cinematicBorder.GetCinematicBorder();
        // A nested border replaces the stored start time with the current Game.Now and replaces
        // the show flag.
        cinematicBorder.SetCinematicBorder(border.Count + 1, Game.Now, show);
    }

    private void Cleanup()
    {
        // First, check the cinematic border
        if (_world?.TryGetUniqueEntityCinematicBorder() is Entity border)
        {
            var borderComponent = border.GetCinematicBorder();
            var sameCount = borderComponent.Count;
            // A count of 1 ends the border; a count of 3 becomes 2 with the start time and show
            // flag kept.
            if (sameCount - 1 <= 0)
            {
                // Last instance: destroy it
                border.Destroy();

                // The start time is read from the component copy taken before Destroy.
                Road.Components.CinematicTrackerInfo info = new(borderComponent.StartTime, Game.Now);

                // Give the info to the tracker
                if (_world?.TryGetUniqueEntityCinematicTracker() is Entity cinematic)
                {
                    cinematic.SetCinematicTracker(info);
                }
                else
                {
                    _world.AddEntity(new Road.Components.CinematicTrackerComponent(info));
                }

                // earn charm XP
                Road.Core.Dialogs.GameplayBlackboard gameplay = SaveServices.GetGameplay();
                // Charm XP is granted only when positive and a player exists, then reset to 0 so
                // it is not granted twice; without a player it stays stored.
                if (gameplay.CharmXP > 0)
                {
                    var player = _world.TryGetUniqueEntityPlayer();
                    if (player != null)
                    {
                        var charmId = LibraryServices.GetRoadLibrary().Skills.Charm;
                        SaveServices.GainExperience(_world, player, charmId, gameplay.CharmXP);
                        SaveServices.SetGameplayValue(nameof(gameplay.CharmXP), 0);
                    }
                }

            }
            else
            {
                border.SetCinematicBorder(sameCount - 1, borderComponent.StartTime, borderComponent.ShowBorder);
            }
        }
    }

    /// <summary>
    /// Same as the constructor with show set to true.
    /// </summary>
    public static CinematicBorder Create(World world)
    {
        return new CinematicBorder(world);
    }
}

/// <summary>
/// Points the camera-follow entity at the entity with the given id for the scope. Dispose removes
/// the IdTarget component outright rather than restoring any earlier target.
/// </summary>
public struct TrackWithCamera : IDisposable
{
    public readonly Entity _camera;

    public TrackWithCamera(World world, int id)
    {
        _camera = world.GetUniqueEntityCameraFollow();
        Initialize(id);
    }

    public void Dispose()
    {
        Cleanup();
    }

    private void Initialize(int id)
    {
        _camera.SetIdTarget(id);
    }

    private void Cleanup()
    {
        _camera.RemoveIdTarget();
    }

    public static TrackWithCamera Create(World world, int id)
    {
        return new TrackWithCamera(world, id);
    }
}

/// <summary>
/// Keeps an AdvanceTimeUiShowing entity alive for the scope and counts nested scopes on it. Dispose
/// destroys the entity when the count is 1 or less, and otherwise lowers it, for example from 2 to
/// 1.
/// </summary>
public struct BlockContinueOnAdvanceTime : IDisposable
{
    private readonly World _world;

    public BlockContinueOnAdvanceTime(World world)
    {
        _world = world;

        var component = _world.TryGetUniqueEntityAdvanceTimeUiShowing();
        if (component == null)
        {
            _world.AddEntity(new Road.Components.AdvanceTimeUiShowingComponent());
            return;
        }

        var block = component.GetAdvanceTimeUiShowing();
        component.SetAdvanceTimeUiShowing(block.Count + 1);
    }

    public readonly void Dispose()
    {
        if (_world.TryGetUniqueEntityAdvanceTimeUiShowing() is Entity component)
        {
            var block = component.GetAdvanceTimeUiShowing();
            if (block.Count <= 1)
            {
                component.Destroy();
                return;
            }
            component.SetAdvanceTimeUiShowing(block.Count - 1);
        }
    }
}

/// <summary>
/// Adds a StopDayTime entity when none exists and deactivates the day-time tracker. Nothing is
/// counted: any Dispose destroys the entity and reactivates the system.
/// </summary>
public struct StopTimeForCutscene : IDisposable
{
    private readonly World _world;
    public readonly bool _restore = false;
    public StopTimeForCutscene(World world)
    {
        _world = world;

        var sameCutscene = _world.TryGetUniqueStopDayTime();
        if (sameCutscene == null)
        {
            _world.AddEntity(new Road.Components.StopDayTimeComponent());
        }
        world.DeactivateSystem<Road.Systems.DayTimeTrackerSystem>();
    }

    public void Dispose()
    {
        if (_world.TryGetUniqueEntityStopDayTime() is Entity cutscene)
        {
            cutscene.Destroy();
        }
        _world.ActivateSystem<Road.Systems.DayTimeTrackerSystem>();
    }
}

/// <summary>
/// Pauses the world in the constructor and resumes it in Dispose.
/// </summary>
public readonly struct PauseTime : IDisposable
{
    private readonly World _world;


    public PauseTime(World world)
    {
        _world = world;
        _world.Pause();
    }

    public void Dispose()
    {
        _world.Resume();
    }
}

/// <summary>
/// Hides the HUD for the scope by deactivating 13 HUD systems and setting HideUi on the render
/// context. Whether BuffRendererSystem is active decides whether the HUD counts as shown; if it is
/// already hidden, nothing is done and Dispose restores nothing, so a nested hide does not bring
/// the HUD back early.
/// </summary>
public struct HideUiForCutscene: IDisposable
{
    private readonly World _world;

    private bool _restorePending;

    public HideUiForCutscene(World world)
    {
        _world = world;

        if (!world.IsSystemActive(typeof(Road.Systems.Ui.BuffRendererSystem)))
        {
            _restorePending = false;
            return;
        }

        world.DeactivateSystem<Road.Systems.Ui.HudSkillAndInteractionSystem>();
        world.DeactivateSystem<Road.Systems.HudSwordDialogueSystem>();
        world.DeactivateSystem<Road.Systems.HudExperienceSystem>();
        world.DeactivateSystem<Road.Systems.HealthBarRendererSystem>();
        world.DeactivateSystem<Road.Systems.Ui.HudDayTimeSystem>();
        world.DeactivateSystem<Road.Systems.Ui.HudTopBarsSystem>();
        world.DeactivateSystem<Road.Systems.HudMoneySystem>();
        world.DeactivateSystem<Road.Systems.Ui.BuffRendererSystem>();
        world.DeactivateSystem<Road.Systems.Ui.TodoListSystem>();
        world.DeactivateSystem<Road.Systems.BottomUiNotificationSystem>();
        world.DeactivateSystem<Road.Systems.Ui.TutorialSystem>();
        world.DeactivateSystem<Road.Systems.Ui.LevelUpFanfareSystem>();
        world.DeactivateSystem<Road.Systems.HudCartSystem>();
        // HideUi is changed only when the active scene renders with a RoadRenderContext.
        if (Game.Instance.ActiveScene?.RenderContext is Road.Core.RoadRenderContext context)
        {
            context.HideUi = true;
        }

        _restorePending = true;
    }

    public void Dispose()
    {
        if (!_restorePending)
        {
            return;
        }

        // This list must match the constructor's list; a system missing from one side would stay
        // off or come back on unexpectedly.
        _world.ActivateSystem<Road.Systems.Ui.HudSkillAndInteractionSystem>();
        _world.ActivateSystem<Road.Systems.HudSwordDialogueSystem>();
        _world.ActivateSystem<Road.Systems.HudExperienceSystem>();
        _world.ActivateSystem<Road.Systems.HealthBarRendererSystem>();
        _world.ActivateSystem<Road.Systems.Ui.HudDayTimeSystem>();
        _world.ActivateSystem<Road.Systems.Ui.HudTopBarsSystem>();
        _world.ActivateSystem<Road.Systems.HudMoneySystem>();
        _world.ActivateSystem<Road.Systems.Ui.BuffRendererSystem>();
        _world.ActivateSystem<Road.Systems.Ui.TodoListSystem>();
        _world.ActivateSystem<Road.Systems.BottomUiNotificationSystem>();
        _world.ActivateSystem<Road.Systems.Ui.TutorialSystem>();
        _world.ActivateSystem<Road.Systems.Ui.LevelUpFanfareSystem>();
        _world.ActivateSystem<Road.Systems.HudCartSystem>();
        if (Game.Instance.ActiveScene?.RenderContext is Road.Core.RoadRenderContext context)
        {
            context.HideUi = false;
        }

        // Clearing the flag makes a second Dispose on this value return early.
        _restorePending = false;
    }
}
