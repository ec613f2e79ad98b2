/*
 * Runs a one-shot cutscene that freezes the player, pans the cinematic camera from the player to a
 * named target and plays configured interactions on that target. It can then pan back and play a
 * second set of interactions. StartMove is the only state. It resolves the target with
 * EntityServices.FetchTarget and drives the camera through OpenCinematicCamera and
 * CloseCinematicCamera, passing the same key string to both. The freeze holds until the routine
 * ends, including the early exit when the target is missing.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Services;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.StateMachines;

// Small cutscene that moves the camera to a target and plays interactions once it arrives.
[Unique]
public class CinematicCameraMovementStateMachine : StateMachine
{
    [Tooltip("Return to initial position once the target is hit.")]
    public readonly bool ReturnToInitialPostion;

    /// <summary>
    /// Durations in seconds, passed to Wait.ForSeconds or the camera calls; a zero or negative
    /// pre-interaction or on-target delay skips that wait entirely.
    /// </summary>
    [ShowInEditor, Serialize] public readonly float _initialDelay = 0.2f;
    [ShowInEditor, Serialize] public readonly float _movementDuration = 0.8f;
    [ShowInEditor, Serialize] public readonly float _movementBackDuration = 0.8f;
    [ShowInEditor, Serialize] public readonly float _delayBeforeInteraction = 0.2f;
    [ShowInEditor, Serialize] public readonly float _delayOnTarget = 2f;

    [ShowInEditor, Serialize, Tooltip("List of interactions which will be played once the camera finished moving.")]
    private readonly ImmutableArray<IInteractiveComponent> _interactions = ImmutableArray<IInteractiveComponent>.Empty;

    [ShowInEditor, Serialize, Tooltip("List of interactions which will be played once the camera returns to initial position.")]
    private readonly ImmutableArray<IInteractiveComponent> _interactionsOnReturn = ImmutableArray<IInteractiveComponent>.Empty;

    /// <summary>
    /// Name resolved by EntityServices.FetchTarget from this entity; when it resolves to nothing
    /// the cutscene logs an error and ends.
    /// </summary>
    [Serialize]
    private readonly string _targetName = string.Empty;

    public CinematicCameraMovementStateMachine()
    {
        State(StartMove);
    }

    public IEnumerator<Wait> StartMove()
    {
        // Declared with using var inside the iterator, so the freeze is released when the routine
        // finishes or its enumerator is disposed, including through yield break.
        using var cutscene = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        yield return Wait.ForSeconds(_initialDelay);

        Entity? target = EntityServices.FetchTarget(Entity, World, _targetName);
        if (target == null)
        {
            GameLogger.Error($"Unable to find target for '{_targetName}' at '{GetType().Name}'.");
            yield break;
        }

        Entity player = World.GetUniqueEntityPlayer();
        // Yielding the returned wait holds the routine for the camera move over _movementDuration;
        // the target position is sampled once, here.
        yield return player.OpenCinematicCamera(this, "CinematicCameraMovement", target.GetPosition().ToVector2(), _movementDuration);

        if (_delayBeforeInteraction > 0)
        {
            yield return Wait.ForSeconds(_delayBeforeInteraction);
        }

        player.TryPlaySolitarySound("event:/SFX/Player/cameraTargetTravel", "Events", false);

        if (!_interactions.IsEmpty)
        {
            target.Interact(_interactions);
        }

        if (_delayOnTarget > 0)
        {
            yield return Wait.ForSeconds(_delayOnTarget);
        }

        if (ReturnToInitialPostion)
        {
            // Pans back over _movementBackDuration; the return interactions run only after this
            // wait, and the final half second keeps the freeze in place before the routine ends.
            yield return player.CloseCinematicCamera(this, "CinematicCameraMovement", _movementBackDuration);
            player.TryPlaySolitarySound("event:/SFX/Player/cameraTargetTravel", "Events", false);

            if (!_interactionsOnReturn.IsEmpty)
            {
                target.Interact(_interactionsOnReturn);
            }
            yield return Wait.ForSeconds(0.5f);
        }
    }
}
