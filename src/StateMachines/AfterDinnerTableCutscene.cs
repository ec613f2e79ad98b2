/*
 * Plays the end of a meal: it seats the player on a given seat entity or puts them facing down at
 * a fixed position. It then waits out the advance-time UI, runs a consume-item interaction on the
 * player and waits for the player's animation to finish. Last, it advances the player's slot and
 * destroys its own entity. DinnerTableCutscene creates it with a position, a seat id and an item
 * id, and those three fields are serialized.
 */
using Bang;
using Bang.StateMachines;
using Murder;
using Murder.Diagnostics;
using Murder.Messages;
using Road.Interactions;
using Road.Services;
using Road.Systems;
using System.Numerics;
using Bang.Entities;
using Murder.Utilities;

namespace Road.StateMachines;

public class AfterDinnerTableCutscene : StateMachine
{
    [Serialize]
    private readonly Vector2 _position;

    [Serialize]
    private readonly int _sitTargetId = -1;

    [Serialize]
    private readonly Guid _itemConsumed = Guid.Empty;

    public AfterDinnerTableCutscene() : base()
    {
        // Idle is the only state; the three-argument constructor chains here, so both constructors
        // start in Idle.
        State(Idle);
    }

    public AfterDinnerTableCutscene(Vector2 position, int sitTargetEntityId, Guid itemConsumed) : this()
    {
        _position = position;
        _sitTargetId = sitTargetEntityId;
        _itemConsumed = itemConsumed;
    }

    public IEnumerator<Wait> Idle()
    {
        Entity player = World.GetUniqueEntityPlayer();

        // Both the border and the player freeze are released when this block ends, before the slot
        // advances and the entity is destroyed.
        using (var border = new CinematicBorder(World))
        using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        {
            Entity? parent = World.TryGetEntity(_sitTargetId);

            if (parent is not null)
            {
                player.SetIsSitting(parent.EntityId);
                player.SetPosition(parent.GetGlobalPosition());
                // The sit-down routine runs to its end before the cutscene looks at the time UI.
                yield return Wait.ForRoutine(SitDownSystem.SitDown(World, player, parent.GetSitDown()));
            }
            else
            {
                player.SetFacing(Murder.Helpers.Direction.Down);
                player.SetPosition(_position);
            }

            bool wait = true;
            // Polls once per frame until no advance-time UI entity remains.
            while (World.TryGetUniqueAdvanceTimeUiShowing() is not null)
            {
                wait = false;
                yield return Wait.NextFrame;
            }

            yield return Wait.ForSeconds(wait ? 1 : 1);

            ConsumeItemInteraction consumeItem = new(_itemConsumed);
            consumeItem.Interact(World, player, Entity);

            // The 10-second timeout lets the cutscene finish even if no AnimationCompleteMessage
            // arrives.
            yield return Wait.ForMessage<AnimationCompleteMessage>(player, 10f);
        }

        PlayerServices.AfterSlotAdvance();
        Entity.Destroy();
    }
}
