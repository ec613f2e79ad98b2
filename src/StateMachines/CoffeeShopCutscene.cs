/*
 * Replays a dialogue each time the entity is interacted with. The player is walked by A*
 * pathfinding to the target's anchor "0", faced up and made to speak the first entry of _dialogs,
 * frozen under a cinematic border. The machine then goes back to waiting.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Core.Ai;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Services;
using System.Collections.Generic;
using System.Numerics;
using Bang;

namespace Road.StateMachines;

// State Machine to handle cutscenes.
public class CoffeeShopCutscene : CutsceneStateMachine
{
    /// <summary>
    /// Kept false so the entity survives the end of the dialogue and can loop back to
    /// WaitForInteraction.
    /// </summary>
    protected override bool DestroyOnNoLine => false;

    public CoffeeShopCutscene()
    {
        State(WaitForInteraction);
    }

    public IEnumerator<Wait> WaitForInteraction()
    {
        yield return Wait.ForMessage<InteractMessage>();

        yield return GoTo(DoScene);
    }

    public IEnumerator<Wait> DoScene()
    {
        Entity? cutsceneTargetEntity = EntityServices.TryFindTarget(Entity, World);
        if (cutsceneTargetEntity == null)
        {
            GameLogger.Error("Cutscene was not set in the state machine?");
            yield break;
        }

        using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        using (var border = new CinematicBorder(World))
        {
            Entity player = World.GetUniqueEntityPlayer();
            {
                Vector2 target = CinematicServices.GetAnchorPosition(cutsceneTargetEntity, "0");
                Vector2 startPosition = player.GetPosition().ToVector2();

                // Compares grid cells rather than exact positions, so a player already standing in
                // the anchor's cell skips pathfinding.
                if (target.ToGrid() != startPosition.ToGrid())
                {
                    player.SetPathfind(CinematicServices.GetAnchorPosition(cutsceneTargetEntity, "0"), PathfindAlgorithmKind.Astar);

                    // Checked once per frame until the pathfinding leaves the player with no
                    // velocity.
                    while (player.HasVelocity())
                    {
                        yield return Wait.NextFrame;
                    }
                }
            }

            player.SetFacing(Direction.Up);

            // Requires at least one entry in _dialogs; the speaker is the player's own, not the
            // library speaker used by the one-argument Talk.
            yield return Wait.ForRoutine(Talk(player.GetSpeaker(), _dialogs[0]));
        }

        yield return GoTo(WaitForInteraction);
    }
}
