// Stand-in for the engine's grid, text, noise and asset helpers (Murder.Core, Murder.Utilities), written from this game's calls.
using System.Globalization;
using System.Numerics;
using System.Text;
using Murder.Assets.Graphics;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;

namespace Murder.Core
{
    public enum Orientation { Horizontal, Vertical, Down, Right, DownRight, Front, Side }

    /// <summary>The world grid: square cells of <see cref="CellSize"/> pixels.</summary>
    public static class Grid
    {
        public const int CellSize = 16;
        public const int HalfCellSize = CellSize / 2;
        public static Point HalfCellDimensions => new(HalfCellSize, HalfCellSize);
    }

    /// <summary>Bit tests on collision layers and grid cells.</summary>
    public static class FlagsHelper
    {
        /// <summary>Whether every bit of <paramref name="flag"/> is set in <paramref name="value"/>.</summary>
        public static bool HasFlag(this int value, int flag) => (value & flag) == flag;
    }
}

namespace Murder.Utilities
{
    public static class EnumHelper
    {
        /// <summary>Every value of <typeparamref name="T"/>.</summary>
        public static T[] GetAllValues<T>() where T : struct, Enum => Enum.GetValues<T>();
    }

    public static class GridHelper
    {
        /// <summary>The cell that holds the world position.</summary>
        public static Point ToGrid(this Vector2 position) =>
            new((int)MathF.Floor(position.X / Grid.CellSize), (int)MathF.Floor(position.Y / Grid.CellSize));
        public static Point ToCellPoint(this Vector2 position) => position.ToGrid();

        /// <summary>The cells a world-space rectangle covers.</summary>
        public static IntRectangle ToGrid(this IntRectangle r)
        {
            Point topLeft = new Vector2(r.X, r.Y).ToGrid();
            Point bottomRight = new Vector2(r.Right - 1, r.Bottom - 1).ToGrid();
            return new IntRectangle(topLeft.X, topLeft.Y, bottomRight.X - topLeft.X + 1, bottomRight.Y - topLeft.Y + 1);
        }

        public static Vector2 FromCellToVector2(this Point cell) => new(cell.X * Grid.CellSize, cell.Y * Grid.CellSize);
        public static Vector2 FromCellToVector2CenterPosition(this Point cell) => cell.FromCellToVector2() + Grid.HalfCellDimensions.ToVector2();

        /// <summary>Snaps to the grid whose cells start at <paramref name="origin"/>.</summary>
        public static Vector2 SnapToRelativeGrid(this Vector2 position, Vector2 origin) =>
            (position - origin).ToGrid().FromCellToVector2() + origin;
    }

    public static class MurderAssetHelpers
    {
        /// <summary>The sprite asset and animation a portrait names, when the asset is loaded.</summary>
        public static (SpriteAsset, string)? GetSpriteAssetForPortrait(this Portrait portrait) =>
            Game.Data.TryGetAsset<SpriteAsset>(portrait.Sprite) is SpriteAsset asset ? (asset, portrait.AnimationId) : null;

        /// <summary>The portrait's frame size; zero when its sprite is not loaded.</summary>
        public static Point GetSize(this Portrait portrait) =>
            Game.Data.TryGetAsset<SpriteAsset>(portrait.Sprite)?.Size ?? Point.Zero;
    }

    public static class NoiseHelper
    {
        private static float Hash(int x, int y, int seed)
        {
            uint h = (uint)(x * 374761393 + y * 668265263 + seed * 1442695041);
            h = (h ^ (h >> 13)) * 1274126177;
            return (h ^ (h >> 16)) / (float)uint.MaxValue;
        }

        /// <summary>Smooth value noise in [0, 1] at (x, y).</summary>
        public static float Value2D(float x, float y, int seed)
        {
            int x0 = (int)MathF.Floor(x), y0 = (int)MathF.Floor(y);
            float tx = Ease.SmoothInSmoothOut(x - x0), ty = Ease.SmoothInSmoothOut(y - y0);
            float a = Calculator.Lerp(Hash(x0, y0, seed), Hash(x0 + 1, y0, seed), tx);
            float b = Calculator.Lerp(Hash(x0, y0 + 1, seed), Hash(x0 + 1, y0 + 1, seed), tx);
            return Calculator.Lerp(a, b, ty);
        }
    }

    public static class ColorHelper
    {
        /// <summary>Reads a "#rrggbb[aa]" colour as (r, g, b, a) in [0, 1].</summary>
        public static Vector4 ToVector4Color(string hex) => Color.FromHex(hex).ToVector4();
    }

    public static class StringHelper
    {
        [Flags]
        public enum StringHelperCapitalizeFlags { None = 0, FirstLetter = 1, FirstWord = 1 << 1, AllSentences = 1 << 2 }

        /// <summary>string.Format that leaves the text as it is when the arguments don't fit it.</summary>
        public static string FormatSafe(this string format, params object?[] args)
        {
            try { return string.Format(CultureInfo.InvariantCulture, format, args); }
            catch (FormatException) { return format; }
        }

        /// <summary>Trims the text and folds runs of whitespace into single spaces.</summary>
        public static string Cleanup(string text) =>
            string.Join(' ', text.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries));

        public static string CapitalizeFirstLetter(this string text, StringHelperCapitalizeFlags flags = StringHelperCapitalizeFlags.FirstLetter)
        {
            if (string.IsNullOrEmpty(text)) return text;
            var b = new StringBuilder(text);
            bool capitalizeNext = true;
            for (int i = 0; i < b.Length; i++)
            {
                char c = b[i];
                if (char.IsLetter(c) && capitalizeNext)
                {
                    b[i] = char.ToUpperInvariant(c);
                    capitalizeNext = false;
                    if (!flags.HasFlag(StringHelperCapitalizeFlags.AllSentences)) break;
                }
                else if (c is '.' or '!' or '?') capitalizeNext = true;
            }
            return b.ToString();
        }
    }
}
