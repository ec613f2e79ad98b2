// Stand-in for the engine's effect and camera services (Murder.Services.EffectsServices, CameraServices),
// written from this game's calls. They add the components that draw effects; nothing is drawn here.
using System.Collections.Immutable;
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Entities;
using Murder.Components;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Utilities;

namespace Murder.Services
{
    /// <summary>A sprite that plays once and goes away.</summary>
    public struct QuickSpriteInfo
    {
        public Guid Sprite;
        public ImmutableArray<string> Animations = ImmutableArray<string>.Empty;
        public Vector2 Offset;
        public int YSortOffset;
        public int TargetSpriteBatch;
        public ImageFlip Flip;
        public Color? Tint;

        public QuickSpriteInfo(Guid sprite) => Sprite = sprite;

        public QuickSpriteInfo(Portrait portrait) : this(portrait.Sprite)
        {
            if (!string.IsNullOrEmpty(portrait.AnimationId)) Animations = [portrait.AnimationId];
        }
    }

    public static class EffectsServices
    {
        /// <summary>Fades the screen in to <paramref name="color"/> over <paramref name="time"/> seconds.</summary>
        public static Entity FadeIn(World world, float time, Color color, float sorting = 0, int bufferDrawFrames = 0, string fadeAnimation = "") =>
            world.AddEntity(new FadeScreenComponent(FadeType.In, Game.NowUnscaled, time, color, fadeAnimation, sorting, bufferDrawFrames));

        /// <summary>Fades the screen out from <paramref name="color"/> over <paramref name="time"/> seconds.</summary>
        public static Entity FadeOut(World world, float time, Color color, float sorting = 0, int bufferDrawFrames = 0, string fadeAnimation = "") =>
            world.AddEntity(new FadeScreenComponent(FadeType.Out, Game.NowUnscaled, time, color, fadeAnimation, sorting, bufferDrawFrames));

        /// <summary>Adds an entity that plays the sprite once (at the parent's position plus the offset) and is destroyed after.</summary>
        public static Entity CreateQuickSprite(this World world, QuickSpriteInfo info, Entity? parent = null)
        {
            Vector2 position = (parent?.GetGlobalPositionIfValid() ?? Vector2.Zero) + info.Offset;
            Entity e = world.AddEntity(
                new PositionComponent(position),
                new SpriteComponent(info.Sprite, Vector2.Zero, info.Animations, info.YSortOffset, targetSpriteBatch: info.TargetSpriteBatch),
                new DestroyOnAnimationCompleteComponent(),
                new DoNotLoopComponent());

            if (info.Flip != ImageFlip.None) e.SetFlipSprite(new FlipSpriteComponent(info.Flip));
            if (info.Tint is Color tint) e.SetTint(new TintComponent(tint));
            e.SetAnimationStarted(Game.Now);
            return e;
        }

        /// <summary>Plays <paramref name="portrait"/> once at <paramref name="position"/>.</summary>
        public static Entity PlayAnimationAt(World world, Portrait portrait, Vector2 position) =>
            world.CreateQuickSprite(new QuickSpriteInfo(portrait) { Offset = position });

        public static void ApplyHighlight(World world, Entity e, HighlightSpriteComponent highlight) => e.SetHighlightSprite(highlight);

        public static void RemoveHighlight(this Entity e) => e.RemoveHighlightSprite();
    }

    public static class CameraServices
    {
        public static void ShakeCamera(World world, float intensity, float time) =>
            (world as MonoWorld)?.Camera.Shake(intensity, time);

        public static void BumpCamera(World world, float intensity) => (world as MonoWorld)?.Camera.Bump(intensity);
    }
}
