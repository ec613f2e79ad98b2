// Stand-in for the engine's collision, dialogue, targeting and bookkeeping components (Murder.Components), written from this game's calls.
using System.Collections.Immutable;
using System.Numerics;
using Bang.Components;
using Bang.Interactions;
using Murder.Core;
using Murder.Core.Ai;
using Murder.Core.Dialogs;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Physics;
using Murder.Core.Sounds;
using Murder.Utilities;

namespace Murder.Components
{
    /// <summary>Shapes an entity collides with, on the layers in <see cref="Layer"/>.</summary>
    public readonly struct ColliderComponent : IComponent
    {
        public readonly ImmutableArray<IShape> Shapes;
        public readonly int Layer;
        public readonly Color DebugColor;

        public ColliderComponent(IShape shape, int layer, Color color) : this([shape], layer, color) { }

        public ColliderComponent(ImmutableArray<IShape> shapes, int layer, Color color) { Shapes = shapes; Layer = layer; DebugColor = color; }

        public bool HasLayer(int layer) => (Layer & layer) != 0;
        public ColliderComponent SetLayer(int layer) => new(Shapes, layer, DebugColor);
        public ColliderComponent WithLayerFlag(int flag) => new(Shapes, Layer | flag, DebugColor);
        public ColliderComponent WithoutLayerFlag(int flag) => new(Shapes, Layer & ~flag, DebugColor);

        /// <summary>The box around all the shapes, placed at <paramref name="position"/>.</summary>
        public Rectangle GetBoundingBox(Vector2 position)
        {
            if (Shapes.IsDefaultOrEmpty) return new Rectangle(position.X, position.Y, 0, 0);
            float left = float.MaxValue, top = float.MaxValue, right = float.MinValue, bottom = float.MinValue;
            foreach (IShape shape in Shapes)
            {
                IntRectangle box = shape.GetBoundingBox();
                left = Math.Min(left, box.X); top = Math.Min(top, box.Y);
                right = Math.Max(right, box.X + box.Width); bottom = Math.Max(bottom, box.Y + box.Height);
            }
            return new Rectangle(position.X + left, position.Y + top, right - left, bottom - top);
        }
    }

    /// <summary>Ids of the entities this one collides with right now.</summary>
    public readonly struct CollisionCacheComponent : IComponent
    {
        public readonly ImmutableHashSet<int> CollidingWith;

        public CollisionCacheComponent(int id) => CollidingWith = [id];
        public CollisionCacheComponent(ImmutableHashSet<int> ids) => CollidingWith = ids;

        public bool HasId(int id) => CollidingWith is not null && CollidingWith.Contains(id);
        public CollisionCacheComponent Add(int id) => new((CollidingWith ?? []).Add(id));
        public CollisionCacheComponent Remove(int id) => new((CollidingWith ?? []).Remove(id));

        public IEnumerable<Bang.Entities.Entity> GetCollidingEntities(Bang.World world)
        {
            foreach (int id in CollidingWith ?? [])
            {
                if (world.TryGetEntity(id) is Bang.Entities.Entity e) yield return e;
            }
        }
    }

    public readonly struct CustomCollisionMaskComponent : IComponent
    {
        public readonly int CollisionMask;

        public CustomCollisionMaskComponent(int collisionMask) => CollisionMask = collisionMask;
    }

    public readonly struct CarveComponent : IComponent
    {
        public static readonly CarveComponent CarveClearPath = new(blockVision: false, obstacle: true, clearPath: true, weight: 0);

        public readonly bool BlockVision;
        public readonly bool Obstacle;
        public readonly bool ClearPath;
        public readonly int Weight;

        public CarveComponent(bool blockVision, bool obstacle, bool clearPath, int weight)
        {
            BlockVision = blockVision; Obstacle = obstacle; ClearPath = clearPath; Weight = weight;
        }

        public CarveComponent WithClearPath(bool clearPath) => new(BlockVision, Obstacle, clearPath, Weight);
    }

    /// <summary>Whole numbers from <see cref="Start"/> to <see cref="End"/>, both included.</summary>
    public readonly struct IntRange
    {
        public readonly int Start;
        public readonly int End;

        public IntRange(int start, int end) { Start = start; End = end; }

        public int GetRandom(Random random) => random.Next(Math.Min(Start, End), Math.Max(Start, End) + 1);
        public bool Contains(int value) => value >= Math.Min(Start, End) && value <= Math.Max(Start, End);
    }

    public readonly struct IndestructibleComponent : IComponent { }

    public readonly struct InteractorComponent : IComponent { }

    public readonly struct InteractOnCollisionComponent : IComponent
    {
        public readonly bool OnlyOnce;
        public readonly bool SendMessageOnExit;
        public readonly InteractOnCollisionFlags Flags;

        public InteractOnCollisionComponent(bool onlyOnce, bool sendMessageOnExit, InteractOnCollisionFlags flags = InteractOnCollisionFlags.None)
        {
            OnlyOnce = onlyOnce; SendMessageOnExit = sendMessageOnExit; Flags = flags;
        }
    }

    public readonly struct InteractOnRuleMatchComponent : IComponent
    {
        public readonly ImmutableArray<CriterionNode> Requirements;

        public InteractOnRuleMatchComponent(ImmutableArray<CriterionNode> requirements) => Requirements = requirements;
    }

    public readonly struct OnlyApplyToTargetComponent : IComponent { }

    /// <summary>Rules that must match before the entity's interactions apply.</summary>
    public readonly struct OnlyApplyOnRuleComponent : IComponent
    {
        public readonly ImmutableArray<CriterionNode> Requirements;

        public OnlyApplyOnRuleComponent(ImmutableArray<CriterionNode> requirements) => Requirements = requirements;

        public static implicit operator ImmutableArray<CriterionNode>(OnlyApplyOnRuleComponent rule) =>
            rule.Requirements.IsDefault ? ImmutableArray<CriterionNode>.Empty : rule.Requirements;
    }

    public readonly struct NameComponent : IComponent
    {
        public readonly string Name;

        public NameComponent(string name) => Name = name;
    }

    public readonly struct OnlyTriggerInteractionOnComponent : IComponent
    {
        public readonly ImmutableArray<CriterionNode> Conditions;
        public readonly IInteractiveComponent? OnFailure;

        public OnlyTriggerInteractionOnComponent(ImmutableArray<CriterionNode> conditions, IInteractiveComponent? onFailure = null)
        {
            Conditions = conditions; OnFailure = onFailure;
        }
    }

    /// <summary>Interactions run when something enters or leaves this entity's area.</summary>
    public readonly struct OnEnterOnExitComponent : IComponent
    {
        public readonly IInteractiveComponent OnEnter;
        public readonly IInteractiveComponent OnExit;
        public OnEnterOnExitKind Kind { get; init; }
        public int TriggerOnLayer { get; init; }
        public TargetEntity Target { get; init; }

        public OnEnterOnExitComponent(IInteractiveComponent onEnter, IInteractiveComponent onExit) { OnEnter = onEnter; OnExit = onExit; }
    }

    public readonly struct IdTargetComponent : IComponent
    {
        public readonly int Target;

        public IdTargetComponent(int target) => Target = target;
    }

    public readonly struct IdTargetCollectionComponent : IComponent
    {
        public readonly ImmutableDictionary<string, int> Targets;

        public IdTargetCollectionComponent(ImmutableDictionary<string, int> targets) => Targets = targets;
    }

    public readonly struct GuidToIdTargetCollectionComponent : IComponent
    {
        public readonly ImmutableArray<(string id, Guid target)> Collection;

        public GuidToIdTargetCollectionComponent(ImmutableArray<(string id, Guid target)> collection) => Collection = collection;
    }

    public readonly struct EntityTrackerComponent : IComponent
    {
        public readonly int Target;

        public EntityTrackerComponent(int target) => Target = target;
    }

    /// <summary>Which entity each instance of the world's asset became; made with each world built, so it is not kept in saved worlds.</summary>
    [Murder.Attributes.DoNotPersistEntityOnSave]
    public readonly struct InstanceToEntityLookupComponent : IComponent
    {
        public readonly ImmutableDictionary<Guid, int> InstancesToEntities;

        public InstanceToEntityLookupComponent(ImmutableDictionary<Guid, int> instancesToEntities) => InstancesToEntities = instancesToEntities;
    }

    public readonly struct PrefabRefComponent : IComponent
    {
        public readonly Guid AssetGuid;

        public PrefabRefComponent(Guid assetGuid) => AssetGuid = assetGuid;
    }

    public readonly struct CreatedAtComponent : IComponent
    {
        public readonly float When;

        public CreatedAtComponent(float when) => When = when;
    }

    public readonly struct DestroyAtTimeComponent : IComponent
    {
        public readonly RemoveStyle Style;
        public readonly float TimeToDestroy;

        public DestroyAtTimeComponent() : this(RemoveStyle.Destroy, Game.Now) { }
        public DestroyAtTimeComponent(float timeToDestroy) : this(RemoveStyle.Destroy, timeToDestroy) { }
        public DestroyAtTimeComponent(RemoveStyle style, float timeToDestroy) { Style = style; TimeToDestroy = timeToDestroy; }
    }

    public readonly struct IgnoreTriggersUntilComponent : IComponent
    {
        public readonly float Until;

        public IgnoreTriggersUntilComponent(float until) => Until = until;
    }

    public readonly struct IgnoreUntilComponent : IComponent
    {
        public readonly float Until;
        public readonly bool AllowInteract;

        public IgnoreUntilComponent(float until, bool allowInteract = false) { Until = until; AllowInteract = allowInteract; }
    }

    public readonly struct ImmediatelyApplyEffectsComponent : IComponent
    {
        public readonly float AddedAt;

        public ImmediatelyApplyEffectsComponent() => AddedAt = Game.NowUnscaled;
    }

    public readonly struct DoNotPauseComponent : IComponent { }

    public readonly struct DoNotPersistEntityOnSaveComponent : IComponent { }

    public readonly struct PauseStateMachineUpdateComponent : IComponent { }

    public readonly struct DisableEntityComponent : IComponent { }

    public readonly struct ActivateOnStartComponent : IComponent { }

    public readonly struct SkipComponent : IComponent { }

    public readonly struct TimeScaleComponent : IComponent
    {
        public readonly float Value;

        public TimeScaleComponent(float value) => Value = value;
    }

    /// <summary>Stops the world's clock; counts how many callers asked for it. Held by running code, so it is not kept in saved worlds.</summary>
    [Murder.Attributes.DoNotPersistEntityOnSave]
    public readonly struct FreezeWorldComponent : IComponent
    {
        public readonly float StartTime;
        public readonly int Count;
        public readonly bool ShowUi;

        public FreezeWorldComponent() : this(Game.NowUnscaled, 1, false) { }
        public FreezeWorldComponent(float startTime, bool showUi) : this(startTime, 1, showUi) { }
        public FreezeWorldComponent(float startTime, int count, bool showUi = false) { StartTime = startTime; Count = count; ShowUi = showUi; }
    }

    public readonly struct StateWatcherComponent : IComponent { }

    /// <summary>Modified whenever a fact of the active save's blackboards changes, so the systems that watch it check their rules again. Made with each world built, so it is not kept in saved worlds.</summary>
    [Murder.Attributes.DoNotPersistEntityOnSave]
    public readonly struct RuleWatcherComponent : IModifiableComponent
    {
        public void Subscribe(Action notification) => Game.Data.TryGetActiveSaveData()?.BlackboardTracker.Watch(notification, BlackboardKind.All);
        public void Unsubscribe(Action notification) => Game.Data.TryGetActiveSaveData()?.BlackboardTracker.ResetWatcher(BlackboardKind.All, notification);
    }

    public readonly struct StoryWatcherComponent : IComponent { }

    public readonly struct SoundWatcherComponent : IComponent { }

    public readonly struct MapComponent : IComponent
    {
        public readonly Map Map;

        public MapComponent(Map map) => Map = map;
    }

    public readonly struct QuadtreeComponent : IComponent
    {
        public readonly Quadtree Quadtree;

        public QuadtreeComponent(Quadtree quadtree) => Quadtree = quadtree;
    }

    public readonly struct TilesetComponent : IComponent
    {
        public readonly ImmutableArray<Guid> Tilesets;

        public TilesetComponent(ImmutableArray<Guid> tilesets) => Tilesets = tilesets;
    }

    public readonly struct PathfindComponent : IComponent
    {
        public readonly Vector2 Target;
        public readonly PathfindAlgorithmKind Algorithm;

        public PathfindComponent(Vector2 end, PathfindAlgorithmKind algorithm = default) { Target = end; Algorithm = algorithm; }
        public PathfindComponent(Point end, PathfindAlgorithmKind algorithm = default) : this(end.ToVector2(), algorithm) { }
    }

    // Dialogue.

    /// <summary>A dialogue situation of a character asset.</summary>
    public readonly struct SituationComponent : IComponent
    {
        public readonly Guid Character;
        public readonly string Situation;

        public SituationComponent() : this(Guid.Empty, string.Empty) { }
        public SituationComponent(Guid character, string situation) { Character = character; Situation = situation; }

        public bool Empty => Character == Guid.Empty;
    }

    /// <summary>Situations that take the place of the entity's own, the latest on top.</summary>
    public readonly struct OverrideSituationComponent : IComponent
    {
        public readonly ImmutableArray<(SituationOrigin Origin, SituationComponent Situation)> Stack;

        public OverrideSituationComponent(SituationOrigin origin, SituationComponent situation) => Stack = [(origin, situation)];
        public OverrideSituationComponent(ImmutableArray<(SituationOrigin Origin, SituationComponent Situation)> stack) => Stack = stack;

        public SituationComponent? Peek => Stack.IsDefaultOrEmpty ? null : Stack[^1].Situation;
    }

    public readonly struct SpeakerComponent : IComponent
    {
        public readonly Guid Speaker;

        public SpeakerComponent(Guid speaker) => Speaker = speaker;
    }

    public readonly struct LineComponent : IComponent
    {
        public readonly Murder.Core.Dialogs.Line Line;
        public readonly float Start;

        public LineComponent(Murder.Core.Dialogs.Line line, float start) { Line = line; Start = start; }
    }

    public readonly struct ChoiceComponent : IComponent
    {
        public readonly ChoiceLine Choice;

        public ChoiceComponent(ChoiceLine choice) => Choice = choice;
    }

    public readonly struct AutomaticNextDialogueComponent : IComponent { }

    // Sound.

    public readonly struct EventListenerComponent : IComponent
    {
        public readonly ImmutableDictionary<string, SpriteEventInfo> Events;

        public EventListenerComponent(ImmutableDictionary<string, SpriteEventInfo> events) => Events = events;

        /// <summary>These events, with <paramref name="other"/>'s taking the place of any of the same name.</summary>
        public EventListenerComponent Merge(ImmutableDictionary<string, SpriteEventInfo> other) => new((Events ?? ImmutableDictionary<string, SpriteEventInfo>.Empty).SetItems(other));
    }

    public readonly struct AgentOnMoveTrackerComponent : IComponent
    {
        public readonly SoundEventId? Sound;

        public AgentOnMoveTrackerComponent(SoundEventId? sound) => Sound = sound;
    }

    public readonly struct SoundEventPositionTrackerComponent : IComponent
    {
        public readonly SoundEventId Sound;

        public SoundEventPositionTrackerComponent(SoundEventId sound) => Sound = sound;
    }

    public readonly struct MuteAllEventsComponent : IComponent { }

    public readonly struct MuteEventsComponent : IComponent { }

    public readonly struct AmbienceEventInfo
    {
        public readonly SoundEventId Id;
        public readonly SoundLayer Layer;
        public readonly ImmutableArray<CriterionNode>? OnlyWhen;

        public AmbienceEventInfo(SoundEventId id, SoundLayer layer, ImmutableArray<CriterionNode>? onlyWhen = null) { Id = id; Layer = layer; OnlyWhen = onlyWhen; }
    }

    /// <summary>Sounds that an area plays while the listener is in it.</summary>
    public readonly struct AmbienceComponent : IComponent
    {
        public readonly ImmutableArray<AmbienceEventInfo> Events;

        public AmbienceComponent(ImmutableArray<AmbienceEventInfo> events) => Events = events;
    }

    /// <summary>Marks an entity whose collider shapes where its sounds are heard.</summary>
    public readonly struct SoundShapeComponent : IComponent { }

    public readonly struct TrackDistanceWithParameterComponent : IComponent
    {
        public readonly ListenerKind Listener;
        public readonly float MinRange;
        public readonly float MaxRange;
        public readonly EaseKind EaseKind;
        public readonly TrackDistanceFlags Flags;
        public readonly ParameterId Parameter;

        public TrackDistanceWithParameterComponent(ListenerKind listener, float minRange, float maxRange, EaseKind easeKind, TrackDistanceFlags flags, ParameterId parameter)
        {
            Listener = listener; MinRange = minRange; MaxRange = maxRange; EaseKind = easeKind; Flags = flags; Parameter = parameter;
        }
    }
}

namespace Murder.Components.Cutscenes
{
    /// <summary>Named points of a cutscene, relative to the entity that holds them.</summary>
    public readonly struct CutsceneAnchorsComponent : IComponent
    {
        public readonly ImmutableDictionary<string, Murder.Core.Cutscenes.Anchor> Anchors;

        public CutsceneAnchorsComponent(ImmutableDictionary<string, Murder.Core.Cutscenes.Anchor> anchors) => Anchors = anchors;
    }
}

namespace Murder.Components
{
    /// <summary>A grid of tiles of the world's map, over <see cref="Rectangle"/>.</summary>
    public readonly struct TileGridComponent : IComponent
    {
        public readonly TileGrid Grid;
        public readonly IntRectangle Rectangle;

        public TileGridComponent(Point origin, int width, int height)
        {
            Grid = new TileGrid(origin, width, height);
            Rectangle = new IntRectangle(origin.X, origin.Y, width, height);
        }
    }

    /// <summary>Facings that replace the sprite's own ones.</summary>
    public readonly struct OverrideSpriteFacingComponent : IComponent
    {
        public readonly ImmutableList<string> Faces;

        public OverrideSpriteFacingComponent(ImmutableList<string> faces) => Faces = faces;
    }

    /// <summary>Marks an entity that forces an animation now and then.</summary>
    public readonly struct ForceAnimationOnChanceComponent : IComponent { }

    /// <summary>Cutscenes already played on an entity.</summary>
    public readonly struct PreviouslyPlayedCutscenesComponent : IComponent
    {
        public ImmutableHashSet<string> Played { get; init; } = ImmutableHashSet<string>.Empty;

        public PreviouslyPlayedCutscenesComponent() { }
    }
}
