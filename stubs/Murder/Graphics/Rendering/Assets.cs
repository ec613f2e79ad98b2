// Stand-in for the engine's tileset, particle and slice data (Murder.Assets.Graphics, Murder.Core.Particles,
// Murder.Core.Graphics), written from this game's calls.
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Entities;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Utilities;

namespace Murder.Core.Particles
{
    /// <summary>A particle setting: a constant or a random value between two bounds.</summary>
    public readonly struct ParticleValueProperty
    {
        public readonly float Min;
        public readonly float Max;

        public ParticleValueProperty(float value) { Min = value; Max = value; }
        public ParticleValueProperty(float min, float max) { Min = min; Max = max; }

        public float GetValue(Random random) => Min == Max ? Min : Min + random.NextSingle() * (Max - Min);
    }
}

namespace Murder.Assets.Graphics
{
    /// <summary>A tileset: its image and the collision layer its tiles block.</summary>
    public class TilesetAsset : GameAsset
    {
        public Guid Image { get; init; }
        public Point Size { get; init; } = new(Grid.CellSize, Grid.CellSize);
        public int CollisionLayer { get; init; }
        public float Sort { get; init; }
        /// <summary>What the game keeps about its tiles (their floor), handed to the map initializer.</summary>
        public Murder.Core.ITileProperties? Properties { get; init; }
    }

    /// <summary>A particle emitter preset, placed in a world as an entity.</summary>
    public class ParticleSystemAsset : GameAsset
    {
        /// <summary>Adds an entity that plays these particles at <paramref name="position"/> and is destroyed once empty.</summary>
        public Entity CreateAt(World world, Vector2 position, bool destroyWhenEmpty = true) =>
            world.AddEntity(new PositionComponent(position), new ParticleSystemComponent(Guid, destroyWhenEmpty));
    }
}

namespace Murder.Core.Graphics
{
    /// <summary>A sprite cut in nine for boxes that stretch: the sprite and its fixed core rectangle.</summary>
    public readonly record struct NineSliceInfo(Rectangle Core, Guid Image)
    {
        public static NineSliceInfo Empty => new(Rectangle.Empty, Guid.Empty);
    }

    /// <summary>A sprite cut in three for bars that stretch along one axis.</summary>
    public readonly record struct ThreeSliceInfo(Rectangle Core, Guid Image)
    {
        public static ThreeSliceInfo Empty => new(Rectangle.Empty, Guid.Empty);
    }

    public readonly struct ThreeSlice
    {
        public readonly ThreeSliceInfo Info;
        public ThreeSlice(ThreeSliceInfo info) => Info = info;

        /// <summary>Headless: draws nothing.</summary>
        public void Draw(Batch2D batch, Rectangle target, Vector2 origin, Orientation orientation, float sort) { }
    }
}

namespace Murder.Core.Graphics
{
    /// <summary>A nine-slice sprite looked up once and drawn many times. Headless: drawing does nothing.</summary>
    public readonly struct CachedNineSlice
    {
        public readonly Guid Sprite;
        public CachedNineSlice(Guid sprite) => Sprite = sprite;

        public void Draw(Batch2D batch, Rectangle target, DrawInfo drawInfo) { }
        public void Draw(Batch2D batch, Rectangle target, DrawInfo drawInfo, AnimationInfo animationInfo) { }
    }

    /// <summary>How a UI button looks: its box sprite and its text.</summary>
    public record struct ButtonStyle
    {
        public Portrait Sprite { get; init; }
        public int Font { get; init; }
        /// <summary>0 is left-aligned, 0.5 centred, 1 right-aligned.</summary>
        public float TextAlignment { get; init; }
        /// <summary>Extra padding on the left (X) and right (Y) of the text.</summary>
        public Point ExtraPaddingX { get; init; }
        public int ExtraPaddingRight { get; init; }
        public Color TextColor { get; init; } = Color.White;
        public Color? TextOutlineColor { get; init; }
        public Color? TextShadowColor { get; init; }
        public Color? OutlineColor { get; init; }

        public ButtonStyle() { }
    }
}

namespace Murder.Services
{
    public static class GeometryServices
    {
        /// <summary>Whether the closed intervals a and b overlap.</summary>
        public static bool CheckOverlap((float Start, float End) a, (float Start, float End) b) =>
            a.Start <= b.End && b.Start <= a.End;

        /// <summary>Whether the cells from <paramref name="position"/> of <paramref name="size"/> lie inside one of <paramref name="areas"/> (grid units).</summary>
        public static bool IsValidPosition(IntRectangle[] areas, Vector2 position, Point size)
        {
            var box = new IntRectangle(position.Point(), size);
            foreach (IntRectangle area in areas)
            {
                if (area.Contains(box)) return true;
            }
            return false;
        }
    }
}
