/*
 * Plays sprite animations in response to an interaction. Interact picks the receiving entities
 * from the target settings: the parent, children with sprites, a named target, all targets, or the
 * interacted entity itself. PlayAnimationOnTarget then applies the animation list to each of them.
 * That list can be built from suffixes, extended to return to the prior animation, and started
 * immediately or queued. It can be combined with a sprite swap, destroy-on-complete setup and a
 * sprite batch change. The file also holds an interaction that records a teleporter for the
 * player's map place.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;

using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Serialization;
using Murder.Utilities;
using Murder.Utilities.Attributes;

using Road.Services;

using System.Collections.Immutable;
using System.Numerics;

namespace Road.Interactions;

public readonly struct PlayAnimationInteraction : IInteraction
{
    /// <summary>
    /// When set, each receiving entity is given a destroy-on-animation-complete component after its
    /// animation is applied.
    /// </summary>
    public readonly bool DestroyAfter = false;

    public readonly PlayAnimationInteractionSettings Settings = PlayAnimationInteractionSettings.None;

    public readonly TargetEntity Target = TargetEntity.Target;

    /// <summary>
    /// Name looked up when Target is Target; null means the name "Target".
    /// </summary>
    [TargetAttribute]
    public readonly string? TargetName = null;

    [Tooltip("Optional to override current sprite")]
    public readonly AssetRef<SpriteAsset>? Sprite = null;

    public readonly ImmutableArray<string> AnimationName = ImmutableArray<string>.Empty;

    /// <summary>
    /// When set and the entity has a sprite, replaces AnimationName with the entity's current
    /// animation followed by each suffix.
    /// </summary>
    [Default("Play from suffix instead")]
    public readonly ImmutableArray<string>? Suffix = null;

    /// <summary>
    /// Has the same effect as setting Target to Parent.
    /// </summary>
    public readonly bool OnParent = false;
    public readonly ChangeSpriteBatchInfo? ChangeSpriteBatch = null;

    public PlayAnimationInteraction() { }

    public void Interact(World world, Entity interactor, Entity interacted)
    {
        Entity? t = interacted;

        if (OnParent || Target == TargetEntity.Parent)
        {
            // If there is no parent, t becomes null and nothing plays; there is no fallback to the
            // interacted entity.
            t = interacted?.TryFetchParent();
            if (t is not null)
            {
                PlayAnimationOnTarget(t);
                return;
            }
        }

        if (t is null)
        {
            return;
        }

        // Plays on each child of t that currently has a sprite; children without one are skipped.
        if (Target == TargetEntity.Sibling)
        {
            foreach (int childId in t.Children)
            {
                Entity? child = world.TryGetEntity(childId);
                if (child is not null)
                {
                    if (child.TryGetSprite() is not null)
                    {
                        PlayAnimationOnTarget(child);
                    }
                }
            }
            return;
        }

        if (Target == TargetEntity.Target)
        {
            // A named target wins. Otherwise every target of t is played on, and only when there
            // are none does control fall through to t itself.
            string found = TargetName ?? "Target";
            Entity? target = t.TryFindTarget(world, found);
            if (target is not null)
            {
                PlayAnimationOnTarget(target);
                return;
            }

            bool anyTargets = false;
            foreach (int targetId in t.FindAllTargets(""))
            {
                Entity? child = world.TryGetEntity(targetId);
                if (child is not null)
                {
                    PlayAnimationOnTarget(child);
                    anyTargets = true;
                }
            }

            if (anyTargets)
            {
                return;
            }
        }

        // Reached for any other Target value, or when the Target lookups found nothing.
        PlayAnimationOnTarget(t);
    }

    /// <summary>
    /// Builds the final animation list for one entity and applies it. The order of steps matters
    /// because each step reads the list produced by the one before it.
    /// </summary>
    private void PlayAnimationOnTarget(Entity entity)
    {
        ImmutableArray<string> animations = AnimationName;
        SpriteComponent? sprite = entity.TryGetSprite();

        if (sprite != null)
        {
            if (Suffix is not null)
            {
                SpriteComponent c = sprite.Value;
                string currentAnimation = c.CurrentAnimation;
                // Example: current animation "idle" with suffixes ["_open", "_loop"] gives
                // ["idle_open", "idle_loop"].
                ImmutableArray<string>.Builder animationBuilder = ImmutableArray.CreateBuilder<string>();
                foreach (string suffix in Suffix.Value)
                {
                    animationBuilder.Add(currentAnimation + suffix);
                }
                animations = animationBuilder.ToImmutableArray();
            }
        }

        if (sprite is not null && Settings.HasFlag(PlayAnimationInteractionSettings.NoLoop))
        {
            SpriteComponent c = sprite.Value;
            // NoLoop appends the last queued animation, or the current one if nothing is queued.
            // Example: [hit] on an entity playing idle with nothing queued becomes [hit, idle].
            animations = animations.Add(c.NextAnimations.Length > 0 ? c.NextAnimations[^1] : c.CurrentAnimation);
        }

        // The same-animation check runs only when no sprite override is configured at all.
        if (sprite is not null && !Sprite.HasValue)
        {
            // Only the first animation is compared, so [idle, walk] on an entity already playing
            // idle counts as the same.
            if (animations.Length >= 1 && 
                string.Equals(animations[0], sprite.Value.CurrentAnimation))
            {
                if (!Settings.HasFlag(PlayAnimationInteractionSettings.ResetIfSame))
                {
                    // If it's the same animation and it shouldn't reset, we don't do anything here.
                    return;
                }

                // Allow us to play it again.
                entity.RemoveAnimationStarted();
            }
        }

        // An override with an empty guid falls through to the else branch and keeps the existing
        // sprite.
        if (Sprite is not null && Sprite.Value.Guid != Guid.Empty)
        {
            // The replacement component starts with a zero offset and the full animation list.
            sprite = new SpriteComponent(Sprite.Value.Guid, Vector2.Zero, animations);
            entity.SetSprite(sprite.Value);
            entity.RemoveAnimationStarted();
        }
        else
        {
            // With ClearAllButLastBeforeNext, the queue is cleared through ClearAllNext and the
            // result is stored on the entity before the new list is applied.
            if (sprite is not null && Settings.HasFlag(PlayAnimationInteractionSettings.ClearAllButLastBeforeNext))
            {
                SpriteComponent c = sprite.Value;
                sprite = c.ClearAllNext();
                entity.SetSprite(sprite.Value);
            }

            // Both branches store the returned component in sprite, which the immediate batch
            // change below reads.
            if (Settings.HasFlag(PlayAnimationInteractionSettings.Immediately))
            {
                sprite = EntityServices.PlaySpriteAnimation(entity, animations);
                entity.RemoveAnimationStarted();
            }
            else
            {
                sprite = EntityServices.PlaySpriteAnimationNext(entity, animations);
            }
        }

        // AnimationComplete is removed before the destroy component is set, so completion is
        // tracked anew for this run.
        if (Settings.HasFlag(PlayAnimationInteractionSettings.DisableHighlightWhilePlaying))
        {
            entity.SetDeactivateHighlightSprite();
            entity.RemoveAnimationComplete();
            entity.SetDestroyOnAnimationComplete(DestroyOnAnimationCompleteFlags.DestroyMessageOnly);
        }

        // This step runs after the highlight step, so when both are set, this destroy setting is
        // the one left on the entity.
        if (DestroyAfter)
        {
            // This assumes there are some default interactions after the animation is done, we should really check for that eventually.
            entity.RemoveAnimationComplete();
            entity.SetDestroyOnAnimationComplete();
        }

        if (ChangeSpriteBatch is not null)
        {
            // Now needs a sprite; without one it falls to default and waits for the last animation
            // instead. AfterFirstAnimation waits for the current animation, and AfterAllAnimations
            // uses the default case.
            switch (ChangeSpriteBatch.Value.When)
            {
                case ChangeSpriteBatchInfo.WhenChange.Now when sprite is not null:
                    {
                        SpriteComponent s = sprite.Value;
                        s.TargetSpriteBatch = ChangeSpriteBatch.Value.TargetSpriteBatch;
                        entity.SetSprite(s);
                        break;
                    }

                case ChangeSpriteBatchInfo.WhenChange.AfterFirstAnimation:
                    entity.SetChangeSpriteBatchOnAnimationComplete(ChangeSpriteBatch.Value.TargetSpriteBatch, AnimationCompleteStyle.CurrentAnimation);
                    break;

                default:
                    entity.SetChangeSpriteBatchOnAnimationComplete(ChangeSpriteBatch.Value.TargetSpriteBatch, AnimationCompleteStyle.LastAnimation);
                    break;
            }
        }
    }

    /// <summary>
    /// Which sprite batch the entity moves to, and when that change happens relative to the
    /// animations.
    /// </summary>
    public readonly struct ChangeSpriteBatchInfo
    {
        [SpriteBatchReference]
        public readonly int TargetSpriteBatch;

        public readonly WhenChange When;

        public enum WhenChange
        {
            Now,
            AfterFirstAnimation,
            AfterAllAnimations
        }
    }
}

/// <summary>
/// Stores the map place under the player's position as the teleporter id on the interacted entity's
/// child named "Id", and adds that place to the save's unlocked teleporters. A missing child
/// returns quietly; a missing place logs a warning.
/// </summary>
public readonly struct PrepareTeleporterInteraction : IInteraction
{
    public void Interact(World world, Entity interactor, Entity interacted)
    {
        var idForInteraction = interacted?.TryFetchChild("Id");
        if (idForInteraction == null)
        {
            return;
        }

        var mapPlace = MapServices.TryGetPlaceForPlayerPosition(world);

        if (mapPlace is null)
        {
            GameLogger.Warning("Unable to find a valid teleporter position.");
            return;
        }

        idForInteraction.SetTeleporterId(mapPlace.Value);
        SaveServices.GetOrCreateSave().UnlockedTeleporters.Add(mapPlace.Value);
    }
}
