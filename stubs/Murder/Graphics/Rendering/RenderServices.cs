// Stand-in for the engine's drawing helpers (Murder.Services.RenderServices), written from this game's calls.
// Headless: nothing reaches a screen. Calls return what callers read (text sizes, the frame a sprite is on), and text
// goes through the font, which keeps it for the frame.
using System.Collections.Immutable;
using System.Numerics;
using Microsoft.Xna.Framework.Graphics;
using Bang.Entities;
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Components.Graphics;
using Murder.Core.Input;
using Murder.Services.Info;
using Murder.Utilities;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using XnaVector3 = Microsoft.Xna.Framework.Vector3;

namespace Murder.Services;

public static class RenderServices
{
    /// <summary>Blend factors (base, wash, colour) handed to the sprite shader.</summary>
    public static readonly XnaVector3 BLEND_NORMAL = new(1, 0, 0);
    public static readonly XnaVector3 BLEND_WASH = new(0, 1, 0);
    public static readonly XnaVector3 BLEND_COLOR_ONLY = new(0, 0, 1);

    public static XnaVector3 ToVector3(BlendStyle style) => style switch
    {
        BlendStyle.Wash => BLEND_WASH,
        BlendStyle.Color => BLEND_COLOR_ONLY,
        _ => BLEND_NORMAL,
    };

    /// <summary>Sort depth for a y position: lower on screen draws in front (smaller sort).</summary>
    public static float YSort(float y) => 0.5f - y / 100000f;
    public static float YSort(int y) => YSort((float)y);

    // Text
    public static Point DrawText(this Batch2D batch, int font, string text, Vector2 position) =>
        DrawText(batch, font, text, position, -1, -1, new DrawInfo());
    public static Point DrawText(this Batch2D batch, int font, string text, Vector2 position, DrawInfo drawInfo) =>
        DrawText(batch, font, text, position, -1, -1, drawInfo);
    public static Point DrawText(this Batch2D batch, int font, string text, Vector2 position, int maxWidth, DrawInfo drawInfo) =>
        DrawText(batch, font, text, position, maxWidth, -1, drawInfo);
    public static Point DrawText(this Batch2D batch, int font, string text, Vector2 position, int maxWidth, int visibleCharacters, DrawInfo drawInfo) =>
        Game.Data.GetFont(font, drawInfo.CultureInvariant).Draw(batch, text, position + drawInfo.Offset, drawInfo.Origin, drawInfo.Scale, drawInfo.Sort,
            drawInfo.Color, drawInfo.Outline, drawInfo.Shadow, maxWidth, visibleCharacters, drawInfo.Debug);

    // Sprites
    public static FrameInfo DrawSprite(this Batch2D batch, Guid sprite, Vector2 position, DrawInfo drawInfo, AnimationInfo animationInfo) =>
        Game.Data.TryGetAsset<SpriteAsset>(sprite) is SpriteAsset asset ? DrawSprite(batch, asset, position, drawInfo, animationInfo) : FrameInfo.None;
    public static FrameInfo DrawSprite(this Batch2D batch, Guid sprite, Vector2 position, DrawInfo drawInfo) =>
        DrawSprite(batch, sprite, position, drawInfo, AnimationInfo.Default);
    public static FrameInfo DrawSprite(this Batch2D batch, Guid sprite, float x, float y, DrawInfo drawInfo, AnimationInfo animationInfo) =>
        DrawSprite(batch, sprite, new Vector2(x, y), drawInfo, animationInfo);
    public static FrameInfo DrawSprite(this Batch2D batch, Guid sprite, float x, float y, DrawInfo drawInfo) =>
        DrawSprite(batch, sprite, new Vector2(x, y), drawInfo, AnimationInfo.Default);
    public static FrameInfo DrawSprite(this Batch2D batch, SpriteAsset? asset, Vector2 position, DrawInfo drawInfo) =>
        asset is null ? FrameInfo.None : DrawSprite(batch, asset, position, drawInfo, AnimationInfo.Default);

    /// <summary>Works out which frame of the animation shows now; draws nothing.</summary>
    public static FrameInfo DrawSprite(this Batch2D batch, SpriteAsset asset, Vector2 position, DrawInfo drawInfo, AnimationInfo animationInfo)
    {
        string name = animationInfo.Name;
        if (!asset.Animations.TryGetValue(name, out Animation animation))
        {
            if (asset.Animations.IsEmpty) return new FrameInfo(0, 0, true, name);
            (name, animation) = asset.Animations.First();
        }
        float now = animationInfo.UseScaledTime ? Game.Now : Game.NowUnscaled;
        float elapsed = now - animationInfo.Start;
        if (animationInfo.Duration > 0 && animation.AnimationDuration > 0)
            elapsed *= animation.AnimationDuration / animationInfo.Duration;
        int internalFrame = animation.FrameAt(elapsed, animationInfo.Loop, out bool complete);
        int frame = animation.Frames.IsDefaultOrEmpty ? 0 : animation.Frames[internalFrame];
        return new FrameInfo(frame, internalFrame, complete, name);
    }

    /// <summary>Draws one frame of <paramref name="asset"/> with raw parameters; draws nothing.</summary>
    public static void DrawSprite(Batch2D batch, Vector2 position, Rectangle clip, string animationId, SpriteAsset asset, int frame,
        Vector2 offset, ImageFlip flip, float rotation, Vector2 scale, Color color, XnaVector3 blend, float sort)
    { }

    public static FrameInfo DrawPortrait(this Batch2D batch, Portrait portrait, Vector2 position, DrawInfo drawInfo) =>
        DrawSprite(batch, portrait.Sprite, position, drawInfo, new AnimationInfo(portrait.AnimationId));

    /// <summary>
    /// These nine-slice overloads have empty bodies, so the target rectangle gets nothing, unlike
    /// the engine, which draws the sprite's corners, edges and core to fill it.
    /// </summary>
    public static void Draw9Slice(this Batch2D batch, Guid sprite, Rectangle target) { }
    public static void Draw9Slice(this Batch2D batch, Guid sprite, Rectangle target, DrawInfo drawInfo) { }
    public static void Draw9Slice(this Batch2D batch, Guid sprite, Rectangle target, DrawInfo drawInfo, AnimationInfo animationInfo) { }
    public static void Draw9Slice(this Batch2D batch, Guid sprite, Rectangle target, NineSliceStyle style, DrawInfo drawInfo, AnimationInfo animationInfo) { }
    public static void Draw9Slice(this Batch2D batch, Guid sprite, Rectangle target, NineSliceStyle style, DrawInfo drawInfo) { }

    public static void DrawRepeating(Batch2D batch, Rectangle source, Rectangle target, float sort) { }

    // Shapes
    public static void DrawRectangle(this Batch2D batch, Rectangle rectangle, Color color, float sort = 1f) { }
    /// <summary>
    /// This and the shape calls below have empty bodies and ignore all their arguments, unlike the
    /// engine, where each one draws its shape into the given batch.
    /// </summary>
    public static void DrawRectangle(this Batch2D batch, Rectangle rectangle, DrawInfo drawInfo) { }
    public static void DrawRectangleOutline(this Batch2D batch, Rectangle rectangle, Color color, int thickness = 1, float depth = 1f) { }
    public static void DrawLine(this Batch2D batch, Vector2 from, Vector2 to, Color color, float thickness = 1f, float sort = 1f) { }
    public static void DrawHorizontalLine(this Batch2D batch, int x, int y, int length, Color color, float sort = 1f) { }
    public static void DrawVerticalLine(this Batch2D batch, int x, int y, int length, Color color, float sort = 1f) { }
    public static void DrawFilledCircle(this Batch2D batch, Rectangle area, int steps, DrawInfo drawInfo) { }
    public static void DrawFilledCircle(this Batch2D batch, Vector2 center, float radius, int steps, DrawInfo drawInfo) { }
    public static void DrawPolygon(this Batch2D batch, Vector2 position, ImmutableArray<Vector2> vertices, DrawInfo drawInfo) { }
    public static void DrawPoints(this Batch2D batch, Vector2 position, Vector2 scale, ImmutableArray<Vector2> points, Color color, float sort) { }

    // Textures
    public static void DrawTexture(this Batch2D batch, Texture2D? texture, Vector2 position, DrawInfo drawInfo) { }
    /// <summary>
    /// The texture quad overloads do nothing here, unlike the engine, which draws the source
    /// rectangle of the texture over the destination rectangle.
    /// </summary>
    public static void DrawTextureQuad(Texture2D? texture, Rectangle source, Rectangle destination, Color color, Effect? effect, BlendState blend, bool smoothing) { }
    public static void DrawTextureQuad(Texture2D? texture, Rectangle source, Rectangle destination, Color color, BlendState blend, Effect? effect) { }
    public static void DrawTextureQuad(Texture2D? texture, Rectangle source, Rectangle destination, Color color, BlendState blend, Effect? effect, XnaVector3 blendMode) { }

    public static void Draw3Slice(this Batch2D batch, Rectangle frame, Rectangle core, Vector2 position, Point size, float sort = 0.5f) { }

    /// <summary>Lays out a vertical menu at <paramref name="position"/>, one line per option, and draws the options' text.</summary>
    public static DrawMenuInfo DrawVerticalMenu(this Batch2D batch, in Point position, in DrawMenuStyle style, in MenuInfo menuInfo, float sort = 0.5f)
    {
        int lineHeight = MurderFontServices.GetLineHeight(style.Font) + style.ExtraVerticalSpace;
        int width = 0;
        foreach (MenuOption option in menuInfo.Options)
            width = Math.Max(width, MurderFontServices.GetLineWidth(style.Font, option.Text));

        Vector2 origin = position.ToVector2() - new Vector2(0, style.Origin.Y * lineHeight * menuInfo.Options.Length);
        Vector2 selector = origin + new Vector2(0, menuInfo.Selection * lineHeight);
        Vector2 previous = origin + new Vector2(0, menuInfo.PreviousSelection * lineHeight);
        float t = Ease.CubeOut(Calculator.ClampTime(Game.NowUnscaled - menuInfo.LastMoved, style.SelectorMoveTime));

        for (int i = 0; i < menuInfo.Options.Length; i++)
        {
            batch.DrawText(style.Font, menuInfo.Options[i].Text, origin + new Vector2(0, i * lineHeight), new DrawInfo(sort)
            {
                Origin = new Vector2(style.Origin.X, 0),
                Color = i == menuInfo.Selection ? style.SelectedColor : style.Color,
                Shadow = style.Shadow,
            });
        }

        return new DrawMenuInfo
        {
            Origin = origin,
            LineHeight = lineHeight,
            SelectorPosition = selector,
            SelectorEasedPosition = Vector2.Lerp(previous, selector, t),
            PreviousSelectorPosition = previous,
            FinalPosition = (origin + new Vector2(0, menuInfo.Options.Length * lineHeight)).Point(),
            MaximumSelectionWidth = width,
        };
    }

    private static readonly List<Action<RenderContext>> _queuedUi = new();

    /// <summary>Queues UI drawing for the next frame that is drawn.</summary>
    public static void RenderUI(float sort, float alpha, Action<RenderContext> draw) => _queuedUi.Add(draw);

    /// <summary>Runs the UI drawing queued since the last frame.</summary>
    internal static void DrawQueuedUi(RenderContext render)
    {
        Action<RenderContext>[] queued = [.. _queuedUi];
        _queuedUi.Clear();
        foreach (Action<RenderContext> draw in queued) draw(render);
    }

    /// <summary>Sends the entity the frame events passed since its last cached draw.</summary>
    public static void TriggerEventsIfNeeded(Entity entity, Guid sprite, AnimationInfo animationInfo, FrameInfo frameInfo)
    {
        RenderedSpriteCacheComponent? cache = entity.TryGetRenderedSpriteCache();
        RenderedSpriteCache? last = cache is RenderedSpriteCacheComponent c
            ? new RenderedSpriteCache { RenderedSprite = c.RenderedSprite, AnimInfo = c.AnimInfo, LastFrameIndex = c.LastFrameIndex }
            : null;
        if (CheckForEvents(last, sprite, animationInfo, frameInfo) is string e)
            entity.SendAnimationEventMessage(e);
    }

    public static void UpdateRenderedSpriteCache(Entity entity, RenderedSpriteCacheComponent cache) => entity.AddOrReplaceComponent(cache);

    /// <summary>Takes a picture of the gameplay for a scene transition; null headless (nothing was drawn).</summary>
    public static Texture2D? CreateGameplayScreenshot() => null;

    /// <summary>The first frame event passed since <paramref name="last"/> was drawn, if any.</summary>
    public static string? CheckForEvents(RenderedSpriteCache? last, Guid sprite, AnimationInfo animationInfo, FrameInfo frameInfo)
    {
        if (Game.Data.TryGetAsset<SpriteAsset>(sprite) is not SpriteAsset asset
            || !asset.Animations.TryGetValue(frameInfo.Animation, out Animation animation) || animation.Events.IsEmpty)
            return null;

        int from = last is RenderedSpriteCache c && c.AnimInfo.Name == frameInfo.Animation ? c.LastFrameIndex : -1;
        if (from == frameInfo.InternalFrame) return null;
        for (int i = from + 1; i <= frameInfo.InternalFrame; i++)
            if (animation.Events.TryGetValue(i, out string? e)) return e;
        if (from > frameInfo.InternalFrame) // looped around
            for (int i = from + 1; i < animation.FrameCount; i++)
                if (animation.Events.TryGetValue(i, out string? e)) return e;
        return null;
    }
}
