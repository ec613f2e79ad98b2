/*
 * Collects what the map tab needs from the live world: NPC markers, unlocked buildings and the
 * player's position. For each NPC it records whether the player has met it and what content it
 * has; for each building, its open times and status. Every position goes through WorldToMap, one
 * linear transform from world units to map pixels. InitializeMapNpcInfo first builds, once, a
 * table of which routine schedule requires each NPC and passes it to the content check. Results
 * are stored in _mapNpcInfos, _mapBuildingInfos and _mapPlayerPosition as snapshots that are not
 * updated afterwards.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Components.Objects;
using Road.Core;
using Road.Services;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;

namespace Road.StateMachines;

public partial class PauseMenu
{
    /// <summary>
    /// Map information, should not be serialized
    /// </summary>
    private readonly struct NpcMapInfo
    {
        /// <summary>
        /// Entity of the npc, should be null if this entity is destroyed
        /// </summary>
        public readonly Entity? Entity;

        /// <summary>
        /// Map position from WorldToMap, converted to a point when the NPC is collected.
        /// </summary>
        public readonly Point MapPosition;

        /// <summary>
        /// Profile of the NPC. Should not be null ever.
        /// </summary>
        public readonly NpcProfileAsset Profile;

        /// <summary>
        /// Stays None unless the NPC has been met and is not one of the two ids skipped in
        /// InitializeMapNpcInfo.
        /// </summary>
        public readonly NpcServices.NpcContentKind Content;

        public readonly bool HasMet;

        public NpcMapInfo(Entity? entity, Point mapPosition, NpcProfileAsset profile, bool hasMet, NpcServices.NpcContentKind content)
        {
            Entity = entity;
            Profile = profile;
            MapPosition = mapPosition;
            HasMet = hasMet;
            Content = content;
        }
    }

    /// <summary>
    /// Snapshot of one unlocked building, taken when the building data is collected.
    /// </summary>
    private readonly struct BuildingMapInfo
    {
        public readonly Entity Entity;
        public readonly Point MapPosition;

        public readonly BuildingId BuildingId;

        /// <summary>
        /// Invalid when the building has no Sign child carrying open times.
        /// </summary>
        public readonly TimeSlotFlags OpenedTimesToday;

        public readonly BuildingStatus Status;

        /// <summary>
        /// A default component when the sign has no open times.
        /// </summary>
        public readonly NpcDoorOpenTimesComponent OpenTimes;

        public BuildingMapInfo(Entity entity, Point mapPosition, BuildingId buildingId, TimeSlotFlags openedTimesToday, BuildingStatus status, NpcDoorOpenTimesComponent openTimes)
        {
            Entity = entity;
            MapPosition = mapPosition;
            BuildingId = buildingId;
            OpenedTimesToday = openedTimesToday;
            Status = status;
            OpenTimes = openTimes;
        }
    }
    private Vector2 WorldToMap(Vector2 worldPosition)
    {
        // A separate linear map per axis: subtract the origin, then divide by the units per pixel.
        // World (-190, 591) maps to (0, 0), and world (-78, 711) maps to (112 / 11.2, 120 / 12) =
        // (10, 10).
        Vector2 origin = new Vector2(-190, 591);
        Vector2 unitsPerPixel = new(11.2f, 12f);

        return new Vector2((worldPosition.X - origin.X) / unitsPerPixel.X, (worldPosition.Y - origin.Y) / unitsPerPixel.Y);
    }

    /// <summary>
    /// Always assigns _mapNpcInfos, even to an empty array, which is what the MemberNotNull
    /// attribute promises the nullability checker.
    /// </summary>
    [MemberNotNull(nameof(_mapNpcInfos))]
    private void InitializeMapNpcInfo()
    {
        // The schedule table is built on the first call and reused on later calls.
        _schedules ??= BuildNpcToSchedules();

        var builder = ImmutableArray.CreateBuilder<NpcMapInfo>();
        RoadSaveData save = SaveServices.GetOrCreateSave();
        foreach ((NpcId id, Guid guid) in LibraryServices.GetRoadLibrary().NpcProfiles)
        {
            // NPCs with no entity in this world, or no valid position, are left off the map.
            Entity? e = NpcServices.FindEntityWithNpcId(World, id);
            if (e is not null && e.GetGlobalPositionIfValid() is Vector2 position)
            {
                // A profile guid that does not load also skips the NPC.
                if (Game.Data.TryGetAsset<NpcProfileAsset>(guid) is not NpcProfileAsset profile)
                {
                    continue;
                }
                var mapPosition = WorldToMap(position).ToPoint();
                bool hasMet = save.HasTalkedToNpc(profile.Id);

                NpcServices.NpcContentKind npcContentKind = NpcServices.NpcContentKind.None;
                // Content is checked only for met NPCs, and never for the Tigela and Frog ids; all
                // others keep None.
                if (hasMet && id != NpcId.Tigela && id != NpcId.Frog)
                {
                    npcContentKind = NpcServices.DoesNpcHaveContent(World, e, profile, _schedules);
                }

                var entityInfo = new NpcMapInfo(e, mapPosition, profile, hasMet, npcContentKind);
                builder.Add(entityInfo);
            }
        }

        _mapNpcInfos = builder.ToImmutable();

        // When there is no player or its position is not valid, _mapPlayerPosition keeps its
        // previous value.
        var entity = World.TryGetUniqueEntityPlayer();
        if (entity is not null && entity.GetGlobalPositionIfValid() is Vector2 playerPosition)
        {
            _mapPlayerPosition = WorldToMap(playerPosition).ToPoint();
        }
    }

    /// <summary>
    /// Maps each NPC to the routine schedule that lists it as required, by scanning the entities
    /// that carry a routine id.
    /// </summary>
    private Dictionary<NpcId, RoutineSchedule> BuildNpcToSchedules()
    {
        var npcToSchedules = new Dictionary<NpcId, RoutineSchedule>();

        RoadSaveData save = SaveServices.GetOrCreateSave();

        var entities = World.GetEntitiesWith(typeof(RoutinePlayingIdComponent));

        foreach (Entity entity in entities)
        {
            var routinePlayingId = entity.GetRoutinePlayingId();
            // Entities without a routine index are skipped, and so are indices the save has no
            // schedule for.
            if (routinePlayingId.Index is string index)
            {
                if (save.GetRoutineAt(index) is RoutineSchedule schedule)
                {
                    foreach (NpcId npc in schedule.Requirements.NpcsRequired)
                    {
                        // When several schedules require the same NPC, the entity enumerated last
                        // wins.
                        npcToSchedules[npc] = schedule;
                    }
                }
            }
        }

        return npcToSchedules;
    }

    /// <summary>
    /// Includes only buildings the save has unlocked for the map, and only if their entity has a
    /// valid position.
    /// </summary>
    [MemberNotNull(nameof(_mapBuildingInfos))]
    private void InitializeMapBuildingInfo()
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();

        var builder = ImmutableArray.CreateBuilder<BuildingMapInfo>();
        foreach (Entity entity in World.GetEntitiesWith(typeof(BuildingIdComponent)))
        {
            if (entity.GetGlobalPositionIfValid() is Vector2 position)
            {
                BuildingIdComponent id = entity.GetBuildingId();
                if (save.UnlockedMapBuildings.Contains(id.Id))
                {
                    // Starts as Closed, with no open slots, until the sign or the building's
                    // status says otherwise.
                    BuildingStatus buildingStatus = BuildingStatus.Closed;
                    TimeSlotFlags slots = TimeSlotFlags.Invalid;
                    // Open times come from a child entity named Sign, not from the building
                    // itself.
                    NpcDoorOpenTimesComponent? npcDoorOpenTimesComponent = entity.TryFetchChild("Sign")?.TryGetNpcDoorOpenTimes();
                    if (npcDoorOpenTimesComponent is not null)
                    {
                        slots = MapServices.FetchOpenedTimesToday(npcDoorOpenTimesComponent.Value);
                    }

                    // A forced close on the sign takes priority over the building's own status
                    // component.
                    if (npcDoorOpenTimesComponent?.ForceClose is true)
                    {
                        buildingStatus = BuildingStatus.ForceClosed;
                    }
                    else if (entity.TryGetBuildingStatus() is BuildingStatusComponent { } component)
                    {
                        buildingStatus = component.Status;
                    }


                    Point mapPosition = WorldToMap(position).ToPoint();

                    builder.Add(new BuildingMapInfo(entity, mapPosition, id.Id, slots, buildingStatus, openTimes: npcDoorOpenTimesComponent ?? new()));
                }
            }
        }

        _mapBuildingInfos = builder.ToImmutable();
    }
}
