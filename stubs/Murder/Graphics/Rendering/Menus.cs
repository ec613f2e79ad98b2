// Stand-in for the engine's menu drawing (Murder.Services.DrawMenuStyle, Murder.Services.Info.DrawMenuInfo,
// RenderServices.DrawVerticalMenu), written from this game's calls. Lays the options out; draws nothing.
using System.Numerics;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Services.Info;

namespace Murder.Services
{
    public record struct DrawMenuStyle
    {
        public int Font { get; init; }
        public Color Color { get; init; } = Color.White;
        public Color SelectedColor { get; init; } = Color.White;
        public Color Shadow { get; init; } = Color.Black;
        /// <summary>Where the options sit relative to the position (0.5, 0 centres them below it).</summary>
        public Vector2 Origin { get; init; } = new(0.5f, 0);
        public int ExtraVerticalSpace { get; init; } = 2;
        /// <summary>Seconds the selector takes to ease to a new option.</summary>
        public float SelectorMoveTime { get; init; } = 0.1f;
        public bool DontSelectWhenLosingFocus { get; init; }
        public bool DontSetStateWhenLosingFocus { get; init; }

        public DrawMenuStyle() { }
    }

}

namespace Murder.Services.Info
{
    /// <summary>Where a drawn menu put its selector and where it ended.</summary>
    public readonly record struct DrawMenuInfo
    {
        public Vector2 SelectorPosition { get; init; }
        public Vector2 SelectorEasedPosition { get; init; }
        public Vector2 PreviousSelectorPosition { get; init; }
        public Point FinalPosition { get; init; }
        public int MaximumSelectionWidth { get; init; }
        public Vector2 Origin { get; init; }
        public int LineHeight { get; init; }

        public Vector2 GetOptionPosition(int index) => Origin + new Vector2(0, index * LineHeight);
    }
}
