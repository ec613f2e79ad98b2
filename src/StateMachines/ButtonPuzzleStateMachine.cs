/*
 * Solves a button puzzle by tracking which button ids are down. Each TriggeredMessage toggles one
 * id, and the machine checks the result after every toggle. The puzzle is solved only when exactly
 * the ids in Targets are down. Then the entity sends itself an interact message, the button1 to
 * button6 targets are latched on, and the machine stops; otherwise it goes back to waiting.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities.Attributes;
using System.Collections.Generic;
using System.Collections.Immutable;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Messages.Puzzle;
using static Bang.StateMachines.Wait;
using Murder;
using Murder.Utilities;

namespace Road.StateMachines;

public class ButtonPuzzleStateMachine : StateMachine
{
    /// <summary>
    /// Ids that must be down together. Any other id being down blocks the solution.
    /// </summary>
    public readonly ImmutableArray<int> Targets = [];
    /// <summary>
    /// Down state for each id seen so far. An id that was never triggered counts as up.
    /// </summary>
    private readonly Dictionary<int, bool> _trackedTargets = new();
    public ButtonPuzzleStateMachine()
    {
        State(WaitToTrigger);
    }

    public IEnumerator<Wait> WaitToTrigger()
    {
        // Only keeps the machine waiting. The actual handling happens in OnMessage, which switches
        // to CheckForTrigger.
        while (true)
        {
            yield return Wait.ForMessage<TriggeredMessage>();
        }
    }

    public IEnumerator<Wait> CheckForTrigger()
    {
        bool didTrigger = true;
        foreach (int target in Targets)
        {
            if (!_trackedTargets.TryGetValue(target, out bool down) || !down)
            {
                didTrigger = false;
                break;
            }
        }

        // Failsafe if we got more than needed, check for that
        if (didTrigger)
        {
            // Example with Targets [1, 3]: pressing 1 and 3 solves it. Pressing 1, 2 and 3 fails
            // here because 2 is down, and pressing 2 again toggles it up and solves it. With empty
            // Targets, it solves whenever no tracked id is down.
            foreach ((int id, bool value) in _trackedTargets)
            {
                if (value && !Targets.Contains(id))
                {
                    didTrigger = false;
                    break;
                }
            }
        }

        if (didTrigger)
        {
            Entity.SendInteractMessage(Entity);

            var button = Entity.FetchTarget(World, "button1");
            if (button is not null)
            {
                // A ButtonStateMachine built this way starts in On with both reset flags false. It
                // then removes its collider and stops, so the button stays on.
                button.SetStateMachine(new StateMachineComponent<ButtonStateMachine>(new(resetAfterPressed: false, pressed: true)));
            }

            button = Entity.FetchTarget(World, "button2");
            if (button is not null)
            {
                button.SetStateMachine(new StateMachineComponent<ButtonStateMachine>(new(resetAfterPressed: false, pressed: true)));
            }

            button = Entity.FetchTarget(World, "button3");
            if (button is not null)
            {
                button.SetStateMachine(new StateMachineComponent<ButtonStateMachine>(new(resetAfterPressed: false, pressed: true)));
            }

            button = Entity.FetchTarget(World, "button4");
            if (button is not null)
            {
                button.SetStateMachine(new StateMachineComponent<ButtonStateMachine>(new(resetAfterPressed: false, pressed: true)));
            }

            button = Entity.FetchTarget(World, "button5");
            if (button is not null)
            {
                button.SetStateMachine(new StateMachineComponent<ButtonStateMachine>(new(resetAfterPressed: false, pressed: true)));
            }

            button = Entity.FetchTarget(World, "button6");
            if (button is not null)
            {
                button.SetStateMachine(new StateMachineComponent<ButtonStateMachine>(new(resetAfterPressed: false, pressed: true)));
            }

            yield return Wait.Stop;


        }

        yield return GoTo(WaitToTrigger);
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        if (message is TriggeredMessage trigger)
        {
            // Enable the right indicator
            if (_trackedTargets.TryGetValue(trigger.Id, out bool value))
            {
                // The first message for an id marks it down. Each later message flips it, so a
                // second press releases it.
                _trackedTargets[trigger.Id] = !value;

            }
            else
            {
                _trackedTargets[trigger.Id] = true;
            }

            // Switching state runs the check right after every toggle.
            SwitchState(CheckForTrigger);
        }
    }
}
