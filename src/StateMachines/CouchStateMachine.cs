using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Messages;
using Murder.Services;
using Road.Components;
using Road.Messages;
using Bang;
using Murder.Utilities;

namespace Road.StateMachines;

/// <summary>
/// A couch the player sits on when interacting with it, and gets up from on the next interaction.
/// </summary>
public class CouchStateMachine : StateMachine
{
    protected override bool PersistStateOnSave => false;

    public CouchStateMachine()
    {
        State(Free);
    }

    private IEnumerator<Wait> Free()
    {
        Entity.RemoveIsBeingSitByPlayer();

        Entity? player = null;
        while (player is null)
        {
            yield return Wait.ForMessage<InteractMessage>();

            // A player already sitting elsewhere is left alone.
            player = World.TryGetUniqueEntityPlayer();
            if (player?.HasIsSitting() == true)
            {
                player = null;
            }
        }

        player.RemoveVelocity();
        player.SetGlobalPosition(Entity.GetGlobalPosition());
        player.SendTriggerSitMessage();

        Entity.SetIsBeingSitByPlayer();
        Entity.SendIsBeingSitMessage(true);

        yield return GoTo(Taken);
    }

    private IEnumerator<Wait> Taken()
    {
        yield return Wait.ForMessage<InteractMessage>();

        // The same message makes a sitting player stand up.
        World.TryGetUniqueEntityPlayer()?.SendTriggerSitMessage();
        Entity.SendIsBeingSitMessage(false);

        yield return GoTo(Free);
    }
}
