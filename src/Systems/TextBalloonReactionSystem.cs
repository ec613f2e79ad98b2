/*
 * Ensures a StateWatcher entity exists. On each change to it, the system runs the dialogue
 * reactions of all entities with ReactWithDialogue. Balloon reactions run FireBalloon as a
 * coroutine on a reaction target, which is created on demand under the root. Sword reactions go
 * straight to SwordReactionInteraction. Unlike SwordReactionSystem, there is no cooldown or chance
 * roll, and more than one reaction can fire per change.
 */
using System.Collections.Immutable;
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Interactions;
using Bang.Systems;
using Microsoft.Xna.Framework;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Core.Sounds;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road;
using Road.Assets;
using Road.Components;
using Road.Components.Dialogues;
using Road.Interactions;
using Road.Messages;
using Road.Services;

namespace Road.Systems;

[Watch(typeof(StateWatcherComponent))]
internal class TextBalloonReactionSystem : IStartupSystem, IReactiveSystem
{
    public void Start(Context context)
    {
        // SwordReactionSystem adds the watcher the same way. Each checks first, so whichever
        // starts second reuses the existing entity.
        if (context.World.TryGetUniqueEntityStateWatcher() == null)
        {
            context.World.AddEntity(new StateWatcherComponent());
        }
    }

    public void OnAdded(World world, ImmutableArray<Entity> entities) { }

    public void OnModified(World world, ImmutableArray<Entity> entities) => CheckAndTriggerRules(world);

    public void OnRemoved(World world, ImmutableArray<Entity> entities) { }

    private void CheckAndTriggerRules(World world)
    {
        // The list is fetched fresh on every change, so newly added reacting entities are
        // included.
        ImmutableArray<Entity> entitiesWithReactions = world.GetEntitiesWith(typeof(ReactWithDialogueComponent));

        foreach (var entity in entitiesWithReactions)
        {
            // Destroyed entities can still appear in the list and are skipped.
            if (entity.IsDestroyed)
            {
                continue;
            }

            var reactWithDialogueComponent = entity.GetReactWithDialogue();

            Entity? monologueEntity;
            switch (reactWithDialogueComponent.Kind)
            {
                case ReactWithDialogueKind.Balloon:
                    // Without dialogue for the situation, no reaction target is created.
                    if (!DialogueServices.HasDialogue(world, entity, reactWithDialogueComponent.Situation))
                    {
                        continue;
                    }
                    
                    // Should the dialogue entity be a child of this entity?
                    monologueEntity = RoadDialogueServices.FetchReactionTarget(entity);
                    if (monologueEntity == null)
                    {
                        // The reaction target is created on demand and attached as a "Reaction"
                        // child of the root, so later checks find and reuse it.
                        monologueEntity = world.AddEntity();
                        (entity.FindRootEntity() ?? entity).AddChild(monologueEntity.EntityId, "Reaction");
                    }

                    // Is this entity running dialogue already? Don't trigger it again.
                    if (!monologueEntity.HasStateMachine())
                    {
                        CoroutineServices.RunCoroutine(monologueEntity, RoadTalkToInteraction.FireBalloon(world, entity, reactWithDialogueComponent.Situation));
                    }

                    break;
                case ReactWithDialogueKind.Sword:
                    // Sword reactions here skip the dialogue check and fire on every change, once
                    // per entity that has them.
                    SwordReactionInteraction.React(world, reactWithDialogueComponent.Situation);
                    break;
            }
        }
    }
}
