/*
 * Looks up game assets through the road library asset named by the active profile. Almost every
 * getter calls GetRoadLibrary again and then resolves one of the library's guids through
 * Game.Data. It also turns stamina amounts into crafting labels, resolves NPC profiles and
 * speakers, picks player animations from the saved clothes, and chooses the respawn world from
 * story progress.
 */
using Bang;
using Bang.Entities;
using Murder;
using Murder.Assets;
using Murder.Assets.Sounds;
using Murder.Core;
using Murder.Utilities;
using Road.Assets;
using Road.Core;

namespace Road.Services;

public static class LibraryServices
{

    /// <summary>
    /// Nothing is cached: every other getter here re-resolves the library through this call, so the
    /// profile's current Library guid decides all later lookups.
    /// </summary>
    public static RoadLibraryAsset GetRoadLibrary() =>
        Game.Data.GetAsset<RoadLibraryAsset>(RoadGame.Profile.Library);

    public static UiSkinAsset GetUiSkin() => Game.Data.GetAsset<UiSkinAsset>(GetRoadLibrary().UiSkin);

    public static SoundDatabaseAsset GetSoundDatabase() => Game.Data.GetAsset<SoundDatabaseAsset>(GetRoadLibrary().SoundDatabase);
    public static UiSoundDatabaseAsset GetUiSoundDatabase() => Game.Data.GetAsset<UiSoundDatabaseAsset>(GetRoadLibrary().UiSoundDatabase);

    internal static PrefabAsset GetPausePrefab() => Game.Data.GetAsset<PrefabAsset>(GetRoadLibrary().PausePrefab);

    /// <summary>The prefab of the puff of smoke a character vanishes in.</summary>
    public static Guid GetPoofVfx() => GetRoadLibrary().Effects.Poof.Guid;

    internal static UiLocalizationResourcesAsset GetUiLocalizationResources() => Game.Data.GetAsset<UiLocalizationResourcesAsset>(GetRoadLibrary().UiLocalizationResources);

    public static PlayerStyleAsset GetPlayerStyles() => Game.Data.GetAsset<PlayerStyleAsset>(GetRoadLibrary().PlayerStyle);

    public static BuffsTrackerAsset GetBuffTracker() => Game.Data.GetAsset<BuffsTrackerAsset>(GetRoadLibrary().BuffsTracker);
    public static GiftTrackerAsset GetGiftTracker() => Game.Data.GetAsset<GiftTrackerAsset>(GetRoadLibrary().GiftTracker);

    /// <summary>
    /// These two read the asset through the reference's Asset property instead of a Game.Data
    /// lookup by guid.
    /// </summary>
    public static SpeakerEventsAsset GetPlayerEvents() => GetRoadLibrary().PlayerSpeakerEvents.Asset;
    public static SpeakerEventsAsset GetSwordEvents() => GetRoadLibrary().SwordSpeakerEvents.Asset;

    public static T FetchAsset<T>(Guid guid) where T : GameAsset => Game.Data.GetAsset<T>(guid);

    /// <summary>
    /// Returns a value to be displayed on the stamina requirement.
    /// </summary>
    public static string StaminaDescription(float staminaAmount)
    {
        // Thresholds are checked in ascending order and the first match wins. For example, 0.5
        // fails "< 0.5" and lands on NoticeableEffort, any negative value gives Effortless, and 5
        // or more gives Exhausting. NaN fails every comparison, so it also gives Exhausting.
        var res = RoadGame.Resources.Crafting;
        if (staminaAmount <= 0) return res.Effortless;
        if (staminaAmount < 0.2f) return res.Easy;
        if (staminaAmount < 0.5f) return res.MildEffort;
        if (staminaAmount < 1f) return res.NoticeableEffort;
        if (staminaAmount < 2f) return res.Demanding;
        if (staminaAmount < 3f) return res.HeavyLabor;
        if (staminaAmount < 5f) return res.Grueling;

        return res.Exhausting;
    }

    /// <summary>
    /// Whether the entity is a break activity spot of the given location, read from its
    /// BreakActivityIdComponent; false when it has none.
    /// </summary>
    public static bool IsSpecificBreakActivity(Entity e, BreakActivityLocationId location) =>
        e.TryGetBreakActivityId()?.Id == location;

    public static NpcProfileAsset? TryGetNpcProfile(NpcId id)
    {
        // This is a two-step lookup: the id maps to a guid in the library, and that guid goes to
        // TryGetAsset. The result is null when the id has no entry or the asset is not found.
        if (GetRoadLibrary().NpcProfiles.TryGetValue(id, out var asset))
        {
            return Game.Data.TryGetAsset<NpcProfileAsset>(asset);
        }

        return null;
    }

    /// <summary>
    /// When there is no profile or speaker, the component is still built, holding Guid.Empty
    /// instead of null.
    /// </summary>
    public static Murder.Components.SpeakerComponent TryGetNpcSpeaker(NpcId id) => new(TryGetNpcProfile(id)?.SpeakerAsset ?? Guid.Empty);

    public static Guid TryGetAnimation(PlayerAnimation animation)
    {
        // GetOrCreateSave creates a save if none exists. The stored clothes value is cast straight
        // to PlayerClothes before the fallback lookup.
        var save = SaveServices.GetOrCreateSave();
        return GetPlayerStyles().GetAnimationWithFallback((PlayerClothes)save.GameplayBlackboard.FionaClothes, animation);
    }

    public static MapBuildingInfo? TryGetBuildingInfo(Components.Objects.BuildingId id)
    {
        if (GetRoadLibrary().Map.Places.TryGetValue(id, out var info))
        {
            return info;
        }

        return null;
    }

    public static Guid GetCurrentRespawnWorld()
    {
        RoadLibraryAsset asset = GetRoadLibrary();

        // With no save, the default respawn world is used. Only a story progression of exactly 3
        // selects the Neverway respawn world.
        RoadSaveData? data = SaveServices.TryGetSave();
        if (data is null)
        {
            return asset.RespawnWorld;
        }

        return data.GameplayBlackboard.StoryProgression == 3
            ? asset.NeverwayRespawnWorld
            : asset.RespawnWorld;
    }
}
