/*
 * Draws the full-screen transition for the newest fade entity in one of three styles: a plain
 * colour rectangle, a shader glitch, or a textured leaf wipe rendered through an off-screen
 * target. The style is picked whenever a fade component is added or modified. Each draw also
 * mirrors whether any fade exists into the gameplay blackboard, removes older duplicate fades, and
 * destroys a fade-out once it completes. The reactive callbacks also choose the wipe texture and
 * set a sound value for the transition direction.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Microsoft.Xna.Framework.Graphics;
using Murder;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Services;
using System.Collections.Immutable;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace Road.Systems;

[DoNotPause]
[Filter(typeof(FadeScreenComponent))]
[Watch(typeof(FadeScreenComponent))]
public class FadeScreenRenderSystem : IReactiveSystem, IMurderRenderSystem<RoadRenderContext>, IStartupSystem
{
    /// <summary>
    /// Set in Track and read by Draw. It persists until the next add or modify.
    /// </summary>
    private FadeKind _kind = FadeKind.Fade;
    /// <summary>
    /// Off-screen target for the leaf wipe. It is sized to the camera and recreated when that size
    /// changes.
    /// </summary>
    private RenderTarget2D? _target;
    private string _texture = DefaultTexture;

    private const string DefaultTexture = "images\\full-screen-wipe";

    /// <summary>
	/// Aggressively clean-up <see cref="FadeScreenComponent"/> if there are multiple ones applied.
	/// </summary>
    public void Draw(RoadRenderContext render, Context context)
    {
        // This doesn't belong here, but it's to ensure the flag on the blackboard is up to date
        bool isFadeInActive = context.HasAnyEntity;
        // This runs before the empty check so the flag is also cleared once the last fade is gone.
        UpdateBlackboardState(isFadeInActive);

        if (!context.HasAnyEntity)
        {
            return;
        }

        // A disable component stops all fade drawing, but pending fades are destroyed only when it
        // asks for that.
        if (context.World.TryGetUniqueDisableSceneTransitionEffects() is DisableSceneTransitionEffectsComponent disable)
        {
            if (disable.CleanUpAnyPendingOnes)
            {
                // If another helper component decided that we should not show transition fade in / out effects we clean up any 
                // entities that should be there.
                foreach (var a in context.Entities)
                {
                    a.Destroy();
                }
            }
            return;
        }

        // Try to find the most updated one
        int last = -1;
        if (context.Entities.Length > 0)
        {
            float lastStartedTime = -1;

            // Walks from the end while keeping the latest start time seen so far. An entity is
            // destroyed unless it started strictly later than that, so ties are removed. With
            // start times 5, 3, 4 at indices 0, 1, 2: index 2 is kept for now, index 1 is
            // destroyed, and index 0 becomes the one drawn.
            for (int i = context.Entities.Length - 1; i >= 0; --i)
            {
                Entity originalEntity = context.Entities[i];
                FadeScreenComponent fade = originalEntity.GetFadeScreen();

                // Remove duplicate fades if work should have been already done.
                if (fade.StartedTime > lastStartedTime)
                {
                    lastStartedTime = fade.StartedTime;
                    last = i;
                }
                else
                {
                    originalEntity.Destroy();
                }
            }
        }

        if (last < 0)
        {
            return;
        }

        var found = context.Entities[last];
        switch (_kind)
        {
            case FadeKind.Leaves:
                DrawLeaves(render, context, found);
                break;

            case FadeKind.Glitch:
                DrawGlitch(render, found);
                break;

            default:
                DrawSimpleFade(render, found);
                break;
        }
    }

    private void UpdateBlackboardState(bool isFadeInActive)
    {
        var save = SaveServices.TryGetSave();
        if (save is null)
        {
            return;
        }

        // Writes only when the flag actually changes, so the save is not written every frame.
        // Without a save nothing is recorded.
        if (isFadeInActive && !save.GameplayBlackboard.IsFadeInActive)
        {
            SaveServices.SetGameplayValue(nameof(save.GameplayBlackboard.IsFadeInActive), true);
        }
        else if (!isFadeInActive && save.GameplayBlackboard.IsFadeInActive)
        {
            SaveServices.SetGameplayValue(nameof(save.GameplayBlackboard.IsFadeInActive), false);
        }
    }

    public void DrawSimpleFade(RoadRenderContext render, Entity e)
    {
        FadeScreenComponent fade = e.GetFadeScreen();
        // Progress is measured with Game.NowUnscaled against StartedTime and reaches 1 once
        // Duration has elapsed.
        float percentage = Calculator.ClampTime(Game.NowUnscaled - fade.StartedTime, fade.Duration);
        Batch2D batch;
        Rectangle area;
        // With an explicit target batch the fade covers the whole camera area. Otherwise it goes
        // on the game UI batch over the safe bounds.
        if (fade.TargetBatch is int currentTarget)
        {
            batch = render.GetBatch(currentTarget);
            area = new Rectangle(0, 0, render.Camera.Width, render.Camera.Height);
        }
        else
        {
            batch = render.GameUiBatch;
            area = render.Camera.SafeBounds;
        }

        switch (fade.Fade)
        {
            case FadeType.FadeIn:
                // A fade-in scales its colour up with progress and never destroys itself here. The
                // matching black rectangle on the palette mask batch is placed at the camera
                // position.
                RenderServices.DrawRectangle(batch, area, fade.Color * percentage, 0.05f);
                RenderServices.DrawRectangle(render.PaletteMaskBatch, new Rectangle(render.Camera.Position, area.Size),
                    Color.Black * percentage, 0.05f);
                break;

            case FadeType.FadeOut:
                // Fade it in, delay for the specified seconds then delete the component.
                if (fade.BufferFrames > 0)
                {
                    // While buffer frames remain, the screen stays fully covered, since percentage
                    // 0 means full colour, and the count drops by one per draw. The local copy
                    // keeps this frame's values.
                    percentage = 0;
                    if (fade.BufferFrames == 1)
                    {
                        // On the last buffer frame the start time is set to now, so the
                        // fade-out begins from 0 instead of jumping ahead.
                        e.SetFadeScreen(fade with
                        {
                            BufferFrames = 0,
                            StartedTime = Game.NowUnscaled,
                        });
                    }
                    else
                    {
                        e.SetFadeScreen(fade with
                        {
                            BufferFrames = fade.BufferFrames - 1
                        });
                    }
                }
                RenderServices.DrawRectangle(batch, area, fade.Color * (1 - percentage), 0.05f);
                RenderServices.DrawRectangle(render.PaletteMaskBatch, new Rectangle(render.Camera.Position, area.Size),
                    Color.Black * (1 - percentage), 0.05f);

                // Only a completed fade-out removes its entity.
                if (percentage == 1)
                {
                    e.Destroy();
                }
                break;
        }
    }

    public void DrawGlitch(RenderContext render, Entity e)
    {
        FadeScreenComponent fade = e.GetFadeScreen();
        float percentage = Calculator.ClampTime(Game.NowUnscaled - fade.StartedTime, fade.Duration);

        switch (fade.Fade)
        {
            case FadeType.FadeIn:
                RoadEffectServices.SetGlitch(render, percentage);
                // Noise switches on only in the last 1% of a fade-in.
                if (percentage > 0.99f)
                {
                    RoadEffectServices.SetNoise(render, true);
                }
                break;
            case FadeType.FadeOut:
                if (fade.BufferFrames > 0)
                {
                    percentage = 0;
                    if (fade.BufferFrames == 1)
                    {
                        e.SetFadeScreen(fade with
                        {
                            BufferFrames = 0,
                            StartedTime = Game.NowUnscaled,
                        });
                    }
                    else
                    {
                        e.SetFadeScreen(fade with
                        {
                            BufferFrames = fade.BufferFrames - 1
                        });
                    }
                }
                // Noise stays on while the fade-out is still buffered at 0 and turns off once it
                // begins. The glitch then eases from 1 to 0.
                RoadEffectServices.SetNoise(render, percentage == 0f);
                RoadEffectServices.SetGlitch(render, 1 - percentage);

                if (percentage == 1)
                {
                    e.Destroy();
                }
                break;
        }
    }

    public void DrawLeaves(RoadRenderContext render, Context context, Entity e)
    {
        // On a camera size change the old target is disposed before a new one is created, which
        // releases its graphics memory.
        _target ??= new RenderTarget2D(Game.GraphicsDevice, render.Camera.Width, render.Camera.Height);
        if (_target.Width != render.Camera.Width || _target.Height != render.Camera.Height)
        {
            _target.Dispose();
            _target = new RenderTarget2D(Game.GraphicsDevice, render.Camera.Width, render.Camera.Height);
        }

        if (context.HasAnyEntity)
        {
            // The following drawing goes into this cleared, transparent target until it is
            // unbound.
            Game.GraphicsDevice.SetRenderTarget(_target);
            Game.GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Transparent);
        }

        FadeScreenComponent fade = e.GetFadeScreen();
        float inOutFade = 0;
        float percentage = Calculator.ClampTime(Game.NowUnscaled - fade.StartedTime, fade.Duration);

        switch (fade.Fade)
        {
            case FadeType.FadeIn:
                // Shader slot 1 gets invert 1 for a fade-in and -1 for the other kinds.
                Game.Data.CustomGameShaders[1]?.SetParameter("invert", 1);
                inOutFade = percentage;
                break;
            case FadeType.FadeOut:
                Game.Data.CustomGameShaders[1]?.SetParameter("invert", -1);

                // Fade it in, delay for the specified seconds then delete the component.
                if (fade.BufferFrames > 0)
                {
                    inOutFade = 1;
                    percentage = 0;
                    if (fade.BufferFrames == 1)
                    {
                        e.SetFadeScreen(fade with
                        {
                            BufferFrames = 0,
                            StartedTime = Game.NowUnscaled,
                        });
                    }
                    else
                    {
                        e.SetFadeScreen(fade with
                        {
                            BufferFrames = fade.BufferFrames - 1
                        });
                    }
                }
                else
                {
                    inOutFade = 1 - percentage;
                }
                break;

            case FadeType.StretchFade:
                Game.Data.CustomGameShaders[1]?.SetParameter("invert", -1);
                // A stretch fade covers and uncovers in one pass: percentage 0 gives 0, 0.5 gives
                // 1, and 0.75 gives 0.5.
                inOutFade = 1 - (Math.Abs(percentage - 0.5f) * 2f);
                break;
        }

        // A value below 1 means the wipe is partial. The texture is drawn through the shader with
        // cutout set to inOutFade, then the target is unbound and placed on the UI batch, along
        // with a black wash copy on the palette mask at the camera position.
        if (inOutFade < 1)
        {
            var texture = Game.Data.FetchTexture(_texture);
            Game.Data.CustomGameShaders[1]?.SetParameter("cutout", inOutFade);
            RenderServices.DrawTextureQuad(texture, texture.Bounds,
                new Rectangle(0, 0, _target.Width, _target.Height), fade.Color, BlendState.NonPremultiplied, Game.Data.CustomGameShaders[1]);
            Game.GraphicsDevice.SetRenderTarget(null);
            render.UiBatch.Draw(_target, Vector2.Zero, (Vector2)_target.Bounds.Size(), _target.Bounds, 0.001f, 0, Vector2.One, ImageFlip.None, Microsoft.Xna.Framework.Color.White, Vector2.Zero,
                RenderServices.BLEND_NORMAL, MurderBlendState.AlphaBlend);

            render.PaletteMaskBatch.Draw(_target, render.Camera.Position.ToXnaVector2(), (Vector2)_target.Bounds.Size(),
                _target.Bounds, 0.001f, 0, Vector2.One, ImageFlip.None, Microsoft.Xna.Framework.Color.Black, Vector2.Zero,
                RenderServices.BLEND_WASH, MurderBlendState.AlphaBlend);
        }
        else
        {
            // At full coverage the shader is skipped. The target is still unbound so later drawing
            // reaches the screen, and plain rectangles cover it at the fade's sorting depth.
            Game.GraphicsDevice.SetRenderTarget(null);
            RenderServices.DrawRectangle(render.UiBatch, new Rectangle(0, 0, render.Camera.Width, render.Camera.Height), fade.Color, fade.Sorting);
            RenderServices.DrawRectangle(render.PaletteMaskBatch, new Rectangle(
                render.Camera.Position.X, render.Camera.Position.Y, render.Camera.Width, render.Camera.Height),
                    Color.Black, fade.Sorting);
        }

        // A fade-in never ends here. The other two kinds destroy their entity at completion, but a
        // buffered fade-out cannot, because its percentage was forced to 0.
        if (fade.Fade == FadeType.FadeOut || fade.Fade == FadeType.StretchFade)
        {
            if (percentage == 1)
            {
                e.Destroy();
            }
        }
    }

    /// <summary>
	/// Update song to reflect a super quiet fade in if we have the fade component.
	/// </summary>
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        // Only the first entity of the batch is tracked.
        Track(world, entities[0]);
    }

    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
        Track(world, entities[0]);
    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
    }

    /// <summary>
    /// Track the current state of the fade and update the song accordingly.
    /// </summary>
    private void Track(World world, Entity entity)
    {
        FadeScreenComponent fade = entity.GetFadeScreen();

        RoadSaveData? save = SaveServices.TryGetSave();
        // The sound value is written only with a save that does not ignore transition fades. It is
        // 0 for a fade-in and 1 for every other kind.
        bool inTransition = save != null &&
            !save.IgnoreTransitionFadeInOut;
        // A blank custom texture falls back to the default wipe image.
        _texture = string.IsNullOrWhiteSpace(fade.CustomTexture) ? DefaultTexture : fade.CustomTexture;

        // Check if we should ignore some particular fade in and fade outs
        if (inTransition)
        {
            float newQuantamPitch = (fade.Fade == FadeType.FadeIn) ? 0f : 1;
            SaveServices.SetSoundValue<float>("MasterBusQuantampDrive", newQuantamPitch);
        }

        // Glitch takes priority when a glitch marker exists. Otherwise leaves are used once story
        // progression reaches 1, and the plain fade before that.
        if (world.TryGetUniqueFadeScreenAsGlitch() is not null)
        {
            _kind = FadeKind.Glitch;
        }
        else if (save != null && save.GameplayBlackboard.StoryProgression >= 1)
        {
            _kind = FadeKind.Leaves;
        }
        else
        {
            _kind = FadeKind.Fade;
        }
    }

    public void Start(Context context)
    {
        // With no fade present at startup, the sound value is reset to 1, the same value a
        // non-fade-in sets.
        if (!context.HasAnyEntity)
        {
            SaveServices.SetSoundValue<float>("MasterBusQuantampDrive", 1);
        }
    }

    private enum FadeKind
    {
        Leaves,
        Glitch,
        Fade
    }
}
