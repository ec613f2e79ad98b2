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
        Direct,
        Noclip
    }
}

namespace Murder.Services
{
    [Flags]
    public enum AnimationOverloadProperties : long
    {
        None = 0,
        Default = None,
        Loop = 1L << 0,
        Once = 1L << 1,
        IgnoreFacing = 1L << 2,
        IgnoreProgress = 1L << 3,
        Interruptable = 1L << 4,
        Persistent = 1L << 5,
        Freeze = 1L << 6,
        OverridePrevious = 1L << 7,
        PauseUntilComplete = 1L << 8,
        HideComponents = 1L << 9,
        Destroy = 1L << 10,
        UseColliderAsAnchor = 1L << 11,
        CantBeInterrupted = 1L << 12,
        Character = 1L << 13,
        CharacterOnly = 1L << 14,
        Clean = 1L << 15,
        Disable = 1L << 16,
        DoesntHaveAutomaticEnd = 1L << 17,
        DrawArms = 1L << 18,
        FLIP_HORIZONTAL = 1L << 19,
        FLIP_VERTICALLY = 1L << 20,
        Flip = 1L << 21,
        FlipH = 1L << 22,
        FlipX = 1L << 23,
        FlipY = 1L << 24,
        Flipped = 1L << 25,
        FlippedHorizontally = 1L << 26,
        Fourway = 1L << 27,
        FrameInFPS = 1L << 28,
        Horizontal = 1L << 29,
        InvertHorizontal = 1L << 30,
        KeepSpeed = 1L << 31,
        KeepTime = 1L << 32,
        MarkDoneOnFinishLoop = 1L << 33,
        OriginEnd = 1L << 34,
        Padding = 1L << 35,
        PlayCallbackAfter = 1L << 36,
        PreventSpinningOverload = 1L << 37,
        RESUME_TRANSITION = 1L << 38,
        StickyMovement = 1L << 39,
        SyncAnimations = 1L << 40,
        ToggleRunner = 1L << 41,
        UseCaseInsensitiveAnimation = 1L << 42,
        Vertical = 1L << 43,
        Pausable = 1L << 44,
        ForceAnimation = 1L << 45,
        OverrideCurrent = 1L << 46,
        OverrideNext = 1L << 47,
        Play = 1L << 48,
        DefaultOnComplete = 1L << 49,
        PlayOnce = 1L << 50,
        OverrideFacingDirection = 1L << 51,
        StopMovementIndefinitely = 1L << 52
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
