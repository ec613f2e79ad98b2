// Stand-in for the engine's pixel fonts and text layout (Murder.Core.Graphics, MurderFontServices), written from this game's calls.
// Text is laid out for real (measured and wrapped); nothing reaches a screen, but the text a frame draws is kept for
// the game loop to print.
using System.Collections.Immutable;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using Murder.Core.Geometry;
using Murder.Core.Graphics;

namespace Murder.Core.Graphics
{
    [Flags]
    public enum RuntimeLetterPropertiesFlag { None = 0, Bold = 1, Italic = 1 << 1, Wave = 1 << 2, Shake = 1 << 3, Glitch = 1 << 4, WaitForSpeaker = 1 << 5 }

    /// <summary>Set on the letter where a text tag starts: a speed change, a pause, a style.</summary>
    public readonly record struct RuntimeLetterProperties
    {
        public RuntimeLetterPropertiesFlag Properties { get; init; }
        public float Speed { get; init; }
        public float Pause { get; init; }
        public int SmallPause { get; init; }
        public Color? Color { get; init; }
        public float Glitch { get; init; }
    }

    public readonly record struct TextSettings
    {
        public bool HiRes { get; init; }
        public int MaxWidth { get; init; }
        public Vector2 Scale { get; init; }
        public TextSettings() { Scale = Vector2.One; }
    }

    /// <summary>A text with its tags taken out: the plain text and the properties found at each letter.</summary>
    public readonly record struct RuntimeTextData
    {
        public int Font { get; init; }
        public string Text { get; init; }
        public bool HiRes { get; init; }
        public int MaxWidth { get; init; }
        public ImmutableDictionary<int, RuntimeLetterProperties> Letters { get; init; }

        public int Length => Text.Length;

        public RuntimeTextData() { Text = string.Empty; Letters = ImmutableDictionary<int, RuntimeLetterProperties>.Empty; }

        public RuntimeLetterProperties? TryGetLetterProperty(int index) =>
            Letters.TryGetValue(index, out RuntimeLetterProperties p) ? p : null;
    }

    public static class TextDataServices
    {
        private static readonly Dictionary<(int, string, TextSettings), RuntimeTextData> _cache = new();
        private static readonly Regex _tag = new(@"<(/?)([a-z_]+)(?:=([^>/]*))?(/?)>", RegexOptions.Compiled);

        public static RuntimeTextData GetOrCreateText(int font, string text, TextSettings settings = default)
        {
            if (_cache.TryGetValue((font, text, settings), out RuntimeTextData data)) return data;

            var builder = new StringBuilder();
            var letters = ImmutableDictionary.CreateBuilder<int, RuntimeLetterProperties>();
            int last = 0;
            foreach (Match m in _tag.Matches(text))
            {
                builder.Append(text, last, m.Index - last);
                last = m.Index + m.Length;
                if (m.Groups[1].Value == "/") continue;

                string arg = m.Groups[3].Value;
                float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float value);
                int at = builder.Length;
                RuntimeLetterProperties p = letters.TryGetValue(at, out var existing) ? existing : new();
                switch (m.Groups[2].Value)
                {
                    case "br": builder.Append('\n'); continue;
                    case "speed": p = p with { Speed = value }; break;
                    case "pause": p = p with { Pause = value == 0 ? 1 : value }; break;
                    case "b": p = p with { Properties = p.Properties | RuntimeLetterPropertiesFlag.Bold }; break;
                    case "i": p = p with { Properties = p.Properties | RuntimeLetterPropertiesFlag.Italic }; break;
                    case "wave": p = p with { Properties = p.Properties | RuntimeLetterPropertiesFlag.Wave }; break;
                    case "shake": p = p with { Properties = p.Properties | RuntimeLetterPropertiesFlag.Shake }; break;
                    case "glitch": p = p with { Properties = p.Properties | RuntimeLetterPropertiesFlag.Glitch, Glitch = value }; break;
                    case "wait": p = p with { Properties = p.Properties | RuntimeLetterPropertiesFlag.WaitForSpeaker }; break;
                    case "c": if (TryHex(arg) is Color c) p = p with { Color = c }; break;
                    default: builder.Append(m.Value); continue; // not a text tag: keep it as written
                }
                letters[at] = p;
            }
            builder.Append(text, last, text.Length - last);

            static Color? TryHex(string hex)
            {
                string h = hex.TrimStart('#');
                return (h.Length is 6 or 8) && h.All(Uri.IsHexDigit) ? Color.FromHex(h) : null;
            }

            data = new RuntimeTextData { Font = font, Text = builder.ToString(), HiRes = settings.HiRes, MaxWidth = settings.MaxWidth, Letters = letters.ToImmutable() };
            _cache[(font, text, settings)] = data;
            return data;
        }
    }

    public readonly record struct PixelFontCharacter(int Character, int Width, int XAdvance);

    /// <summary>A bitmap font: its line height and how far each character advances. Measures and wraps text.</summary>
    public class PixelFont
    {
        public int Index { get; init; }
        public int LineHeight { get; init; }
        /// <summary>Advance used for characters the font lacks.</summary>
        public int DefaultAdvance { get; init; }
        public ImmutableDictionary<int, PixelFontCharacter> Characters { get; init; } = ImmutableDictionary<int, PixelFontCharacter>.Empty;

        private int Advance(char c) => Characters.TryGetValue(c, out PixelFontCharacter ch) ? ch.XAdvance : DefaultAdvance;

        public int GetLineWidth(string text) => text.Sum(Advance);

        /// <summary>Breaks <paramref name="text"/> into lines no wider than <paramref name="maxWidth"/> (when above zero), at spaces.</summary>
        public List<string> WrapLines(string text, int maxWidth)
        {
            var lines = new List<string>();
            foreach (string paragraph in text.Split('\n'))
            {
                if (maxWidth <= 0) { lines.Add(paragraph); continue; }
                string current = string.Empty;
                foreach (string word in paragraph.Split(' '))
                {
                    string candidate = current.Length == 0 ? word : current + " " + word;
                    if (current.Length > 0 && GetLineWidth(candidate) > maxWidth) { lines.Add(current); current = word; }
                    else current = candidate;
                }
                lines.Add(current);
            }
            return lines;
        }

        public Point Measure(string text, int maxWidth = -1, float scale = 1)
        {
            string plain = TextDataServices.GetOrCreateText(Index, text, new TextSettings()).Text;
            return Size(WrapLines(plain, maxWidth), scale);
        }

        private Point Size(List<string> lines, float scale)
        {
            int width = lines.Count == 0 ? 0 : lines.Max(GetLineWidth);
            return new Point(MathF.Round(width * scale), MathF.Round(lines.Count * LineHeight * scale));
        }

        /// <summary>
        /// Headless: hands the text to the frame's <see cref="ScreenText"/> (its lines, placed by <paramref name="origin"/>,
        /// a fraction of its size) and returns the size it takes. Nothing reaches a screen.
        /// </summary>
        public Point Draw(Batch2D batch, string text, Vector2 position, Vector2 origin, Vector2 scale, float sort, Color color,
            Color? outline, Color? shadow, int maxWidth = -1, int visibleCharacters = -1, bool debugBox = false) =>
            Draw(TextDataServices.GetOrCreateText(Index, text, new TextSettings()).Text, maxWidth, position, origin, scale, color, visibleCharacters);

        public Point Draw(Batch2D batch, RuntimeTextData data, Vector2 position, Vector2 origin, Vector2 scale, float sort, Color color,
            Color? outline, Color? shadow, int visibleCharacters = -1, bool debugBox = false) =>
            Draw(data.Text, data.MaxWidth, position, origin, scale, color, visibleCharacters);

        private Point Draw(string plain, int maxWidth, Vector2 position, Vector2 origin, Vector2 scale, Color color, int visibleCharacters)
        {
            List<string> lines = WrapLines(plain, maxWidth);
            Point size = Size(lines, scale.X);
            // Text still being typed out, and text that can't be seen, is not on screen as text.
            if (color.A > 0 && (visibleCharacters < 0 || visibleCharacters >= plain.Length))
            {
                Vector2 topLeft = position - origin * size.ToVector2();
                for (int i = 0; i < lines.Count; i++)
                    ScreenText.Add(lines[i], topLeft + new Vector2(0, i * LineHeight * scale.X));
            }
            return size;
        }
    }

    /// <summary>The text drawn since the frame began, line by line with where each line starts.</summary>
    internal static class ScreenText
    {
        private static readonly List<(string Line, Vector2 Position)> _lines = new();

        public static void Clear() => _lines.Clear();

        public static void Add(string line, Vector2 position)
        {
            if (!string.IsNullOrWhiteSpace(line)) _lines.Add((line.Trim(), position));
        }

        /// <summary>The lines drawn, top to bottom, then left to right; a line drawn twice at one place counts once.</summary>
        public static string[] Lines() =>
            [.. _lines.Select(l => (l.Line, X: MathF.Round(l.Position.X), Y: MathF.Round(l.Position.Y))).Distinct()
                .OrderBy(l => l.Y).ThenBy(l => l.X).Select(l => l.Line)];
    }
}

namespace Murder.Services
{
    public static class MurderFontServices
    {
        private static PixelFont Font(int font) => Game.Data.GetFont(font);

        public static int GetLineHeight(int font) => Font(font).LineHeight;

        /// <summary>Height of <paramref name="text"/> once wrapped at <paramref name="maxWidth"/>.</summary>
        public static int GetLineHeight(int font, string text, int maxWidth = -1) => Font(font).Measure(text, maxWidth).Y;

        public static int GetLineHeight(RuntimeTextData data) => Font(data.Font).Measure(data.Text, data.MaxWidth).Y;

        public static int GetLineWidth(int font, string? text) => text is null ? 0 : Font(font).GetLineWidth(text);

        public static Point MeasureText(int font, string text, bool cultureInvariant = false) => Game.Data.GetFont(font, cultureInvariant).Measure(text);

        /// <summary>Whether <paramref name="c"/> can be typed: a letter, digit, punctuation or space.</summary>
        public static bool IsValidCharacter(char c) => !char.IsControl(c);
    }
}
