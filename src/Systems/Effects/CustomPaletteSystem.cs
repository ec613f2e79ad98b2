/*
 * Applies a world's custom palette to the render context as two stacked palette layers, a main
 * palette and a mask palette, and also sets the UI palette flag and an optional filter texture.
 * Start applies a palette queued on the save, while OnAdded and OnActivated apply each watched
 * component. OnModified swaps both layers in place, and OnRemoved, OnDeactivated and Exit take
 * them off again. Each entry point returns at once when the active scene's render context is not a
 * RoadRenderContext.
 */
using Bang.Contexts;
using Bang.Systems;
using Murder;
using Murder.Core.Graphics;
using Road.Components;
using Road.Components.Effects;
using Road.Core;
using Road.Core.Graphics;
using Road.Services;
using System.Collections.Immutable;
using Bang;
using Bang.Entities;

namespace Road.Systems.Effects
{
    [Watch(typeof(WorldCustomPaletteComponent))]
    [Filter(typeof(WorldCustomPaletteComponent))]
    class CustomPaletteSystem : IStartupSystem, IReactiveSystem, IExitSystem
    {
        /// <summary>
        /// Base slot for custom layers: a palette takes slot base+Priority for its main layer and
        /// the next slot for its mask, so Priority 3 uses slots 203 and 204.
        /// </summary>
        public const int CUSTOM_PALETTE = 200;

        public void Start(Context context)
        {
            if (Game.Instance.ActiveScene?.RenderContext is not RoadRenderContext render)
                return;

            var save = SaveServices.TryGetSave();
            if (save?.QueueCustomPaletteForNextWorld is { } palette)
            {
                // The queue is cleared before applying, so a queued palette is used by only the
                // next world that starts.
                save.QueueCustomPaletteForNextWorld = null;
                ApplyPalette(render, palette);
            }
        }

        public void OnAdded(World world, ImmutableArray<Entity> entities)
        {
            if (Game.Instance.ActiveScene?.RenderContext is not RoadRenderContext render)
                return;

            foreach (var entity in entities)
            {
                var palette = entity.GetWorldCustomPalette();
                ApplyPalette(render, palette);
            }
        }

        private void ApplyPalette(RoadRenderContext render, WorldCustomPaletteComponent palette)
        {
            // Both layers are added only when the main slot is empty; if it already holds a
            // palette, nothing is re-added, but the UI palette and filter below are still updated.
            if (render.TryGetPalette(CUSTOM_PALETTE + palette.Priority, false) is null)
            {
                render.AddPaletteLayer(CUSTOM_PALETTE + palette.Priority,
                    new PaletteLayer(palette.Palette, new SinglePalette(palette.Palette), PaletteTarget.Main, 1));

                // An empty or whitespace CozyPalette falls back to "palette_cozy" for the mask
                // layer.
                var cozyPaletteName = string.IsNullOrWhiteSpace(palette.CozyPalette) ? "palette_cozy" : palette.CozyPalette;

                render.AddPaletteLayer(CUSTOM_PALETTE + palette.Priority + 1,
                    new PaletteLayer(cozyPaletteName, new SinglePalette(cozyPaletteName), PaletteTarget.Mask, 1));
            }

            render.CustomUiPalette = palette.CozyUiPalette;
            // A blank Filter leaves the current filter texture and amount as they were; a missing
            // FilterAmount becomes 0.
            if (!string.IsNullOrWhiteSpace(palette.Filter))
            {
                render.FilterTexture = palette.Filter;
                render.FilterAmount = palette.FilterAmount ?? 0;
            }
        }

        public void OnModified(World world, ImmutableArray<Entity> entities)
        {
            if (Game.Instance.ActiveScene?.RenderContext is not RoadRenderContext render)
                return;

            foreach (var entity in entities)
            {
                var palette = entity.GetWorldCustomPalette();
                // Replacing rather than adding lets an edited component update the same two slots
                // it was first given, with the same mask fallback as ApplyPalette.
                render.ReplacePaletteLayer(CUSTOM_PALETTE + palette.Priority,
                    new PaletteLayer(palette.Palette, new SinglePalette(palette.Palette), PaletteTarget.Main, 1)
                );

                var cozyPaletteName = string.IsNullOrWhiteSpace(palette.CozyPalette) ? "palette_cozy" : palette.CozyPalette;
                render.ReplacePaletteLayer(CUSTOM_PALETTE + palette.Priority + 1,
                    new PaletteLayer(cozyPaletteName, new SinglePalette(cozyPaletteName), PaletteTarget.Mask, 1));
                render.CustomUiPalette = palette.CozyUiPalette;

                if (!string.IsNullOrWhiteSpace(palette.Filter))
                {
                    render.FilterTexture = palette.Filter;
                    render.FilterAmount = palette.FilterAmount ?? 0;
                }
            }
        }

        public void OnRemoved(World world, ImmutableArray<Entity> entities)
        {
            if (Game.Instance.ActiveScene?.RenderContext is not RoadRenderContext render)
                return;

            foreach (var entity in entities)
            {
                var palette = entity.GetWorldCustomPalette();

                // The UI palette flag is reset for each removed entity, whichever palette had set
                // it.
                render.CustomUiPalette = false;

                if (render.TryGetPalette(CUSTOM_PALETTE + palette.Priority, true) is { })
                {
                    render.RemovePaletteLayer(CUSTOM_PALETTE + palette.Priority);
                    render.RemovePaletteLayer(CUSTOM_PALETTE + palette.Priority + 1);
                }

                // The filter is cleared only while it still matches this palette's filter, so a
                // filter set since by another source stays.
                if (render.FilterTexture == palette.Filter)
                {
                    render.FilterTexture = string.Empty;
                    render.FilterAmount = 0f;
                }
            }
        }

        /// <summary>
        /// Activation and deactivation reuse the add and remove paths.
        /// </summary>
        public void OnActivated(World world, ImmutableArray<Entity> entities) => OnAdded(world, entities);
        public void OnDeactivated(World world, ImmutableArray<Entity> entities) => OnRemoved(world, entities);

        public void Exit(Context context)
        {
            if (Game.Instance.ActiveScene?.RenderContext is not RoadRenderContext render)
                return;

            // Exit does the same cleanup as OnRemoved for every entity still in the context, so
            // the layers do not outlive the world.
            foreach (var entity in context.Entities)
            {
                var palette = entity.GetWorldCustomPalette();

                render.CustomUiPalette = false;

                if (render.TryGetPalette(CUSTOM_PALETTE + palette.Priority, true) is { })
                {
                    render.RemovePaletteLayer(CUSTOM_PALETTE + palette.Priority);
                    render.RemovePaletteLayer(CUSTOM_PALETTE + palette.Priority + 1);
                }

                if (render.FilterTexture == palette.Filter)
                {
                    render.FilterTexture = string.Empty;
                    render.FilterAmount = 0f;
                }
            }
        }
    }
}
