// Stand-in for the engine's sprite, animation, fade and camera components (Murder.Components), written from this game's calls.
using System.Collections.Immutable;
using System.Numerics;
using Bang.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Utilities;

namespace Murder.Components
{
    /// <summary>A sprite and the animations it plays in turn; callers may change the sort and batch of a copy.</summary>
    public struct SpriteComponent : IComponent
    {
        public readonly Guid AnimationGuid;
        public readonly Vector2 Offset;
        public ImmutableArray<string> NextAnimations { get; init; }
        public int YSortOffset;
        public bool RotateWithFacing { get; init; }
        public readonly OutlineStyle HighlightStyle;
        public int TargetSpriteBatch;

        public readonly string CurrentAnimation => NextAnimations.IsDefaultOrEmpty ? string.Empty : NextAnimations[0];

        public SpriteComponent(Portrait portrait) : this(portrait.Sprite, Vector2.Zero, [portrait.AnimationId]) { }

        public SpriteComponent(Guid guid) : this(guid, Vector2.Zero, ImmutableArray<string>.Empty) { }

        public SpriteComponent(Guid guid, string animation) : this(guid, Vector2.Zero, [animation]) { }

        public SpriteComponent(Guid guid, Vector2 offset, ImmutableArray<string> animations, int ySortOffset = 0,
            bool rotateWithFacing = false, OutlineStyle highlightStyle = OutlineStyle.Full, int targetSpriteBatch = 0)
        {
            AnimationGuid = guid; Offset = offset; NextAnimations = animations; YSortOffset = ySortOffset;
            RotateWithFacing = rotateWithFacing; HighlightStyle = highlightStyle; TargetSpriteBatch = targetSpriteBatch;
        }

        public readonly bool HasAnimation(string id) => !NextAnimations.IsDefault && NextAnimations.Contains(id);
        public readonly SpriteComponent SetBatch(int batch) => this with { TargetSpriteBatch = batch };
        public readonly SpriteComponent WithBatch(int batch) => SetBatch(batch);
        public readonly SpriteComponent WithSort(int sort) => this with { YSortOffset = sort };
        public readonly SpriteComponent WithPortrait(Portrait portrait) => new(portrait.Sprite, Offset, [portrait.AnimationId], YSortOffset, RotateWithFacing, HighlightStyle, TargetSpriteBatch);
        public readonly SpriteComponent ClearAllNext() => this with { NextAnimations = NextAnimations.IsDefaultOrEmpty ? NextAnimations : [NextAnimations[0]] };
    }

    /// <summary>Sprite of an agent, with the prefixes its idle and walk animations take.</summary>
    public struct AgentSpriteComponent : IComponent
    {
        public Guid AnimationGuid;
        public int YSortOffset;
        public readonly int TargetSpriteBatch;
        public readonly string IdlePrefix;
        public readonly string WalkPrefix;

        public AgentSpriteComponent(Guid animationGuid, int ySortOffset = 0, int targetSpriteBatch = 0, string idle = "idle_", string walk = "walk_")
        {
            AnimationGuid = animationGuid; YSortOffset = ySortOffset; TargetSpriteBatch = targetSpriteBatch; IdlePrefix = idle; WalkPrefix = walk;
        }

        public readonly AgentSpriteComponent WithIdleAndWalkPrefix(string idle, string walk) => new(AnimationGuid, YSortOffset, TargetSpriteBatch, idle, walk);

        /// <summary>The same, drawn from <paramref name="sprite"/> when one is given.</summary>
        public readonly AgentSpriteComponent WithIdleAndWalkPrefix(Guid? sprite, string idle, string walk) => new(sprite ?? AnimationGuid, YSortOffset, TargetSpriteBatch, idle, walk);
    }

    public readonly struct AlphaComponent : IComponent
    {
        public readonly float Alpha;

        public AlphaComponent(float alpha) => Alpha = alpha;
    }

    /// <summary>Plays an animation over whatever the sprite would otherwise show; its flip may be set on a copy.</summary>
    public struct AnimationOverloadComponent : IComponent
    {
        public Murder.Helpers.FlippedKind Flip;
        public readonly ImmutableArray<string> Animations;
        public readonly bool Loop;
        public readonly bool IgnoreFacing;
        public readonly float Start;
        public readonly float Duration;
        public readonly Guid? CustomSprite;
        public readonly string? PlayAnimationOnMessage;
        public readonly SpriteFacingComponent? SupportedFacing;

        public string CurrentAnimation => Animations.IsDefaultOrEmpty ? string.Empty : Animations[0];
        public string Sprite => CurrentAnimation;
        public AnimationOverloadComponent NoLoop => new(Animations, false, IgnoreFacing, Start, Duration, CustomSprite);
        public AnimationOverloadComponent FinishCurrentNoLoop => new([CurrentAnimation], false, IgnoreFacing, Start, Duration, CustomSprite);

        public AnimationOverloadComponent(string animation, bool loop = true, bool ignoreFacing = false) : this([animation], loop, ignoreFacing, Game.Now, -1, null) { }

        public AnimationOverloadComponent(string animation, float duration) : this([animation], false, false, Game.Now, duration, null) { }

        public AnimationOverloadComponent(ImmutableArray<string> animations, bool loop, bool ignoreFacing, float start, float duration, Guid? customSprite)
        {
            Animations = animations; Loop = loop; IgnoreFacing = ignoreFacing; Start = start; Duration = duration; CustomSprite = customSprite;
        }
    }

    public readonly struct AnimationCompleteComponent : IComponent { }

    public readonly struct ChangeSpriteBatchOnAnimationCompleteComponent : IComponent
    {
        public readonly int SpriteBatch;
        public readonly AnimationCompleteStyle When;

        public ChangeSpriteBatchOnAnimationCompleteComponent(int spriteBatch, AnimationCompleteStyle when) { SpriteBatch = spriteBatch; When = when; }
    }

    public readonly struct CustomDrawComponent : IComponent
    {
        public readonly Action<RenderContext> Draw;

        public CustomDrawComponent(Action<RenderContext> draw) => Draw = draw;
    }

    public readonly struct CustomTargetSpriteBatchComponent : IComponent
    {
        public readonly int TargetBatch;

        public CustomTargetSpriteBatchComponent(int targetBatch) => TargetBatch = targetBatch;
    }

    public readonly struct DestroyOnAnimationCompleteComponent : IComponent
    {
        public readonly DestroyOnAnimationCompleteFlags Settings;

        public DestroyOnAnimationCompleteComponent() => Settings = DestroyOnAnimationCompleteFlags.Destroy;
        public DestroyOnAnimationCompleteComponent(DestroyOnAnimationCompleteFlags settings) => Settings = settings;
    }

    public readonly struct DoNotLoopComponent : IComponent { }

    public readonly struct FlipSpriteComponent : IComponent
    {
        public readonly ImageFlip Orientation;

        public FlipSpriteComponent(ImageFlip orientation) => Orientation = orientation;
        public FlipSpriteComponent(bool flip) => Orientation = flip ? ImageFlip.Horizontal : ImageFlip.None;
    }

    public readonly struct FlashSpriteComponent : IComponent
    {
        public readonly float DestroyAtTime;

        public FlashSpriteComponent(float destroyAtTime) => DestroyAtTime = destroyAtTime;
    }

    public readonly struct HighlightSpriteComponent : IComponent
    {
        public readonly Color Color;

        public HighlightSpriteComponent(Color color) => Color = color;
    }

    public readonly struct DeactivateHighlightSpriteComponent : IComponent { }

    public readonly struct TextureComponent : IComponent
    {
        public readonly Microsoft.Xna.Framework.Graphics.Texture2D Texture;
        public readonly bool AutoDispose;

        public TextureComponent(Microsoft.Xna.Framework.Graphics.Texture2D texture, bool autoDispose = false) { Texture = texture; AutoDispose = autoDispose; }
    }

    public readonly struct InCameraComponent : IComponent { }

    public readonly struct InvisibleComponent : IComponent { }

    public readonly struct TintComponent : IComponent
    {
        public readonly Color TintColor;

        public TintComponent(Color color) => TintColor = color;
    }

    public readonly struct ScaleComponent : IComponent
    {
        public readonly Vector2 Scale;

        public ScaleComponent(Vector2 scale) => Scale = scale;
        public ScaleComponent(float x, float y) : this(new Vector2(x, y)) { }
    }

    public readonly struct RotationComponent : IComponent
    {
        public readonly float Rotation;

        public RotationComponent(float rotation) => Rotation = rotation;
    }

    public readonly struct SpriteOffsetComponent : IComponent
    {
        public readonly Vector2 Offset;

        public SpriteOffsetComponent(float x, float y) => Offset = new(x, y);
    }

    public readonly struct OverrideYOffsetComponent : IComponent
    {
        public readonly float YOffset;

        public OverrideYOffsetComponent(float yOffset) => YOffset = yOffset;
    }

    public readonly struct SquishComponent : IComponent
    {
        public readonly EaseKind EaseIn;
        public readonly float ScaleStart;
        public readonly float Duration;
        public readonly float Amount;

        public readonly EaseKind EaseOut;

        public SquishComponent(EaseKind ease, float start, float time, float intensity) : this(ease, ease, start, time, intensity) { }

        public SquishComponent(EaseKind easeIn, EaseKind easeOut, float start, float time, float intensity)
        {
            EaseIn = easeIn; EaseOut = easeOut; ScaleStart = start; Duration = time; Amount = intensity;
        }
    }

    public readonly struct SpriteClippingRectComponent : IComponent
    {
        public enum ClippingStyle { Cut, Fade }

        public readonly float Left;
        public readonly float Up;
        public readonly float Right;
        public readonly float Down;
        public readonly ClippingStyle Style;

        public SpriteClippingRectComponent(float left, float up, float right, float down, SpriteClippingRectComponent.ClippingStyle style)
        {
            Left = left; Up = up; Right = right; Down = down; Style = style;
        }

        /// <summary>The part of a sprite of <paramref name="size"/> left to draw; a negative side clips nothing.</summary>
        public Rectangle GetClippingRect(Vector2 size)
        {
            float l = Left < 0 ? 0 : Left, u = Up < 0 ? 0 : Up, r = Right < 0 ? 0 : Right, d = Down < 0 ? 0 : Down;
            return new Rectangle(l, u, Math.Max(0, size.X - l - r), Math.Max(0, size.Y - u - d));
        }
    }

    public readonly struct SpriteFacingComponent : IComponent
    {
        public readonly ImmutableArray<string> FacingInfo;

        public SpriteFacingComponent(ImmutableArray<string> facingInfo) => FacingInfo = facingInfo;
    }

    public readonly struct ThreeSliceComponent : IComponent
    {
        public readonly float Size;

        public ThreeSliceComponent(float size) => Size = size;
    }

    /// <summary>Changes scale or position from one value to another between two times.</summary>
    public readonly struct TweenComponent : IComponent
    {
        public readonly record struct Vector2FromTo(Vector2 From, Vector2 To);

        public readonly float StartTime;
        public readonly float EndTime;
        public Vector2FromTo? Scale { get; init; }
        public Vector2FromTo? Position { get; init; }
        public EaseKind Ease { get; init; }

        public TweenComponent(float startTime, float endTime) { StartTime = startTime; EndTime = endTime; }
    }

    public readonly struct ReflectionComponent : IComponent
    {
        public readonly Vector2 Offset;
        public readonly float Alpha;
        public readonly bool BlockReflection;

        public ReflectionComponent(Vector2 offset, float alpha = 1, bool blockReflection = false) { Offset = offset; Alpha = alpha; BlockReflection = blockReflection; }
    }

    public readonly struct OverrideReflectionComponent : IComponent
    {
        public readonly Vector2 Offset;

        public OverrideReflectionComponent(Vector2 offset) => Offset = offset;
    }

    public readonly struct ParticleSystemComponent : IComponent
    {
        public readonly Guid Asset;
        public readonly bool DestroyWhenEmpty { get; init; }

        public ParticleSystemComponent(Guid asset, bool destroyWhenEmpty = true) { Asset = asset; DestroyWhenEmpty = destroyWhenEmpty; }
    }

    public readonly struct DisableParticleSystemComponent : IComponent { }

    public readonly struct ParticleSystemAngleComponent : IComponent
    {
        public readonly float Angle;

        public ParticleSystemAngleComponent(float angle) => Angle = angle;
    }

    /// <summary>Holds a sprite on one frame of an animation.</summary>
    public readonly struct SpriteFrameComponent : IComponent
    {
        public readonly string Animation;
        public readonly int Frame;
        public readonly float Sorting;

        public SpriteFrameComponent(string animation, int frame, float sorting) { Animation = animation; Frame = frame; Sorting = sorting; }
    }

    public readonly struct FadeTransitionComponent : IComponent
    {
        public readonly float Duration;
        public readonly float StartAlpha;
        public readonly float TargetAlpha;
        public readonly float StartTime;

        public FadeTransitionComponent(float duration, float startAlpha, float targetAlpha)
        {
            Duration = duration; StartAlpha = startAlpha; TargetAlpha = targetAlpha; StartTime = Game.Now;
        }
    }

    public readonly struct FadeSpriteComponent : IComponent
    {
        public readonly float FadeStartTime;
        public readonly float FadeEndTime;
        public readonly float StartAlpha;
        public readonly float EndAlpha;
        public readonly FadeSpriteFlags Flags;

        public FadeSpriteComponent(float time, FadeSpriteFlags flags = FadeSpriteFlags.None) : this(Game.Now, Game.Now + time, 1, 0, flags) { }

        public FadeSpriteComponent(float fadeStartTime, float fadeEndTime) : this(fadeStartTime, fadeEndTime, 1, 0, FadeSpriteFlags.None) { }

        public FadeSpriteComponent(float fadeStartTime, float fadeEndTime, float startAlpha, float endAlpha, FadeSpriteFlags flags)
        {
            FadeStartTime = fadeStartTime; FadeEndTime = fadeEndTime; StartAlpha = startAlpha; EndAlpha = endAlpha; Flags = flags;
        }
    }

    public readonly struct FadeWhenInAreaComponent : IComponent
    {
        public enum FadeWhenInAreaStyle { Fade, FadeAndRemove }

        public readonly float Duration;
        public readonly FadeWhenInAreaStyle Style;
        public readonly bool FadeChildren;
        public readonly ImmutableArray<string> AppliesTo;

        public FadeWhenInAreaComponent(float duration, FadeWhenInAreaComponent.FadeWhenInAreaStyle style, bool fadeChildren, ImmutableArray<string> appliesTo)
        {
            Duration = duration; Style = style; FadeChildren = fadeChildren; AppliesTo = appliesTo;
        }
    }

    public readonly struct FadeWhenInCutsceneComponent : IComponent
    {
        public readonly float Duration;
        public readonly float PreviousAlpha;

        public FadeWhenInCutsceneComponent(float duration, float previousAlpha) { Duration = duration; PreviousAlpha = previousAlpha; }

        public FadeWhenInCutsceneComponent TrackAlpha(float alpha) => new(Duration, alpha);
    }

    /// <summary>Fades the whole screen in or out; a fade of the moment, so its entity is not saved.</summary>
    [Murder.Attributes.DoNotPersistEntityOnSave]
    public readonly struct FadeScreenComponent : IComponent
    {
        public readonly FadeType Fade { get; init; }
        public readonly float StartedTime { get; init; }
        public readonly float Duration { get; init; }
        public readonly Color Color { get; init; }
        public readonly string CustomTexture { get; init; }
        public readonly float Sorting { get; init; }
        public readonly int BufferFrames { get; init; }
        public readonly int TargetBatch { get; init; }

        public FadeScreenComponent(FadeType fade, float startedTime, float duration, Color color, string customTexture = "", float sorting = 0, int bufferFrames = 0)
        {
            Fade = fade; StartedTime = startedTime; Duration = duration; Color = color; CustomTexture = customTexture; Sorting = sorting; BufferFrames = bufferFrames;
        }
    }

    public readonly struct FadeScreenWithSolidColorComponent : IComponent
    {
        public readonly int Layer;
        public readonly Color Color;
        public readonly FadeType FadeType;
        public readonly float Duration;
        public readonly float Alpha;

        public FadeScreenWithSolidColorComponent(Color color, FadeType fadeType, float duration = 1, float reverseCoverage = 1) : this(0, color, fadeType, duration, reverseCoverage) { }

        public FadeScreenWithSolidColorComponent(int layer, Color color, FadeType fadeType, float duration = 1, float max = 1)
        {
            Layer = layer; Color = color; FadeType = fadeType; Duration = duration; Alpha = max;
        }
    }

    public readonly struct CustomFadeScreenStyleComponent : IComponent
    {
        public readonly string? CustomFadeImage;
        public readonly Murder.Core.Sounds.SoundEventId? CustomSoundFadeIn;

        public CustomFadeScreenStyleComponent(string? customFadeImage, Murder.Core.Sounds.SoundEventId? customSoundFadeIn)
        {
            CustomFadeImage = customFadeImage; CustomSoundFadeIn = customSoundFadeIn;
        }
    }

    /// <summary>Asks the next world to skip its fade in; the game fills the offsets in after building it.</summary>
    public struct DisableSceneTransitionEffectsComponent : IComponent
    {
        public Vector2? OverrideCameraPosition;
        public Vector2? PlayerOffsetFromCamera;
        public Vector2? PlayerOffsetFromTarget;
        public bool CleanUpAnyPendingOnes;

        public DisableSceneTransitionEffectsComponent() { }
        public DisableSceneTransitionEffectsComponent(Vector2 overrideCameraPosition) { OverrideCameraPosition = overrideCameraPosition; CleanUpAnyPendingOnes = true; }
    }

    /// <summary>The tracker the HUD makes when a world starts; it is made again each time, so it is not kept in saved worlds.</summary>
    [Murder.Attributes.DoNotPersistEntityOnSave]
    public readonly struct WindowRefreshTrackerComponent : IComponent { }

    public readonly struct CameraFollowComponent : IComponent
    {
        public readonly bool Enabled;
        public readonly CameraStyle Style;
        public readonly Bang.Entities.Entity? SecondaryTarget;
        public readonly Point? TargetPosition;
        public float Speed { get; init; }

        public CameraFollowComponent(bool trackPlayer) : this(trackPlayer, CameraStyle.Perfect) { }
        public CameraFollowComponent(bool trackPlayer, CameraStyle style) { Enabled = trackPlayer; Style = style; }
        public CameraFollowComponent(bool trackPlayer, Bang.Entities.Entity? target) : this(trackPlayer, CameraStyle.Perfect, target) { }
        public CameraFollowComponent(bool trackPlayer, CameraStyle style, Bang.Entities.Entity? target) { Enabled = trackPlayer; Style = style; SecondaryTarget = target; }
        public CameraFollowComponent(Point targetPosition) { Enabled = true; Style = CameraStyle.Perfect; TargetPosition = targetPosition; }
        public CameraFollowComponent(Vector2 targetPosition) : this(new Point((int)MathF.Round(targetPosition.X), (int)MathF.Round(targetPosition.Y))) { }
    }
}

namespace Murder.Components.Graphics
{
    public readonly struct AnimationStartedComponent : IComponent
    {
        public readonly float StartTime;

        public AnimationStartedComponent(float startTime) => StartTime = startTime;
    }

    /// <summary>What a sprite was drawn with on the last frame.</summary>
    public readonly struct RenderedSpriteCacheComponent : IComponent
    {
        public Guid RenderedSprite { get; init; }
        public Vector2 RenderPosition { get; init; }
        public Vector2 Offset { get; init; }
        public float Rotation { get; init; }
        public Vector2 Scale { get; init; }
        public ImageFlip ImageFlip { get; init; }
        public Color Color { get; init; }
        public BlendStyle Blend { get; init; }
        public OutlineStyle Outline { get; init; }
        public float Sorting { get; init; }
        public AnimationInfo AnimInfo { get; init; }
        public string CurrentAnimation { get; init; }
        public Vector2 SpriteSize { get; init; }
        public int LastFrameIndex { get; init; }
    }
}
