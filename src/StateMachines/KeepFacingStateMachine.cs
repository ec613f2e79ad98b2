/*
 * Keeps the parent entity turned toward the player. Face looks up both once and stops the machine
 * if either is missing. After that it re-aims the parent every half second, and it only polls each
 * frame while the player is inactive.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Serialization;
using Murder.Utilities;

namespace Road.StateMachines;

// This state machine makes use of entity's parent.
public class KeepFacingStateMachine : StateMachine
{
    public KeepFacingStateMachine()
    {
        State(Face);
    }

    IEnumerator<Wait> Face()
    {
        Entity? player = World.TryGetUniqueEntityPlayer();
        Entity? target = Entity.TryFetchParent();

        if (player == null || target == null)
        {
            yield return Wait.Stop;
            yield break;
        }

        while (true)
        {
            if (!player!.IsActive)
            {
                yield return Wait.NextFrame;
                continue;
            }

            // Subtracting the target's position from the player's gives a vector from the target
            // to the player, so the facing turns toward the player.
            var facing = DirectionHelper.FromVector(player!.GetGlobalPosition() - target.GetGlobalPosition());
            target.SetFacing(facing);

            yield return Wait.ForSeconds(0.5f);
        }   

    }
}
