/*
 * Answers map questions: which area a place belongs to, the fixed waypoint positions and names,
 * which place the player is in, the floor and collision bits under an entity, and shop sign text
 * from the saved time. It also drives scene changes. TriggerTransition resolves the destination
 * from TransitionInfo or the save's last exit, records it, plays the exit entity's messages, and
 * then runs TransitionToScene. That coroutine freezes the world, fades, waits, persists the world
 * and queues the world switch.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Components.Objects;
using Road.Core;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Services;

public static class MapServices
{
    /// <summary>
    /// List of places and their respective world.
    /// </summary>
    public static readonly ImmutableDictionary<MapPlaces, MapAreas> PlacesToArea = new Dictionary<MapPlaces, MapAreas>
    {
        [MapPlaces.World_Lagoon] = MapAreas.World,
        [MapPlaces.World_Village] = MapAreas.World,
        [MapPlaces.World_Downtown] = MapAreas.World,
        [MapPlaces.World_Mines] = MapAreas.World,
        [MapPlaces.World_Forest] = MapAreas.World,
        [MapPlaces.World_Dungeon] = MapAreas.World,
        [MapPlaces.Neverway_Mugs] = MapAreas.Neverway
    }.ToImmutableDictionary();

    /// <summary>
    /// A place missing from PlacesToArea logs a warning and falls back to World, so a new MapPlaces
    /// value without an entry still resolves to World.
    /// </summary>
    public static MapAreas GetMapAreaForPlace(MapPlaces place)
    {
        if (!PlacesToArea.TryGetValue(place, out var area))
        {
            GameLogger.Warning($"Missing area for {place}.");
            return MapAreas.World;
        }

        return area;
    }

    /// <summary>
    /// Unlisted places return Vector2.Zero.
    /// </summary>
    public static Vector2 ToWaypointPosition(MapPlaces place) =>
        place switch
        {
            MapPlaces.World_Lagoon => new Vector2(163, 165),
            MapPlaces.World_Village => new Vector2(223, 161),
            MapPlaces.World_Downtown => new Vector2(267, 180),
            MapPlaces.World_Mines => new Vector2(220, 110),
            MapPlaces.World_Forest => new Vector2(282, 132),
            MapPlaces.World_Dungeon => new Vector2(165, 129),
            MapPlaces.Neverway_Mugs => new Vector2(151, 297),
            _ => Vector2.Zero
        };

    /// <summary>
    /// These names are fixed English text, unlike GetBuildingName, which reads resources. Unlisted
    /// places give "Unknown".
    /// </summary>
    public static string ToWaypointName(this MapPlaces place) =>
        place switch
        {
            MapPlaces.World_Lagoon => "Dark Lagoon",
            MapPlaces.World_Forest => "Glimmering Forest",
            MapPlaces.World_Village => "Village",
            MapPlaces.World_Mines => "Mines",
            MapPlaces.World_Downtown => "Downtown",
            MapPlaces.World_Dungeon => "Old Temple",
            MapPlaces.Neverway_Mugs => "???",
            _ => "Unknown"
        };

    /// <summary>
    /// Try to get a place in the current world, if possible.
    /// </summary>
    public static MapPlaces? TryGetPlaceForPlayerPosition(World world)
    {
        // The place is found by matching the current world's guid against WorldMap entries. The
        // loop stops at the first match, so if two entries share a world guid, the one enumerated
        // first wins.
        Guid guid = world.Guid();
        WorldMapAsset info = LibraryServices.GetRoadLibrary().WorldMapInfo.Asset;

        MapPlaces? place = default;

        // Find the place based on the guid
        foreach ((var p, MapInfo pla) in info.WorldMap)
        {
            if (pla.WorldGuid == guid)
            {
                place = p;
                break;
            }
        }

        // A world absent from WorldMap yields null.
        if (place is null)
        {
            return default;
        }

        // Try to get a detailed area
        switch (place)
        {
            // Downtown and Village are resolved by the player's X position through
            // ChoosePlaceInVillage, so either match may return the other. A missing player or
            // position returns null. Every other place is returned as found.
            case MapPlaces.World_Downtown or MapPlaces.World_Village:
                if (world.TryGetUniqueEntityPlayer() is not Entity player ||
                    player.TryGetPosition()?.ToVector2() is not Vector2 position)
                {
                    return null; // Cannot find, assume in castle.
                }
                return ChoosePlaceInVillage(position);
        }

        return place;


    }

    /// <summary>
    /// Returns false when the world differs. Otherwise it returns true, except for Downtown and
    /// Village, where the player's X position must choose the requested place. With no player or
    /// position, both of those count as true.
    /// </summary>
    public static bool IsPlayerAt(World world, MapPlaces place, Guid targetWorldGuid)
    {
        if (targetWorldGuid != world.Guid())
        {
            return false;
        }

        // Try to get a detailed area
        switch (place)
        {
            case MapPlaces.World_Downtown or MapPlaces.World_Village:
                if (world.TryGetUniqueEntityPlayer() is not Entity player ||
                    player.TryGetPosition()?.ToVector2() is not Vector2 position)
                {
                    return true; // Cannot find, assume in castle.
                }
                return ChoosePlaceInVillage(position) == place;
        }

        return true;
    }

    /// <summary>
    /// The split is strictly greater than 2370. X = 2370 gives Village and X = 2371 gives Downtown.
    /// </summary>
    private static MapPlaces ChoosePlaceInVillage(Vector2 position)
    {
        if (position.X > 2370)
        {
            return MapPlaces.World_Downtown;
        }

        return MapPlaces.World_Village;
    }

    /// <summary>
    /// Precedence runs as follows: a footstep override, then forced footstep effects, then the
    /// map's floor value at the grid cell of the entity's global position, cast to FloorKind.
    /// </summary>
    public static FloorKind GetFloorKindAt(this World world, Entity e)
    {
        if (e.TryGetFootstepOverride() is FootstepOverrideComponent foot)
        {
            return foot.Floor.FloorKind;
        }

        if (e.TryGetForceFootstepsEffects() is ForceFootstepsEffectsComponent effect)
        {
            return effect.Kind;
        }

        Map map = world.GetUniqueMap().Map;

        Point position = e.GetGlobalPosition().ToGrid();
        return (FloorKind)map.FloorAt(position);
    }

    public static int GetCollisionAt(World world, Entity e) => GetCollisionAt(world, e.GetGlobalPosition());

    /// <summary>
    /// Gets the collision value at given position. Use <see cref="NeverwayCollisionConsts"/> to parse.
    /// </summary>
    public static int GetCollisionAt(World world, Vector2 position)
    {
        // The position is converted to a grid cell, and the tile's raw collision bitmask is
        // returned, so callers test single bits of it.
        Map map = world.GetUniqueMap().Map;
        Point pos = position.ToGrid();
        return map.GetGridMap(pos.X, pos.Y).CollisionType;
    }

    public static bool IsTileInterior(this World world, Entity e) => IsTileInterior(world, e.GetGlobalPosition());

    public static bool IsTileInterior(this World world, Vector2 position)
    {
        // Bit 512 marks an interior tile. A mask of 513, for example, is both interior and solid.
        if ((GetCollisionAt(world, position) & 512) != 0)
        {
            return true;
        }

        return false;
    }

    public static bool IsTileHole(World world, Entity e)
    {
        // Bit 16 of the collision mask marks a hole.
        if ((GetCollisionAt(world, e) & 16) != 0)
        {
            return true;
        }

        return false;
    }

    public static bool IsSolidAt(World world, Entity e)
    {
        // Bit 1 of the collision mask marks a solid tile.
        if ((GetCollisionAt(world, e) & 1) != 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Relies on the indoor kinds from IndoorBathroom to IndoorBalcony being declared contiguously
    /// in FloorKind; reordering the enum changes this result.
    /// </summary>
    public static bool IsIndoor(FloorKind floor) => floor == FloorKind.IndoorFloor || (floor >= FloorKind.IndoorBathroom && floor <= FloorKind.IndoorBalcony);

    public static void TriggerTransition(World world, Entity player, Entity? exitEntity, TransitionInfo info)
    {
        GameLogger.Log($"Exit scene at {((MonoWorld)world).WorldAssetGuid}.");

        // The info's world and entrance are used only when both are set. NextEntrance defaults to
        // null, so a default-built info falls back to the save's LastExit. If there is no save or
        // no last exit, the method logs a failure and returns before anything is tracked or
        // animated.
        Guid toWorld;
        string toEntrance;
        if (info.NextWorld is Guid worldGuid && info.NextEntrance is string entrance)
        {
            toWorld = worldGuid;
            toEntrance = entrance;
        }
        else
        {
            if (SaveServices.TryGetSave()?.LastExit is not (Guid guid, var enter))
            {
                GameLogger.Fail("How did we fail to acquire a save when returning to previous map?");
                return;
            }

            toWorld = guid;
            toEntrance = enter;
        }


        // When the exit entity has an entrance id, the current world and that id are recorded
        // together with the destination. Otherwise only the destination is recorded.
        if (exitEntity?.TryGetEntranceId() is EntranceIdComponent comp)
        {
            SaveServices.TrackNextWorldEntrance(world.Guid(), comp.Id, toWorld, toEntrance);
        }
        else
        {
            SaveServices.TrackNextWorldEntrance(toWorld, toEntrance);
        }

        // The exit entity gets its "exit" animation event and an interact message right away,
        // before the coroutine's fade starts.
        exitEntity?.SendAnimationEventMessage("exit");
        exitEntity?.SendInteractMessage();

        // If the exit has an "Exit" anchor, the player receives an impulse in the direction from
        // the player's position to that anchor, with ChangePerspective.
        if (exitEntity?.TryGetAnchorPosition("Exit") is Vector2 position)
        {
            Direction direction = DirectionHelper.FromVector(position - player.GetGlobalPosition());
            player.SetAgentImpulse(direction, Murder.Components.AgentImpulseFlags.ChangePerspective);
        }

        // The world switch itself is queued only at the end of the coroutine, after its wait.
        world.RunCoroutine(TransitionToScene(toWorld, world));
    }

    /// <summary>
    /// Handles the transition into a new scene (for an eventual fast travel).
    /// Normally triggered when exitting something like doors.
    /// </summary>
    /// <param name="targetWorld"></param>
    /// <param name="world"></param>
    public static IEnumerator<Wait> TransitionToScene(Guid targetWorld, World world)
    {
        // The using declaration keeps the world frozen through the wait and releases it when the
        // coroutine finishes. Because the world is persisted before the call that saves, the
        // written save includes this world's state.
        using var _ = new FreezeForCutscene(world);                                         // Freeze in a cutscene
        RoadEffectServices.FadeInForSceneTransition(world, time: 1f, targetWorld);          // Fade to black
        SoundServices.Stop(SoundLayer.Cutscene, fadeOut: true);                          // Stop cutscene sound
        SoundServices.Stop(SoundLayer.Music, fadeOut: true);

        // The wait matches the 1-second fade, so the switch is queued once the screen is dark.
        yield return Wait.ForSeconds(1f);

        SaveServices.PersistWorld(world);                                                   // Keep the world in the save before switching
        SaveServices.TrackNextWorldAndSave(targetWorld);                                    // Track WHERE to head (and save)

        Game.Instance.QueueWorldTransition(targetWorld);                                    // Move to target!
    }

    /// <summary>
    /// Handles the transition into a new scene (for an eventual fast travel).
    /// </summary>
    /// <param name="targetWorld"></param>
    /// <param name="world"></param>
    public static IEnumerator<Wait> LongTransitionToScene(Guid targetWorld, World world)
    {
        using var _ = new FreezeForCutscene(world);                                         // Freeze in a cutscene
        RoadEffectServices.FadeInForSceneTransition(world, time: 1f, targetWorld);          // Fade to black
        SoundServices.Stop(SoundLayer.Cutscene, fadeOut: true);                          // Stop cutscene sound
        SoundServices.Stop(SoundLayer.Music, fadeOut: true);

        // The fade still takes 1 second, so the screen stays dark for about 1.4 seconds before the
        // switch is queued.
        yield return Wait.ForSeconds(2.4f);                                                 // Few seconds to friiickin relax

        SaveServices.PersistWorld(world);                                                   // Keep the world in the save before switching
        SaveServices.TrackNextWorldAndSave(targetWorld);                                    // Track WHERE to head (and save)

        Game.Instance.QueueWorldTransition(targetWorld);                                    // Move to target!
    }

    public struct TransitionInfo
    {
        /// <summary>
        /// These initializers run only through the parameterless constructor below.
        /// default(TransitionInfo) would leave NextWorld null instead of Guid.Empty.
        /// </summary>
        public Guid? NextWorld = Guid.Empty;
        public string NextEntrance = null!;

        public TransitionInfo() { }
    }

    /// <summary>
    /// Pairs a portrait icon with its description text.
    /// </summary>
    public readonly struct MapRenderInfo
    {
        public readonly Portrait Icon;
        public readonly string Description;
        public MapRenderInfo(Portrait icon, string text)
        {
            Icon = icon;
            Description = text;
        }
    }

    /// <summary>
    /// Gets name of the specified building.
    /// </summary>
    /// <param name="building">Which building is being queried.</param>
    /// <returns>Name of the building</returns>
    public static string GetBuildingName(BuildingId building)
    {
        // Building names come from map resources; any unlisted building gives an empty string.
        return building switch
        {
            BuildingId.Sellmart => RoadGame.Resources.MapResources.Sellmart,
            BuildingId.Mugs => RoadGame.Resources.MapResources.Mugs,
            BuildingId.Server => RoadGame.Resources.MapResources.Server,
            BuildingId.HotTub => RoadGame.Resources.MapResources.HotSprings,
            BuildingId.Pool => RoadGame.Resources.MapResources.Pool,
            _ => string.Empty
        };
    }

    /// <summary>
    /// Explicit statuses map straight to their text. Otherwise the result depends on whether
    /// today's day is in OpenedDays. On an open day, Morning gives NotOpenYet and Night gives
    /// ClosedForToday. For any other slot, a Night flag in flags gives NotOpenYet and anything else
    /// gives ClosedForToday. On a closed day, opening on Starend or Dreamend gives ClosedToday;
    /// otherwise it gives ClosedOnWeekends.
    /// </summary>
    public static string GetSignText(NpcDoorOpenTimesComponent info, TimeSlotFlags flags, BuildingStatus status)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();

        return status switch
        {
            BuildingStatus.ForceClosed => RoadGame.Resources.Time.ForbiddenAccess,
            BuildingStatus.OutOfService => RoadGame.Resources.Time.OutOfService,
            BuildingStatus.OpenSoon => RoadGame.Resources.Time.OpeningSoon,
            BuildingStatus.Opened => RoadGame.Resources.Time.Open,
            _ => (info.OpenedDays.HasFlag(save.Time.DayOfWeekKind)) switch
            {
                true when save.Time.Slot == TimeSlot.Morning => RoadGame.Resources.Time.NotOpenYet,
                true when save.Time.Slot == TimeSlot.Night => RoadGame.Resources.Time.ClosedForToday,
                true when flags.HasFlag(TimeSlotFlags.Night) => RoadGame.Resources.Time.NotOpenYet,
                true => RoadGame.Resources.Time.ClosedForToday,
                false when info.OpenedDays.HasFlag(DaysOfWeek.Starend) || info.OpenedDays.HasFlag(DaysOfWeek.Dreamend) => RoadGame.Resources.Time.ClosedToday,
                false => RoadGame.Resources.Time.ClosedOnWeekends
            }
        };
    }

    public static TimeSlotFlags FetchOpenedTimesToday(NpcDoorOpenTimesComponent openDoorTimes)
    {
        // The first entry whose Day flags include today wins, and later matching entries are
        // ignored. No match gives TimeSlotFlags.Invalid.
        RoadSaveData save = SaveServices.GetOrCreateSave();

        foreach (var opened in openDoorTimes.OpenedTimes)
        {
            if (opened.Day.HasFlag(save.Time.DayOfWeekKind))
            {
                return opened.Time;
            }
        }

        return TimeSlotFlags.Invalid;
    }
}
