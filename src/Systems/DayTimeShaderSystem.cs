/*
 * Drives a day-night look from the save's time ratio. Each update eases a mask weight, cycles
 * three filter textures with a dip-and-return blend, passes the time to the main palette layer,
 * and toggles a midnight particle prefab kept under the camera-follow entity. Draw stores the
 * render context and registers the palette layers on demand, so Update does nothing before the
 * first Draw. When a world custom palette exists, Update and Draw both return early. Exit clears
 * the palette layers.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components.Effects;
using Road.Core;
using Road.Core.Graphics;
using Road.Services;
using System.Collections.Immutable;

namespace Road.Systems;

[Filter(typeof(WorldCustomPaletteComponent))]
public class DayTimeShaderSystem : IStartupSystem, IUpdateSystem, IMurderRenderSystem<RoadRenderContext>, IExitSystem
{
    public const int DAYTIME_PALETTE = 100;
    public const int DAYTIME_PALETTE_BAKED = 500;

    private readonly ImmutableArray<string> _daytimeFilters = ["greenmorning", "purplesunrise", "cyannight"];
    /// <summary>
    /// Blend progress between filters, from 0 to 1. Below 0.5 the old filter fades out and above
    /// 0.5 the new one fades in. Starting at 1 lets the first index change trigger a transition.
    /// </summary>
    private float _filterTransitionAmount = 1f;
    /// <summary>
    /// Index into _daytimeFilters. While it is -1 no filter texture is set.
    /// </summary>
    private int _currentFilter = -1;

    private Entity? _midnightParticles;

    private RoadRenderContext? _render;

    public void Update(Context context)
    {
        var render = _render;
        if (render == null)
        {
            return;
        }

        var customPalettes = context.World.TryGetUniqueWorldCustomPalette();

        // This system is repurposed for custom palettes when needed
        if (customPalettes is not null)
        {
            return;
        }

        float time = SaveServices.GetOrCreateSave().Time.TimeRatio;

        // Mask
        if (context.HasAnyEntity)
        {
            render.MaskWeight = Calculator.LerpSmooth(render.MaskWeight, 1, Game.DeltaTime, 0.4f);
        }
        else
        {
            // The target follows the clock between 0.8 and 0.87. For example, time 0.835 gives a
            // target of 0.5, and anything past 0.87 clamps to 1.
            float maskTargetWeight = Calculator.Clamp01(Calculator.Remap(time, 0.8f, 0.87f, 0f, 1f));
            render.MaskWeight = Calculator.LerpSmooth(render.MaskWeight, maskTargetWeight, Game.DeltaTime, 0.4f);
        }

        // Insert particles
        if (time >= 1)
        {
            // Particles are activated once time reaches 1 and deactivated only below 0.9. Between
            // those thresholds the current state is kept.
            _midnightParticles?.Activate();
        }
        else if (time < 0.9f)
        {
            _midnightParticles?.Deactivate();
        }

        if (_midnightParticles != null && _midnightParticles.IsActive)
        {
            if (context.World.TryGetUniqueEntityPlayer() is Entity player)
            {
                // While the prefab is active, each frame disables every particle child on interior
                // tiles and re-enables them outdoors.
                bool isInterior = MapServices.IsTileInterior(context.World, player);
                foreach (int id in _midnightParticles.Children)
                {
                    var midnightParticle = context.World.TryGetEntity(id);
                    if (midnightParticle is not null)
                    {
                        if (isInterior)
                        {
                            midnightParticle.SetDisableParticleSystem();
                        }
                        else
                        {
                            midnightParticle.RemoveDisableParticleSystem();
                        }
                    }
                }
            }
        }

        // Palette
        UpdatePalette(render, DAYTIME_PALETTE, time);

        // Filter
        int index = Math.Clamp(Calculator.FloorToInt(time * _daytimeFilters.Length), 0, _daytimeFilters.Length - 1);
        // The three filters split the time range evenly: time 0.5 gives floor(1.5) = 1, and time
        // 1.0 gives 3, clamped to 2. A new index starts a transition only after the previous one
        // has finished and the amount is back at 1.
        if (index != _currentFilter && _filterTransitionAmount == 1f)
        {
            _filterTransitionAmount = 0f;
        }
        else
        {
            // Progress advances 0.15 per second, so a full transition takes about 6.7 seconds and
            // the texture swaps at the midpoint, about 3.3 seconds in. When no filter has been
            // chosen yet, the index is taken on the first step.
            _filterTransitionAmount = Calculator.Clamp01(_filterTransitionAmount + Game.DeltaTime * 0.15f);
            if (_filterTransitionAmount > 0.5f || _currentFilter == -1)
            {
                _currentFilter = index;
            }
        }

        if (_currentFilter >= 0)
        {
            render.FilterTexture = _daytimeFilters[_currentFilter];
            if (_filterTransitionAmount < 0.5f)
            {
                // Before the swap the strength falls from 0.15 to 0, and after it the new filter
                // rises from 0 back to 0.15. For example, amount 0.75 gives 0.075.
                render.FilterAmount  = Calculator.Remap(_filterTransitionAmount, 0.0f, 0.5f, 1, 0f) * 0.15f;
            }
            else
            {
                render.FilterAmount = Calculator.Remap(_filterTransitionAmount, 0.5f, 1f, 0, 1f) * 0.15f;
            }
        }
    }

    public void Draw(RoadRenderContext render, Context context)
    {
        _render ??= render;

        var customPalettes = context.World.TryGetUniqueWorldCustomPalette();
        if (customPalettes is not null)
        {
            // This system is repurposed for custom palettes when needed
            return;
        }

        DrawImpl(render);
    }

    // self-activating palettes start not at the beginning, only after the draw event
    public static void DrawImpl(RoadRenderContext render)
    {
        // Ensure this doesn't need initialization
        if (render.TryGetPalette(DAYTIME_PALETTE) is null)
        {
            // Layers are registered only when layer 100 is missing, so repeated draws do not add
            // them again.
            InitDayTimePalette(render);
        }
    }

    public static void UpdatePalette(RoadRenderContext render, int mainPaletteId, float time)
    {
        // Does nothing until InitDayTimePalette has registered the layer.
        if (render.TryGetPalette(mainPaletteId) is not PaletteLayer paletteLayer)
        {
            return;
        }
        var acBlue = paletteLayer.Palette;
        acBlue.SetDelta(time);
    }

    public static void InitDayTimePalette(RoadRenderContext render)
    {
        RoadLibraryAsset dial = LibraryServices.GetRoadLibrary();

        render.CheckForOldPaletteLayers();
        // Render
        render.AddPaletteLayer(DAYTIME_PALETTE, new(
            "Day Time Palettes",
            new ArrayPalette(dial.DayTimePalettes),
            PaletteTarget.Main));

        render.AddPaletteLayer(DAYTIME_PALETTE+1, new(
            "palette_cozy",
            new SinglePalette("palette_cozy"),
            PaletteTarget.Mask));
    }

    public void Start(Context context)
    {
        Entity? cameraFollow = context.World.TryGetUniqueEntityCameraFollow();
        if (cameraFollow != null)
        {
            RoadLibraryAsset dial = LibraryServices.GetRoadLibrary();
            // The prefab is created only when a camera-follow entity exists. It stays attached as
            // that entity's child and starts deactivated, so Update's time thresholds decide when
            // it shows.
            _midnightParticles = Game.Data.GetAsset<PrefabAsset>(dial.MidnightParticles).CreateAndFetch(context.World);
            _midnightParticles.Reparent(cameraFollow);
            _midnightParticles.Deactivate();
        }
    }

    public void Exit(Context context)
    {
        _render?.ClearPaletteLayers();
    }
}
