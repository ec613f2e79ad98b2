/*
 * Kicks a grounded entity when an agent's collision enters it. The entity gets a velocity pointing
 * away from the agent with a small random spread, a random vertical jump, an optional animation, a
 * random horizontal flip, a "kick" animation event and a WasKicked mark. The filter leaves out
 * entities that have a VerticalPositionComponent. Because the kick sets a vertical position, a
 * kicked entity cannot be kicked again until that component is gone.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Messages;
using Murder.Messages.Physics;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Components.Effects;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Systems
{
    /// <summary>
    /// System that handles the kick behavior when a CanBeKickedComponent entity
    /// collides with an agent entity. It applies a force to the entity, 
    /// initiates a jump, and plays a kick animation.
    /// </summary>
    [Filter(typeof(PositionComponent), typeof(CanBeKickedComponent))]
    [Filter(ContextAccessorFilter.NoneOf, typeof(VerticalPositionComponent))]
    [Messager(typeof(OnCollisionMessage))]
    public class KickSystem : IMessagerSystem
    {
        public void OnMessage(World world, Entity entity, Bang.Components.IMessage message)
        {
            var collisionMessage = (OnCollisionMessage)message;

            // An entity colliding with itself and exit collisions never cause a kick; only an
            // agent entering does.
            if (collisionMessage.EntityId == entity.EntityId)
            {
                return;
            }

            if (collisionMessage.Movement == CollisionDirection.Exit)
            {
                return;
            }

            var other = world.TryGetEntity(collisionMessage.EntityId);
            if (other is null)
            {
                return;
            }

            if (!other.HasAgent())
            {
                return;
            }

            // DisableCanBeKicked blocks every kick. The one exception is that, when ExceptByPlayer
            // is set, a kicker with a player component still gets through.
            if (entity.TryGetDisableCanBeKicked() is DisableCanBeKickedComponent disable &&
                (!disable.ExceptByPlayer || !other.HasPlayer()))
            {
                return;
            }

            var kickedByPosition = entity.GetGlobalPosition();
            var whoKickedPosition = other.GetGlobalPosition();

            CanBeKickedComponent kick = entity.GetCanBeKicked();

            float kickForce = kick.KickForce;

            // The direction points from the kicked entity toward the kicker, and the velocity
            // below is negated, so the entity flies away. Example: kicker at (10,0) and entity at
            // (0,0) give (1,0). A random offset of length 0.2 is added and the result normalized
            // again, so the velocity is about (-kickForce, 0) with slight jitter.
            Vector2 direction = (whoKickedPosition - kickedByPosition).NormalizedWithSanity();
            direction = (direction + Calculator.RandomPointInCircleEdge() * 0.2f).NormalizedWithSanity();
            // Any move-to target and gravity multiplier are cleared before the kick velocity is
            // set.
            entity.RemoveMoveToPerfect();
            entity.RemoveGravityMultiplier();
            entity.SetVelocity(-direction * kickForce);

            // The random value lies between -MinJump and -MaxJump.
            entity.SetVerticalPosition(2, Game.Random.NextFloat(-kick.MinJump, -kick.MaxJump), true);

            if (kick.PlayAnimation is not null)
            {
                entity.PlaySpriteAnimation(kick.PlayAnimation.Value);
            }

            // An even coin flip picks whether the sprite faces normally or is mirrored
            // horizontally.
            if (Game.Random.FlipACoin())
            {
                entity.SetFlipSprite(ImageFlip.Horizontal);
            }
            else
            {
                entity.RemoveFlipSprite();
            }

            entity.SendAnimationEventMessage("kick");

            // A bit dirty, but that'll do for our jam project
            entity.SetWasKicked();
        }
    }
}
