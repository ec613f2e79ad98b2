// Stand-in for the engine's geometry types (Murder.Core.Geometry), written from this game's calls.
using System.Numerics;
using XnaPoint = Microsoft.Xna.Framework.Point;
using XnaRectangle = Microsoft.Xna.Framework.Rectangle;

namespace Murder.Core.Geometry;

public struct Point : IEquatable<Point>
{
    public int X;
    public int Y;

    public static Point Zero => new(0, 0);
    public static Point One => new(1, 1);

    public Point(int x, int y) { X = x; Y = y; }
    public Point(int v) { X = v; Y = v; }
    public Point(float x, float y) { X = (int)x; Y = (int)y; }
    public Point(XnaPoint p) { X = p.X; Y = p.Y; }

    public readonly Vector2 ToVector2() => new(X, Y);
    public readonly float Length() => MathF.Sqrt(X * X + Y * Y);
    public readonly int LengthSquared() => X * X + Y * Y;
    public readonly void Deconstruct(out int x, out int y) { x = X; y = Y; }

    public static Point operator +(Point a, Point b) => new(a.X + b.X, a.Y + b.Y);
    public static Point operator -(Point a, Point b) => new(a.X - b.X, a.Y - b.Y);
    public static Point operator -(Point a) => new(-a.X, -a.Y);
    public static Point operator *(Point a, int b) => new(a.X * b, a.Y * b);
    public static Point operator *(int b, Point a) => new(a.X * b, a.Y * b);
    public static Point operator *(Point a, Point b) => new(a.X * b.X, a.Y * b.Y);
    public static Vector2 operator *(Point a, float b) => new(a.X * b, a.Y * b);
    public static Vector2 operator *(float b, Point a) => new(a.X * b, a.Y * b);
    public static Point operator /(Point a, int b) => new(a.X / b, a.Y / b);
    public static Point operator /(Point a, Point b) => new(a.X / b.X, a.Y / b.Y);
    public static Vector2 operator *(Point a, Vector2 b) => new(a.X * b.X, a.Y * b.Y);
    public static Vector2 operator *(Vector2 b, Point a) => new(a.X * b.X, a.Y * b.Y);
    public static Point operator /(Point a, float b) => new(a.X / b, a.Y / b);
    public static Point operator +(Point a, int b) => new(a.X + b, a.Y + b);
    public static Point operator -(Point a, int b) => new(a.X - b, a.Y - b);
    public static Vector2 operator +(Point a, Vector2 b) => new(a.X + b.X, a.Y + b.Y);
    public static Vector2 operator +(Vector2 b, Point a) => new(a.X + b.X, a.Y + b.Y);
    public static Vector2 operator -(Point a, Vector2 b) => new(a.X - b.X, a.Y - b.Y);
    public static Vector2 operator -(Vector2 a, Point b) => new(a.X - b.X, a.Y - b.Y);
    public static bool operator ==(Point a, Point b) => a.X == b.X && a.Y == b.Y;
    public static bool operator !=(Point a, Point b) => !(a == b);

    public static implicit operator Vector2(Point p) => new(p.X, p.Y);
    public static implicit operator XnaPoint(Point p) => new(p.X, p.Y);
    public static implicit operator Point(XnaPoint p) => new(p.X, p.Y);
    public static implicit operator Microsoft.Xna.Framework.Vector2(Point p) => new(p.X, p.Y);

    public readonly bool Equals(Point other) => this == other;
    public override readonly bool Equals(object? obj) => obj is Point p && this == p;
    public override readonly int GetHashCode() => HashCode.Combine(X, Y);
    public override readonly string ToString() => $"({X}, {Y})";
}

public struct Rectangle : IEquatable<Rectangle>
{
    public float X;
    public float Y;
    public float Width;
    public float Height;

    public static Rectangle Empty => new(0, 0, 0, 0);
    public static Rectangle One => new(0, 0, 1, 1);

    public Rectangle(float x, float y, float width, float height) { X = x; Y = y; Width = width; Height = height; }
    public Rectangle(Vector2 position, Vector2 size) : this(position.X, position.Y, size.X, size.Y) { }
    public Rectangle(Point position, Point size) : this(position.X, position.Y, size.X, size.Y) { }

    public readonly float Left => X;
    public readonly float Right => X + Width;
    public readonly float Top => Y;
    public readonly float Bottom => Y + Height;
    public Vector2 TopLeft
    {
        readonly get => new(X, Y);
        set { X = value.X; Y = value.Y; }
    }
    public readonly Vector2 TopRight => new(Right, Y);
    public readonly Vector2 TopCenter => new(X + Width / 2f, Y);
    public readonly Vector2 BottomLeft => new(X, Bottom);
    public readonly Vector2 BottomRight => new(Right, Bottom);
    public readonly Vector2 BottomCenter => new(X + Width / 2f, Bottom);
    public readonly Vector2 CenterLeft => new(X, Y + Height / 2f);
    public readonly Vector2 CenterRight => new(Right, Y + Height / 2f);
    public readonly Vector2 Center => new(X + Width / 2f, Y + Height / 2f);
    public readonly Point CenterPoint => new((int)MathF.Round(X + Width / 2f), (int)MathF.Round(Y + Height / 2f));
    public Vector2 Size
    {
        readonly get => new(Width, Height);
        set { Width = value.X; Height = value.Y; }
    }
    public readonly bool IsEmpty => Width == 0 && Height == 0;

    public static Rectangle CenterRectangle(Vector2 center, float width, float height) =>
        new(center.X - width / 2f, center.Y - height / 2f, width, height);
    public static Rectangle CenterRectangle(Vector2 center, Vector2 size) => CenterRectangle(center, size.X, size.Y);
    public static Rectangle CenterRectangle(float x, float y, float width, float height) => CenterRectangle(new Vector2(x, y), width, height);

    public readonly bool Contains(Vector2 p) => p.X >= X && p.X < Right && p.Y >= Y && p.Y < Bottom;
    public readonly bool Contains(Point p) => Contains(p.ToVector2());
    public readonly bool Contains(float x, float y) => Contains(new Vector2(x, y));
    public readonly bool Contains(Rectangle r) => r.X >= X && r.Right <= Right && r.Y >= Y && r.Bottom <= Bottom;
    public readonly bool Touches(Rectangle r) => r.X < Right && X < r.Right && r.Y < Bottom && Y < r.Bottom;
    public readonly Rectangle Expand(float value) => new(X - value, Y - value, Width + value * 2, Height + value * 2);
    public readonly Rectangle Expand(float x, float y) => new(X - x, Y - y, Width + x * 2, Height + y * 2);
    public readonly Rectangle AddPosition(Vector2 p) => new(X + p.X, Y + p.Y, Width, Height);
    public readonly Rectangle AddPosition(float x, float y) => new(X + x, Y + y, Width, Height);
    public readonly Rectangle SetPosition(Vector2 p) => new(p.X, p.Y, Width, Height);
    public readonly Rectangle AtPosition(Vector2 p) => SetPosition(p);
    public readonly Rectangle AtZero() => SetPosition(Vector2.Zero);
    /// <summary>The point inside the rectangle nearest to <paramref name="p"/>.</summary>
    public readonly Vector2 Clamp(Vector2 p) => new(Math.Clamp(p.X, X, MathF.Max(X, Right)), Math.Clamp(p.Y, Y, MathF.Max(Y, Bottom)));
    /// <summary>Grows each side by its amount (negative shrinks it).</summary>
    public readonly Rectangle AddPadding(float left = 0, float top = 0, float right = 0, float bottom = 0) =>
        new(X - left, Y - top, Width + left + right, Height + top + bottom);
    /// <summary>Cuts <paramref name="amount"/> off the top.</summary>
    public readonly Rectangle TrimTop(float amount) => new(X, Y + amount, Width, Height - amount);
    /// <summary>Whether the two rectangles overlap.</summary>
    public readonly bool TouchesInside(Rectangle r) => Touches(r);
    public readonly IntRectangle ToIntRectangle() => (IntRectangle)this;

    public static Rectangle operator +(Rectangle r, Vector2 p) => r.AddPosition(p);
    public static Rectangle operator -(Rectangle r, Vector2 p) => r.AddPosition(-p);
    public static Rectangle operator +(Rectangle r, Point p) => r.AddPosition(p);
    public static Rectangle operator -(Rectangle r, Point p) => r.AddPosition(-p.ToVector2());
    public static Rectangle operator *(Rectangle r, float s) => new(r.X * s, r.Y * s, r.Width * s, r.Height * s);
    public static bool operator ==(Rectangle a, Rectangle b) => a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height;
    public static bool operator !=(Rectangle a, Rectangle b) => !(a == b);

    public static implicit operator Rectangle(IntRectangle r) => new(r.X, r.Y, r.Width, r.Height);
    public static implicit operator Rectangle(XnaRectangle r) => new(r.X, r.Y, r.Width, r.Height);
    public static implicit operator XnaRectangle(Rectangle r) => new((int)r.X, (int)r.Y, (int)r.Width, (int)r.Height);

    public readonly bool Equals(Rectangle other) => this == other;
    public override readonly bool Equals(object? obj) => obj is Rectangle r && this == r;
    public override readonly int GetHashCode() => HashCode.Combine(X, Y, Width, Height);
    public override readonly string ToString() => $"({X}, {Y}, {Width}, {Height})";
}

public struct IntRectangle : IEquatable<IntRectangle>
{
    public int X;
    public int Y;
    public int Width;
    public int Height;

    public static IntRectangle Empty => new(0, 0, 0, 0);
    public static IntRectangle One => new(0, 0, 1, 1);

    public IntRectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
    public IntRectangle(float x, float y, float width, float height)
        : this((int)MathF.Round(x), (int)MathF.Round(y), (int)MathF.Round(width), (int)MathF.Round(height)) { }
    public IntRectangle(Point position, Point size) : this(position.X, position.Y, size.X, size.Y) { }
    public IntRectangle(Point position, int width, int height) : this(position.X, position.Y, width, height) { }
    public IntRectangle(Vector2 position, Vector2 size) : this(position.X, position.Y, size.X, size.Y) { }

    public readonly int Left => X;
    public readonly int Right => X + Width;
    public readonly int Top => Y;
    public readonly int Bottom => Y + Height;
    public Point TopLeft
    {
        readonly get => new(X, Y);
        set { X = value.X; Y = value.Y; }
    }
    public readonly Point TopRight => new(Right, Y);
    public readonly Vector2 TopCenter => new(X + Width / 2f, Y);
    public readonly Point BottomLeft => new(X, Bottom);
    public readonly Point BottomRight => new(Right, Bottom);
    public readonly Vector2 BottomCenter => new(X + Width / 2f, Bottom);
    public readonly Vector2 CenterLeft => new(X, Y + Height / 2f);
    public readonly Vector2 CenterRight => new(Right, Y + Height / 2f);
    public readonly Vector2 Center => new(X + Width / 2f, Y + Height / 2f);
    public readonly Point CenterPoint => new(X + Width / 2, Y + Height / 2);
    public Point Size
    {
        readonly get => new(Width, Height);
        set { Width = value.X; Height = value.Y; }
    }
    public readonly bool IsEmpty => Width == 0 && Height == 0;

    public static IntRectangle CenterRectangle(Vector2 center, float width, float height) =>
        new(center.X - width / 2f, center.Y - height / 2f, width, height);
    public static IntRectangle CenterRectangle(Vector2 center, Vector2 size) => CenterRectangle(center, size.X, size.Y);
    public static IntRectangle CenterRectangle(Point center, Point size) => CenterRectangle(center.ToVector2(), size.X, size.Y);

    public readonly bool Contains(Point p) => p.X >= X && p.X < Right && p.Y >= Y && p.Y < Bottom;
    public readonly bool Contains(Vector2 p) => p.X >= X && p.X < Right && p.Y >= Y && p.Y < Bottom;
    public readonly bool Contains(int x, int y) => Contains(new Point(x, y));
    public readonly bool Contains(IntRectangle r) => r.X >= X && r.Right <= Right && r.Y >= Y && r.Bottom <= Bottom;
    public readonly bool Touches(IntRectangle r) => r.X < Right && X < r.Right && r.Y < Bottom && Y < r.Bottom;
    public readonly bool Touches(Rectangle r) => ((Rectangle)this).Touches(r);
    public readonly IntRectangle Expand(int value) => new(X - value, Y - value, Width + value * 2, Height + value * 2);
    public readonly IntRectangle Expand(float value) => Expand((int)MathF.Round(value));
    public readonly IntRectangle Expand(int x, int y) => new(X - x, Y - y, Width + x * 2, Height + y * 2);
    public readonly IntRectangle AddPosition(Point p) => new(X + p.X, Y + p.Y, Width, Height);
    public readonly IntRectangle AddPosition(int x, int y) => new(X + x, Y + y, Width, Height);
    public readonly IntRectangle SetPosition(Point p) => new(p.X, p.Y, Width, Height);
    public readonly IntRectangle AtZero() => SetPosition(Point.Zero);
    public readonly Vector2 Clamp(Vector2 p) => ((Rectangle)this).Clamp(p);
    public readonly Rectangle AddPosition(Vector2 p) => new(X + p.X, Y + p.Y, Width, Height);
    public readonly bool TouchesInside(IntRectangle r) => Touches(r);

    /// <summary>The rectangle shrunk by <paramref name="at"/> of its size on each side.</summary>
    public readonly IntRectangle GetCarveBoundingBox(float at) =>
        new(X + Width * at, Y + Height * at, Width * (1 - 2 * at), Height * (1 - 2 * at));

    public static IntRectangle operator +(IntRectangle r, Point p) => r.AddPosition(p);
    public static IntRectangle operator -(IntRectangle r, Point p) => r.AddPosition(-p);
    public static Rectangle operator +(IntRectangle r, Vector2 p) => new(r.X + p.X, r.Y + p.Y, r.Width, r.Height);
    public static Rectangle operator -(IntRectangle r, Vector2 p) => new(r.X - p.X, r.Y - p.Y, r.Width, r.Height);
    public static IntRectangle operator +(IntRectangle a, IntRectangle b) => new(a.X + b.X, a.Y + b.Y, a.Width + b.Width, a.Height + b.Height);
    public static IntRectangle operator *(IntRectangle r, int s) => new(r.X * s, r.Y * s, r.Width * s, r.Height * s);
    public static bool operator ==(IntRectangle a, IntRectangle b) => a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height;
    public static bool operator !=(IntRectangle a, IntRectangle b) => !(a == b);

    public static implicit operator IntRectangle(XnaRectangle r) => new(r.X, r.Y, r.Width, r.Height);
    public static implicit operator XnaRectangle(IntRectangle r) => new(r.X, r.Y, r.Width, r.Height);
    public static implicit operator IntRectangle(Rectangle r) => new(r.X, r.Y, r.Width, r.Height);

    public readonly bool Equals(IntRectangle other) => this == other;
    public override readonly bool Equals(object? obj) => obj is IntRectangle r && this == r;
    public override readonly int GetHashCode() => HashCode.Combine(X, Y, Width, Height);
    public override readonly string ToString() => $"({X}, {Y}, {Width}, {Height})";
}
