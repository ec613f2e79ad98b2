/*
 * Starts a sword dialogue as soon as an entity gets a SwordDialogueTriggerComponent. The entity
 * briefly becomes a talk interaction with automatic line advance, an interact message is sent from
 * the player, and the temporary components are then removed again.
 */
using System.Collections.Immutable;
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder;
using Road.Components;
using Road.Components.Dialogues;
using Murder.Interactions;
using Murder.Messages;
using Murder.Services;
using Bang.Interactions;
using Road.Core;
using Murder.Systems.Physics;
using Road.Messages.Dialogues;
using Bang.Components;
using Murder.Core;
using Murder.Utilities;

namespace Road.Systems;

[Filter(typeof(SwordDialogueTriggerComponent))]
[Watch(typeof(SwordDialogueTriggerComponent))]
class SwordTriggerDialogueSystem : IReactiveSystem
{
    private void OnTriggered(World world, Entity entity)
    {
        var player = world.TryGetUniqueEntityPlayer();
        // Without a player the trigger component stays in place and nothing happens.
        if (player is null)
        {
            return;
        }

        var component = entity.GetSwordDialogueTrigger();
        // Removing the trigger first means the same component cannot fire this system again.
        entity.RemoveSwordDialogueTrigger();

        entity.SetSituation(component.Dialogue);
        entity.SetInteractive(new InteractiveComponent<TalkToInteraction>());

        entity.SetAutomaticNextDialogue();

        entity.SendInteractMessage(player);
        
        var dialogue = entity.TryFetchChild(TalkToInteraction.DIALOGUE_CHILD);
        if (dialogue != null)
        {
            // If the dialogue child exists, it is flagged to stop pause and interactions while it
            // plays.
            dialogue.SetStopPauseOrInteractions();
        }
       
        // The temporary components are stripped in the same call, right after the interact message
        // is sent.
        entity.RemoveSituation();
        entity.RemoveInteractive();
        entity.RemoveAutomaticNextDialogue();
    }

    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        // Only the first entity in the batch is triggered. Others added in the same batch are not
        // processed here.
        var entity = entities[0];
        OnTriggered(world, entity);
    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities) { }

    public void OnModified(World world, ImmutableArray<Entity> entities) { }
}
