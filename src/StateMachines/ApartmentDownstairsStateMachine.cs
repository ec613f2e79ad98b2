/*
 * Walks the player from a start anchor to a goal anchor in a short frozen cutscene when the world
 * starts. A StartMessage places the player at the Start anchor, turns them to face down and
 * switches to Arrive. Arrive moves the player toward Goal under a cutscene freeze and a border. It
 * then falls back to an idle loop that only waits for interactions.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core.Dialogs;
using Murder.Core.Geometry;
using Murder.Messages;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Messages;
using Road.Services;
using System.Numerics;
using Bang;

namespace Road.StateMachines;

/// <summary>
/// Handles the new world when the world starts
/// </summary>
public class ApartmentDownstairsStateMachine : StateMachine
{
    private const string EntranceId = "Elevator";

    protected override bool PersistStateOnSave => false;

    [Anchor] private const string Start = "Start";
    [Anchor] private const string Goal = "Goal";

    public ApartmentDownstairsStateMachine()
    {
        State(WaitToInteract);
    }

    protected IEnumerator<Wait> WaitToInteract()
    {
        yield return Wait.ForMessage<InteractMessage>();

        yield return GoTo(WaitToInteract);
    }
    protected IEnumerator<Wait> Arrive()
    {
        Vector2 goalPosition = CinematicServices.GetAnchorPosition(Entity, Goal);

        using (var _ = new FreezeForCutscene(World, FreezeForCutsceneFlags.None))
        {
            using var border = new CinematicBorder(World);
            Entity player = World.GetUniqueEntityPlayer();

            player.SetMoveTo(goalPosition);
            // Polls once per frame until the move ends, so the freeze and the border are disposed
            // only after the player has stopped.
            while (player.IsMoving())
            {
                yield return Wait.NextFrame;
            }

        }

        yield return GoTo(WaitToInteract);
    }
    protected override void OnMessage(Bang.Components.IMessage message)
    {
        base.OnMessage(message);
        if (message is StartMessage)
        {
            Entity player = World.TryGetUniqueEntityPlayer();

            // With no player in the world, positioning and facing are skipped here rather than
            // failing, though Arrive is still entered.
            player?.SetPosition(CinematicServices.GetAnchorPosition(Entity, Start));
            player?.SetFacing(Murder.Helpers.Direction.Down);

            SwitchState(Arrive);
        }
    }
}
