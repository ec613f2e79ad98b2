// Stand-in for the engine's asset base classes (Murder.Assets, Murder.Assets.Save), written from this game's calls.
using System.Collections.Immutable;
using System.Numerics;
using System.Text.Json.Serialization;
using Bang;
using Bang.Components;
using Bang.Entities;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Save;

namespace Murder.Assets
{
    /// <summary>Data the game keeps by Guid in <see cref="Game.Data"/>.</summary>
    public abstract class GameAsset
    {
        public Guid Guid { get; set; } = Guid.NewGuid();
        public string Name { get; set; } = string.Empty;

        [JsonIgnore] public virtual char Icon => '\uf15b';
        [JsonIgnore] public virtual string EditorFolder => "#";
        [JsonIgnore] public virtual Vector4 EditorColor => new(1, 1, 1, 1);

        /// <summary>Called after a change to the asset's data.</summary>
        protected virtual void OnModified() { }
    }

    /// <summary>An entity template: the components it is created with, and its children, each known by its <see cref="GameAsset.Name"/>.</summary>
    public class PrefabAsset : GameAsset
    {
        public ImmutableArray<IComponent> Components { get; init; } = ImmutableArray<IComponent>.Empty;
        public ImmutableArray<PrefabAsset> Children { get; init; } = ImmutableArray<PrefabAsset>.Empty;

        /// <summary>Whether the entity starts deactivated, until the game activates it (such as a hit box).</summary>
        public bool Deactivated { get; init; }

        /// <summary>Adds an entity with this prefab's components and, under their names, its children.</summary>
        public Entity CreateAndFetch(World world)
        {
            // Each entity gets its own state machine: the prefab's is a template, copied with its data.
            Entity entity = world.AddEntity(Components.Select(c => c is Bang.StateMachines.IStateMachineComponent ? Murder.Serialization.SerializationHelper.DeepCopy(c) : c).ToArray());
            foreach (PrefabAsset child in Children) entity.AddChild(child.CreateAndFetch(world).EntityId, child.Name);
            if (Deactivated) entity.Deactivate();
            return entity;
        }

        public int Create(World world) => CreateAndFetch(world).EntityId;

        /// <summary>
        /// Makes an existing entity this prefab: its components become the prefab's, then <paramref name="extra"/>; the
        /// others are removed, but for those whose type is marked [KeepOnReplace] and the entity's place and targets in its world.
        /// It gets the prefab's children it lacks.
        /// </summary>
        public void Replace(World world, Entity entity, params IComponent[] extra)
        {
            IComponent[] components = Components.Concat(extra).ToArray();
            HashSet<int> kept = components.Select(c => world.Lookup.Id(c.GetType()))
                .Concat([world.Lookup.Id(typeof(PositionComponent)), world.Lookup.Id(typeof(Murder.Components.IdTargetComponent)), world.Lookup.Id(typeof(Murder.Components.IdTargetCollectionComponent))]).ToHashSet();
            foreach (IComponent c in entity.Components)
            {
                int id = world.Lookup.Id(c.GetType());
                if (!kept.Contains(id) && c is not PositionComponent && !c.GetType().IsDefined(typeof(KeepOnReplaceAttribute), false)) entity.RemoveComponent(id);
            }
            foreach (IComponent c in components) entity.AddOrReplaceComponent(c, c.GetType());

            // It is a new collider now: those that touched it find it again, and both hear it come in.
            foreach (Entity other in world.GetEntitiesWith(typeof(Murder.Components.CollisionCacheComponent)))
            {
                var cache = other.GetComponent<Murder.Components.CollisionCacheComponent>().CollidingWith;
                if (cache.Contains(entity.EntityId)) other.AddOrReplaceComponent(new Murder.Components.CollisionCacheComponent(cache.Remove(entity.EntityId)));
            }

            foreach (PrefabAsset child in Children)
                if (entity.TryFetchChild(child.Name) is null) entity.AddChild(child.CreateAndFetch(world).EntityId, child.Name);
        }
    }

    [Flags]
    public enum WorldFlags
    {
        None = 0,
        IsDebugScene = 1,
        IngameMapScene = 1 << 1,
        IgnoreTransitionFromPreviousScenes = 1 << 2,
        OnTransitionForceFade = 1 << 3
    }

    /// <summary>A map: the systems it runs and the entities it starts with.</summary>
    public class WorldAsset : GameAsset
    {
        public ImmutableArray<(Type system, bool isActive)> Systems { get; init; } = ImmutableArray<(Type, bool)>.Empty;
        public ImmutableArray<PrefabAsset> Instances { get; init; } = ImmutableArray<PrefabAsset>.Empty;
        public WorldFlags Flags { get; init; }
        public LocalizedString LocalizedWorldName { get; init; }
        public int Order { get; init; }

        /// <summary>Builds a world running this asset's systems, with its entities, known as <paramref name="worldGuid"/> (this asset by default).</summary>
        /// <param name="skip">Instances not to create (removed in the save).</param>
        public MonoWorld CreateInstance(Camera2D camera, ComponentsLookup lookup, Guid? worldGuid = null, IReadOnlySet<Guid>? skip = null)
        {
            var systems = Systems.Select(s => ((Bang.Systems.ISystem)Activator.CreateInstance(s.system)!, s.isActive)).ToList();
            MonoWorld world = new(systems, camera, worldGuid ?? Guid, lookup);
            foreach (PrefabAsset p in Instances)
                if (skip?.Contains(p.Guid) != true) world.InstancesToEntities[p.Guid] = p.Create(world);
            // The world knows which entity each instance of its asset became.
            world.AddEntity(new Murder.Components.InstanceToEntityLookupComponent(world.InstancesToEntities.ToImmutableDictionary()));
            // And it hears the save's facts change.
            world.AddEntity(new Murder.Components.RuleWatcherComponent());
            // Targets named by instance become targets by entity id.
            foreach (Entity e in world.GetEntitiesWith(typeof(Murder.Components.GuidToIdTargetCollectionComponent)))
                e.AddOrReplaceComponent(new Murder.Components.IdTargetCollectionComponent(e.GetComponent<Murder.Components.GuidToIdTargetCollectionComponent>().Collection
                    .Where(t => world.InstancesToEntities.ContainsKey(t.target)).ToImmutableDictionary(t => t.id, t => world.InstancesToEntities[t.target])));
            Game.Instance?.WorldProcessor.PostProcessEntitiesFirstTime(world, world.InstancesToEntities);
            return world;
        }
    }

    /// <summary>Events of a world, prepared when the world is built.</summary>
    public class WorldEventsAsset : GameAsset
    {
        public virtual void Preprocess(World world, CreateWorldFlags flags) { }
    }

    /// <summary>The colours of the game's interface.</summary>
    public readonly struct Theme
    {
        public Color Bg { get; init; }
        public Color White { get; init; }
    }

    /// <summary>Project-wide settings.</summary>
    public class GameProfile : GameAsset
    {
        public Theme Theme { get; init; }
        /// <summary>Whether the game's image is smoothed when scaled to the window (false keeps pixels sharp).</summary>
        public bool ScalingFilter { get; init; }
        /// <summary>The world loaded after the preload, when set.</summary>
        public Guid StartingScene { get; init; }
        public Guid InputGraphics { get; init; }
        public Guid UiSkin { get; init; }
        public ImmutableArray<string> Fonts { get; init; } = ImmutableArray<string>.Empty;
        /// <summary>The window's size in pixels; the game fills it from its own size and scale when the profile leaves it unset.</summary>
        public GameProfileSettings Settings { get; set; } = new();

        /// <summary>The index of a font by name, or -1.</summary>
        public int GetFontIndex(string name) => Fonts.IndexOf(name);
    }

    public class GameProfileSettings
    {
        public int ResolutionX { get; init; }
        public int ResolutionY { get; init; }
    }

    /// <summary>The state of one save slot.</summary>
    public class SaveData : GameAsset
    {
        [JsonInclude] public int SaveSlot { get; private set; }
        [JsonInclude] public float SaveVersion { get; private set; }
        [JsonInclude] public string SaveName { get; private set; }
        [JsonInclude] public BlackboardTracker BlackboardTracker { get; private set; }
        [JsonInclude] public Guid? CurrentWorld { get; private set; }
        [JsonInclude] public Dictionary<Guid, Guid> SavedWorlds { get; private set; } = new();

        public SaveData(int saveSlot, float saveVersion, BlackboardTracker blackboardTracker)
        {
            SaveSlot = saveSlot;
            SaveVersion = saveVersion;
            BlackboardTracker = blackboardTracker;
            SaveName = GetDefaultSaveName();
        }

        protected virtual string GetDefaultSaveName() => $"Slot {SaveSlot}";
        public void ChangeSaveName(string name) => SaveName = name;

        public virtual void OnBeforeSave(string overridePath) { }
        public virtual void OnBeforeMapSwitch(Guid nextWorld) { }

        /// <summary>Forgets the worlds kept in this save.</summary>
        protected virtual void ClearAllWorlds() => SavedWorlds.Clear();

        /// <summary>The write of this save still under way, if any; null here, where saves are written at once.</summary>
        [JsonIgnore] public Task? PendingOperation { get; private set; }

        /// <summary>Records the world the player is in.</summary>
        public void TrackCurrentWorld(Guid world) => CurrentWorld = world;

        /// <summary>Entities of world assets removed in this save, by world: they are not created again.</summary>
        [JsonInclude] public Dictionary<Guid, HashSet<Guid>> RemovedEntities { get; private set; } = new();

        /// <summary>Keeps <paramref name="entity"/>, made from an instance of the world's asset, from being created again.</summary>
        public void RecordRemovedEntityFromWorld(World world, Entity entity)
        {
            if (world is not MonoWorld m) return;
            foreach (var (instance, id) in m.InstancesToEntities)
            {
                if (id != entity.EntityId) continue;
                if (!RemovedEntities.TryGetValue(m.WorldAssetGuid, out HashSet<Guid>? removed)) RemovedEntities[m.WorldAssetGuid] = removed = new();
                removed.Add(instance);
            }
        }
    }
}

namespace Murder.Assets.Save
{
    /// <summary>The summary of a save shown in the save list.</summary>
    public class SaveDataInfo
    {
        public float Version { get; set; }
        public string Name { get; set; }

        public SaveDataInfo(float version, string name) { Version = version; Name = name; }

        /// <summary>The folder of a save slot: under <paramref name="overridePath"/> when given, else the game's save folder.</summary>
        public static string GetFullPackedSaveDirectory(int slot, string? overridePath) =>
            Path.Join(overridePath ?? Game.Data.SaveBasePath, $"{slot}");
    }

    /// <summary>Progress kept across save slots.</summary>
    public class SaveDataTracker
    {
        public Dictionary<int, SaveDataInfo> Saves { get; set; } = new();
        public virtual void OnBeforeSave() { }
    }
}
