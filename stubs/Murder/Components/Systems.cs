// Stand-in for the engine systems that the game derives from (Murder.Systems and its sub-namespaces), written from this game's calls.
using System.Collections.Immutable;
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Bang.Systems;
using Murder.Components;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Messages;
using Murder.Messages.Physics;
using Murder.Services;
using Murder.Utilities;

namespace Murder.Systems
{
    /// <summary>Runs the state machines of its context once a frame, skipping those <see cref="ShouldUpdate"/> turns down.</summary>
    [Filter(ContextAccessorFilter.AllOf, typeof(IStateMachineComponent))]
    public class StateMachineSystem : IUpdateSystem, IStateMachineRunnerSystem
    {
        public virtual void Update(Context context)
        {
            foreach (Entity e in context.Entities) Update(e);
        }

        protected void Update(Entity e)
        {
            if (!e.IsActive || !ShouldUpdate(e) || !e.HasStateMachine()) return;
            IStateMachineComponent machine = e.GetComponent<IStateMachineComponent>(MurderComponentTypes.StateMachine);
            machine.Tick(Game.DeltaTime);
        }

        protected virtual bool ShouldUpdate(Entity e) => true;
    }

    /// <summary>Ends an entity's <see cref="IgnoreUntilComponent"/> once its time has come (the game's own
    /// <c>IgnoreTriggerUntilSystem</c> does the same for <see cref="IgnoreTriggersUntilComponent"/>).</summary>
    [Filter(typeof(IgnoreUntilComponent))]
    public class IgnoreUntilSystem : IUpdateSystem
    {
        public void Update(Context context)
        {
            foreach (Entity e in context.Entities)
            {
                if (e.TryGetIgnoreUntil()!.Value.Until <= Game.Now) e.RemoveComponent(MurderComponentTypes.IgnoreUntil);
            }
        }
    }

    /// <summary>Destroys, deactivates or strips entities once their <see cref="DestroyAtTimeComponent"/> time has come.</summary>
    [Filter(typeof(DestroyAtTimeComponent))]
    public class DestroyAtTimeSystem : IUpdateSystem
    {
        public void Update(Context context)
        {
            foreach (Entity e in context.Entities)
            {
                if (e.GetDestroyAtTime().TimeToDestroy <= Game.Now) DestroyEntity(context.World, e);
            }
        }

        protected virtual void DestroyEntity(World world, Entity e)
        {
            switch (e.GetDestroyAtTime().Style)
            {
                case RemoveStyle.Deactivate:
                    e.RemoveComponent(MurderComponentTypes.DestroyAtTime);
                    e.Deactivate();
                    break;
                case RemoveStyle.None:
                    e.RemoveComponent(MurderComponentTypes.DestroyAtTime);
                    break;
                default:
                    e.Destroy();
                    break;
            }
        }
    }

    /// <summary>
    /// Builds the world's map once the world starts: it covers the world's tile grids (<see cref="TileGridComponent"/>),
    /// each cell holding the collision layer of the tilesets (<see cref="TilesetComponent"/>) its grid sets there, and
    /// hands each such cell and its tileset's properties to <see cref="InitializeTile"/>.
    /// </summary>
    [Filter(typeof(MapComponent))]
    public class MapInitializerSystem : IStartupSystem
    {
        public void Start(Context context)
        {
            World world = context.World;
            ImmutableArray<Entity> grids = world.GetEntitiesWith(typeof(TileGridComponent));
            if (world.TryGetUnique<MapComponent>() is not null) return;

            // A world with no tile grid still has its (empty) map.
            int width = grids.IsEmpty ? 0 : grids.Max(g => g.GetTileGrid().Rectangle.X + g.GetTileGrid().Rectangle.Width);
            int height = grids.IsEmpty ? 0 : grids.Max(g => g.GetTileGrid().Rectangle.Y + g.GetTileGrid().Rectangle.Height);
            Map map = new(width, height);
            world.AddEntity(new MapComponent(map));

            Murder.Assets.Graphics.TilesetAsset?[] tilesets = [.. (world.TryGetUnique<TilesetComponent>()?.Tilesets ?? ImmutableArray<Guid>.Empty)
                .Select(g => Game.Data.TryGetAsset<Murder.Assets.Graphics.TilesetAsset>(g))];
            foreach (Entity e in grids)
            {
                TileGrid grid = e.GetTileGrid().Grid;
                for (int y = grid.Origin.Y; y < grid.Origin.Y + grid.Height; y++)
                    for (int x = grid.Origin.X; x < grid.Origin.X + grid.Width; x++)
                        for (int i = 0; i < tilesets.Length; i++)
                        {
                            if ((grid.AtGridPosition(new Murder.Core.Geometry.Point(x, y)) & (1 << i)) == 0 || tilesets[i] is not { } tileset) continue;
                            map.SetOccupiedAsStatic(x, y, tileset.CollisionLayer);
                            if (tileset.Properties is ITileProperties properties) InitializeTile(map, x, y, properties);
                        }
            }
        }

        protected virtual void InitializeTile(Map map, int x, int y, ITileProperties iProperties) { }
    }

    /// <summary>Sends an <see cref="InteractMessage"/> to an entity when something collides with it, if <see cref="IsInteractAllowed"/> agrees.</summary>
    [Filter(typeof(InteractOnCollisionComponent))]
    [Messager(typeof(OnCollisionMessage))]
    public class InteractOnCollisionSystem : IMessagerSystem
    {
        public void OnMessage(World world, Entity entity, IMessage message)
        {
            if (message is not OnCollisionMessage collision || world.TryGetEntity(collision.EntityId) is not Entity interactor) return;

            InteractOnCollisionComponent interactOnCollision = entity.GetInteractOnCollision();
            bool entering = collision.Movement is CollisionDirection.Enter;
            if (!entering && !(interactOnCollision.SendMessageOnExit && collision.Movement is CollisionDirection.Exit)) return;
            if (!IsInteractAllowed(world, interactor, entity, interactOnCollision, collision)) return;

            // The interaction system runs the interaction; the entity's state machine hears the message too.
            entity.SendInteractMessage(interactor);
            if (interactOnCollision.OnlyOnce) entity.RemoveComponent(MurderComponentTypes.InteractOnCollision);
        }

        protected virtual bool IsInteractAllowed(World world, Entity interactor, Entity interacted, InteractOnCollisionComponent interactOnCollision, OnCollisionMessage message) => true;
    }

    /// <summary>
    /// Runs an entity's interactive component when it gets an <see cref="InteractMessage"/>, one at a time in the
    /// order the messages came: a message sent while an interaction runs waits until it returns, and one sent to
    /// the entity whose interaction is running doesn't run it again.
    /// </summary>
    [Filter(ContextAccessorFilter.AllOf, typeof(IInteractiveComponent))]
    [Messager(typeof(InteractMessage))]
    public class InteractionSystem : IMessagerSystem
    {
        private readonly Queue<(Entity entity, InteractMessage message)> _waiting = new();
        private Entity? _running;

        public void OnMessage(World world, Entity entity, IMessage message)
        {
            if (message is not InteractMessage interact || entity == _running) return;
            _waiting.Enqueue((entity, interact));
            if (_running is not null) return;
            try
            {
                while (_waiting.TryDequeue(out var next))
                {
                    if (!next.entity.IsActive || !next.entity.HasInteractive()) continue;
                    _running = next.entity;
                    next.entity.GetComponent<IInteractiveComponent>(MurderComponentTypes.Interactive).Interact(world, next.message.Interactor ?? next.entity, next.entity);
                }
            }
            finally
            {
                _running = null;
                _waiting.Clear();
            }
        }
    }

    /// <summary>Tells <see cref="OnAlphaUpdateImpl"/> of each solid color fade as it starts; drawing it is left out.</summary>
    [Filter(typeof(FadeScreenWithSolidColorComponent))]
    [Watch(typeof(FadeScreenWithSolidColorComponent))]
    public class FadeScreenWithSolidColorSystem : IReactiveSystem
    {
        protected float _duration;

        public void OnAdded(World world, ImmutableArray<Entity> entities) => OnModified(world, entities);

        public void OnModified(World world, ImmutableArray<Entity> entities)
        {
            foreach (Entity e in entities)
            {
                if (!e.HasComponent(MurderComponentTypes.FadeScreenWithSolidColor)) continue;
                var fade = e.GetComponent<FadeScreenWithSolidColorComponent>(MurderComponentTypes.FadeScreenWithSolidColor);
                _duration = fade.Duration;
                OnAlphaUpdateImpl(fade.FadeType is FadeType.In or FadeType.FadeIn or FadeType.SolidToTransparent ? 0 : fade.Alpha);
            }
        }

        public void OnRemoved(World world, ImmutableArray<Entity> entities) { }

        protected virtual void OnAlphaUpdateImpl(float alpha) { }
    }

    /// <summary>Keeps <see cref="InCameraComponent"/> on the positioned entities that the world's camera sees.</summary>
    [Filter(typeof(PositionComponent))]
    public class DynamicInCameraSystem : IUpdateSystem
    {
        public void Update(Context context)
        {
            if (context.World is not MonoWorld world) return;
            Murder.Core.Geometry.Rectangle bounds = world.Camera.Bounds;
            foreach (Entity e in context.Entities)
            {
                bool inCamera = bounds.Contains(e.GetPosition().ToVector2());
                if (inCamera && !e.HasInCamera()) e.SetInCamera();
                else if (!inCamera && e.HasInCamera()) e.RemoveInCamera();
            }
        }
    }

    /// <summary>Finds a way to a <see cref="PathfindComponent"/> target: here a straight line, walked by <see cref="MoveToComponent"/>.</summary>
    [Filter(typeof(PathfindComponent))]
    [Watch(typeof(PathfindComponent))]
    public class CalculatePathfindSystem : IReactiveSystem
    {
        public void OnAdded(World world, ImmutableArray<Entity> entities) => OnModified(world, entities);

        public void OnModified(World world, ImmutableArray<Entity> entities)
        {
            foreach (Entity e in entities)
            {
                if (e.TryGetPathfind() is PathfindComponent pathfind) e.SetMoveTo(pathfind.Target);
            }
        }

        public void OnRemoved(World world, ImmutableArray<Entity> entities) { }

        /// <summary>Layers that block the line of sight when a path is looked for.</summary>
        public virtual int GetLineOfSightCollisionMask() => 1;
    }
}


namespace Murder.Systems
{
    /// <summary>Agent sprites: nothing is drawn, but walking agents are reported to <see cref="SetParticleWalk"/> each frame.</summary>
    [Filter(typeof(AgentSpriteComponent), typeof(PositionComponent))]
    public class AgentSpriteSystem : IUpdateSystem
    {
        public void Update(Context context)
        {
            foreach (Entity e in context.Entities)
            {
                bool walking = e.TryGetVelocity() is VelocityComponent v && v.Velocity.LengthSquared() > 0.0001f;
                SetParticleWalk(context.World, e, walking);
            }
        }

        protected virtual void AfterDraw(Batch2D batch, Entity e, Vector2 position, float ySortOffsetRaw, DrawInfo drawInfo, AnimationInfo animationInfo) { }

        protected virtual void SetParticleWalk(World world, Entity e, bool isWalking) { }
    }
}

namespace Murder.Systems.Sound
{
    /// <summary>Ambience sounds started by collisions; with no sound device only the checks are left.</summary>
    public class AmbienceTrackerSystem : ISystem
    {
        protected virtual bool IsInteractorAllowed(Entity interactor) => true;

        protected virtual bool IsInteractAllowedOnAmbience(Entity ambience) => true;
    }


    /// <summary>Keeps sound shapes near the listener; with no sound device only the listener lookup is left.</summary>
    public class SoundShapeTrackerSystem : ISystem
    {
        public virtual Vector2? GetListenerPosition(World world, ListenerKind listenerKind) => null;
    }
}

namespace Murder.Systems.Effects
{

    /// <summary>Plays the sound an entity's <see cref="EventListenerComponent"/> lists for each animation event it gets.</summary>
    [Filter(typeof(EventListenerComponent))]
    [Messager(typeof(AnimationEventMessage))]
    public class EventListenerSystem : IMessagerSystem
    {
        public void OnMessage(World world, Entity entity, IMessage message)
        {
            if (message is not AnimationEventMessage animationEvent) return;
            ImmutableDictionary<string, SpriteEventInfo>? events = entity.GetEventListener().Events;
            if (events is null || !events.TryGetValue(animationEvent.Event, out SpriteEventInfo info)) return;
            if (info.Sound is not SoundEventId sound || !CanPlayFromEntity(world, entity)) return;

            if (!OverridePlayEvent(world, entity, info.Id, sound, info.Layer, info.Properties))
            {
                _ = SoundServices.Play(sound, entity, info.Layer, info.Properties);
            }
        }

        protected virtual bool CanPlayFromEntity(World world, Entity e) => world.TryGetUniqueEntityMuteAllEvents() is null;

        /// <summary>Returns true when it played the sound itself.</summary>
        protected virtual bool OverridePlayEvent(World world, Entity? target, string id, SoundEventId sound, SoundLayer layer, SoundProperties properties) => false;
    }
}
