// Stand-in for the engine's draw parameters (Murder.Core.Graphics), written from this game's calls.
using System.Numerics;
using Murder.Core.Geometry;

namespace Murder.Core.Graphics;

public enum ImageFlip { None, Horizontal, Vertical, Both }

public enum OutlineStyle { Full, External, NineSlice, None }

public enum BlendStyle { Normal, Wash, Color, Multiply }


/// <summary>How one sprite, text or shape is drawn: sort depth, colour, origin, scale...</summary>
public readonly record struct DrawInfo
{
    public static DrawInfo Default => new();

    public float Sort { get; init; } = 0.5f;
    public Color Color { get; init; } = Color.White;
    public Vector2 Origin { get; init; } = Vector2.Zero;
    public Vector2 Offset { get; init; } = Vector2.Zero;
    public Vector2 Scale { get; init; } = Vector2.One;
    public float Rotation { get; init; }
    public ImageFlip ImageFlip { get; init; }
    public Color? Outline { get; init; }
    public OutlineStyle OutlineStyle { get; init; }
    public Color? Shadow { get; init; }
    public BlendStyle BlendMode { get; init; }
    public Rectangle Clip { get; init; }
    public bool Debug { get; init; }
    public bool CultureInvariant { get; init; }

    public DrawInfo() { }
    public DrawInfo(float depth) { Sort = depth; }
    public DrawInfo(Color color, float depth) { Color = color; Sort = depth; }

    public DrawInfo WithColor(Color color) => this with { Color = color };
    public DrawInfo WithSort(float sort) => this with { Sort = sort };
}

/// <summary>Which animation of a sprite plays, and from when.</summary>
public readonly record struct AnimationInfo
{
    public static AnimationInfo Default => new();

    public string Name { get; init; } = string.Empty;
    /// <summary>When the animation started (game time).</summary>
    public float Start { get; init; }
    /// <summary>Overrides the animation's duration when above zero.</summary>
    public float Duration { get; init; } = -1;
    public bool Loop { get; init; } = true;
    public bool UseScaledTime { get; init; }

    public AnimationInfo() { }
    public AnimationInfo(string name) { Name = name; }
    public AnimationInfo(string name, float startTime) { Name = name; Start = startTime; }
}

/// <summary>What a sprite draw resolved to: the animation and the frame drawn.</summary>
public readonly record struct FrameInfo
{
    /// <summary>Nothing was drawn: the sprite is not loaded.</summary>
    public static FrameInfo None => new(0, 0, true, string.Empty);

    public int Frame { get; init; }
    public int InternalFrame { get; init; }
    public bool Complete { get; init; }
    public string Animation { get; init; }

    public FrameInfo(int frame, int internalFrame, bool complete, string animation)
    {
        Frame = frame; InternalFrame = internalFrame; Complete = complete; Animation = animation;
    }
}

/// <summary>What was drawn last for an entity's sprite, to find frame events between two draws.</summary>
public readonly record struct RenderedSpriteCache
{
    public Guid RenderedSprite { get; init; }
    public string CurrentAnimation { get; init; }
    public AnimationInfo AnimInfo { get; init; }
    public int LastFrameIndex { get; init; }
    public Vector2 RenderPosition { get; init; }
    public Vector2 Offset { get; init; }
    public float Rotation { get; init; }
    public Vector2 Scale { get; init; }
    public Color Color { get; init; }
    public ImageFlip ImageFlip { get; init; }
    public float Sort { get; init; }

    public RenderedSpriteCache() { CurrentAnimation = string.Empty; Scale = Vector2.One; Color = Color.White; }
}

public enum NineSliceStyle { Stretch, Tile }
