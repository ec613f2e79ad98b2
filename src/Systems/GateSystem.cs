/*
 * Gives gate entities a solid collider and runs their interactions when a collision with a gate is
 * reported. When a gate is added, the collider's size follows the gate's orientation, and when the
 * gate is removed the collider is removed. For any collision movement other than Enter, the code
 * works out which side of the gate the colliding entity is on. It then runs the gate's enter or
 * exit interactions, plus separate actor lists for non-players.
 */
using Murder.Core.Physics;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Bang.Interactions;
using Murder;
using Murder.Messages;
using Murder.Messages.Physics;
using Murder.Utilities;
using Road.Components;
using System.Numerics;
using System.Collections.Immutable;
using Bang;

namespace Road.Systems
{
    [Filter(typeof(GateComponent))]
    [Watch(typeof(GateComponent))]
    [Messager(typeof(OnCollisionMessage))]
    class GateSystem : IReactiveSystem, IMessagerSystem
    {
        public void OnAdded(World world, ImmutableArray<Entity> entities)
        {
            // add starting colliders to gate entities
            foreach (var entity in entities)
            {
                GateComponent gate = entity.GetGate();

                switch (gate.Orientation)
                {
                    case Murder.Core.Orientation.Down:
                        // A Down gate is Size wide and 8 tall; for example, Size 32 gives a 32x8
                        // box. Right swaps the two sides, DownRight is Size by Size, and any other
                        // orientation gets no collider here.
                        entity.SetCollider(new Murder.Core.Geometry.BoxShape(Vector2.One * 0.5f, Murder.Core.Geometry.Point.Zero, (int)gate.Size, 8), CollisionLayersBase.SOLID, Murder.Core.Graphics.Color.Green);
                        break;

                    case Murder.Core.Orientation.Right:
                        entity.SetCollider(new Murder.Core.Geometry.BoxShape(Vector2.One * 0.5f, Murder.Core.Geometry.Point.Zero, 8, (int)gate.Size), CollisionLayersBase.SOLID, Murder.Core.Graphics.Color.Green);
                        break;

                    case Murder.Core.Orientation.DownRight:
                        entity.SetCollider(new Murder.Core.Geometry.BoxShape(Vector2.One * 0.5f, Murder.Core.Geometry.Point.Zero, (int)gate.Size, (int)gate.Size), CollisionLayersBase.SOLID, Murder.Core.Graphics.Color.Green);
                        break;
                }
            }

        }

        public void OnMessage(World world, Entity entity, IMessage message)
        {
            var onCollisionMessage = (OnCollisionMessage)message;

            // Enter is ignored, so interactions run only on the other collision movements.
            if (onCollisionMessage.Movement == CollisionDirection.Enter)
                return;

            if (entity.TryGetGate() is not GateComponent gate)
                return;

            var target = world.TryGetEntity(onCollisionMessage.EntityId);
            if (target is null)
                return;

            bool isPlayer = target.HasPlayer();

            // With the PlayerOnly flag set, non-players are stopped here before any interaction
            // runs.
            if (gate.Flags.HasFlag(GateFlags.PlayerOnly) && !isPlayer)
            {
                return;
            }

            var flip = gate.Flip;

            // The sign of the offset picks the side. For a Down gate with Flip false and the
            // target above it (offset.Y < 0), flip becomes true and the enter lists are used. A
            // Right gate tests x instead. Other orientations keep the configured Flip value.
            var offset = target.GetGlobalPosition() - entity.GetGlobalPosition();
            switch (gate.Orientation)
            {
                case Murder.Core.Orientation.Down:
                    if (offset.Y < 0)
                    {
                        flip = !flip;
                    }
                    break;

                case Murder.Core.Orientation.Right:
                    if (offset.X < 0)
                    {
                        flip = !flip;
                    }
                    break;
            }

            // The gate lists always run for players. For non-players they run unless Flags equals
            // SkipNormalTriggerForActors exactly; because this is an equality test, the skip
            // applies only when that is the sole flag set.
            if (isPlayer || (gate.Flags != GateFlags.SkipNormalTriggerForActors))
            {
                ImmutableArray<IInteractiveComponent>? interactions = flip ? gate.OnEnterGate : gate.OnExitGate;

                // A null array means no interactions are configured for that side.
                if (interactions is not null)
                {
                    foreach (var interaction in interactions.Value)
                    {
                        interaction.Interact(world, target, entity);
                    }
                }
            }

            // Non-players also get the actor lists, run after the normal ones and chosen with the
            // same flip.
            if (!isPlayer)
            {
                ImmutableArray<IInteractiveComponent>? interactions = flip ? gate.OnActorEnterGate : gate.OnActorExitGate;

                if (interactions is not null)
                {
                    foreach (var interaction in interactions.Value)
                    {
                        interaction.Interact(world, target, entity);
                    }
                }
            }
        }

        public void OnModified(World world, ImmutableArray<Entity> entities)
        {
            // update starting colliders to gate entities if changed
            foreach (var entity in entities)
            {
                entity.SetCollider(new Murder.Core.Geometry.BoxShape(), CollisionLayersBase.SOLID, Murder.Core.Graphics.Color.Green);
            }
        }

        public void OnRemoved(World world, ImmutableArray<Entity> entities)
        {
            // remove starting colliders from nonexistent gate entities
            foreach (var entity in entities)
            {
                entity.RemoveCollider();
            }
        }
    }
}
