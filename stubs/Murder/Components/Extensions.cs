// Stand-in for the engine's hand-written Entity helpers that sit beside its generated ones (Bang.Entities), written from this game's calls.
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Core.Graphics;

namespace Bang.Entities
{
    public static partial class MurderEntityExtensions
    {
        /// <summary>Has the entity's sprite play <paramref name="animations"/> from now on, in order.</summary>
        public static void PlaySprite(this Entity e, params string[] animations)
        {
            if (!e.HasSprite()) return;
            e.SetSprite(e.GetSprite() with { NextAnimations = [.. animations] });
            e.SetAnimationStarted(Murder.Game.Now);
        }

        /// <summary>Where the animation the entity shows now stands: its overload's if it has one, else its sprite's, timed from when it started.</summary>
        public static SpriteAnimationState GetAnimation(this Entity e)
        {
            AnimationOverloadComponent? overload = e.TryGetAnimationOverload();
            Guid sprite = overload?.CustomSprite ?? e.TryGetSprite()?.AnimationGuid ?? e.TryGetAgentSprite()?.AnimationGuid ?? Guid.Empty;
            string name = overload?.CurrentAnimation ?? e.TryGetSprite()?.CurrentAnimation ?? string.Empty;
            float start = overload?.Start ?? e.TryGetAnimationStarted()?.StartTime ?? 0;
            if (Murder.Game.Data.TryGetAsset<SpriteAsset>(sprite) is not SpriteAsset asset ||
                !asset.Animations.TryGetValue(name, out Animation animation)) return new SpriteAnimationState(0);
            return new SpriteAnimationState(animation.FrameAt(Murder.Game.Now - start, overload?.Loop ?? true, out _));
        }
    }
}

namespace Murder.Components
{
    /// <summary>The frame an entity's animation is on.</summary>
    public readonly record struct SpriteAnimationState(int CurrentFrame);
}
