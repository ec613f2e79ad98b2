/*
 * Moves a mine cart between two offsets whenever the MinesPuzzleA toggle on the save blackboard
 * changes. Waiting polls the toggle every frame. A true value maps to 1 and false maps to -1. When
 * the mapped value differs from _position, Waiting stores it and hands off to Moving. Moving plays
 * a sound and a walk animation, moves the cart for one second and then goes back to Waiting.
 * Waiting then makes the cart interactable again.
 */
using System.Collections.Generic;
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Sounds;
using Murder.Services;
using Murder.Utilities;
using Road.Services;

namespace Road.StateMachines;

public class MineCartStateMachine : StateMachine
{
    /// <summary>
    /// Starts at 0, which neither 1 nor -1 matches. Because of this, the first poll in Waiting
    /// always moves the cart to match the current toggle.
    /// </summary>
    [ShowInEditor]
    int _position = 0;

    [Serialize]
    [ShowInEditor]
    Vector2 _positionUp = Vector2.Zero;
    
    [Serialize]
    [ShowInEditor]
    Vector2 _positionDown = Vector2.Zero;

    public MineCartStateMachine() => State(Waiting);

    IEnumerator<Wait> Waiting()
    {
        var save = SaveServices.GetOrCreateSave();

        Entity? cart = Entity.TryFetchChild("cart");

        // Interaction is turned back on here, each time the cart returns from Moving, because
        // Moving disables it for the whole trip.
        cart?.RemoveDisableInteractOnButtonPress();

        while (true)
        {
            int newPosition = save.GameplayBlackboard.MinesPuzzleAToggle ? 1 : -1;

            if (newPosition != _position)
            {
                _position = newPosition;
                yield return GoTo(Moving);

                // Re-checks at once without waiting a frame. After GoTo has returned control, the
                // loop resumes from here.
                continue;
            }

            yield return Wait.NextFrame;
        }
    }
    IEnumerator<Wait> Moving()
    {
        // Used for both the move duration and the wait below, so the cart arrives just as the
        // state ends.
        const float TotalTime = 1f;

        SoundEventId? movingSound = null;
        Entity? cart = Entity.TryFetchChild("cart");

        if (cart is not null)
        {
            movingSound = cart.TryGetSoundForEvent("moving");
            if (movingSound != null)
            {
                movingSound.Value.Play(cart);
            }

            if (cart.TryGetSprite() is SpriteComponent sprite)
            {
                // The walk animation is chosen by the prefix of the current animation name. If
                // neither prefix matches, the current animation keeps playing.
                if (sprite.CurrentAnimation.StartsWith("fiona"))
                {
                    cart.PlaySpriteAnimation("fiona_walk_n");
                }
                else if (sprite.CurrentAnimation.StartsWith("aurora"))
                {
                    cart.PlaySpriteAnimation("aurora_walk_n");
                }
            }
            
            // Offsets are relative to this machine's global position. For example, with _position
            // 1, a parent at (100, 50) and _positionDown (0, 32), the target is (100, 82).
            Vector2 targetPosition = Entity.GetGlobalPosition() + (_position == 1 ? _positionDown : _positionUp);
            cart.SetMoveToPerfect(targetPosition, TotalTime);

            cart.SetDisableInteractOnButtonPress();
        }

        // The wait runs even when there is no cart, so the state still returns to Waiting after
        // one second.
        yield return Wait.ForSeconds(TotalTime);

        if (cart is not null)
        {
            if (movingSound != null)
            {
                // The looped moving sound is faded out on the cart's entity id once the move time
                // has passed.
                SoundServices.Stop(movingSound.Value, fadeOut: true, cart.EntityId);
            }

            if (cart.TryGetSprite() is SpriteComponent sprite)
            {
                if (sprite.CurrentAnimation.StartsWith("fiona"))
                {
                    cart.PlaySpriteAnimation("fiona_idle_n");
                }
                else if (sprite.CurrentAnimation.StartsWith("aurora"))
                {
                    cart.PlaySpriteAnimation("aurora_idle_n");
                }
            }
        }

        yield return GoTo(Waiting);
    }
}
