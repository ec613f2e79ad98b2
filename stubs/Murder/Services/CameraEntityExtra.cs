// Stand-in for the engine (Murder): the camera seen as an entity and menu shadows, written from this
// game's calls.
using Bang;
using Bang.Components;
using Bang.Entities;
using Murder.Components;
using Murder.Core.Geometry;

namespace Murder.Components
{
    /// <summary>Marks the entity that stands for the world's camera.</summary>
    public readonly struct CameraComponent : IComponent { }
}

namespace Murder.Core.Graphics
{
    /// <summary>What the camera sees, in world coordinates.</summary>
    public readonly record struct CameraInfo(IntRectangle Bounds);

    [Flags]
    public enum OutlineFlags
    {
        None = 0,
        Top = 1,
        Right = 2,
        Bottom = 4,
        Left = 8,
        All = Top | Right | Bottom | Left
    }

    /// <summary>
    /// A shadow drawn <see cref="Offset"/> pixels away on the <see cref="Sides"/> in <see cref="Color"/>,
    /// <see cref="Spread"/> pixels wide. Where a style keeps only a shadow colour, it is that colour.
    /// </summary>
    public readonly record struct DrawShadowInfo(int Offset, Color Color, OutlineFlags Sides, int Spread)
    {
        public static implicit operator Color(DrawShadowInfo shadow) => shadow.Color;
    }
}

namespace Murder.Services
{
    public static class CameraEntityExtensions
    {
        public static Entity? TryGetUniqueEntityWith<T>(this World world) where T : IComponent => world.TryGetUniqueEntity<T>();

        /// <summary>The bounds of the running world's camera; an empty rectangle when no world runs.</summary>
        public static Murder.Core.Graphics.CameraInfo GetCameraInfo(this Entity camera) =>
            new(Game.Instance.ActiveScene?.World?.Camera.Bounds ?? new IntRectangle(0, 0, 0, 0));
    }
}
