/*
 * Makes an NPC react when the player bumps into it or a puzzle triggers it. The machine sits on a
 * child entity and acts on its parent. It idles in WaitForSomething, and OnMessage switches to
 * React unless a reaction is already running. React squishes the parent and plays an emote in a
 * drop, drop, gloom cycle. It waits for the emote to finish and then returns to idle, which allows
 * reactions again.
 */
using Bang.Entities;
using System.Collections.Generic;
using Bang;
using Bang.Components;
using Bang.StateMachines;
using Murder;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Messages.Physics;
using Murder.Utilities;
using Road.Messages.Puzzle;
using Road.Services;

namespace Road.Systems;

public class NpcReactWhenMessedStateMachine : StateMachine
{
    /// <summary>
    /// Set by OnMessage when it starts a reaction and cleared only when WaitForSomething runs
    /// again, so messages arriving in between are ignored.
    /// </summary>
    private bool _reacting = false;
    private int _counter = 0;
    protected override bool PersistStateOnSave => false;

    /// <summary>
    /// BRN that when triggered, will play when this entity is triggered on a puzzle.
    /// </summary>
    [Serialize] private readonly string? _confusedEventReaction = null;

    public NpcReactWhenMessedStateMachine()
    {
        State(WaitForSomething);
    }

    public IEnumerator<Wait> WaitForSomething()
    {
        // The flag is cleared here, so every path back to idle allows reactions again, including
        // an early exit from React.
        _reacting = false;
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    public IEnumerator<Wait> React()
    {
        var npc = Entity.TryFetchParent();
        var emote = npc?.TryFetchEmote();
        // With no parent, no emote, or an emote already playing, the machine goes straight back to
        // idle.
        if (npc is null || emote is null || emote.IsActive)
        {
            yield return GoTo(WaitForSomething);
            yield break;
        }
        
        npc.SetSquish(EaseKind.BounceOut, Game.Now, 0.75f, 0.2f);
        yield return Wait.ForSeconds(0.1f);

        // The counter cycles 0, 1, 2, so every third reaction plays gloom; for example, 2 plays
        // gloom, becomes 3, and wraps to 0 next time.
        _counter %= 3;
        if (_counter == 2)
        {
            if (_confusedEventReaction is not null)
            {
                npc.SendAnimationEventMessage(_confusedEventReaction);
            }

            npc.PlayGloomEmote(World);
        }
        else
        {
            npc.PlayDropEmote(World);
        }
        _counter++;
        
        // The machine returns to idle only after the emote ends, so a new collision cannot cut it
        // short.
        while (emote.IsActive)
        {
            yield return Wait.NextFrame;
        }
        
        yield return GoTo(WaitForSomething);
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        
        if (_reacting)
        {
            return;
        }
        
        if (message is OnCollisionMessage c)
        {
            if (c.Movement == Murder.Utilities.CollisionDirection.Enter)
            {
                var entity = World.TryGetEntity(c.EntityId);
                // Only a collision entering from an entity that belongs to the player starts a
                // reaction.
                if (entity is not null && PlayerServices.IsFromPlayer(World, entity))
                {
                    _reacting = true;
                    SwitchState(React);
                    return;
                }
            }
        }
        
        if (message is TriggeredMessage)
        {
            _reacting = true;
            SwitchState(React);
            return;
        }
    }
}
