using Bang.Entities;
using Bang.Interactions;

using System;
using System.Collections.Immutable;

using Murder.Services;
using Murder.Diagnostics;

using Bang;
using Murder.Helpers;
using Murder.Attributes;
using Murder.Assets.Graphics;
using Murder.Components;
using Road.Services;
using Road.Core;

namespace Road.Interactions
{
    /// <summary>
    /// Triggers an animation on an entity.
    /// </summary>
    public readonly struct AnimateTargetInteraction : IInteraction
    {
        [Serialize]
        private readonly string _animation = string.Empty;

        [Serialize]
        private readonly ImmutableArray<string>? _animations = null;

        [Tooltip("Target from the IdTargetCollectionComponent which the animation will be applied")]
        [Serialize]
        private readonly string? _target = null;

        [Serialize]
        private readonly NpcId? _npc = null;

        [Serialize]
        private readonly AnimateTargetType _type = AnimateTargetType.None;

        [Serialize]
        private readonly AnimationOverloadProperties _properties =
            AnimationOverloadProperties.ForceAnimation;

        [GameAssetId<SpriteAsset>]
        [Serialize]
        private readonly Guid? _customAnimation = null;

        [Serialize]
        private readonly Direction? _changeFacing = null;

        public AnimateTargetInteraction() { }

        public void Interact(World world, Entity interactor, Entity interacted)
        {
            Entity? entity = null;
            // Target lookup order: named target, then NPC id, then the player, and the interacted
            // entity only as a fallback.
            if (!string.IsNullOrEmpty(_target))
            {
                // Find a target on the IdTargetCollection of our interactor entity
                entity = interactor.FetchTarget(world, _target);
            }
            else if (_npc is NpcId npc)
            {
                entity = NpcServices.FindEntityWithNpcId(world, _npc.Value);
            }
            else if (_type == AnimateTargetType.Player)
            {
                entity = world.TryGetUniqueEntityPlayer();
            }
            else
            {
                entity = interacted;
            }

            if (entity == null)
            {
                // This message names _target even when the entity was looked up by NPC id or as
                // the player.
                GameLogger.Error($"Unable to find target {_target} in {interactor.EntityId}.");
                return;
            }

            // With neither a single name nor a non-empty list there is nothing to play, but facing
            // is left unchanged as well.
            if (string.IsNullOrEmpty(_animation) && _animations is not { Length: > 0 })
                return;

            // When _animations is set it wins over _animation, even if _animation is non-empty.
            ImmutableArray<string> animations = _animations ?? [_animation];
            if (_changeFacing is Direction direction)
            {
                entity.SetFacing(direction);
            }

            // We can choose to play either a sprite animation
            if (entity.HasSprite())
            {
                // A sprite entity ignores _properties and _customAnimation; those only apply to
                // agent sprites.
                entity.PlaySpriteAnimation(animations);
            }

            // Or a agent animation
            else if (entity.HasAgentSprite())
            {
                // If we are playing an overload animation. we want to override it,
                // without doing anything the current animation component will
                // fallback to the previous animation
                if (entity.TryGetAnimationOverload() is AnimationOverloadComponent oc &&
                    !_properties.HasFlag(AnimationOverloadProperties.OverrideCurrent) &&
                    !_properties.HasFlag(AnimationOverloadProperties.OverrideNext))
                {
                    // Appending the current overload animation makes the new one play once and
                    // then return to what was already running.
                    EntityServices.PlayAnimationOverload(entity,
                        _animations ?? [_animation, oc.CurrentAnimation],
                        _properties, 0, _customAnimation);
                }
                else
                {
                    // If we are NOT playing an animation, most likely we are facing a repeat animation
                    EntityServices.PlayAnimationOverload(
                        entity, animations, _properties, 0, _customAnimation);
                }
            }
        }
    }
}
