/*
 * Plays a camera cutscene once an interact message arrives. After a delay it pans the camera to
 * each named target in LockTargets in order, runs that stop's interactions and holds, then
 * releases the camera. TargetInteractionInfo describes one stop. Play needs both the player and
 * the camera-follow entity, and it ends without a cutscene if either one is missing.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Services;
using System.Collections.Immutable;

namespace Road.StateMachines;

public readonly struct TargetInteractionInfo
{
    [Target]
    public readonly string Target = string.Empty;
    /// <summary>
    /// Seconds between pointing the camera at the target and running InteractOnLock; LockSeconds is
    /// the hold that follows them.
    /// </summary>
    public readonly float WaitSeconds = 0;
    public readonly float LockSeconds = 0;
    public readonly ImmutableArray<IInteractiveComponent> InteractOnLock = ImmutableArray<IInteractiveComponent>.Empty;
    public TargetInteractionInfo() { }
}

public class LockCameraAndTriggerCollectionStateMachine : CutsceneStateMachine
{
    public readonly float WaitBeforeMoveCameraSeconds;
    public readonly ImmutableArray<TargetInteractionInfo> LockTargets = ImmutableArray<TargetInteractionInfo>.Empty;

    public LockCameraAndTriggerCollectionStateMachine() : base()
    {
        State(WaitToInteract);
    }

    public IEnumerator<Wait> WaitToInteract()
    {
        yield return Wait.ForMessage<Murder.Messages.InteractMessage>();
        yield return GoTo(Play);
    }

    public IEnumerator<Wait> Play()
    {
        Entity? player = World.TryGetUniqueEntityPlayer();
        if (player is null)
        {
            GameLogger.Warning("Can't find player!");
            yield break;
        }

        Entity? cameraEntity = World.TryGetUniqueEntityCameraFollow();
        if (cameraEntity is null)
        {
            GameLogger.Warning("Can't find camera follow!");
            yield break;
        }

        // The delay runs before the cinematic border and cutscene freeze are created, so play is
        // not frozen during it.
        yield return Wait.ForSeconds(WaitBeforeMoveCameraSeconds);

        using CinematicBorder _ = new();
        using FreezeForCutscene __ = new();

        // Pan to targets
        foreach (TargetInteractionInfo info in LockTargets)
        {
            Entity target;
            try
            {
                // GetEntityWith throws when no name matches (case-insensitive); missing ones are
                // skipped.
                target = World.GetEntityWith<NameComponent>(t => (info.Target.AsSpan().Equals(t.Name, StringComparison.InvariantCultureIgnoreCase)));
            }
            catch (Exception)
            {
                GameLogger.Error("Unable to find cutscene target: " + info.Target);
                continue;
            }

            // Loose camera style follows the target, and the camera stays on it through both waits
            // of this stop.
            cameraEntity.SetCameraFollow(true, CameraStyle.Loose, target);
            yield return Wait.ForSeconds(info.WaitSeconds);
            foreach (IInteractiveComponent a in info.InteractOnLock)
            {
                // Interactions receive this entity and the camera entity.
                a.Interact(World, Entity, cameraEntity);
            }
            yield return Wait.ForSeconds(info.LockSeconds);
        }

        // Camera follow is released after the last stop, even when every target was skipped.
        cameraEntity.SetCameraFollow(false);

        // The border and freeze are using locals of this iterator, so they stay in effect through
        // this final one-second wait and are disposed when Play finishes.
        yield return Wait.ForSeconds(1f);
    }
}
