// Stand-in for engine types the game names for its editor and debug console (Murder.Editor.Assets,
// Murder.Diagnostics.ICommands, PerfSmoothCounter) and tile data (Murder.Core.ITileProperties), written from this game's calls.
namespace Murder.Editor.Assets
{
    /// <summary>Settings of the editor, which is not part of this build.</summary>
    public class EditorSettingsAsset : Murder.Assets.GameAsset
    {
        public readonly string GameSourcePath;
        public EditorSettingsAsset(string name, string gameSourcePath) { Name = name; GameSourcePath = gameSourcePath; }
    }
}

namespace Murder.Diagnostics
{
    /// <summary>Marks a class whose static methods with <see cref="CommandAttribute"/> are console commands.</summary>
    public interface ICommands { }

    /// <summary>A system's update time, smoothed over frames (filled by the engine's profiler, which this build lacks).</summary>
    public class PerfSmoothCounter { }
}

namespace Murder.Core
{
    /// <summary>The data kept for one tile of a map.</summary>
    public interface ITileProperties { }
}
