// Stand-in for small engine types (Murder.Core.Smart, Murder.Core.Physics, Murder.Core.Ai, Murder.Core.Cutscenes,
// AnimationOverloadProperties), written from this game's calls.

namespace Murder.Core.Smart
{
    /// <summary>A float set in data.</summary>
    public readonly struct SmartFloat
    {
        public readonly float Custom;

        public SmartFloat() { }
        public SmartFloat(float value) => Custom = value;

        public float Float => Custom;
    }

    /// <summary>An int set in data.</summary>
    public readonly struct SmartInt
    {
        public readonly int Custom;

        public SmartInt() { }
        public SmartInt(int value) => Custom = value;

        public int Int => Custom;
    }
}

namespace Murder.Core.Physics
{
    /// <summary>The engine's collision layer bits; the game's CollisionLayers adds its own.</summary>
    public class CollisionLayersBase
    {
        public const int NONE = 0;
        public const int SOLID = 1 << 0;
    }
}

namespace Murder.Core.Ai
{
    public enum PathfindAlgorithmKind
    {
        None,
        Astar,
        HAAstar,
        Direct
    }
}

namespace Murder.Services
{
    [Flags]
    public enum AnimationOverloadProperties
    {
        None = 0,
        Default = None,
        Loop = 1,
        Once = 1 << 1,
        IgnoreFacing = 1 << 2,
        IgnoreProgress = 1 << 3,
        Interruptable = 1 << 4,
        Persistent = 1 << 5,
        Freeze = 1 << 6,
        OverridePrevious = 1 << 7,
        PauseUntilComplete = 1 << 8,
        HideComponents = 1 << 9,
        Destroy = 1 << 10,
        UseColliderAsAnchor = 1 << 11
    }
}

namespace Murder.Core.Cutscenes
{
    /// <summary>A named point of a cutscene, relative to the cutscene's entity.</summary>
    public readonly struct Anchor
    {
        public readonly System.Numerics.Vector2 Position;

        public Anchor(System.Numerics.Vector2 position) => Position = position;
    }
}
