/*
 * Draws UI text with the engine's pixel fonts into one of two UI batches and gives access to the
 * scene's RoadRenderContext for cutscenes and screenshots. The overloads taking a plain string
 * draw with the small font into the low-res batch. The RuntimeTextData overload switches to the
 * hi-res batch and a doubled position when the data is marked HiRes. GetTextData builds that data
 * through TextDataServices, and TakeScreenshot requires an active scene whose render context is a
 * RoadRenderContext.
 */
using Bang;
using Murder;
using Murder.Core.Graphics;
using Murder.Utilities;
using System.Numerics;
using Microsoft.Xna.Framework.Graphics;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Services;
using Road.Core;
using Bang.StateMachines;
using Murder.Diagnostics;

namespace Road.Services;

public static class RoadRenderServices
{
    /// <summary>
    /// Forwards -1 for both maxWidth and visibleCharacters; font.Draw receives them unchanged.
    /// </summary>
    public static Point DrawText(Batch2D lowResUiBatch, Batch2D hiResUiBatch, int smallPixelFont, int largePixelFont, string text, Vector2 position, DrawInfo drawInfo)
        => DrawText(lowResUiBatch, hiResUiBatch, smallPixelFont, largePixelFont, text, position, -1, -1, drawInfo);

    public static Point DrawText(Batch2D lowResUiBatch, Batch2D hiResUiBatch, int smallPixelFont, int largePixelFont, string text, Vector2 position, int maxWidth, DrawInfo drawInfo)
        => DrawText(lowResUiBatch, hiResUiBatch, smallPixelFont, largePixelFont, text, position, maxWidth, -1, drawInfo);

    /// <summary>
    /// Draws with smallPixelFont into lowResUiBatch at position plus drawInfo.Offset, and returns
    /// the Point that PixelFont.Draw returns.
    /// </summary>
    public static Point DrawText(Batch2D lowResUiBatch, Batch2D hiResUiBatch, int smallPixelFont, int largePixelFont, string text, Vector2 position, int maxWidth, int visibleCharacters, DrawInfo drawInfo)
    {
        Batch2D batch = lowResUiBatch;
        PixelFont font = Game.Data.GetFont(smallPixelFont);
        int mWidth = (int)maxWidth;
        Vector2 pos = position + drawInfo.Offset;
        return font.Draw(batch, text, pos, drawInfo.Origin, drawInfo.Scale, drawInfo.Sort, drawInfo.Color, drawInfo.Outline, drawInfo.Shadow, mWidth, visibleCharacters, drawInfo.Debug);
    }

    /// <summary>
    /// For HiRes data, the position is moved up one unit and then doubled: position (10, 20) with a
    /// zero offset becomes (10, 19) * 2 = (20, 38) on hiResUiBatch. Otherwise the text is drawn at
    /// position plus offset on the low-res batch.
    /// </summary>
    public static Point DrawText(Batch2D lowResUiBatch, Batch2D hiResUiBatch, RuntimeTextData data, Vector2 position, int visibleCharacters, DrawInfo drawInfo)
    {
        Batch2D batch = lowResUiBatch;
        Vector2 pos = position + drawInfo.Offset;
        if (data.HiRes)
        {
            batch = hiResUiBatch;
            pos = (position + drawInfo.Offset + new Vector2(0, -1)) * 2;
        }
        
        return Game.Data.GetFont(data.Font).Draw(batch, data, pos, drawInfo.Origin, drawInfo.Scale, drawInfo.Sort, drawInfo.Color, drawInfo.Outline, drawInfo.Shadow, visibleCharacters, drawInfo.Debug);
    }

    public static RuntimeTextData GetTextData(string text, int width, int smallPixelFont, int largePixelFont)
        => GetTextData(text, width, smallPixelFont, largePixelFont, Vector2.One);

    /// <summary>
    /// The returned data has HiRes false, smallPixelFont, and the given width and scale, so the
    /// RuntimeTextData overload of DrawText draws it on the low-res batch.
    /// </summary>
    public static RuntimeTextData GetTextData(string text, int width, int smallPixelFont, int largePixelFont, Vector2 scale)
    {
        int font = smallPixelFont;
        bool hiRes = false;

        if (hiRes)
        {
            width *= 2;
            font = largePixelFont;
        }

        var data = Murder.Core.Graphics.TextDataServices.GetOrCreateText(font, text, new TextSettings
        {
            HiRes = hiRes,
            MaxWidth = width,
            Scale = scale
        });
        return data;
    }

    /// <summary>
    /// Returns null both when there is no active scene and when its render context is some other
    /// type.
    /// </summary>
    public static RoadRenderContext? TryGetRoadRenderContext()
    {
        if (Game.Instance.ActiveScene?.RenderContext is not RoadRenderContext renderContext)
        {
            return default;
        }
        return renderContext;
    }

    /// <summary>
    /// Throws InvalidStateMachineException instead of returning null, so a cutscene state machine
    /// fails at once when no RoadRenderContext is present.
    /// </summary>
    public static RoadRenderContext GetRoadRenderContextForCutscene()
    {
        RoadRenderContext? renderContext = TryGetRoadRenderContext();
        if (renderContext is null)
        {
            throw new InvalidStateMachineException($"Unable to fetch a valid render context?");
        }

        return renderContext;
    }

    /// <summary>
    /// Creates a Color target sized to the context's viewport, with no depth buffer and
    /// PreserveContents. It hands the target to the context and returns it at once, so its contents
    /// are whatever the context writes into it. The caller owns the returned RenderTarget2D.
    /// </summary>
    public static RenderTarget2D TakeScreenshot()
    {
        RoadRenderContext renderContext = GetRoadRenderContextForCutscene();
        RenderTarget2D screenshot = new RenderTarget2D(Game.GraphicsDevice, renderContext.Viewport.Size.X, renderContext.Viewport.Size.Y, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);

        renderContext.DrawFinalOutupWhenAvailable(screenshot);
        return screenshot;
    }
}
