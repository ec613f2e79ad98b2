// Stand-in for the engine's collision shapes (Murder.Core.Geometry), written from this game's calls.
using System.Collections.Immutable;
using System.Numerics;

namespace Murder.Core.Geometry;

public interface IShape
{
    /// <summary>The bounds of the shape, relative to its entity's position.</summary>
    IntRectangle GetBoundingBox();
    /// <summary>The shape as a polygon, relative to its entity's position.</summary>
    PolygonShape GetPolygon();
}

/// <summary>A closed polygon; its vertices go around it in order.</summary>
public readonly struct Polygon
{
    public readonly ImmutableArray<Vector2> Vertices;

    public Polygon(IEnumerable<Vector2> vertices) => Vertices = vertices.ToImmutableArray();

    public static Polygon FromRectangle(float x, float y, float width, float height) =>
        new([new(x, y), new(x + width, y), new(x + width, y + height), new(x, y + height)]);

    public IntRectangle GetBoundingBox()
    {
        if (Vertices.IsDefaultOrEmpty) return IntRectangle.Empty;
        float minX = Vertices.Min(v => v.X), minY = Vertices.Min(v => v.Y);
        float maxX = Vertices.Max(v => v.X), maxY = Vertices.Max(v => v.Y);
        int left = (int)MathF.Floor(minX), top = (int)MathF.Floor(minY);
        return new IntRectangle(left, top, (int)MathF.Ceiling(maxX) - left, (int)MathF.Ceiling(maxY) - top);
    }
}

public readonly struct PolygonShape : IShape
{
    public readonly Polygon Polygon;
    public PolygonShape(Polygon polygon) => Polygon = polygon;
    public IntRectangle GetBoundingBox() => Polygon.GetBoundingBox();
    public PolygonShape GetPolygon() => this;
}

/// <summary>A box of <see cref="Width"/> x <see cref="Height"/> placed by <see cref="Origin"/> (0..1 of its size) and <see cref="Offset"/>.</summary>
public readonly struct BoxShape : IShape
{
    public readonly Vector2 Origin;
    public readonly Point Offset;
    public readonly int Width;
    public readonly int Height;

    public BoxShape() : this(Vector2.Zero, Point.Zero, 16, 16) { }
    public BoxShape(Vector2 origin, Point offset, int width, int height) { Origin = origin; Offset = offset; Width = width; Height = height; }

    public IntRectangle Rectangle => new(Offset.X - (int)MathF.Round(Origin.X * Width), Offset.Y - (int)MathF.Round(Origin.Y * Height), Width, Height);
    public IntRectangle GetBoundingBox() => Rectangle;
    public PolygonShape GetPolygon() { IntRectangle r = Rectangle; return new(Polygon.FromRectangle(r.X, r.Y, r.Width, r.Height)); }
}

public readonly struct CircleShape : IShape
{
    public readonly float Radius;
    public readonly Point Offset;

    public CircleShape(float radius) : this(radius, Point.Zero) { }
    public CircleShape(float radius, Point offset) { Radius = radius; Offset = offset; }

    public IntRectangle GetBoundingBox() =>
        new(Offset.X - (int)MathF.Ceiling(Radius), Offset.Y - (int)MathF.Ceiling(Radius), (int)MathF.Ceiling(Radius * 2), (int)MathF.Ceiling(Radius * 2));

    /// <summary>The circle as a 12-sided polygon.</summary>
    public PolygonShape GetPolygon()
    {
        const int sides = 12;
        Vector2 center = Offset.ToVector2();
        float r = Radius;
        return new(new Polygon(Enumerable.Range(0, sides).Select(i => center + new Vector2(MathF.Cos(i * MathF.Tau / sides), MathF.Sin(i * MathF.Tau / sides)) * r)));
    }
}

/// <summary>A circle-like area tested by distance alone: cheap for interaction ranges.</summary>
public readonly struct LazyShape : IShape
{
    public readonly float Radius;
    public readonly Point Offset;

    public LazyShape(float radius, Point offset) { Radius = radius; Offset = offset; }

    public IntRectangle GetBoundingBox() => new CircleShape(Radius, Offset).GetBoundingBox();
    public PolygonShape GetPolygon() => new CircleShape(Radius, Offset).GetPolygon();
}

/// <summary>A line segment.</summary>
public readonly struct Line2
{
    public readonly Vector2 Start;
    public readonly Vector2 End;

    public Line2(Vector2 start, Vector2 end) { Start = start; End = end; }

    public float Length() => Vector2.Distance(Start, End);

    public Vector2 GetClosestPoint(Vector2 point)
    {
        Vector2 d = End - Start;
        float lengthSquared = d.LengthSquared();
        float t = lengthSquared == 0 ? 0 : Math.Clamp(Vector2.Dot(point - Start, d) / lengthSquared, 0, 1);
        return Start + d * t;
    }
}
