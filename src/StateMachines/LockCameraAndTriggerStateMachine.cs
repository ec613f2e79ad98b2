/*
 * Single-target version of the camera cutscene. An interact message starts Play, which after a
 * delay locks the camera onto the entity whose name matches Target, runs InteractOnLock, holds for
 * LockSeconds and releases the camera. If the player or the camera-follow entity is missing, Play
 * ends with a warning before anything changes.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Services;
using System.Collections.Immutable;

namespace Road.StateMachines;

public class LockCameraAndTriggerStateMachine : CutsceneStateMachine
{
    public readonly float WaitBeforeMoveCameraSeconds;
    public readonly float WaitSeconds = 0;
    public readonly float LockSeconds = 0;
    public readonly ImmutableArray<IInteractiveComponent> InteractOnLock = ImmutableArray<IInteractiveComponent>.Empty;
    [Target]
    public readonly string Target = string.Empty;

    public LockCameraAndTriggerStateMachine() : base()
    {
        State(WaitToInteract);
    }

    public IEnumerator<Wait> WaitToInteract()
    {
        yield return Wait.ForMessage<InteractMessage>();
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
        
        yield return Wait.ForSeconds(WaitBeforeMoveCameraSeconds);

        using CinematicBorder _ = new();
        using FreezeForCutscene __ = new();

        try
        {
            // Name matching ignores case. GetEntityWith throws when nothing matches, which sends
            // control to the catch.
            Entity target = World.GetEntityWith<NameComponent>(t => (Target.AsSpan().Equals(t.Name, StringComparison.InvariantCultureIgnoreCase)));
            cameraEntity.SetCameraFollow(true, target);
        }
        catch (Exception)
        {
            GameLogger.Error("Unable to find cutscene target: " + Target);
            // A missing target ends Play here, and the border and freeze are disposed as the
            // iterator exits.
            yield break;
        }

        // The camera stays on the target for WaitSeconds before the interactions run; each gets
        // this entity and the camera.
        yield return Wait.ForSeconds(WaitSeconds);
        foreach (IInteractiveComponent a in InteractOnLock)
        {
            a.Interact(World, Entity, cameraEntity);
        }
        yield return Wait.ForSeconds(LockSeconds);
        cameraEntity.SetCameraFollow(false);

        // The border and freeze stay up for one more second after the camera is released.
        yield return Wait.ForSeconds(1f);
    }
}
