// Stand-in for the engine's sprite data (Murder.Assets.Graphics.SpriteAsset, Murder.Core.Portrait), written from this game's calls.
using System.Collections.Immutable;
using System.Numerics;
using Murder.Assets.Graphics;
using Murder.Core.Geometry;
using Murder.Core.Graphics;

namespace Murder.Core
{
    /// <summary>A sprite asset and one of its animations.</summary>
    public readonly record struct Portrait
    {
        public Guid Sprite { get; init; }
        public string AnimationId { get; init; } = string.Empty;

        public bool HasImage => Sprite != Guid.Empty;
        public bool HasValue => Sprite != Guid.Empty;

        public Portrait() { }
        public Portrait(Guid sprite, string animationId) { Sprite = sprite; AnimationId = animationId; }
    }
}

namespace Murder.Core.Graphics
{
    /// <summary>One animation of a sprite: its frames, how long each lasts and the events on frames.</summary>
    public readonly record struct Animation
    {
        public ImmutableArray<int> Frames { get; init; } = ImmutableArray<int>.Empty;
        /// <summary>Duration of each frame, in milliseconds.</summary>
        public ImmutableArray<float> FramesDuration { get; init; } = ImmutableArray<float>.Empty;
        public ImmutableDictionary<int, string> Events { get; init; } = ImmutableDictionary<int, string>.Empty;

        public Animation() { }

        public int FrameCount => Frames.Length;

        /// <summary>Total length in seconds.</summary>
        public float AnimationDuration => FramesDuration.Sum() / 1000f;

        /// <summary>The frame index shown <paramref name="time"/> seconds into the animation.</summary>
        public int FrameAt(float time, bool loop, out bool complete)
        {
            complete = false;
            if (Frames.IsDefaultOrEmpty) return 0;
            float total = AnimationDuration;
            if (total <= 0) return 0;
            if (time >= total)
            {
                if (!loop) { complete = true; return Frames.Length - 1; }
                time %= total;
            }
            float ms = Math.Max(0, time) * 1000;
            for (int i = 0; i < FramesDuration.Length; i++)
            {
                if (ms < FramesDuration[i]) return i;
                ms -= FramesDuration[i];
            }
            return Frames.Length - 1;
        }
    }
}

namespace Murder.Assets.Graphics
{
    /// <summary>A sprite: its frames' size, origin and named animations.</summary>
    public class SpriteAsset : GameAsset
    {
        public Point Size { get; init; }
        public Point Origin { get; init; }
        public ImmutableDictionary<string, Animation> Animations { get; init; } = ImmutableDictionary<string, Animation>.Empty;
        public ImmutableArray<Guid> Frames { get; init; } = ImmutableArray<Guid>.Empty;

        public Rectangle GetFrame(int frame) => new(0, 0, Size.X, Size.Y);
    }
}
