// Stand-in for small engine services (assets, levels, worlds, saves, haptics, debug, feedback in Murder.Services),
// written from this game's calls.
using System.IO.Compression;
using Bang;
using Bang.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Murder.Assets;
using Murder.Core;
using Murder.Diagnostics;

namespace Murder.Services
{
    public static class AssetServices
    {
        public static GameAsset? TryGetAsset(Guid guid) => Game.Data.TryGetAsset(guid);

        /// <summary>Creates the prefab <paramref name="prefab"/> in <paramref name="world"/>.</summary>
        public static Entity Create(this World world, Guid prefab) => Game.Data.GetPrefab(prefab).CreateAndFetch(world);

        public static Entity? TryCreate(this World world, Guid prefab) => Game.Data.TryGetPrefab(prefab)?.CreateAndFetch(world);

        /// <summary>Replaces the components of <paramref name="entity"/> with those of the prefab.</summary>
        public static void ReplaceEntity(World world, Entity entity, Guid prefab)
        {
            if (Game.Data.TryGetPrefab(prefab) is not PrefabAsset asset)
            {
                GameLogger.Error($"Unable to find prefab {prefab} to replace entity {entity.EntityId}.");
                return;
            }

            asset.Replace(world, entity);
        }
    }

    public static class LevelServices
    {
        public static void SwitchScene(Guid world) => Game.Instance.QueueWorldTransition(world);

        public static void SwitchSceneAfterSeconds(World world, Guid nextWorld, float delaySeconds) =>
            CoroutineServices.FireAfter(world, delaySeconds, () => SwitchScene(nextWorld));
    }

    public static class WorldServices
    {
        /// <summary>The asset the world was made from, or empty when it was not made from one.</summary>
        public static Guid Guid(this World world) => (world as MonoWorld)?.WorldAssetGuid ?? System.Guid.Empty;

        /// <summary>Size of the active world's camera view, in game pixels.</summary>
        public static Core.Geometry.Point ViewSize => Game.Instance.ActiveScene?.World?.Camera.Size ?? Core.Geometry.Point.Zero;
    }

    public static class MurderSaveServices
    {
        public static SaveData? TryGetSave() => Game.Data.TryGetActiveSaveData();

        public static SaveData CreateOrGetSave() => Game.Data.TryGetActiveSaveData() ?? Game.Data.CreateSave();

        /// <summary>Loads the save in <paramref name="slot"/> and returns the world it was in.</summary>
        public static Guid? LoadSaveAndFetchTargetWorld(int slot) =>
            Game.Data.LoadSaveAsCurrentSave(slot) ? Game.Data.TryGetActiveSaveData()?.CurrentWorld : null;
    }

    /// <summary>Controller rumble. There is no device here: nothing vibrates.</summary>
    public static class HapticsServices
    {
        public static void Vibrate(float strength, float balance, float duration, PlayerIndex index = PlayerIndex.One) { }
        public static void HitLeft() { }
        public static void HitRight() { }
    }

    public static class DebugServices
    {
        /// <summary>Image shown by debug views; nothing draws it here.</summary>
        public static Texture2D? DebugPreviewImage { get; set; }

        /// <summary>Writes the log of this session to <paramref name="path"/>.</summary>
        public static Task SaveLogAsync(string path)
        {
            if (Path.GetDirectoryName(path) is string directory && directory.Length > 0)
            {
                Directory.CreateDirectory(directory);
            }

            return File.WriteAllTextAsync(path, GameLogger.GetCurrentLog());
        }
    }

    /// <summary>
    /// Feedback and crash reports, posted to the report server that ROAD_REPORTS names (see ReportServer.cs).
    /// </summary>
    public static class FeedbackServices
    {
        public readonly struct ScreenshotFeedbackData
        {
            public string Name { get; init; }
            public byte[] Bytes { get; init; }
        }

        public readonly struct FileWrapper
        {
            public string Name { get; init; }
            public byte[] Bytes { get; init; }
        }

        public class FeedbackData
        {
            public string Name { get; init; } = string.Empty;
            public string Description { get; init; } = string.Empty;
            public int MachineId { get; init; }
            public string Version { get; init; } = string.Empty;
            public ScreenshotFeedbackData?[] Screenshots { get; init; } = [];
        }

        public class RawFeedbackData
        {
            public readonly string Url;
            public string Title { get; init; } = string.Empty;
            public string Description { get; init; } = string.Empty;
            public string Callstack { get; init; } = string.Empty;
            public string CrashLog { get; init; } = string.Empty;
            public string Version { get; init; } = string.Empty;

            public RawFeedbackData(string url) => Url = url;
        }

        /// <summary>There is no graphics device, so there is no screenshot.</summary>
        public static ScreenshotFeedbackData? TryGetScreenshot(string name) => null;

        public static ScreenshotFeedbackData? TryGetGameplayScreenshot(string name) => null;

        /// <summary>
        /// Delivered before it returns: the game goes on from the reply on its own thread, as its worlds are not
        /// shared between threads (it adds the message to the player then).
        /// </summary>
        public static Task<bool> SendSaveDataFeedbackAsync(FeedbackData data) =>
            Task.FromResult(FeedbackPost.PostAsync(Game.FeedbackUrl + "save", new { data.Name, data.Description, data.MachineId, data.Version,
                Screenshots = data.Screenshots.OfType<ScreenshotFeedbackData>().ToArray(), Save = CreateTemporarySaveAndZipAsync().GetAwaiter().GetResult() })
                .GetAwaiter().GetResult());

        public static Task<bool> SendFeedbackAsync(RawFeedbackData data) =>
            FeedbackPost.PostAsync(data.Url, new { data.Title, data.Description, data.Callstack, data.CrashLog, data.Version });

        /// <summary>A name for reports made from <paramref name="machineId"/>.</summary>
        public static string GenerateFunnyName(int machineId) => $"player-{(uint)machineId:x8}";

        /// <summary>Writes the active save to a temporary folder and returns it zipped.</summary>
        public static async Task<FileWrapper?> CreateTemporarySaveAndZipAsync()
        {
            if (Game.Data.TryGetActiveSaveData() is not SaveData save)
            {
                return null;
            }

            string directory = Path.Join(Path.GetTempPath(), $"save-{System.Guid.NewGuid():N}");
            try
            {
                Directory.CreateDirectory(directory);
                await Game.Data.FileManager.SaveSerializedAsync(save, Path.Join(directory, $"{save.SaveSlot}.json"));

                using MemoryStream stream = new();
                ZipFile.CreateFromDirectory(directory, stream);
                return new FileWrapper { Name = "save.zip", Bytes = stream.ToArray() };
            }
            catch (Exception ex)
            {
                GameLogger.Error($"Unable to zip the save: {ex.Message}");
                return null;
            }
            finally
            {
                if (Directory.Exists(directory)) Directory.Delete(directory, recursive: true);
            }
        }
    }
}
