// Stand-in for the engine's sprite animation timing (Murder.Systems), written from this game's calls.
// Nothing is drawn: only when animations end, and the events on their frames, from the frame durations of the sprite assets.
using System.Collections.Immutable;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Components.Graphics;
using Murder.Core.Graphics;
using Murder.Core.Physics;
using Murder.Helpers;
using Murder.Messages;

namespace Murder.Systems
{
    /// <summary>
    /// Ends animations after their frames' time (the sum of the frame durations of the sprite asset; a sprite or animation
    /// with no frames, i.e. missing art, ends at once) and sends <see cref="AnimationCompleteMessage"/> to the entity.
    /// <list type="bullet">
    /// <item>An <see cref="AnimationOverloadComponent"/> plays its animations in turn (the facing's "_e"/"_n"/... one first,
    /// unless it ignores facing; its duration when given): each end sends the message; the last one, unless it loops,
    /// also removes the overload and marks the entity <see cref="AnimationCompleteComponent"/>. A loop sends the message
    /// after each round (once, when it has no frames).</item>
    /// <item>A <see cref="SpriteComponent"/> plays its animations in turn from its <see cref="AnimationStartedComponent"/>
    /// time (set when missing, or when the sprite is switched to another animation without one). Each end sends the
    /// message; the last one loops (one message a round) unless the entity has <see cref="DoNotLoopComponent"/> or
    /// <see cref="DestroyOnAnimationCompleteComponent"/>, in which case it marks the entity
    /// <see cref="AnimationCompleteComponent"/> and stays there until another animation is played.
    /// <see cref="ChangeSpriteBatchOnAnimationCompleteComponent"/> moves the sprite to its batch at the end it names.</item>
    /// <item>As the frames of a <see cref="SpriteComponent"/>'s animation pass, each event that the sprite asset puts on them
    /// is sent as an <see cref="AnimationEventMessage"/>.</item>
    /// <item>An entity marked complete with a <see cref="DestroyOnAnimationCompleteComponent"/> loses that component and is
    /// destroyed (Destroy, DestroyEntity, RemoveEntity, LastFrame) or deactivated (Deactivate, DeactivateEntity); RemoveSolid
    /// takes the solid layer off its collider, RemoveSituation its situation, RemoveRenderer its sprites and RemoveMover its
    /// agent and velocity. Other flags only send the message.</item>
    /// </list>
    /// </summary>
    [Filter(ContextAccessorFilter.AnyOf, typeof(SpriteComponent), typeof(AnimationOverloadComponent), typeof(AnimationCompleteComponent))]
    public class SpriteAnimationSystem : IFixedUpdateSystem
    {
        /// <summary>Per entity: the animation last seen, when it started, and how many of its rounds were reported.</summary>
        private readonly Dictionary<int, (string Animation, float Start, int Rounds)> _seen = new();

        /// <summary>Per entity: the sprite animation whose frame events were sent, when it started, and the last frame reached.</summary>
        private readonly Dictionary<int, (string Animation, float Start, int Frame)> _eventFrames = new();

        public void FixedUpdate(Context context)
        {
            float now = Game.Now;
            foreach (Entity e in context.Entities)
            {
                if (e.TryGetAnimationOverload() is AnimationOverloadComponent overload)
                {
                    UpdateOverload(e, overload, now);
                }
                else if (e.TryGetSprite() is SpriteComponent sprite)
                {
                    UpdateSprite(e, sprite, now);
                }

                if (!e.IsDestroyed && e.HasAnimationComplete() && e.TryGetComponent(out DestroyOnAnimationCompleteComponent destroy))
                {
                    Finish(e, destroy.Settings);
                }
            }

            if (_seen.Count > 2 * context.Entities.Length + 16)
            {
                HashSet<int> present = [.. context.Entities.Select(e => e.EntityId)];
                foreach (int id in _seen.Keys.Where(id => !present.Contains(id)).ToArray()) _seen.Remove(id);
                foreach (int id in _eventFrames.Keys.Where(id => !present.Contains(id)).ToArray()) _eventFrames.Remove(id);
            }
        }

        private void UpdateOverload(Entity e, AnimationOverloadComponent overload, float now)
        {
            Guid sprite = overload.CustomSprite ?? e.TryGetAgentSprite()?.AnimationGuid ?? e.TryGetSprite()?.AnimationGuid ?? Guid.Empty;
            string name = overload.CurrentAnimation;
            float duration = overload.Duration > 0 ? overload.Duration
                : Duration(sprite, name, overload.IgnoreFacing ? null : e.TryGetFacing()?.Direction);
            float elapsed = now - overload.Start;
            if (elapsed < duration)
            {
                return;
            }

            if (!overload.Animations.IsDefault && overload.Animations.Length > 1)
            {
                e.SetAnimationOverload(new AnimationOverloadComponent(overload.Animations.RemoveAt(0), overload.Loop,
                    overload.IgnoreFacing, overload.Start + duration, overload.Duration, overload.CustomSprite));
                e.SendMessage(new AnimationCompleteMessage());
            }
            else if (overload.Loop)
            {
                ReportRound(e, name, overload.Start, duration, elapsed);
            }
            else
            {
                e.RemoveAnimationOverload();
                e.AddOrReplaceComponent(new AnimationCompleteComponent());
                e.SendMessage(new AnimationCompleteMessage());
            }
        }

        private void UpdateSprite(Entity e, SpriteComponent sprite, float now)
        {
            string name = sprite.CurrentAnimation;
            float start;
            if (e.TryGetComponent(out AnimationStartedComponent started))
            {
                start = started.StartTime;
            }
            else
            {
                start = now;
                e.SetAnimationStarted(now);
            }

            // Switched to another animation with no new start time: it starts now.
            if (_seen.TryGetValue(e.EntityId, out var seen) && seen.Animation != name && seen.Start == start)
            {
                start = now;
                e.SetAnimationStarted(now);
                e.RemoveAnimationComplete();
            }

            if (!_seen.TryGetValue(e.EntityId, out seen) || seen.Animation != name || seen.Start != start)
            {
                _seen[e.EntityId] = (name, start, 0);
            }

            if (e.HasAnimationComplete())
            {
                return;
            }

            SendFrameEvents(e, sprite.AnimationGuid, name, start, now, loop: !e.HasComponent<DoNotLoopComponent>() && !e.HasDestroyOnAnimationComplete());

            float duration = Duration(sprite.AnimationGuid, name, null);
            float elapsed = now - start;
            if (elapsed < duration)
            {
                return;
            }

            if (!sprite.NextAnimations.IsDefault && sprite.NextAnimations.Length > 1)
            {
                sprite = sprite with { NextAnimations = sprite.NextAnimations.RemoveAt(0) };
                e.SetSprite(ChangeBatch(e, sprite, last: false));
                e.SetAnimationStarted(start + duration);
                _seen[e.EntityId] = (sprite.CurrentAnimation, start + duration, 0);
                e.SendMessage(new AnimationCompleteMessage());
            }
            else if (duration > 0 && !e.HasComponent<DoNotLoopComponent>() && !e.HasDestroyOnAnimationComplete())
            {
                if (ReportRound(e, name, start, duration, elapsed) && e.TryGetComponent(out ChangeSpriteBatchOnAnimationCompleteComponent _))
                {
                    e.SetSprite(ChangeBatch(e, sprite, last: true));
                }
            }
            else
            {
                e.SetSprite(ChangeBatch(e, sprite, last: true));
                e.AddOrReplaceComponent(new AnimationCompleteComponent());
                e.SendMessage(new AnimationCompleteMessage());
            }
        }

        /// <summary>
        /// Sends an <see cref="AnimationEventMessage"/> for each event of the sprite asset on the frames of the animation
        /// reached since the last update (frame 0 as it starts, and each frame again in every round of a loop).
        /// </summary>
        private void SendFrameEvents(Entity e, Guid sprite, string name, float start, float now, bool loop)
        {
            if (Game.Data.TryGetAsset<SpriteAsset>(sprite) is not SpriteAsset asset || !asset.Animations.TryGetValue(name, out Animation animation)
                || animation.Events.IsEmpty)
            {
                return;
            }

            int last = _eventFrames.TryGetValue(e.EntityId, out var seen) && seen.Animation == name && seen.Start == start ? seen.Frame : -1;
            int frame = animation.FrameAt(now - start, loop, out _);
            _eventFrames[e.EntityId] = (name, start, frame);
            if (frame == last)
            {
                return;
            }

            // From the frame after the last one reached to this one, going round the end of a loop.
            int count = Math.Max(1, animation.FrameCount);
            for (int i = (last + 1) % count; ; i = (i + 1) % count)
            {
                if (animation.Events.TryGetValue(i, out string? message)) e.SendAnimationEventMessage(message);
                if (i == frame) break;
            }
        }

        /// <summary>Sends the message once for each round of a looping animation (once in all when it has no frames); whether it sent one.</summary>
        private bool ReportRound(Entity e, string name, float start, float duration, float elapsed)
        {
            int rounds = duration > 0 ? (int)(elapsed / duration) : 1;
            if (_seen.TryGetValue(e.EntityId, out var seen) && seen.Animation == name && seen.Start == start && seen.Rounds >= rounds)
            {
                return false;
            }

            _seen[e.EntityId] = (name, start, rounds);
            e.SendMessage(new AnimationCompleteMessage());
            return true;
        }

        private static SpriteComponent ChangeBatch(Entity e, SpriteComponent sprite, bool last)
        {
            if (!e.TryGetComponent(out ChangeSpriteBatchOnAnimationCompleteComponent change) ||
                (!last && change.When == AnimationCompleteStyle.LastAnimation))
            {
                return sprite;
            }

            e.RemoveComponent<ChangeSpriteBatchOnAnimationCompleteComponent>();
            return sprite.SetBatch(change.SpriteBatch);
        }

        /// <summary>
        /// Seconds that <paramref name="animation"/> of <paramref name="sprite"/> lasts: its facing's version first when a
        /// facing is given; the sprite's first animation when no name is given; none when the art is missing.
        /// </summary>
        private static float Duration(Guid sprite, string animation, Direction? facing)
        {
            if (Game.Data.TryGetAsset<SpriteAsset>(sprite) is not SpriteAsset asset || asset.Animations.IsEmpty)
            {
                return 0;
            }

            if (facing is Direction direction && asset.Animations.TryGetValue($"{animation}_{direction.ToCardinalFlipped().currentCardinal}", out Animation faced))
            {
                return faced.AnimationDuration;
            }

            if (asset.Animations.TryGetValue(animation, out Animation found))
            {
                return found.AnimationDuration;
            }

            return string.IsNullOrEmpty(animation) ? asset.Animations.First().Value.AnimationDuration : 0;
        }

        private static void Finish(Entity e, DestroyOnAnimationCompleteFlags flags)
        {
            e.RemoveDestroyOnAnimationComplete();
            if (flags.HasFlag(DestroyOnAnimationCompleteFlags.RemoveSolid) && e.TryGetCollider() is ColliderComponent collider)
            {
                e.SetCollider(collider.WithoutLayerFlag(CollisionLayersBase.SOLID));
            }

            if (flags.HasFlag(DestroyOnAnimationCompleteFlags.RemoveSituation)) e.RemoveComponent<SituationComponent>();
            if (flags.HasFlag(DestroyOnAnimationCompleteFlags.RemoveRenderer))
            {
                e.RemoveSprite();
                e.RemoveAgentSprite();
            }

            if (flags.HasFlag(DestroyOnAnimationCompleteFlags.RemoveMover))
            {
                e.RemoveAgent();
                e.RemoveVelocity();
            }

            const DestroyOnAnimationCompleteFlags destroy = DestroyOnAnimationCompleteFlags.Destroy | DestroyOnAnimationCompleteFlags.DestroyEntity |
                DestroyOnAnimationCompleteFlags.RemoveEntity | DestroyOnAnimationCompleteFlags.LastFrame;
            if ((flags & destroy) != 0)
            {
                e.Destroy();
            }
            else if ((flags & (DestroyOnAnimationCompleteFlags.Deactivate | DestroyOnAnimationCompleteFlags.DeactivateEntity)) != 0)
            {
                e.Deactivate();
            }
        }
    }
}
