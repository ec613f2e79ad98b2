/*
 * Watches an area entity for the player. When the player is inside, it fires the stepped-inside
 * interaction once. While the player stays, it fires the dropped-item interaction once if the save
 * records an item drop later than the moment of entry. Leaving the area or finishing either step
 * restarts the watch. Each interaction is cleared after it fires, so neither fires twice.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Road.Assets;
using Road.Services;
using System.Diagnostics.CodeAnalysis;

namespace Road.StateMachines;

public class CheckAreaStateMachine : StateMachine
{
    public IInteractiveComponent? OnPlayerSteppedInside;
    public IInteractiveComponent? OnPlayerDroppedItemInside;

    public CheckAreaStateMachine() : base()
    {
        State(Check);
    }

    public IEnumerator<Wait> Check()
    {
        // Both null means nothing is left to fire, so the machine stops here; this is also how it
        // ends once both interactions have run.
        if (OnPlayerSteppedInside is null && OnPlayerDroppedItemInside is null)
        {
            yield break;
        }

        // Wait for player to be stepped inside us...
        while (true)
        {
            if (Entity.HasPlayerInside())
            {
                // With no stepped-inside interaction left, the player's presence alone moves on to
                // watching for drops.
                if (OnPlayerSteppedInside is null)
                {
                    break;
                }

                // Meet the actor...
                Entity player = World.GetUniqueEntityPlayer();
                OnPlayerSteppedInside.Interact(World, player, Entity);
                OnPlayerSteppedInside = null;

                break;
            }

            yield return Wait.NextFrame;
        }

        // Let's start our watch...
        float enteredAt = Game.Now;
        // Only drops whose LastTimeItemDropped is later than enteredAt count, so an item dropped
        // before entering does not fire the interaction.
        RoadSaveData save = SaveServices.GetOrCreateSave();

        // Wait until player walks out of our boundaries
        while (true)
        {
            if (!Entity.HasPlayerInside())
            {
                break;
            }

            // Wait for an object to be dropped, then make this interaction...
            if (save.LastTimeItemDropped > enteredAt)
            {
                if (OnPlayerDroppedItemInside is null)
                {
                    break;
                }

                Entity player = World.GetUniqueEntityPlayer();
                OnPlayerDroppedItemInside.Interact(World, player, Entity);
                OnPlayerDroppedItemInside = null;
                
                break;
            }

            yield return Wait.NextFrame;
        }

        // Restarting runs the null guard again, and the next entry sets a fresh enteredAt, so drop
        // checks always compare against the latest entry.
        yield return GoTo(Check);
    }
}
