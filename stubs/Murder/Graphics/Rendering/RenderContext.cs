// Stand-in for the engine's render context, batches and camera (Murder.Core.Graphics), written from this game's calls.
// Nothing is drawn: batches drop what they are given; sizes, cameras and viewports keep what is set. A context can be
// made with no graphics device: then it makes no render targets.
using System.Numerics;
using Microsoft.Xna.Framework.Graphics;
using Murder.Core.Geometry;
using XnaVector2 = Microsoft.Xna.Framework.Vector2;
using XnaVector3 = Microsoft.Xna.Framework.Vector3;

namespace Murder.Core.Graphics;

[Flags]
public enum RenderContextFlags
{
    None = 0,
    Debug = 1,
    PixelArtMode = 1 << 1,
    UseCustomShaders = 1 << 2,
}

public enum BatchMode { Immediate, DrawOrder, Layered }

public enum MurderBlendState { AlphaBlend, Additive, Opaque, NonPremultiplied }

public enum BatchPreviewState { None }

/// <summary>A sprite batch. Headless: what is drawn is dropped on <see cref="End"/>.</summary>
public class Batch2D : IDisposable
{
    public string Name { get; }
    public Effect? Effect { get; set; }
    public BatchMode BatchMode { get; }
    public bool IsBatching { get; private set; }

    public Batch2D(string name, GraphicsDevice? graphicsDevice, bool isDynamic, Effect? effect, BatchMode batchMode, SamplerState? samplerState)
    {
        Name = name; Effect = effect; BatchMode = batchMode;
    }

    public void Begin() => IsBatching = true;
    public void End() => IsBatching = false;
    /// <summary>Drops what was queued this frame without drawing it.</summary>
    public void GiveUp() => IsBatching = false;

    public void Draw(Texture2D? texture, XnaVector2 position, XnaVector2 targetSize, Rectangle sourceRectangle, float sort, float rotation,
        XnaVector2 scale, ImageFlip flip, Microsoft.Xna.Framework.Color color, XnaVector2 offset, XnaVector3 blendStyle, MurderBlendState blendState = MurderBlendState.AlphaBlend)
    { }

    public void Dispose() { }
}

/// <summary>The ids the engine's own sprite batches are registered under; a game adds its own above them.</summary>
public class Batches2D
{
    public const int GameplayBatchId = 0, FloorBatchId = 1, GameUiBatchId = 3, UiBatchId = 6, DebugFxBatchId = 7, DebugBatchId = 8;
}

/// <summary>The window's size and the scale from the game's resolution to it.</summary>
public class Viewport
{
    public Point Size { get; set; }
    public Point NativeResolution { get; set; }
    public Vector2 Scale { get; set; } = Vector2.One;
    public Vector2 OriginalScale { get; set; } = Vector2.One;
    public IntRectangle OutputRectangle { get; set; }

    public int Width => Size.X;
    public int Height => Size.Y;
    public Vector2 Center => Size.ToVector2() / 2f;
    public IntRectangle Bounds => new(0, 0, Size.X, Size.Y);

    public Viewport() { }
    public Viewport(Point windowSize, Point nativeResolution)
    {
        Size = windowSize; NativeResolution = nativeResolution;
        Scale = nativeResolution.X == 0 || nativeResolution.Y == 0 ? Vector2.One : windowSize.ToVector2() / nativeResolution.ToVector2();
        OriginalScale = Scale;
        OutputRectangle = new(0, 0, windowSize.X, windowSize.Y);
    }
}

/// <summary>A 2D camera: its size in game pixels, its position and screen shake.</summary>
public class Camera2D
{
    private Vector2 _position;
    private bool _locked;

    public int Width { get; private set; }
    public int Height { get; private set; }
    public Point Size => new(Width, Height);
    public int HalfWidth => Width / 2;
    public float Zoom { get; set; } = 1;

    public float ShakeIntensity { get; private set; }
    public float ShakeTime { get; private set; }
    public float ShakeStartTime { get; private set; }
    public float BumpIntensity { get; private set; }

    public Vector2 Position
    {
        get => _position;
        set { if (!_locked) _position = value; }
    }

    /// <summary>The area the camera sees, in world coordinates.</summary>
    public Rectangle Bounds => new(_position.X, _position.Y, Width, Height);
    /// <summary>The area the camera sees, in world coordinates: what is on screen, and what a screen-wide shape on the camera's batches covers.</summary>
    public Rectangle SafeBounds => Bounds;
    public Vector2 Center => _position + new Vector2(Width, Height) / 2f;

    public Camera2D(int width, int height) { Width = width; Height = height; }

    public void Shake(float intensity, float time)
    {
        ShakeIntensity = intensity; ShakeTime = time; ShakeStartTime = Game.NowUnscaled;
    }

    /// <summary>A short nudge of the camera; headless nothing moves on screen.</summary>
    public void Bump(float intensity) => BumpIntensity = intensity;

    public void Lock() => _locked = true;
    public void Unlock() => _locked = false;

    public Vector2 WorldToScreenPosition(Vector2 position) => (position - _position) * Zoom;
    public Vector2 ScreenToWorldPosition(Vector2 position) => position / Zoom + _position;
}

/// <summary>
/// Owns the camera, the viewport and the sprite batches. Headless: there are no render targets to fill,
/// so <see cref="End"/> draws nothing.
/// </summary>
public class RenderContext : IDisposable
{
    public const int CAMERA_BLEED = 4;


    protected readonly GraphicsDevice? _graphicsDevice;
    protected readonly Batch2D?[] _spriteBatches = new Batch2D?[64];
    protected bool _initialized;
    protected bool _useDebugBatches;
    protected Vector2 _subPixelOffset;
    protected int _takeGameplayScreenShot;

    protected RenderTarget2D? _uiTarget;
    protected RenderTarget2D? _mainTarget;
    protected RenderTarget2D? _tempTarget;
    protected RenderTarget2D? _finalTarget;
    protected RenderTarget2D? _debugTarget;
    protected RenderTarget2D? _debugTargetPreview;

    public readonly Camera2D Camera;
    public RenderContextFlags Settings { get; }
    public Viewport Viewport { get; protected set; } = new();
    public Point GameBufferSize { get; protected set; }
    public Color BackColor { get; set; } = Color.Black;
    public bool RenderToScreen { get; set; } = true;
    public bool DoNotRender { get; set; }
    public float ScreenFade { get; set; }
    public bool PreviewStretch { get; set; }
    public BatchPreviewState PreviewState { get; set; }
    public int DiagnosticsUpdateViewportCount { get; private set; }
    public Vector2 SubPixelOffset => _subPixelOffset;
    public RenderTarget2D? MainTarget => _mainTarget;
    public Dictionary<string, Texture2D> CachedTextTextures { get; } = new();

    public Batch2D GameplayBatch => GetBatch(Batches2D.GameplayBatchId);
    public Batch2D FloorBatch => GetBatch(Batches2D.FloorBatchId);
    public Batch2D GameUiBatch => GetBatch(Batches2D.GameUiBatchId);
    public Batch2D UiBatch => GetBatch(Batches2D.UiBatchId);
    public Batch2D DebugFxBatch => GetBatch(Batches2D.DebugFxBatchId);
    public Batch2D DebugBatch => GetBatch(Batches2D.DebugBatchId);

    public RenderContext(GraphicsDevice? graphicsDevice, Camera2D camera, RenderContextFlags settings)
    {
        _graphicsDevice = graphicsDevice;
        Camera = camera;
        Settings = settings;
        _useDebugBatches = settings.HasFlag(RenderContextFlags.Debug);
        GameBufferSize = camera.Size;
    }

    /// <summary>The batch registered under <paramref name="index"/>; one is made on first use when none was.</summary>
    public Batch2D GetBatch(int index) =>
        _spriteBatches[index] ??= new Batch2D($"Batch {index}", _graphicsDevice, isDynamic: true, null, BatchMode.Layered, null);

    public void RegisterSpriteBatch(int index, Batch2D batch) => _spriteBatches[index] = batch;

    public virtual void Initialize() => _initialized = true;

    public virtual void Begin()
    {
        foreach (Batch2D? b in _spriteBatches) b?.Begin();
    }

    /// <summary>Ends the frame: headless, every batch drops what it was given.</summary>
    public virtual void End()
    {
        foreach (Batch2D? b in _spriteBatches) b?.GiveUp();
        Camera.Unlock();
    }

    public virtual void OnShadersReloaded() { }

    /// <summary>Takes the window's new size; the render targets are rebuilt for it when there is a graphics device.</summary>
    public void OnClientWindowChanged(Point size)
    {
        Viewport = new Viewport(size, Camera.Size);
        if (_graphicsDevice is not null) UpdateViewport();
    }

    public void RefreshWindow() => OnClientWindowChanged(Viewport.Size);

    /// <summary>Rebuilds render targets for the viewport. Headless: nothing to rebuild.</summary>
    protected virtual void UpdateViewport() => DiagnosticsUpdateViewportCount++;

    /// <summary>Makes a render target of the given size; null when there is no graphics device.</summary>
    protected RenderTarget2D? SetupRenderTarget(RenderTarget2D? target, string name, int width, int height, bool draw = false)
    {
        target?.Dispose();
        return _graphicsDevice is null ? null :
            new RenderTarget2D(_graphicsDevice, width, height, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents) { Name = name };
    }

    protected void TakeScreenshotIfNecessary(RenderTarget2D? target) { }
    protected void SaveScreenshot(RenderTarget2D? target, Point size) { }

    public virtual void Dispose()
    {
        foreach (Batch2D? b in _spriteBatches) b?.Dispose();
        _uiTarget?.Dispose(); _mainTarget?.Dispose(); _tempTarget?.Dispose(); _finalTarget?.Dispose(); _debugTarget?.Dispose();
    }
}
