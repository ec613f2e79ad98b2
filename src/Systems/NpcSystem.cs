/*
 * Reacts to NPC entities' lifecycle and pause state. NpcBeforeDeactivateSystem turns dialogue
 * children back on when an NPC is deactivated. NpcRoutinePauseSystem relays pauses to the routine
 * tracker entity made for that NPC's id. A pause comes from an added AgentPause or
 * AgentPauseRuntime component or from an NpcPauseMessage. A continue comes from a removed one of
 * those components or from an NpcContinueMessage. Relaying happens only while a routine manager
 * entity exists.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Interactions;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Interactions;
using Murder.Utilities;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Systems
{
    [Filter(typeof(NpcIdComponent))]
    [Watch(typeof(NpcIdComponent))]
    public class NpcBeforeDeactivateSystem : IReactiveSystem
    {
        public virtual void OnActivated(World world, ImmutableArray<Entity> entities)
        {
        }

        // When the entity is deactivated, let's enable the dialogue.
        public virtual void OnDeactivated(World world, ImmutableArray<Entity> entities)
        {
            foreach (var e in entities)
            {
                // Two dialogue children are turned on: one found through the interaction target,
                // and a direct child named "Dialogue". Either may be missing.
                var dialogue = TalkToInteraction.TryFetchDialogueChild(e.InteractionTarget());
                dialogue?.Activate();

                var usesHole = e.TryFetchChild("Dialogue");
                usesHole?.Activate();
            }
        }

        public void OnAdded(World world, ImmutableArray<Entity> entities) { }
        public void OnModified(World world, ImmutableArray<Entity> entities) { }
        public void OnRemoved(World world, ImmutableArray<Entity> entities) { }
    }

    [Filter(typeof(NpcIdComponent))]
    [Watch(typeof(AgentPauseComponent), typeof(AgentPauseRuntimeComponent))]
    [Messager(typeof(NpcPauseMessage), typeof(NpcContinueMessage))]
    public class NpcRoutinePauseSystem : IReactiveSystem, IMessagerSystem
    {
        /// <summary>
        /// Maps each NPC id to its routine tracker's entity id. It is null until the first lookup.
        /// </summary>
        private Dictionary<NpcId, int>? _npcIdToTrackerEntityId;

        public void OnAdded(World world, ImmutableArray<Entity> entities)
        {
            // Without a routine manager, no trackers are looked up and pauses are not relayed.
            if (!IsValid(world))
            {
                return;
            }

            foreach (var e in entities)
            {
                // Adding either pause component pauses that NPC's routine tracker.
                Pause(world, e);
            }
        }

        public void OnModified(World world, ImmutableArray<Entity> entities)
        {
        }

        public void OnRemoved(World world, ImmutableArray<Entity> entities)
        {
            if (!IsValid(world))
            {
                return;
            }

            foreach (var e in entities)
            {
                // Removing a pause component resumes the tracker.
                Continue(world, e);
            }
        }

        private void Continue(World world, Entity e)
        {
            var id = e.GetNpcId().Id;
            var routineTrackerEntity = FindRoutineTrackerForNpc(world, id);
            if (routineTrackerEntity == null)
            {
                // An NPC without a tracker is ignored.
                return;
            }
            routineTrackerEntity.SendContinueMessage();
        }
        private void Pause(World world, Entity e)
        {
            var id = e.GetNpcId().Id;
            var routineTrackerEntity = FindRoutineTrackerForNpc(world, id);
            if (routineTrackerEntity == null)
            {
                return;
            }
            routineTrackerEntity.SendPauseMessage();
        }

        private bool IsValid(World world)
        {
            var manager = world.TryGetUniqueEntityRoutineManager();
            return manager != null;
        }

        private Entity? FindRoutineTrackerForNpc(World world, NpcId id)
        {
            if (_npcIdToTrackerEntityId == null)
            {
                // The map is filled once, from the trackers that exist at the first lookup, and
                // reused after that. If two trackers share an id, the one seen last is kept.
                _npcIdToTrackerEntityId = new();

                var trackers = world.GetEntitiesWith(typeof(ActiveRoutineTrackerComponent));
                foreach (var tracker in trackers)
                {
                    var trackerId = tracker.GetActiveRoutineTracker().Id;
                    _npcIdToTrackerEntityId[trackerId] = tracker.EntityId;
                }
            }

            if (_npcIdToTrackerEntityId.TryGetValue(id, out int value))
            {
                // The id is resolved again on every call, so a destroyed tracker gives null
                // instead of a stale entity.
                var entity = world.TryGetEntity(value);
                if (entity != null)
                {
                    return entity;
                }
            }
            return null;
        }

        public void OnMessage(World world, Entity entity, IMessage message)
        {
            if (message is NpcContinueMessage)
            {
                // Pause and continue messages take the same path as the component changes, but
                // without the manager check in IsValid.
                Continue(world, entity);
            }
            else if (message is NpcPauseMessage)
            {
                Pause(world, entity);
            }
        }
    }
}
