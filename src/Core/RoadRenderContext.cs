/*
 * Renders each frame through a chain of offscreen render targets and then copies the result to the
 * screen. Initialize loads the shaders, registers the sprite batches by numeric id, and turns any
 * palette stored in the fixed palette shader into fading palette layers. UpdateViewport allocates
 * the targets at camera size plus a bleed margin on every side and marks the shader sizes dirty;
 * End uploads those sizes on its next run. End then ends each batch into its own target in a fixed
 * order, with floor, reflections, gameplay, rain, palette mask, lights and UI first, followed by
 * the palette pass, effects, filter, borders, final batch and the screen copy. Palette layers live
 * in a dictionary keyed by priority. Every change that can alter the key set clears
 * OrderedPaletteLayers, and End rebuilds it lazily.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Murder;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Data;
using Murder.Diagnostics;
using Murder.Services;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Murder.Utilities;
using Road.Core.Graphics;
using Road.Data;
using Road.Services;
using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime;
using Vector2 = System.Numerics.Vector2;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using XnaVector2 = Microsoft.Xna.Framework.Vector2;

namespace Road.Core;

/// <summary>
/// Render context for an orthographic camera.
/// </summary>
public sealed class RoadRenderContext : RenderContext
{

    /// <summary>
    /// Each property resolves a batch by the id it was given in RegisterSpriteBatches, so these
    /// numbers must stay in step with those registrations.
    /// </summary>
    public Batch2D PaletteMaskBatch => GetBatch(22);
    public Batch2D LightBatch => GetBatch(2);
    public Batch2D ReflectionMaskBatch => GetBatch(4);
    public Batch2D ReflectedBatch => GetBatch(5);
    public Batch2D HdUiBatch => GetBatch(21);
    public Batch2D Silhouette => GetBatch(30);
    public Batch2D FinalBatch => GetBatch(10);
    public Batch2D RainMaskBatch => GetBatch(31);

    /// <summary>
    /// End uses this to choose between the fixed palette shader and the simple shader. It is false
    /// whenever no custom shaders are loaded, even if the flag is set.
    /// </summary>
    public bool UseCustomShader => Settings.HasFlag(RenderContextFlags.UseCustomShaders) && Game.Data.CustomGameShaders.Length > 0;

    #region Game Render Targets

    /// <summary>
    /// Four scratch targets with fixed roles in End: [0] lights, [1] silhouettes, [2] floor, [3]
    /// rain mask.
    /// </summary>
    private readonly RenderTarget2D[] _tempTargets = new RenderTarget2D[TEMP_TARGETS_COUNT];
    private RenderTarget2D? _maskTarget;
    private RenderTarget2D? _reflectedTarget;
    /// <summary>
    /// Bleed-sized target where the glitch and vignette passes draw; it is later alpha-blended over
    /// the assembled frame.
    /// </summary>
    private RenderTarget2D? _lowResEffectsBuffer;
    /// <summary>
    /// Sized to the final target in UpdateViewport so the filter pass can read the final target
    /// while writing elsewhere.
    /// </summary>
    private RenderTarget2D? _hdEffectsBuffer;
    private RenderTarget2D? _hdUiTarget;
    private RenderTarget2D? _lightTarget;
    #endregion

    private const int TEMP_TARGETS_COUNT = 4;
    public bool FilterToggle = true;
    public float FilterAmount = 1f;
    public float MaskWeight = 1f;
    public float Zoom = 1f;
    public float UiZoom = 1f;
    public float RainAlpha = 1f;

    private Texture2D? _blackPixel;
    public Texture2D? _filterTexture;
    public string? FilterTexture;
    public float FilterDistortion;
    public float Glitch, Rain, Neverway, NeverwayEcho, NeverwayZoom, Fog;
    /// <summary>
    /// Values last seen by End. Comparing against them sets _effectsDirty, so effect parameters are
    /// only uploaded on frames where they change.
    /// </summary>
    private float _lastGlitch, _lastNeverway, _lastNeverwayEcho, _lastRain;
    private string? _lastFilterTexture;
    /// <summary>
    /// Both start true so the first End uploads effect parameters and shader sizes. UpdateViewport
    /// sets _sizeDirty again after each reallocation.
    /// </summary>
    private bool _effectsDirty = true, _sizeDirty = true;
    /// <summary>
    /// True while the strong rain ripple values are loaded into the mask shader, so the calm values
    /// are restored on the first dry frame.
    /// </summary>
    private bool _rainRipples;
    private float _lastZoom = 1;

    /// <summary>
    /// Camera size plus twice CAMERA_BLEED on each axis, captured in UpdateViewport. For example, a
    /// 320x180 camera with a bleed of 10 gives 340x200.
    /// </summary>
    private Vector2 _cachedBleedTargetSize;

    /// <summary>
    /// Recomputed in every End: the scaled, zoomed and sub-pixel-shifted destination for the
    /// gameplay image on the final target.
    /// </summary>
    private Rectangle _outputRectangle;

    private Effect? _pixelShader;
    private Effect? _maskShader;
    private Effect? _simpleShader;
    private Effect? _noiseShader;
    private Effect? _rainShader;
    private Effect? _solidFadeShader;
    private Effect? _silhouetteShader;
    private Effect? _filterShader;
    private Effect? _fixedPaletteShader;
    private Effect? _glitchShader;
    private Effect? _vignetteShader;
    private Effect? _lightShader;
    private Effect? _swirlShader;
    private Effect? _blur;

    public bool UiCutsPalette = true;
    public bool Noise;
    public bool CustomUiPalette;
    public bool HideUi;
    public bool HideUiBatches;

    /// <summary>
    /// If set, the fixed palette shader will use this value for maskWeight.
    /// </summary>
    public float FinalBatchMaskWeight;

    /// <summary>
    /// When non-null, End assigns this effect to the final batch in place of the palette shader.
    /// </summary>
    public Effect? FinalBatchCustomEffect;

    /// <summary>
    /// Keyed by priority. A key is a slot, so adding at an existing key replaces that layer.
    /// </summary>
    public Dictionary<int, PaletteLayer> PaletteLayers = new(capacity: 8);
    /// <summary>
    /// Keys sorted from highest to lowest, or null when stale; End rebuilds it only when null.
    /// </summary>
    public ImmutableArray<int>? OrderedPaletteLayers;

    /// <summary>
    /// Makes CheckForOldPaletteLayers a one-time operation per context.
    /// </summary>
    private bool _initializedFromOldPaletteLayers = false;

    public float CinematicBorderAmount = 0;
    public Color CinematicBorderColor = Color.Black;
    /// <summary>
    /// Height of each border bar in unscaled pixels at full amount; DrawCinematicBorders multiplies
    /// it by the vertical viewport scale.
    /// </summary>
    public readonly int _cinematicBorderMaxSize = 40;

    /// <summary>
    /// _updatingViewport and _rendering make UpdateViewport throw if it re-enters itself or runs
    /// during End, so targets are never replaced while a frame is using them.
    /// </summary>
    private bool _updatingViewport = false;
    private int _viewportUpdates = 0;
    private bool _rendering;

    /// <summary>
    /// One-shot destination: the next End that draws to the screen without a preview copies the
    /// final frame here, then clears this field.
    /// </summary>
    private RenderTarget2D? _drawFinalOutupWhenAvailable;
    /// <summary>
    /// Blur and BlurDarken are reset to zero after the frame that applies them, so a caller wanting
    /// a sustained blur must set them every frame.
    /// </summary>
    public float Blur;
    public float BlurDarken;

    public RoadRenderContext(GraphicsDevice graphicsDevice, Camera2D camera, RenderContextFlags settings) : base(graphicsDevice, camera, settings)
    {
    }

    /// <summary>
    /// The order here matters. Shaders must load before the batches are registered, because the
    /// Silhouette batch receives _solidFadeShader as a constructor argument at that point and would
    /// otherwise get null.
    /// </summary>
    public override void Initialize()
    {
        if (_initialized)
        {
            GameLogger.Warning("RenderContext already initialized.");
            return;
        }
        _initialized = true;

        // Update the static shader quality
        RoadGame.RenderContextSharedData.UpdateShaderQuality();

        OnClientWindowChanged(new(Game.Instance.GetWindowSize()));
        Zoom = 1f;
        _blackPixel = SharedResources.CreatePixel(Color.Black);

        // Fills the effect fields and sets their constant parameters, including the palette LUT.
        LoadShaders();

        RegisterSpriteBatches();

        CheckForOldPaletteLayers();

        RefreshWindow();
    }

    /// <summary>
    /// Re-fetches the effect references after a reload and pushes the size parameters again so the
    /// reloaded effects have them.
    /// </summary>
    public override void OnShadersReloaded()
    {
        base.OnShadersReloaded();
        LoadShaders();
        UpdateShaderSizes();
    }

    /// <summary>
    /// Each effect comes from a fixed index in CustomGameShaders; the index order below must match
    /// that list.
    /// </summary>
    private void LoadShaders()
    {
        _pixelShader = Game.Data.ShaderPixel;
        _simpleShader = Game.Data.ShaderSimple;
        LoadCustomShaderByIndex(ref _fixedPaletteShader, 0);
        LoadCustomShaderByIndex(ref _glitchShader, 3);
        LoadCustomShaderByIndex(ref _noiseShader, 4);
        LoadCustomShaderByIndex(ref _vignetteShader, 5);
        LoadCustomShaderByIndex(ref _maskShader, 6);
        LoadCustomShaderByIndex(ref _lightShader, 7);
        LoadCustomShaderByIndex(ref _silhouetteShader, 8);
        LoadCustomShaderByIndex(ref _solidFadeShader, 9);
        LoadCustomShaderByIndex(ref _rainShader, 10);
        LoadCustomShaderByIndex(ref _filterShader, 11);
        LoadCustomShaderByIndex(ref _swirlShader, 12);
        LoadCustomShaderByIndex(ref _blur, 13);

        // A LUT on the shader helps it be a lot faster
        ShaderHelper.SetParameter(_fixedPaletteShader, "paletteLUT",
                    RoadGame.RenderContextSharedData.GetOrGeneratePaletteLUT(
                        Game.GraphicsDevice, Palette.ColorsVector3, RoadGame.RenderContextSharedData.LUTPaletteResolution));

        ShaderHelper.SetParameter(_noiseShader, "paletteTexture", Game.Data.FetchTexture(Path.Join("images", "palette_night")));
        ShaderHelper.SetParameter(_glitchShader, "noiseTexture", Game.Data.FetchTexture(Path.Join("images", "blue_noise")));

        _vignetteShader?.SetParameter("noise", Game.Data.FetchTexture(Path.Join("images", "large_noise")));
        ShaderHelper.SetParameter(_glitchShader, "amplitude", 0.15f);
        ShaderHelper.SetParameter(_glitchShader, "minimum", 0.21f);
        ShaderHelper.SetParameter(_lightShader, "aberrationStrength", 0.01f);
        ShaderHelper.SetParameter(_lightShader, "levels", 16f);
        ShaderHelper.SetParameter(_lightShader, "aberrationStrength", 0.04f);

        // Takes the entry only when the index is in range and the entry is a non-null Effect.
        // Otherwise it logs an error and leaves the field as it was, null on first load or the
        // previous effect after a reload. With ten custom shaders, for example, indices 10 to 13
        // would each log an error.
        static void LoadCustomShaderByIndex(ref Effect? field, int index)
        {
            if (Game.Data.CustomGameShaders.Length > index && Game.Data.CustomGameShaders[index] is Effect shader)
            {
                field = shader;
                return;
            }

            GameLogger.Error($"Custom shader at index {index} not found.");
        }
    }

    /// <summary>
    /// Ids are arbitrary but fixed: the properties above and End look batches up by these numbers.
    /// Gameplay and Floor sample with point filtering only in pixel art mode. The two debug batches
    /// exist only when debug batches are enabled.
    /// </summary>
    private void RegisterSpriteBatches()
    {
        #region Batches
        RegisterSpriteBatch(0, new("Gameplay", _graphicsDevice, isDynamic: true, Game.Data.ShaderSprite, BatchMode.Layered, Settings.HasFlag(RenderContextFlags.PixelArtMode) ? SamplerState.PointClamp : SamplerState.AnisotropicClamp));
        RegisterSpriteBatch(1, new("Floor", _graphicsDevice, isDynamic: true, Game.Data.ShaderSprite, BatchMode.Layered, Settings.HasFlag(RenderContextFlags.PixelArtMode) ? SamplerState.PointClamp : SamplerState.AnisotropicClamp));

        if (_useDebugBatches)
        {
            RegisterSpriteBatch(7, new("DebugFx", _graphicsDevice, isDynamic: true, Game.Data.ShaderSprite, BatchMode.Immediate, SamplerState.PointClamp));
            RegisterSpriteBatch(8, new("Debug", _graphicsDevice, isDynamic: true, Game.Data.ShaderSprite, BatchMode.Immediate, SamplerState.PointClamp));
        }

        RegisterSpriteBatch(3, new("GameUi", _graphicsDevice, isDynamic: true, Game.Data.ShaderSprite, BatchMode.Layered, SamplerState.PointClamp));
        RegisterSpriteBatch(6, new("Ui", _graphicsDevice, isDynamic: false, Game.Data.ShaderSprite, BatchMode.Layered, SamplerState.PointClamp));

        RegisterSpriteBatch(4, new("Reflection Area", _graphicsDevice, isDynamic: true, Game.Data.ShaderSprite, BatchMode.Layered, SamplerState.PointClamp));
        RegisterSpriteBatch(5, new("Reflected Sprites", _graphicsDevice, isDynamic: true, Game.Data.ShaderSprite, BatchMode.Layered, SamplerState.PointClamp));

        RegisterSpriteBatch(2, new("Light", _graphicsDevice, isDynamic: true, Game.Data.ShaderSprite, BatchMode.Immediate, SamplerState.AnisotropicClamp));

        RegisterSpriteBatch(22, new("Palette", _graphicsDevice, isDynamic: true, Game.Data.ShaderSprite, BatchMode.Layered, SamplerState.AnisotropicClamp));
        RegisterSpriteBatch(21, new("Hd Ui", _graphicsDevice, isDynamic: false, Game.Data.ShaderSprite, BatchMode.Layered, SamplerState.PointClamp));

        RegisterSpriteBatch(10, new("Final", _graphicsDevice, isDynamic: false, Game.Data.ShaderSprite, BatchMode.Layered, SamplerState.PointClamp));

        // This batch captures whatever _solidFadeShader holds at registration, which is why
        // LoadShaders runs first in Initialize.
        RegisterSpriteBatch(30, new("Silhouette", _graphicsDevice, isDynamic: true, _solidFadeShader, BatchMode.Layered, SamplerState.PointClamp));

        RegisterSpriteBatch(31, new("Rain Mask", _graphicsDevice, isDynamic: true, Game.Data.ShaderSprite, BatchMode.Immediate, SamplerState.PointClamp));

        #endregion
    }

    /// <summary>
    /// Reads any main and mask palette arrays stored as parameters on the fixed palette shader and
    /// places them in layers 0 and 1. Each layer is given a destruction time five seconds ahead so
    /// it fades out by itself. The flag makes repeat calls return immediately.
    /// </summary>
    public void CheckForOldPaletteLayers()
    {
        if (_initializedFromOldPaletteLayers)
        {
            return;
        }
        _initializedFromOldPaletteLayers = true;

        // Bake the current palette into a palette layer.
        Effect? fixedPaletteShader = Game.Data.CustomGameShaders[0];
        if (fixedPaletteShader is null)
        {
            GameLogger.Error("Fixed palette shader not found");
            return;
        }

        // If the shader has no such parameter, the null-conditional yields null and no layer is
        // added.
        Vector3[]? mainPalette = fixedPaletteShader.Parameters["mainPalette"]?.GetValueVector3Array();

        if (mainPalette is not null)
        {
            AddPaletteLayer(0, new PaletteLayer("Baked old main palette", new SinglePalette(mainPalette), PaletteTarget.Main)
            {
                CreationTime = -100,
                DestructionTime = Game.NowUnscaled + 5
            });
        }

        Vector3[]? maskPalette = fixedPaletteShader.Parameters["maskPalette"]?.GetValueVector3Array();

        if (maskPalette is not null)
        {
            AddPaletteLayer(1, new PaletteLayer("Baked old mask palette", new SinglePalette(maskPalette), PaletteTarget.Mask)
            {
                CreationTime = -100,
                DestructionTime = Game.NowUnscaled + 5
            });
        }
    }

    /// <summary>
    /// Draws one frame. Batches write into targets in dependency order, and several targets are
    /// reused for different content later in the frame, so reordering steps changes which content a
    /// later pass reads.
    /// </summary>
    public override void End()
    {
        if (DoNotRender)
        {
            Camera.Unlock();
            _rendering = false;
            return;
        }

        // While true, UpdateViewport throws, which keeps targets from being reallocated mid-frame.
        _rendering = true;

        DebugSnapshot.StartStopwatch("Internal Render");
        GameLogger.Verify(_reflectedTarget is not null
             && _uiTarget is not null
             && _mainTarget is not null
             && _maskTarget is not null
             && _tempTarget is not null
             && _finalTarget is not null
             && _lightTarget is not null
             && _hdEffectsBuffer is not null
             && _hdUiTarget is not null, "Did not initialize buffer targets before calling RenderContext.End()?");

        // If we need to resize the buffers, do so.
        if (_sizeDirty)
        {
            // Size parameters are pushed here rather than in UpdateViewport, on the first frame
            // after a reallocation.
            UpdateShaderSizes();
            _sizeDirty = false;
        }

        // Noise mode replaces the entire frame with the noise shader drawn straight to the screen.
        if (Noise)
        {
            RenderNoiseMode();
            _rendering = false;

            return;
        }

        // Check if some shaders might need to be updated
        if (_lastGlitch != Glitch || _lastNeverway != Neverway || _lastZoom != Zoom || _lastNeverwayEcho != NeverwayEcho)
        {
            _lastGlitch = Glitch;
            _lastNeverway = Neverway;
            _lastNeverwayEcho = NeverwayEcho;
            _lastZoom = Zoom;
            // Rain is tracked separately in RenderRainEffect; only these four values drive
            // _effectsDirty.
            _effectsDirty = true;
        }

        // Worked example with a 340x200 bleed target, scale 3 and Zoom 1.5: the cached size is
        // 1020x600 and the scaled size is 1530x900. The rectangle origin below is then
        // (1020-1530)/2 = -255 and (600-900)/2 = -150, which centres the enlarged image. A Zoom
        // under 1 is clamped to 1, so the image never shrinks.
        Vector2 cachedScaledTargetSize = _cachedBleedTargetSize * Viewport.Scale;

        Vector2 scaledTargetSize = cachedScaledTargetSize * Math.Max(1, Zoom);

        // The gap between the camera's integer point and its exact position, minus half the bleed,
        // times the scale. This shifts the bleed-sized image so fractional camera motion shows on
        // screen without moving sprites.
        _subPixelOffset =
            new Vector2(Camera.Position.Point().X - Camera.Position.X - (CAMERA_BLEED / 2),
            Camera.Position.Point().Y - Camera.Position.Y - (CAMERA_BLEED / 2)) * Viewport.Scale;

        _outputRectangle = new Rectangle(
            (_subPixelOffset * Zoom) + ((cachedScaledTargetSize - scaledTargetSize) / 2),
            scaledTargetSize);

        // Set for a non-integer scale such as 2.5 or for any zoom other than 1, which routes the
        // gameplay image through the pixel shader. An integer scale at zoom 1 uses the simple
        // shader.
        bool pixelPerfect = !Viewport.Scale.IsInteger() || Zoom != 1;

        var playerRenderingShader = pixelPerfect ? _pixelShader : _simpleShader;

        bool uiPixelPerfect = !Viewport.Scale.IsInteger() || UiZoom != 1;
        var uiRenderingShader = uiPixelPerfect ? _pixelShader : _simpleShader;

        if (pixelPerfect)
        {
            var tempTargetSize = ((Texture2D)_tempTarget!).Bounds.Size();

            // Ratio of source width to destination width. For example, a 340-wide temp target
            // drawn 1020 wide gives 0.333.
            float scale = (tempTargetSize.ToVector2() / _outputRectangle.Size).X;

            ShaderHelper.TrySetParameter(_pixelShader, "textureSize", new XnaVector2(tempTargetSize.X, tempTargetSize.Y));
            ShaderHelper.TrySetParameter(_pixelShader, "texelsScale", new XnaVector2(scale, scale));
        }

        Effect finalRenderingShader;

        // Outside screen rendering the rain mask is still produced for the overlay near the end of
        // this method. On screen it is produced only under the same condition that later draws
        // rain; otherwise the batch is discarded.
        if (!RenderToScreen || (_lowResEffectsBuffer is not null && Rain > 0 && ScreenFade <= 0.5f))
        {
            _graphicsDevice.SetRenderTarget(_tempTargets[3]);
            _graphicsDevice.Clear(Color.Black);
            RainMaskBatch.End();
        }
        else
        {
            RainMaskBatch.GiveUp(); // skip rendering
        }

        // Floor goes into its own scratch target on BackColor so it can serve both as the main
        // backdrop and as the reflection backdrop.
        _graphicsDevice.SetRenderTarget(_tempTargets[2]);
        _graphicsDevice.Clear(BackColor);
        FloorBatch.End();

        if (RenderToScreen)
        {
            RenderReflections();
        }
        else
        {
            ReflectedBatch.GiveUp();
            ReflectionMaskBatch.GiveUp();
        }

        // Silhouettes are kept apart and tinted later over the main target.
        _graphicsDevice.SetRenderTarget(_tempTargets[1]);
        _graphicsDevice.Clear(Color.Transparent);
        Silhouette.End();


        // First use of _uiTarget: the game UI is drawn here, composited onto the main target
        // below, and the target is cleared and reused for the regular UI afterwards.
        _graphicsDevice.SetRenderTarget(_uiTarget);
        _graphicsDevice.Clear(Color.Transparent);
        if (!HideUiBatches)
        {
            GameUiBatch.End();
        }
        else
        {
            GameUiBatch.GiveUp();
        }


        // Set the final target to the main target
        // (This might get overwritten byte the special batches)
        _graphicsDevice.SetRenderTarget(_mainTarget);
        // The floor is the base layer. The reflections are then blended through custom shader 6,
        // which reads the reflection mask that RenderReflections left in _maskTarget; this must
        // happen before RenderPaletteMask overwrites that target.
        RenderServices.DrawTextureQuad(_tempTargets[2], _tempTargets[2].Bounds, _mainTarget!.Bounds, Color.White, BlendState.AlphaBlend, Game.Data.ShaderSimple);
        RenderServices.DrawTextureQuad(_reflectedTarget!, _reflectedTarget!.Bounds, _mainTarget.Bounds, Color.White, BlendState.AlphaBlend, Game.Data.CustomGameShaders[6]);

        DebugSnapshot.StartStopwatch("Gameplay batch");

        // Gameplay sprites draw onto the main target on top of floor and reflections.
        GameplayBatch.End();

        DebugSnapshot.StartStopwatch("Internal render 2");
        // The main target is passed at this point, before silhouettes, rain and game UI are added
        // to it.
        TakeScreenshotIfNecessary(_mainTarget);

        // The render target is still the main target. The tint's alpha swings between 0.3 and 0.7
        // at a fast rate: 0.5 plus 0.2 times sin(time*20).
        RenderServices.DrawTextureQuad(_tempTargets[1], _tempTargets[1].Bounds, _tempTargets[1].Bounds,
            Palette.Colors[6] * (0.5f + (0.2f * MathF.Sin(Game.NowUnscaled * 20))),
            BlendState.AlphaBlend, _silhouetteShader);

        DebugSnapshot.StartStopwatch("Rain");

        // Same condition used when deciding to render the rain mask, so the mask in [3] is current
        // whenever rain draws.
        if (_lowResEffectsBuffer is not null && Rain > 0 && ScreenFade <= 0.5f)
        {
            RenderRainEffect(((Texture2D)_mainTarget).Bounds, _tempTargets[3]);
        }

        DebugSnapshot.StartStopwatch("Mask and Lights");

        // Obtain the palette mask
        RenderServices.DrawTextureQuad(_uiTarget!, _uiTarget!.Bounds, _uiTarget.Bounds, Color.White, BlendState.AlphaBlend, Game.Data.ShaderSimple);
        // _maskTarget is reused here for the palette mask; its reflection-mask content was already
        // consumed at the reflection composite above.
        _graphicsDevice.SetRenderTarget(_maskTarget);
        RenderPaletteMask();

        // Lights render on black so they can be added later with additive blending.
        _graphicsDevice.SetRenderTarget(_tempTargets[0]);
        _graphicsDevice.Clear(Color.Black);
        LightBatch.End();

        DebugSnapshot.StartStopwatch("Main Ui");

        _graphicsDevice.SetRenderTarget(_uiTarget);
        _graphicsDevice.Clear(Color.Transparent);
        if (!HideUiBatches)
        {
            UiBatch.End();
        }
        else
        {
            UiBatch.GiveUp();
        }

        DebugSnapshot.StartStopwatch("Compute palettes");

        // Recompute the Ordered Palette Layers
        OrderedPaletteLayers ??= PaletteLayers.OrderBy(x => -x.Key).Select(y => y.Key).ToImmutableArray();

        // Pushes the palette mask and the current palette layers into the fixed palette shader
        // before it is used.
        ShaderServices.UpdateFixedPaletteShader(_maskTarget!, this);

        if (UseCustomShader)
        {
            finalRenderingShader = _fixedPaletteShader!;
        }
        else
        {
            finalRenderingShader = _simpleShader!;
            ShaderHelper.SetTechnique(finalRenderingShader, "DefaultTechnique");
        }

        DebugSnapshot.StartStopwatch("Apply fixed palette");

        // The palette is applied to the whole main target, written opaquely into the temp target.
        _graphicsDevice.SetRenderTarget(_tempTarget);
        _graphicsDevice.Clear(BackColor);

        RenderServices.DrawTextureQuad(
            _mainTarget,
            _mainTarget.Bounds,
            new Rectangle(Vector2.Zero, ((Texture2D)_mainTarget).Bounds.Size()),
            Color.White,
            finalRenderingShader,
            BlendState.Opaque,
            false);

        DebugSnapshot.StartStopwatch("Effects");

        // When any effect is active, the low-res buffer is cleared and bound so the glitch and
        // vignette passes below write into it.
        bool applyEffects = Glitch > 0 || Neverway > 0 || Fog > 0;

        if (applyEffects)
        {
            _graphicsDevice.SetRenderTarget(_lowResEffectsBuffer);
            _graphicsDevice.Clear(Color.Transparent);
        }

        // Apply glitch effect
        if (Glitch > 0 && UseCustomShader && _lowResEffectsBuffer is not null)
        {
            if (_effectsDirty)
            {
                ShaderHelper.SetParameter(_glitchShader, "glitch", Glitch);
            }

            // The timer advances in 0.1 steps and wraps every 8 seconds. For example, at 10.07
            // seconds: 30.21 rounds to 30.2, and 30.2 mod 24 is 6.2.
            ShaderHelper.SetParameter(_glitchShader, "timer", (float)(Math.Round(Game.NowUnscaled * 3, 1) % 24));

            RenderServices.DrawTextureQuad(
                _tempTarget!,
                _tempTarget!.Bounds,
                _lowResEffectsBuffer.Bounds,
                Color.White * Glitch,
                _glitchShader,
                BlendState.Opaque,
                false);
        }

        // Apply vignette effect
        if (_lowResEffectsBuffer is not null && Neverway > 0)
        {
            if (_effectsDirty)
            {
                ShaderHelper.SetParameter(_vignetteShader, "amount", Neverway);
                ShaderHelper.SetParameter(_vignetteShader, "echo", NeverwayEcho);
            }

            ShaderHelper.SetParameter(_vignetteShader, "base", ((Texture2D)_mainTarget));
            ShaderHelper.SetParameter(_vignetteShader, "worldPos",
                new Vector3(Camera.Position.ToXnaVector2(), NeverwayZoom));

            ShaderHelper.SetParameter(_vignetteShader, "time", Game.Now);

            RenderServices.DrawTextureQuad(
                _tempTarget!, _tempTarget!.Bounds, _tempTarget.Bounds,
                Color.White, _vignetteShader, BlendState.AlphaBlend, false);
        }

        DebugSnapshot.StartStopwatch("Assemble to final");

        // Assemble all the layers to the final target
        _graphicsDevice.SetRenderTarget(_finalTarget);

        // The blur path replaces the normal shader for this one frame, then clears both values.
        if (Blur > 0)
        {
            ShaderHelper.SetParameter(_blur, "blurAmount", Blur);
            ShaderHelper.SetParameter(_blur, "darkenAmount", BlurDarken);
            ShaderHelper.SetParameter(_blur, "darkenColor", Palette.Colors[1].ToVector3());

            RenderServices.DrawTextureQuad(
                _tempTarget!, _tempTarget!.Bounds, _outputRectangle,
                Color.White, _blur, BlendState.Opaque,
                true);
            Blur = 0;
            BlurDarken = 0;
        }
        else
        {
            RenderServices.DrawTextureQuad(
                _tempTarget!, _tempTarget!.Bounds, _outputRectangle,
                Color.White, playerRenderingShader, BlendState.Opaque,
                pixelPerfect);
        }

        // The effects buffer is alpha-blended over the assembled gameplay image at the same output
        // rectangle.
        if (applyEffects && _lowResEffectsBuffer is not null)
        {
            RenderServices.DrawTextureQuad(
                _lowResEffectsBuffer, _lowResEffectsBuffer.Bounds, _outputRectangle,
                Color.White, playerRenderingShader, BlendState.AlphaBlend, pixelPerfect);
        }

        // Light buffer
        RenderServices.DrawTextureQuad(
            _tempTargets[0], _tempTargets[0].Bounds, _outputRectangle,
            Color.White * (1f - ScreenFade), Game.Data.CustomGameShaders[7], BlendState.Additive,
            false);

        // The filter runs only when toggled on, with a positive amount and a non-blank texture
        // name.
        if (FilterToggle && FilterAmount > 0 && !string.IsNullOrWhiteSpace(FilterTexture))
        {
            // Update loaded texture
            if (_filterTexture is null || FilterTexture != _lastFilterTexture)
            {
                _filterTexture = Game.Data.FetchTexture("images/filter_" + FilterTexture);
                _lastFilterTexture = FilterTexture;
            }

            if (_filterTexture is not null)
            {
                // Wipe the high definition buffer
                _graphicsDevice.SetRenderTarget(_hdEffectsBuffer);
                _graphicsDevice.Clear(Color.Black);

                // The filter samples the final target, so it renders into the separate HD buffer,
                // and that buffer is then blended back onto the final target.
                ShaderHelper.SetParameter(_filterShader, "overlay", _filterTexture);
                ShaderHelper.SetParameter(_filterShader, "overlayWeight", FilterAmount);
                ShaderHelper.SetParameter(_filterShader, "waveBaseStrength", FilterDistortion);
                ShaderHelper.SetParameter(_filterShader, "time", Game.NowUnscaled);
                ShaderHelper.SetParameter(_filterShader, "worldPos",
                    new Vector3(Camera.Position.ToXnaVector2(), NeverwayZoom));

                RenderServices.DrawTextureQuad(
                    _finalTarget!, _finalTarget!.Bounds, _hdEffectsBuffer!.Bounds,
                    Color.White * 1, _filterShader, BlendState.Opaque, true);

                _graphicsDevice.SetRenderTarget(_finalTarget);

                RenderServices.DrawTextureQuad(
                    _hdEffectsBuffer, _hdEffectsBuffer.Bounds, _finalTarget.Bounds,
                    Color.White, BlendState.AlphaBlend, Game.Data.ShaderSimple, RenderServices.BLEND_NORMAL);
            }
        }

        // The temp target is reused to hold the UI after it passes through the palette shader.
        _graphicsDevice.SetRenderTarget(_tempTarget);
        _graphicsDevice.Clear(Color.Transparent);

        // If CUP disabled we know nothing will matter
        if (!UiCutsPalette)
        {
            // Use the last palette texture (the base's)
            finalRenderingShader.Parameters["mask"]?.SetValue(_maskTarget);
        }
        else if (CustomUiPalette)
        {
            finalRenderingShader.Parameters["mask"]?.SetValue(SharedResources.GetOrCreatePixel());
        }
        else
        {
            // No mask
            finalRenderingShader.Parameters["mask"]?.SetValue(_blackPixel);
        }

        // The UI goes through the same shader as the gameplay, with the mask chosen above deciding
        // how the palette affects it.
        RenderServices.DrawTextureQuad(
            _uiTarget,
            _uiTarget.Bounds,
            new Rectangle(Vector2.Zero, ((Texture2D)_uiTarget).Bounds.Size()),
            Color.White, finalRenderingShader, BlendState.AlphaBlend, false);

        // The HD UI batch is discarded every frame.
        HdUiBatch.GiveUp();

        _graphicsDevice.SetRenderTarget(_finalTarget);

        // Unlike the gameplay rectangle, this one has no sub-pixel offset, so the UI does not move
        // with camera motion. For example, a 340x200 target at scale 3 is 1020x600; with UiZoom 2
        // it becomes 2040x1200 with its origin at (-510, -300).
        Rectangle scaledUiRectangle = new(Vector2.Zero, ((Texture2D)_tempTarget).Bounds.Size() * Viewport.Scale);

        Vector2 scaledUiSize = scaledUiRectangle.Size * Math.Max(1, UiZoom);

        Rectangle uiRectangle =
            new(scaledUiRectangle.TopLeft + ((scaledUiRectangle.Size - scaledUiSize) / 2), scaledUiSize);

        if (uiPixelPerfect)
        {
            var tempTargetSize = ((Texture2D)_tempTarget).Bounds.Size();

            // The ratio uses the gameplay output rectangle, the same value computed for the
            // gameplay pass.
            float scale = (tempTargetSize.ToVector2() / _outputRectangle.Size).X;

            ShaderHelper.TrySetParameter(_pixelShader, "textureSize", new XnaVector2(tempTargetSize.X, tempTargetSize.Y));
            ShaderHelper.TrySetParameter(_pixelShader, "texelsScale", new XnaVector2(scale, scale));
        }

        RenderServices.DrawTextureQuad(
            _tempTarget!, _tempTarget!.Bounds, uiRectangle,
            Color.White, uiRenderingShader, BlendState.AlphaBlend, uiPixelPerfect);

        // Overlay for views not drawn to the screen: the palette mask in yellow and the rain mask
        // in red, added on top. Normally each is at most 0.125 bright (clamp of sin from 0 to 1,
        // times 0.25, times 0.5). Holding Left Alt raises the floor to 0.8 and the multiplier to
        // 1, giving 0.4 to 0.5.
        if (!RenderToScreen)
        {
            float amount = 0;
            float mul = 0.25f;
            if (Game.Input.Down(Keys.LeftAlt))
            {
                amount = 0.8f;
                mul = 1f;
            }
            RenderServices.DrawTextureQuad(
                _maskTarget!, _maskTarget!.Bounds, _finalTarget!.Bounds,
                Color.Yellow * Math.Clamp(MathF.Sin(Game.NowUnscaled), amount, 1) * mul * 0.5f, BlendState.Additive, Game.Data.ShaderSimple);

            RenderServices.DrawTextureQuad(
                _tempTargets[3], _tempTargets[3].Bounds, _finalTarget.Bounds,
                Color.Red * Math.Clamp(MathF.Cos(Game.NowUnscaled), amount, 1) * mul * 0.5f, BlendState.Additive, Game.Data.ShaderSimple);
        }

        DebugSnapshot.StartStopwatch("Cinematic borders");

        // Borders are drawn after the UI so they cover it.
        DrawCinematicBorders();

        DebugSnapshot.StartStopwatch("Special FinalBatch");

        // The final batch draws last onto the final target. Its effect is the custom effect if one
        // is set, otherwise the palette shader when custom shaders are in use. If neither applies,
        // the batch keeps whatever effect it already had.
        Batch2D finalBatch = _spriteBatches[10];
        _graphicsDevice.SetRenderTarget(_finalTarget);

        if (FinalBatchCustomEffect is not null)
        {
            finalBatch.Effect = FinalBatchCustomEffect;
        }
        else if (UseCustomShader && finalRenderingShader is not null)
        {
            var fixedPalette = finalRenderingShader;

            // The technique and LUT are refreshed only when the shared data is flagged dirty, and
            // the flag is then cleared. Unknown values fall through to Passthrough.
            if (RoadGame.RenderContextSharedData.FixedPaletteDirty)
            {
                switch (RoadGame.RenderContextSharedData.UseLUTPalette)
                {
                    case RenderContextSharedData.FixedPaletteTechinique.LUT_AlphaChannel:
                        fixedPalette.SetTechnique("LUT_A");
                        break;
                    case RenderContextSharedData.FixedPaletteTechinique.LUT_RedChannel:
                        fixedPalette.SetTechnique("LUT_R");
                        break;
                    case RenderContextSharedData.FixedPaletteTechinique.LUT_Debug:
                        fixedPalette.SetTechnique("LUTDebug");
                        break;
                    case RenderContextSharedData.FixedPaletteTechinique.LUT_Debug_Alpha:
                        fixedPalette.SetTechnique("LUTDebugAlpha");
                        break;
                    case RenderContextSharedData.FixedPaletteTechinique.Search:
                        fixedPalette.SetTechnique("SearchAlgorithm");
                        break;
                    default:
                    case RenderContextSharedData.FixedPaletteTechinique.Passthrough:
                        fixedPalette.SetTechnique("Passthrough");
                        break;
                }

                ShaderHelper.SetParameter(_fixedPaletteShader, "paletteLUT",
                    RoadGame.RenderContextSharedData.GetOrGeneratePaletteLUT(Game.GraphicsDevice, Palette.ColorsVector3, RoadGame.RenderContextSharedData.LUTPaletteResolution));

                RoadGame.RenderContextSharedData.FixedPaletteDirty = false;
            }

            // The weight is scaled, so a FinalBatchMaskWeight of 1 becomes 0.65. The white pixel
            // replaces the UI mask; the UI has already been drawn at this point, so overwriting
            // the mask does not affect it.
            fixedPalette.Parameters["maskWeight"].SetValue(FinalBatchMaskWeight * 0.65f);
            fixedPalette.Parameters["mask"]?.SetValue(SharedResources.GetOrCreatePixel());

            finalBatch.Effect = finalRenderingShader;
        }
        finalBatch.End();

        DebugSnapshot.StartStopwatch("Editor/Debug batches");

        // The shared sprite shader's technique is switched before each batch ends, so DebugFx
        // draws with "DiagonalLines" and the Debug batch draws with "Alpha".
        if (_useDebugBatches)
        {
            GameLogger.Verify(_debugTarget is not null);
            _graphicsDevice.SetRenderTarget(_debugTarget);
            _graphicsDevice.Clear(Color.Transparent);

            Effect shader = Game.Data.ShaderSprite;
            shader?.SetTechnique("DiagonalLines");

            Effect inputShader = Game.Data.ShaderSprite;
            inputShader?.SetParameter("inputTime", Game.Now);

            DebugFxBatch.End();

            Effect alphaShader = Game.Data.ShaderSprite;
            alphaShader?.SetTechnique("Alpha");

            GetBatch(8).End();

            _graphicsDevice.SetRenderTarget(_finalTarget);
            // The debug image is drawn at the sub-pixel offset and enlarged by the scaled bleed on
            // each axis, so it lines up with the shifted gameplay image.
            RenderServices.DrawTextureQuad(_debugTarget!, _debugTarget!.Bounds, new Rectangle(_subPixelOffset, _finalTarget!.Bounds.Size() + (Viewport.Scale * CAMERA_BLEED * 2)),
                Color.White, Game.Data.ShaderSimple, BlendState.AlphaBlend, false);
        }

        DebugSnapshot.StartStopwatch("Final render (To the screen!)");

        // Render to the default buffer (the screen!)
        _graphicsDevice.SetRenderTarget(null);

        // A countdown: the frame on which it reaches zero saves the finished final target. A value
        // of 2, for example, saves on the second frame from now.
        if (_takeGameplayScreenShot > 0)
        {
            _takeGameplayScreenShot--;
            if (_takeGameplayScreenShot == 0)
            {
                SaveScreenshot(_finalTarget, _finalTarget!.Bounds.Size());
            }
        }
        if (RenderToScreen)
        {
            _graphicsDevice.Clear(ShaderServices.DarkestColor);

            if (_debugTargetPreview is null || PreviewState == BatchPreviewState.None)
            {
                // Centres the final target on the back buffer. For example, a 1920x1080 viewport
                // and a 1600x900 target put it at (160, 90); odd gaps are truncated by the integer
                // cast.
                Vector2 diff = new(_graphicsDevice.Viewport.Width - _finalTarget!.Width, _graphicsDevice.Viewport.Height - _finalTarget.Height);

                Point pos = new((int)(diff.X / 2f), (int)(diff.Y / 2f));
                IntRectangle renderRectangle = new(pos.X, pos.Y, _finalTarget.Width, _finalTarget.Height);

                Rectangle originalRectangle = new(0, 0, _finalTarget.Width, _finalTarget.Height);
                RenderServices.DrawTextureQuad(_finalTarget, originalRectangle, renderRectangle,
                    Color.White, Game.Data.ShaderSimple, BlendState.Opaque, false);


                // The one-shot copy reuses the same rectangles. The back buffer is rebound
                // afterwards.
                if (_drawFinalOutupWhenAvailable is not null)
                {
                    _graphicsDevice.SetRenderTarget(_drawFinalOutupWhenAvailable);
                    RenderServices.DrawTextureQuad(_finalTarget, originalRectangle, renderRectangle, Color.White, Game.Data.ShaderSimple, BlendState.AlphaBlend, false);
                    _drawFinalOutupWhenAvailable = null;
                    _graphicsDevice.SetRenderTarget(null);
                }
            }
            else
            {
                // The preview is either stretched to the final target's size or drawn at its own
                // size.
                RenderServices.DrawTextureQuad(_debugTargetPreview, _debugTargetPreview.Bounds, PreviewStretch ? _finalTarget!.Bounds : _debugTargetPreview.Bounds,
                                    Color.White, Game.Data.ShaderSimple, BlendState.Opaque, false);
            }
        }

        Camera.Unlock();

        // Cleared only at the end of a full frame, so every pass in this frame sees the dirty
        // state.
        _effectsDirty = false;

        DebugSnapshot.EndSnapshot();

        _rendering = false;
    }

    //Rain effect
    private void RenderRainEffect(Rectangle rectangle, RenderTarget2D? mask)
    {
        if (_rainShader is null)
        {
            return;
        }

        // Update the parameters
        _rainShader.SetParameter("mask", mask);

        _rainShader.SetParameter("worldPos",
                    new Vector3(Camera.Position.ToXnaVector2(), NeverwayZoom));

        _rainShader.SetParameter("time", Game.Now);

        if (_lastRain != Rain) // Only update if it changes
        {
            _rainShader.SetParameter("rainAmount", Rain);
            _rainShader.SetParameter("rainAlpha", RainAlpha);

            _lastRain = Rain;
        }

        RenderServices.DrawTextureQuad(SharedResources.GetOrCreatePixel(),
           Rectangle.One, rectangle, Color.White, _rainShader, BlendState.Additive, false);
    }

    /// <summary>
    /// Expects _maskTarget to be bound. It clears the target to black and draws the palette batch,
    /// then draws the UI over it. Without a custom UI palette the UI is tinted black, cutting it
    /// out of the mask; with one it is washed white.
    /// </summary>
    private void RenderPaletteMask()
    {
        _graphicsDevice.Clear(Color.Black);
        PaletteMaskBatch.End();

        if (!CustomUiPalette)
        {
            RenderServices.DrawTextureQuad(_uiTarget!,
                _tempTarget!.Bounds, _tempTarget.Bounds,
                Color.Black, BlendState.AlphaBlend, Game.Data.ShaderSimple);
        }
        else
        {
            RenderServices.DrawTextureQuad(_uiTarget!,
                _tempTarget!.Bounds, _tempTarget.Bounds,
                Color.White, BlendState.AlphaBlend, Game.Data.ShaderSprite,
                RenderServices.BLEND_WASH);
        }
    }

    /// <summary>
    /// Fills the reflection target with the floor as a backdrop plus the reflected sprites. It then
    /// draws the reflection areas into _maskTarget and gives them to the mask shader, which End
    /// uses when compositing the reflection target.
    /// </summary>
    private void RenderReflections()
    {
        _graphicsDevice.SetRenderTarget(_reflectedTarget);
        _graphicsDevice.Clear(Color.Transparent);

        // Since we already rendered the main buffer, render it behind the reflected area
        RenderServices.DrawTextureQuad(_tempTargets[2], _tempTargets[2].Bounds, _mainTarget!.Bounds, Color.White, BlendState.Opaque, Game.Data.ShaderSimple);

        ReflectedBatch.End();

        _graphicsDevice.SetRenderTarget(_maskTarget);
        _graphicsDevice.Clear(Color.Transparent);

        ReflectionMaskBatch.End();
        _maskShader!.Parameters["mask"]?.SetValue(_maskTarget);

        // Rain makes ripples stronger and faster. Without rain, the calm values are only uploaded
        // on frames where _effectsDirty is set or rain ripples were last applied.
        if (Rain > 0 && ScreenFade <= 0.5f)
        {
            // Rain values: double-speed time, amplitude 500, frequency 10 and scale 7, uploaded on
            // every rainy frame.
            _maskShader.Parameters["Time"]?.SetValue(Game.Now * 2);
            _maskShader.Parameters["RippleAmplitude"]?.SetValue(500);
            _maskShader.Parameters["RippleFrequency"]?.SetValue(10f);
            _maskShader.Parameters["Scale"]?.SetValue(7f);
            _rainRipples = true;
        }
        else
        {
            _maskShader.Parameters["Time"]?.SetValue(Game.Now);
            if (_effectsDirty || _rainRipples)
            {
                _rainRipples = false;
                // The calm values are uploaded when the effects change, and again once the rain stops.
                _maskShader.Parameters["RippleAmplitude"]?.SetValue(10);
                _maskShader.Parameters["RippleFrequency"]?.SetValue(0.01f);
                _maskShader.Parameters["Scale"]?.SetValue(1f);
            }
        }
        // Camera offset is set every frame so the ripples stay fixed in the world as the camera
        // moves.
        _maskShader.Parameters["CameraOffset"]?.SetValue(Camera.Position.ToXnaVector2());
    }

    /// <summary>
    /// Draws blue noise across the whole back buffer through the noise shader and unlocks the
    /// camera. It skips every other pass in End.
    /// </summary>
    private void RenderNoiseMode()
    {
        _graphicsDevice.SetRenderTarget(null);

        // We still need to Give Up to the spritebatches, because we want to keep rendering stuff even if we aren't rendering them yet.
        foreach (var b in _spriteBatches)
        {
            b?.GiveUp();
        }

        _noiseShader.SetParameter("dimensions", Camera.Size);
        _noiseShader.SetParameter("time", (float)Game.NowUnscaled);
        var tex = Game.Data.FetchTexture(Path.Join("images", "blue_noise"));
        RenderServices.DrawTextureQuad(tex, tex.Bounds, _graphicsDevice.Viewport.Bounds,
                    Color.White, _noiseShader, BlendState.Opaque, Game.Profile.ScalingFilter);

        Camera.Unlock();
    }

    private void DrawCinematicBorders()
    {
        // draw cinematic border
        if (CinematicBorderAmount > 0)
        {
            // calculate a "rectangle" for both the top and bottom
            int height = (int)(Ease.BackOutSm(CinematicBorderAmount) * _cinematicBorderMaxSize * Viewport.Scale.Y);

            RenderServices.DrawTextureQuad(SharedResources.GetOrCreatePixel(), Rectangle.One, new Rectangle(0, 0, _graphicsDevice.Viewport.Width, height),
                CinematicBorderColor, Game.Data.ShaderSimple, BlendState.Opaque, false);

            RenderServices.DrawTextureQuad(SharedResources.GetOrCreatePixel(), Rectangle.One, new Rectangle(0, _graphicsDevice.Viewport.Height - height, _graphicsDevice.Viewport.Width, height),
                CinematicBorderColor, Game.Data.ShaderSimple, BlendState.Opaque, false);
        }
    }

    /// <summary>
    /// Rebuilds every size-dependent target. The gameplay targets are camera size plus twice
    /// CAMERA_BLEED; the final target and HD effects buffer match the viewport output rectangle.
    /// Targets created here are disposed before replacement, while the rest go through
    /// SetupRenderTarget. It ends by setting _sizeDirty so the next End re-uploads shader sizes.
    /// </summary>
    [MemberNotNull(nameof(_lowResEffectsBuffer), nameof(_reflectedTarget), nameof(_hdUiTarget), nameof(_hdEffectsBuffer), nameof(_lightTarget), nameof(_maskTarget))]
    protected override void UpdateViewport()
    {
        if (_updatingViewport)
        {
            throw new Exception("Multiple concurrent calls to UpdateViewport detected, this is bad.");
        }

        if (_rendering)
        {
            throw new Exception("Cannot update viewport while rendering is in progress. This is extremelly bad.");
        }

        _updatingViewport = true;
        _viewportUpdates++;

        // Render target creation
        Point bufferSize = new(Camera.Width + (CAMERA_BLEED * 2), Camera.Height + (CAMERA_BLEED * 2));

        _maskTarget?.Dispose();

        _maskTarget = new RenderTarget2D(_graphicsDevice, bufferSize.X, bufferSize.Y, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);

        _reflectedTarget?.Dispose();

        _reflectedTarget = new RenderTarget2D(_graphicsDevice, bufferSize.X, bufferSize.Y, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);

        _lowResEffectsBuffer?.Dispose();

        _lowResEffectsBuffer = new RenderTarget2D(_graphicsDevice, bufferSize.X, bufferSize.Y, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
        IntRectangle outputRectangle = Viewport.OutputRectangle;
        Point gameBufferSize = outputRectangle.Size;

        // The main targets have a bleed to allow the simulated camera movements without moving all the elements.
        // NOTE: This is NOT optional, _mainTarget needs to contain a bleed so the player can't see past the camera when it's moving.
        _uiTarget = SetupRenderTarget(_uiTarget, "Ui", bufferSize.X, bufferSize.Y);
        _mainTarget = SetupRenderTarget(_mainTarget, "Main", bufferSize.X, bufferSize.Y, draw: true);
        _tempTarget = SetupRenderTarget(_tempTarget, "Temp", bufferSize.X, bufferSize.Y);
        _lightTarget = SetupRenderTarget(_lightTarget, "Light", bufferSize.X, bufferSize.Y);
        _debugTarget = SetupRenderTarget(_debugTarget, "Debug", bufferSize.X, bufferSize.Y);
        _finalTarget = SetupRenderTarget(_finalTarget, $"Final-{DiagnosticsUpdateViewportCount}", Calculator.RoundToInt(gameBufferSize.X), Calculator.RoundToInt(gameBufferSize.Y), draw: true);

        for (int i = 0; i < TEMP_TARGETS_COUNT; i++)
        {
            _tempTargets[i] = SetupRenderTarget(_tempTargets[i], $"Small-Temp-{i}", bufferSize.X, bufferSize.Y);
        }

        _hdUiTarget?.Dispose();

        _hdUiTarget = new RenderTarget2D(_graphicsDevice, bufferSize.X, bufferSize.Y, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);

        _hdEffectsBuffer?.Dispose();

        // Must match the final target, because the filter pass draws between the two at full
        // bounds.
        _hdEffectsBuffer = new RenderTarget2D(_graphicsDevice, _finalTarget!.Width, _finalTarget.Height, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);

        // GameBufferSize excludes the bleed, unlike the buffers above.
        GameBufferSize = new(Camera.Width, Camera.Height);
        _cachedBleedTargetSize = bufferSize.ToVector2();

        _sizeDirty = true;
        _updatingViewport = false;
    }

    /// <summary>
    /// Every size comes from the bleed-inclusive buffer size, except the glitch dimensions, which
    /// use the plain camera size.
    /// </summary>
    private void UpdateShaderSizes()
    {
        ShaderHelper.SetParameter(_maskShader, "TextureSize", _cachedBleedTargetSize.ToXnaVector2());
        ShaderHelper.SetParameter(_silhouetteShader, "TextureSize", _cachedBleedTargetSize.ToXnaVector2());

        ShaderHelper.SetParameter(_rainShader, "screenSize", _cachedBleedTargetSize.ToXnaVector2());
        ShaderHelper.SetParameter(_glitchShader, "dimensions", Camera.Size);
        ShaderHelper.SetParameter(_vignetteShader, "screenSize", _cachedBleedTargetSize.ToXnaVector2());
        ShaderHelper.SetParameter(_blur, "textureSize", _cachedBleedTargetSize.ToXnaVector2());
    }

    /// <summary>
    /// The base disposal runs first; the targets and pixel this class created directly are then
    /// released.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();

        _blackPixel?.Dispose();

        _maskTarget?.Dispose();

        _reflectedTarget?.Dispose();

        _lowResEffectsBuffer?.Dispose();

        _hdUiTarget?.Dispose();

        _lightTarget?.Dispose();
    }

    #region Palette Management

    /// <summary>
    /// This moves the layer at `priority` to slot `to`, renamed with a "baked_" prefix. If `to` is
    /// already taken, the two are merged. It returns false if `priority` is empty.
    /// OrderedPaletteLayers is reset here.
    /// </summary>
    public bool BakePaletteIfExists(int priority, int to, bool destroy = false)
    {
        if (PaletteLayers.ContainsKey(priority))
        {
            // The with-expression yields a renamed copy, and the original key is removed before
            // the slot at `to` is examined. Merging is done as layer.Merge(top), with the moved
            // layer as the receiver. With destroy set, the stored result starts fading out instead
            // of staying active.
            PaletteLayer layer = PaletteLayers[priority] with { Name = $"baked_{PaletteLayers[priority].Name}" };
            PaletteLayers.Remove(priority);

            if (PaletteLayers.ContainsKey(to))
            {
                PaletteLayer top = PaletteLayers[to];
                layer = layer.Merge(top);
                if (destroy)
                    PaletteLayers[to] = layer.Destroy(); // Destroy the new layer
                else
                    PaletteLayers[to] = layer;
            }
            else
            {
                if (destroy)
                    PaletteLayers[to] = layer.Destroy(); // Destroy the new layer
                else
                    PaletteLayers[to] = layer;
            }

            OrderedPaletteLayers = null;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Silently overwrites any layer at that priority and returns the priority, so callers can use
    /// it as a handle.
    /// </summary>
    public int AddPaletteLayer(int priority, PaletteLayer paletteLayer)
    {
        PaletteLayers[priority] = paletteLayer;
        OrderedPaletteLayers = null;

        return priority;
    }

    /// <summary>
    /// Same as AddPaletteLayer, but logs a warning when nothing existed at that priority.
    /// </summary>
    public int ReplacePaletteLayer(int priority, PaletteLayer paletteLayer)
    {
        if (!PaletteLayers.ContainsKey(priority))
        {
            GameLogger.Warning($"A palette layer with priority {priority} does not exist. Adding.");
        }

        PaletteLayers[priority] = paletteLayer;
        OrderedPaletteLayers = null;

        return priority;
    }

    /// <summary>
    /// With activeOnly, a layer that already has a destruction time, meaning it is fading out, is
    /// reported as absent.
    /// </summary>
    public PaletteLayer? TryGetPalette(int mainPaletteLayerId, bool activeOnly = false)
    {
        if (!PaletteLayers.ContainsKey(mainPaletteLayerId))
        {
            return null;
        }

        PaletteLayer layer = PaletteLayers[mainPaletteLayerId];
        if (activeOnly && layer.DestructionTime is not null)
        {
            return null;
        }

        return layer;
    }

    /// <summary>
    /// Every layer starts its fade-out rather than being removed, so the entries remain in the
    /// dictionary for now.
    /// </summary>
    public void ClearPaletteLayers()
    {
        foreach (int key in PaletteLayers.Keys)
        {
            // Fade it out, instead of removing immediately;
            PaletteLayers[key] = PaletteLayers[key].Destroy();
        }
        this.OrderedPaletteLayers = null;
    }

    /// <summary>
    /// Removes the layer with no fade; an unknown id is ignored, though the ordering cache is still
    /// cleared.
    /// </summary>
    public void RemovePaletteLayerImmediate(int id)
    {
        PaletteLayers.Remove(id);
        OrderedPaletteLayers = null;
    }

    /// <summary>
    /// Starts the fade-out only if none is in progress, so repeated calls do not restart it. The
    /// key set is unchanged, so the ordering cache is kept.
    /// </summary>
    public void RemovePaletteLayer(int id)
    {
        // Play the destroy animation;
        if (!PaletteLayers.ContainsKey(id))
        {
            return;
        }

        if (PaletteLayers[id].DestructionTime is null)
        {
            PaletteLayers[id] = PaletteLayers[id].Destroy();
        }
    }

    /// <summary>
    /// Sets the fade duration before starting the fade. A layer that is already fading keeps its
    /// original fade time.
    /// </summary>
    public void RemovePaletteLayer(int id, float fadeTime)
    {
        // Play the destroy animation;
        if (!PaletteLayers.ContainsKey(id))
        {
            return;
        }

        if (PaletteLayers[id].DestructionTime is null)
        {
            PaletteLayers[id] = (PaletteLayers[id] with { FadeTime = fadeTime }).Destroy();
        }
    }

    #endregion

    /// <summary>
    /// Only the latest target is kept; End fills it on its next on-screen frame without a preview,
    /// then forgets it.
    /// </summary>
    internal void DrawFinalOutupWhenAvailable(RenderTarget2D target)
    {
        _drawFinalOutupWhenAvailable = target;
    }
}
