// Stand-in for the engine's value range, shape and target enums (Murder.Core.FloatRange, Murder.Core.Graphics shape styles, Murder.Utilities.TargetEntity),
// written from this game's calls.
using System.Numerics;

namespace Murder.Core
{
    /// <summary>A range of floats, both ends included.</summary>
    public readonly record struct FloatRange(float Start, float End)
    {
        public bool Contains(float value) => value >= Start && value <= End;
        public float GetRandom() => GetRandom(Random.Shared);
        public float GetRandom(Random random) => Start + random.NextSingle() * (End - Start);
    }
}

namespace Murder.Core.Graphics
{
    /// <summary>How a shape's points are read: as loose points, an open polyline, a closed one, a circle or a line.</summary>
    public enum ShapeStyle { Points, OpenLines, ClosedShape, Box, Circle, Line }

    /// <summary>The point of a shape closest to a listener, how far it is and that distance eased to [0, 1].</summary>
    public readonly record struct ShapePosition(Vector2 Position, float Distance, float EasedDistance, int OrientationEnd);
}

namespace Murder.Core
{
    /// <summary>How the game's pixels are scaled up to the window.</summary>
    public enum ScalingKind { Letterbox, IntegerLarge, Snap, Integer1x, Integer2x, Integer3x }
}

namespace Murder.Utilities
{
    /// <summary>Which entity an interaction or machine acts on, relative to its own.</summary>
    public enum TargetEntity { Self, Parent, FirstChild, Sibling, Target, Interactor, Interacted, Player, CreateNewEntity }
}
