using Murder;
using Murder.Core.Geometry;
using Road.Assets;
using Road.Data;
using Road.Services;
using Xunit;

namespace Road.Tests;

[Collection("Game")]
public class SaveTests : IDisposable
{
    private readonly string _folder = Path.Join(Path.GetTempPath(), "road-save-" + Guid.NewGuid());
    private Game? _game;

    /// <summary>Starts the game the way Program.Main does, with its save folder in a fresh temp folder.</summary>
    private void Start()
    {
        _game?.Dispose();
        _game = new Game(new RoadGame());
        Game.Data.SaveBasePath = _folder;
        _game.Begin();
        // The profile's library (RoadGameProfile.Library, empty here) that a new save reads its starting stats from.
        Game.Data.AddAsset(new RoadLibraryAsset { Guid = RoadGame.Profile.Library });
    }

    public void Dispose()
    {
        _game?.Dispose();
        if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
    }

    [Fact]
    public void PreferencesChangedThroughTheirSettersAreReadBackAtTheNextStart()
    {
        Start();
        RoadGame.Preferences.SetVoiceVolume(0.3f);
        RoadGame.Preferences.SetTextSpeedMultiplier(0.2f); // raised to the 0.5 floor
        RoadGame.Preferences.SetSendCrashData(false);
        RoadGame.Preferences.SetMusicVolume(0.4f);

        Start(); // a new Game reads preferences.json as the engine does at start
        RoadGamePreferences read = RoadGame.Preferences;
        Assert.Equal(0.4f, read.MusicVolume);
        Assert.Equal(0.3f, read.VoiceVolume);
        Assert.Equal(0.5f, read.TextSpeed);
        Assert.False(read.SendCrashData);
    }

    [Fact]
    public void SaveDataKeepsItsSerializedStateThroughTheGameSerializerOptions()
    {
        Start();
        var save = (RoadSaveData)Game.Data.CreateSave();
        Guid world = Guid.NewGuid(), activity = Guid.NewGuid();
        save.TrackWorldPosition(world, new Point(12, -7)); // private [Serialize] field
        save.UnlockBreakActivity(activity);                // private readonly [Serialize] set
        save.FastTravelWorlds.Add(world);                  // public readonly set
        save.AcquireGems(5);                               // [Serialize] property with a private setter
        save.Raining = 0.5f;                               // plain public field

        string path = Path.Join(_folder, "copy.json");
        Game.Data.FileManager.SaveSerialized(save, path);
        var read = (RoadSaveData)Game.Data.FileManager.DeserializeGeneric(path, typeof(RoadSaveData))!;

        Assert.Equal(new Point(12, -7), read.ConsumeLastPosition(world));
        Assert.True(read.HasBreakActivity(activity));
        Assert.Contains(world, read.FastTravelWorlds);
        Assert.Equal(5, read.GemPoints);
        Assert.Equal(0.5f, read.Raining);
        Assert.IsType<RoadBlackboardTracker>(read.BlackboardTracker);
    }

    [Fact]
    public void TheDemoRefusesToWriteSaves()
    {
        Start();
        Assert.True(RoadGame.DEMO);
        Assert.False(Game.CanSave);

        var save = (RoadSaveData)Game.Data.CreateSave();
        save.AcquireGems(3);
        SaveServices.QuickSave();

        // The save doesn't reach the save folder; the tracker, which holds the demo's own record, does.
        Assert.Equal([Path.Join(_folder, "tracker.json")], Directory.GetFiles(_folder, "*", SearchOption.AllDirectories));
    }
}
