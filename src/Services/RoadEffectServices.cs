/*
 * Static helpers that drive the game's screen and world effects: glitch, noise, rain, zoom, camera
 * shake, fades, highlights, after-images, experience drops and floating text. Most effects go
 * through the active RoadRenderContext, an effect entity, or a coroutine. Glitch, noise and rain
 * are also written as save sound values so the effect carries into the next scene. Timed effects
 * mostly use Game.NowUnscaled, while the after-image and floating text use Game.Now. Effects with
 * a single driver entity, such as zoom and glitch screen, reuse the unique entity if one exists
 * rather than adding another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Components.Graphics;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Components.Interactions;
using Road.Core;
using Road.StateMachines;
using Road.Systems;
using Bang.Components;
namespace Road.Services;

public static class RoadEffectServices
{
    /// <summary>
    /// Starts a glitch only when a RoadRenderContext is active and no glitch is already showing
    /// (Glitch above 0); otherwise the call does nothing.
    /// </summary>
    public static void StartGlitch(World world, float maxGlitch, float duration)
    {
        RoadRenderContext? r = Game.Instance.ActiveScene?.RenderContext as RoadRenderContext;
        if (r is null)
        {
            return;
        }

        if (r.Glitch > 0.0f)
        {
            return;
        }

        // Reuses the world's unique glitch-screen entity so only one timed glitch runs, and
        // restarts it at the current unscaled time.
        Entity e = world.TryGetUniqueEntityGlitchScreen() ?? world.AddEntity();
        e.SetGlitchScreen(maxGlitch, duration, Game.NowUnscaled);
    }
    
    public static void CameraShake(World world, float intensity, float time)
    {
        ((MonoWorld)world).Camera.Shake(intensity, time);
    }

    public static void StartZoom(World world, float from, float target, float duration, bool pingPong = false)
    {
        // The final false marks a world zoom, unlike the UI variant; reusing the unique zoom
        // entity means a new zoom replaces any running one.
        Entity e = world.TryGetUniqueEntityZoom() ?? world.AddEntity();
        e.SetZoom(from, target, Game.NowUnscaled, Game.NowUnscaled + duration, pingPong, false);
    }

    public static void StartZoomFromCurrent(World world, float target, float duration)
    {
        // Reads the render context's current zoom so the new zoom starts where the screen is now,
        // without a jump.
        float from = RoadRenderServices.GetRoadRenderContextForCutscene().Zoom;

        Entity e = world.TryGetUniqueEntityZoom() ?? world.AddEntity();
        e.SetZoom(from, target, Game.NowUnscaled, Game.NowUnscaled + duration, false, false);
    }

    public static void StartUiZoom(World world, float from, float target, float duration, bool pingPong = false)
    {
        Entity e = world.TryGetUniqueEntityZoom() ?? world.AddEntity();
        e.SetZoom(from, target, Game.NowUnscaled, Game.NowUnscaled + duration, pingPong, true);
    }
    
    public static void SetGlitch(float glitch)
    {
        // Passing a RoadRenderContext picks the more specific RoadRenderContext overload below,
        // not the RenderContext one.
        RoadRenderContext? r = RoadRenderServices.TryGetRoadRenderContext();
        if (r is null)
        {
            return;
        }

        SetGlitch(r, glitch);
    }

    public static void SetGlitch(this RenderContext r, float glitch)
    {
        RoadRenderContext roadRender = (RoadRenderContext)r;
        // Skips the save write when the render value is already equal; here the sound value is
        // stored unchanged.
        if (roadRender.Glitch == glitch)
        {
            return;
        }

        roadRender.Glitch = glitch;

        // We store the data since we are changing scenes, and this will affect both shaders.
        SaveServices.SetSoundValue("Glitch", glitch);
    }

    public static void SetGlitch(this RoadRenderContext r, float glitch)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();

        // Can we early return?
        if (r.Glitch == glitch && save.SoundBlackboard.Glitch == glitch)
        {
            return;
        }

        r.Glitch = glitch;

        // We store the data since we are changing scenes, and this will affect both shaders.
        SaveServices.SetSoundValue("Glitch", glitch == 0 ? glitch : (glitch + 0.1f));
    }

    public static void SetNoise(bool noise)
    {
        RoadRenderContext? r = RoadRenderServices.TryGetRoadRenderContext();
        if (r is null)
        {
            return;
        }
        SetNoise(r, noise);
    }

    /// <summary>
    /// The sound effect plays only when noise turns on and sound is true; the one-argument SetNoise
    /// leaves sound false.
    /// </summary>
    public static void SetNoise(RenderContext r, bool noise, bool sound = false)
    {
        RoadRenderContext roadRender = (RoadRenderContext)r;
        if (roadRender.Noise == noise)
        {
            return;
        }

        if (noise && sound)
        {
            SoundServices.Play(LibraryServices.GetUiSoundDatabase().GlitchNoiseEffect);
        }

        roadRender.Noise = noise;

        SaveServices.SetSoundValue("Noise", noise);
    }

    public static void SetRain(float intensity, bool recordOnSave)
    {
        RoadRenderContext? r = RoadRenderServices.TryGetRoadRenderContext();
        if (r is null)
        {
            return;
        }

        SetRain(r, SaveServices.GetOrCreateSave(), intensity, recordOnSave);
    }

    public static void SetRain(RoadRenderContext r, RoadSaveData save, float intensity, bool recordOnSave)
    {
        // With recordOnSave, the intensity and an IsRaining quest flag (true for any nonzero
        // intensity) are kept in the save; otherwise only the render and sound values change.
        if (recordOnSave)
        {
            save.Raining = intensity;
            SaveServices.SetQuestValue("IsRaining", intensity != 0);
        }

        r.Rain = intensity;

        // The sound value is written only when it differs from what the blackboard already holds.
        if (save.SoundBlackboard.RainIntensity != intensity)
        {
            SaveServices.SetSoundValue("RainIntensity", intensity);
        }
    }

    /// <summary>
    /// Endless coroutine that plays the knock effect at position2, waits for its animation to end,
    /// pauses 0.15 seconds, knocks at position1, then pauses 1.5 seconds and repeats; it only ends
    /// when the coroutine is stopped.
    /// </summary>
    public static IEnumerator<Wait> DoKnock(World world, Vector2 position1, Vector2 position2)
    {
        RoadLibraryAsset library = LibraryServices.GetRoadLibrary();
        var knock = library.Effects.Knock!;
        
        while (true)
        {
            var e = knock.Asset.CreateAndFetch(world);
            e.SetGlobalPosition(position2);
            yield return Wait.ForMessage<AnimationCompleteMessage>(e);

            yield return Wait.ForSeconds(0.15f);

            e = knock.Asset.CreateAndFetch(world);
            e.SetGlobalPosition(position1);
            yield return Wait.ForMessage<AnimationCompleteMessage>(e);

            yield return Wait.ForSeconds(1.5f);
        }
    }

    /// <summary>
    /// Fade in for the scene transition, this method also sets the
    /// <see cref="RoadSaveData.IgnoreTransitionFadeInOut"/> property!
    /// </summary>
    /// <param name="world"></param>
    /// <param name="time"></param>
    /// <param name="targetWorld"></param>
    /// <returns></returns>
    public static Entity? FadeInForSceneTransition(World world, float time, Guid targetWorld)
    {
        // When the game skips delta time on this update, no fade entity is made and callers get
        // null.
        if (Game.Instance.IsSkippingDeltaTimeOnUpdate)
        {
            // Do not even bother!
            return null;
        }

        // Do the checks before.
        CheckForTransitionFade(world.Guid(), targetWorld);
        
        string? image = null;
        // An optional custom style in the world supplies an image for the fade and a sound to play
        // as it starts.
        if (world.TryGetUniqueCustomFadeScreenStyle() is CustomFadeScreenStyleComponent screenStyle)
        {
            image = screenStyle.CustomFadeImage;
            if (screenStyle.CustomSoundFadeIn is SoundEventId s)
            {
                SoundServices.Play(screenStyle.CustomSoundFadeIn.Value);
            }
        }

        Entity transitionEntity = world.AddEntity(
                       new FadeScreenComponent(
                           Murder.Components.FadeType.In,
                           Game.NowUnscaled,
                           time,
                           Palette.Colors[1],
                           image is not null ? Path.Join("images", image) : string.Empty));

        return transitionEntity;
    }

    private static void CheckForTransitionFade(Guid currentWorld, Guid targetWorld)
    {
        RoadSaveData data = SaveServices.GetOrCreateSave();
        // Reset first so a flag set by an earlier transition does not carry over when neither
        // world asks for it.
        data.IgnoreTransitionFadeInOut = false;

        // Do not transition between some scenes if they are set with the no transition flag.
        WorldAsset? current = Game.Data.TryGetAsset<WorldAsset>(currentWorld);
        // The current world's flag is checked first and returns at once; the target world is read
        // only when the current one does not force this.
        if (current is not null && current.Flags.HasFlag(WorldFlags.OnTransitionForceFade))
        {
            // This saves separately which transitions are supposed to be ignored in regards to visual fading.
            data.IgnoreTransitionFadeInOut = true;
            return;
        }

        WorldAsset? target = Game.Data.TryGetAsset<WorldAsset>(targetWorld);
        if (target is not null && target.Flags.HasFlag(WorldFlags.IgnoreTransitionFromPreviousScenes))
        {
            // This saves separately which transitions are supposed to be ignored in regards to visual fading.
            data.IgnoreTransitionFadeInOut = true;
        }
    }

    /// <summary>
    /// Options for DrawText; the defaults move the text up at 15 units per second and fade it over
    /// 1.5 seconds.
    /// </summary>
    public struct DrawTextOnScreenProperties
    {
        public float Speed { get; init; } = 15;
        public float Duration { get; init; } = 1.5f;
        public Color Color { get; init; } = Palette.Colors[8];
        public Vector2 Direction { get; init; } = Vector2Helper.Up;

        /// <summary>
        /// The explicit parameterless constructor makes `new DrawTextOnScreenProperties()` run the
        /// property initializers; `default` would leave every property zero.
        /// </summary>
        public DrawTextOnScreenProperties()
        {
        }
    }

#region Contextual / Dynamic Balloon
    /// <summary>
    /// Returns true when the interaction should use a sprite highlight: in balloon mode that is
    /// when the balloon call did not apply its highlight, otherwise when highlighting is allowed,
    /// in which case it is applied here at 80% white.
    /// </summary>
    public static bool ApplyHighlightOnValidRange(World world, Entity e, InteractOnButtonPressComponent pressComponent)
    {
        if (pressComponent.Properties.HasFlag(InteractOnRangeProperties.HighlightWithBalloon))
        {
            RoadDialogueServices.ApplyDialogueBalloonHighlight(world, e, pressComponent.Properties, out bool applyHighlight);

            // Sometimes we don't need HighlightSpriteComponent, other times we must have. This effectively uses the balloon highlight for interaction instead
            return !applyHighlight;
        }

        if (!RoadDialogueServices.CanHighlight(world, e, pressComponent.Properties))
        {
            return false;
        }

        EffectsServices.ApplyHighlight(world, e, new HighlightSpriteComponent(Color.White * 0.8f));
        return true;
    }

    public static void RemoveHighlightOnRange(Entity e) => RemoveHighlightOnRange(e, e.TryGetInteractOnButtonPress());
    public static void RemoveHighlightOnRange(Entity e, InteractOnButtonPressComponent? pressComponent)
    {
        // A null component is treated like balloon mode so any balloon highlight is cleared as
        // well; the sprite highlight is removed in every case.
        if (pressComponent is null ||
            pressComponent.Value.Properties.HasFlag(InteractOnRangeProperties.HighlightWithBalloon))
        {
            RoadDialogueServices.RemoveDialogueBalloonHighlight(e);
        }

        EffectsServices.RemoveHighlight(e);
    }
#endregion

    public static ShapePosition GetShapePositionForGlitch(Entity e, GlitchShapeComponent s, Vector2 listenerPosition)
    {
        float minDistance = float.MaxValue;
        Vector2 closestPoint = listenerPosition;
        int orientationEnd = -1; // Only used if it's a line. This determines where to put the max volume point.
        // Only line shapes are measured; other shapes get the listener's own point, distance 0,
        // full volume and orientation -1.
        if (s.ShapeStyle != ShapeStyle.Line)
        {
            return new ShapePosition(closestPoint, 0, 1f, orientationEnd); // Unlikely to be used!
        }

        var boundingBox = e.GetColliderBoundingBox();

        Vector2 start;
        Vector2 end;

        // The line runs through the centre of the collider bounds, top to bottom for Down and left
        // to right for any other orientation.
        if (s.Orientation == Orientation.Down)
        {
            start = new Vector2(boundingBox.Center.X, boundingBox.Top);
            end = new Vector2(boundingBox.Center.X, boundingBox.Bottom);
        }
        else
        {
            start = new Vector2(boundingBox.Left, boundingBox.Center.Y);
            end = new Vector2(boundingBox.Right, boundingBox.Center.Y);
        }

        Vector2 ls = start;
        Vector2 le = end;
        Line2 line = new(ls, le);

        Vector2 currentPoint = line.GetClosestPoint(listenerPosition);
        float currentDistance = Vector2.Distance(listenerPosition, currentPoint);
        if (currentDistance < minDistance)
        {
            minDistance = currentDistance;
            closestPoint = currentPoint;

            // Records which end the listener is nearer: 0 when nearer the start, 1 when nearer the
            // end.
            if (Vector2.DistanceSquared(listenerPosition, ls) <
                Vector2.DistanceSquared(listenerPosition, le))
            {
                orientationEnd = 0; // Arrow "points" to the end...
            }
            else
            {
                orientationEnd = 1; // Arrow "points" to the start..
            }
        }

        float volume = 1.0f;
        // Within MinRange the volume stays 1. Past it, distance is mapped onto the
        // MinRange..MaxRange span and eased; for MinRange 10, MaxRange 30 and distance 20, delta
        // is 0.5 and the ease gets 0.5, while any distance beyond MaxRange clamps to an ease input
        // of 0.
        if (minDistance > s.MinRange)
        {
            float delta = (minDistance - s.MinRange) / (s.MaxRange - s.MinRange);
            volume = Ease.Evaluate(1f - MathF.Min(1, delta), s.EaseKind);
        }

        return new(closestPoint, minDistance, volume, orientationEnd);
    }

    public static void SpawnAfterImage(World world, Entity e)
    {
        // Needs both the cached rendered sprite and the agent sprite; without either no
        // after-image is spawned.
        if (e.TryGetRenderedSpriteCache() is not RenderedSpriteCacheComponent renderedSpriteCache ||
            e.TryGetAgentSprite() is not AgentSpriteComponent agentSprite)
        {
            return;
        }
        
        Entity eFadeSprite = world.AddEntity();
        
        eFadeSprite.SetPosition(renderedSpriteCache.RenderPosition);
        eFadeSprite.SetSprite(renderedSpriteCache.RenderedSprite, Vector2.Zero, [renderedSpriteCache.AnimInfo.Name],
            agentSprite.YSortOffset, false, OutlineStyle.External, agentSprite.TargetSpriteBatch);
        // Freezes the copy on the last rendered frame of the current animation so it matches what
        // was on screen.
        eFadeSprite.SetSpriteFrame(renderedSpriteCache.AnimInfo.Name, renderedSpriteCache.LastFrameIndex,
            renderedSpriteCache.RenderPosition.Y);
        Direction d = e.GetFacing().Direction; 
        ImageFlip flip = d.GetFlippedHorizontal();

        eFadeSprite.SetFlipSprite(flip);
        // The copy fades over 0.6 seconds of Game.Now, with flags that end the fade and remove the
        // entity when it finishes.
        eFadeSprite.SetFadeSprite(Game.Now, Game.Now + 0.6f, 0.45f, 0f, FadeSpriteFlags.FadeEnd |
            FadeSpriteFlags.RemoveEntityOnFadeEnd);

        eFadeSprite.SetSquish(EaseKind.QuadOut, EaseKind.ExpoOut, Game.Now, 0.5f, 0.1f);
        // Drifts along the facing direction at 5 times its unit vector, and is left out of saves
        // since it is temporary.
        eFadeSprite.SetVelocity(d.ToVector() * 5);
        eFadeSprite.SetDoNotPersistEntityOnSave();
    }

    public static void DropXp(World world, Vector2 position, ExperienceInfo info)
    {
        // Nothing drops for a zero amount or an empty trace id.
        if (info.Amount == 0 || info.Trace == Guid.Empty)
        {
            return;
        }
        CoroutineServices.RunCoroutine(world, WaitForDropXp(world, position, info));
    }

    /// <summary>
    /// Spawns one small-experience pickup per unit of Amount, each worth 1 and tagged with the
    /// trace, 0.08 seconds apart; an Amount of 3 gives three pickups over about 0.24 seconds.
    /// </summary>
    internal static IEnumerator<Wait> WaitForDropXp(World world, Vector2 position, ExperienceInfo info)
    {
        RoadLibraryAsset roadLibrary = LibraryServices.GetRoadLibrary();

        PrefabAsset prefab = Game.Data.GetPrefab(roadLibrary.SmallExperience);

        for (int i = 0; i < info.Amount; i++)
        {
            ItemServices.DropItemPrefab(world, position, Game.Random.DistributedDirection(i, info.Amount), prefab).
                SetExperienceInfo(info.Trace, 1);
            yield return Wait.ForSeconds(0.08f);
        }
    }

        /// <summary>
        /// Adds an entity with a position and a logo state machine built from the offset and the
        /// fade-in and fade-out durations, and returns it to the caller.
        /// </summary>
        public static Entity ShowNeverwayLogo(World world, float offset, float fadeInDuration, float fadeOutDuration) 
    {
        return world.AddEntity(new PositionComponent(), 
            new StateMachineComponent<NeverwayLogoStateMachine>(new(offset, fadeInDuration, fadeOutDuration)));
    }

    public static void DrawText(World world, Vector2 position, string text, DrawTextOnScreenProperties properties)
    {
        Entity e = world.AddEntity(new DoNotPersistEntityOnSaveComponent()
        );

        float startedTime = Game.Now;

        Vector2 velocity = properties.Direction * properties.Speed;

        float duration = properties.Duration;

        // Jitters the start point by up to 5 units on each axis so repeated texts at one spot do
        // not overlap exactly.
        position += new Vector2(Game.Random.NextFloat(-5, 5), Game.Random.NextFloat(-5, 5));

        e.SetCustomDraw(render =>
        {
            // delta is the fraction of the duration elapsed; with 1.5 seconds, at 0.75 seconds
            // delta is 0.5 and the colour, shadow and outline are at half strength.
            float delta = (Game.Now - startedTime) / duration;

            if (delta > 1.0f)
            {
                e.Destroy();
            }
            // Movement is frame-time based and halts while the game is paused; the position change
            // is kept in the captured variable between draws.
            position += velocity * (Game.Instance.IsPaused ? 0 : Game.DeltaTime);

            RenderServices.DrawText(render.GameUiBatch, 11, text, position,
                new DrawInfo(properties.Color * (1 - delta), 0)
                {
                    Shadow = Palette.Colors[1] * (1 - delta),
                    Outline = Palette.Colors[1] * (1 - delta),
                    CultureInvariant = true,
                });
        });
    }
}
