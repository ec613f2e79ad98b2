/*
 * Stages a cutscene in which Monica waits at a chest, talks with the player and feeds the chest
 * until it grows and becomes usable, then stays beside it. Go only starts her pathfind to "chest"
 * and moves on to WaitAtChest. WaitAtChest puts the chest into "waiting", waits for her to arrive
 * and then for the player to enter her interaction target. The scene runs inside a cinematic
 * border and a player freeze and plays four entries of _dialogs in order. RecordPlayed is set
 * before HangOut, and Skip reads it to decide whether to activate the chest.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Core.Ai;
using Murder.Core.Graphics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;
using System.Numerics;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.ImplementedButNoArt)]
public class MonicaAfterHoodieRoutine : RoutineQuestStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        var monica = FetchRequiredActor(NpcId.Monica, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Go));

        monica.SetPathfind(FetchRequiredAnchor("chest", nameof(Go)), PathfindAlgorithmKind.Astar);
        // GoTo follows the pathfind request immediately, so WaitAtChest is the one that waits for
        // her to arrive.
        yield return GoTo(WaitAtChest);
    }

    protected IEnumerator<Wait> WaitAtChest()
    {
        var monica = FetchRequiredActor(NpcId.Monica, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(WaitAtChest));
        var chest = FetchRequiredTarget("chest", nameof(WaitAtChest));

        EntityServices.PlaySpriteAnimation(chest, ["waiting"]);

        while (monica.IsMoving())
        {
            yield return Wait.NextFrame;
        }
        monica.SetFacing(Direction.Up);
        var target = monica.InteractionTarget();
        // Until the player steps inside her interaction target, this polls every frame.
        while (!target.HasPlayerInside())
        {
            yield return Wait.NextFrame;
        }

        var player = World.GetUniqueEntityPlayer();
        var camera = World.GetUniqueEntityCameraFollow();
        // Both objects are disposed when this block exits, which happens after the final camera
        // reset below.
        using (new CinematicBorder(World))
        using (new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        {
            // The camera follows Monica for the whole scene. SetCameraFollow(true) without her is
            // called at the end of the block.
            camera.SetCameraFollow(true, monica);

            player.SetMoveTo(FetchRequiredAnchor("fiona-chest", nameof(WaitAtChest)));
            yield return Wait.ForSeconds(0.2f);

            monica.SetFacing(Direction.Down);

            while (player.IsMoving())
            {
                yield return Wait.NextFrame;
            }

            player.SetFacing(Direction.UpLeft);

            // Dialogs 0 to 3 are used in order, so _dialogs must hold at least four entries.
            yield return Wait.ForRoutine(Talk(_dialogs[0]));

            yield return Wait.ForSeconds(0.2f);
            monica.SetMoveTo(FetchRequiredAnchor("monica-chest", nameof(WaitAtChest)));
            yield return Wait.ForSeconds(0.4f);

            player.SetFacing(Direction.Left);

            while (monica.IsMoving())
            {
                yield return Wait.NextFrame;
            }

            monica.SetFacing(Direction.Right);
            yield return Wait.ForSeconds(0.75f);

            player.SetFacing(Direction.UpLeft);
            yield return Wait.ForSeconds(1.5f);
            player.SetFacing(Direction.Left);
            yield return Wait.ForSeconds(0.5f);

            yield return Wait.ForRoutine(Talk(_dialogs[1]));

            RoadEffectServices.StartZoom(World, 1, 1.1f, 3f);

            monica.SetMoveTo(FetchRequiredAnchor("chest-grow", nameof(WaitAtChest)));
            while (monica.IsMoving())
            {
                yield return Wait.NextFrame;
            }
            monica.SetFacing(Direction.Right);
            yield return Wait.ForSeconds(0.2f);
            player.SetFacing(Direction.UpLeft);

            yield return Wait.ForSeconds(1.0f);

            monica.SetFacing(Direction.Down);

            yield return Wait.ForRoutine(Talk(_dialogs[2]));

            yield return Wait.ForSeconds(0.5f);
            monica.SetFacing(Direction.Right);
            yield return Wait.ForSeconds(1.0f);

            monica.PlayAnimationOverload("give-blood", AnimationOverloadProperties.Persistent);
            // "give-blood" has no Loop flag. The routine waits for its AnimationCompleteMessage on
            // Monica before the chest plays "offer".
            yield return Wait.ForMessage<AnimationCompleteMessage>(monica);
            chest.SendAnimationEventMessage("offer");
            yield return Wait.ForSeconds(0.5f);
            EntityServices.PlaySpriteAnimation(chest, ["grow", "idle"]);

            yield return Wait.ForSeconds(1.0f);
            monica.SetFacing(Direction.Down);
            RoadEffectServices.StartZoomFromCurrent(World, 1, 0.5f);

            yield return Wait.ForSeconds(1.0f);
            // The chest is made usable before the last dialog starts.
            ActivateChest(chest);
            yield return Wait.ForRoutine(Talk(_dialogs[3]));

            camera.SetCameraFollow(true);
        }

        // This line is reached only after the whole scene, including the camera reset, has run.
        RecordPlayed = true;
        monica.SetMoveTo(FetchRequiredAnchor("chest", nameof(WaitAtChest)));
        yield return GoTo(HangOut);
    }
    protected IEnumerator<Wait> HangOut()
    {
        var monica = FetchRequiredActor(NpcId.Monica, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(HangOut));

        while (monica.IsMoving())
        {
            yield return Wait.NextFrame;
        }
        monica.SetFacing(Direction.Up);

        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    /// <summary>
    /// Turns on the chest's "Interaction", "Animation" and "Animation-near" children, turns off
    /// "Comment" and sets the sprite to "idle". Any child that is missing is skipped by ?..
    /// </summary>
    private void ActivateChest(Entity chest)
    {
        chest.TryFetchChild("Interaction")?.Activate();
        chest.TryFetchChild("Animation")?.Activate();
        chest.TryFetchChild("Animation-near")?.Activate();
        chest.TryFetchChild("Comment")?.Deactivate();
        EntityServices.PlaySpriteAnimation(chest, "idle");
    }

    protected override void Skip()
    {
        // Only a run that reached the end of the scene activates the chest again here.
        if (RecordPlayed)
        {
            var chest = FetchRequiredTarget("chest", nameof(Skip));
            ActivateChest(chest);
        }
    }
}
