/*
 * Teleports the world's player behind a one-second fade on each side. The coroutine runs on the
 * world and keeps the player frozen until it finishes. After the first fade it moves the player to
 * TeleportToPosition; this is the player if one exists, not necessarily the interactor. It then
 * runs the optional InteractHalfway with the original entities and waits one frame before the
 * second fade.
 */
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder.Services;
using Murder.Utilities;
using Road.Core;
using Road.Services;
using System.Collections.Generic;
using System.Numerics;
using Bang;

namespace Road.Interactions;

public readonly struct TeleportPlayerInteraction : IInteraction
{
    public readonly Vector2 TeleportToPosition;
    public readonly IInteractiveComponent? InteractHalfway;

    public void Interact(Bang.World world, Entity interactor, Entity interacted)
    {
        CoroutineServices.RunCoroutine(world, TeleportPlayer(world, interactor, interacted));
    }

    private IEnumerator<Wait> TeleportPlayer(Bang.World world, Entity interactor, Entity interacted)
    {
        using var freeze = new FreezeForCutscene(world, FreezeForCutsceneFlags.StopPlayer);

        EffectsServices.FadeIn(world, 1f, Palette.Colors[1]);
        yield return Wait.ForSeconds(1f);

        Entity? player = world.TryGetUniqueEntityPlayer();

        if (player is not null)
        {
            player.SetGlobalPosition(TeleportToPosition);
        }

        InteractHalfway?.Interact(world, interactor, interacted);

        yield return Wait.NextFrame;

        EffectsServices.FadeOut(world, 1f, Palette.Colors[1]);
        yield return Wait.ForSeconds(1f);
    }
}
