/*
 * Slides a "Box" child between two edge targets with eased, accelerating motion. OnStart computes
 * the targets once from the three-slice width, the padding and the box collider. WaitForImpulse
 * then moves the box every frame toward the side picked by _direction. When an InteractMessage
 * arrives, the direction flips and the speed resets to zero. A toggle door on the entity decides
 * whether an interaction flips the direction or is ignored.
 */
using Bang;
using Bang.Components;
using Bang.StateMachines;
using Murder.Attributes;
using Murder.Utilities.Attributes;
using Road.Components;
using System.Numerics;
using System;
using Murder.Utilities;
using Murder.Services;
using Murder.Diagnostics;
using Bang.Entities;
using System.Collections.Generic;
using Murder.Core.Geometry;
using Road.Systems;
using Murder.Messages;
using Murder;
using Murder.Core.Sounds;

namespace Road.StateMachines;

[EventMessages("toleft", "toright")]
public class MovableTargetStateMachine : StateMachine
{
    [Serialize]
    private readonly bool _startOnTheRight = false;
    
    /// <summary>
    /// Normalized velocity, kept between -1 and 1.
    /// </summary>
    private float _currentSpeed = 0;
    /// <summary>
    /// Normalized track position: 0 is the left target and 1 is the right target.
    /// </summary>
    private float _currentPosition = 0;

    [Serialize]
    private readonly Point _padding = new(4, 16);

    [Serialize]
    private readonly Point _extraPaddingRight = Point.Zero;

    private Vector2 _leftTarget = Vector2.Zero;
    private Vector2 _rightTarget = Vector2.Zero;

    [Serialize]
    [Slider(0f, 1f)]
    private readonly float _speed = 0.1f;

    [Serialize]
    private readonly float _maxSpeed = 10f;

    /// <summary>
    /// A value of 1 pushes the box toward the right and -1 pushes it toward the left.
    /// </summary>
    private float _direction = 1;

    public MovableTargetStateMachine() => State(WaitForImpulse);

    protected override void OnStart()
    {
        Entity? box = Entity.TryFetchChild("Box");
        if (box == null)
        {
            GameLogger.Warning($"Unable to find a box child to the movable target: {Entity.EntityId}.");
            // When no box child exists, the targets stay at zero, and WaitForImpulse stops with an
            // error on its first frame.
            return;
        }

        Vector2 leftTarget = new(-_padding.X, -_padding.Y);

        float width = Entity.GetThreeSlice().Size;
        Murder.Core.Geometry.IntRectangle box2 = box.GetColliderBoundingBox();
        // Example: with a width of 100, a box 16 wide, padding (4, 16) and no extra padding, the
        // result is (100 - 16 - 8 - 2, -16), which is (74, -16).
        Vector2 rightTarget = new Vector2(width - box2.Width - (float)(_padding.X * 2) + _extraPaddingRight.X, (float)(-_padding.Y + _extraPaddingRight.Y)) - new Vector2(2, 0);
        Bang.Components.PositionComponent position = box.GetPosition();

        if (_startOnTheRight)
        {
            box.SetPosition(position.WithLocal(rightTarget));
        }
        else
        {
            box.SetPosition(position.WithLocal(leftTarget));
        }

        Vector2 origin = Entity.GetPosition().ToVector2();

        _leftTarget = leftTarget + origin;
        _rightTarget = rightTarget + origin;

        // The box begins resting on its start side: position and direction both point to the same
        // edge, so the clamp keeps it there.
        _currentPosition = _startOnTheRight ? 1 : 0;
        _direction = _startOnTheRight ? 1 : -1;
    }

    public IEnumerator<Wait> WaitForImpulse()
    {
        Entity? box = Entity.TryFetchChild("Box");

        while (true)
        {
            // Speed builds gradually. With _speed 0.1 at 60 frames per second, speed rises by
            // about 0.0017 each frame, and _maxSpeed scales how far that speed moves the position.
            _currentSpeed = Math.Clamp(_currentSpeed + _speed * _direction * Game.DeltaTime, -1, 1);
            _currentPosition = Calculator.Clamp01(_currentPosition + _currentSpeed * Game.DeltaTime * _maxSpeed);

            if (box == null || box.IsDestroyed)
            {
                GameLogger.Error("Can't find box child.");
                yield break;
            }

            // The easing runs on the clamped 0 to 1 position, so the box slows down near both
            // edges.
            Vector2 target = Vector2.Lerp(_leftTarget, _rightTarget, Ease.CubeInOut(_currentPosition));
            box.SetGlobalPosition(target);

            yield return Wait.NextFrame;
        }
    }

    protected override void OnMessage(IMessage message)
    {
        if (message is InteractMessage)
        {
            // With a door that is Open, the box is sent away from its start side. With a door that
            // is Close, it is sent back toward the start side. If the box is already heading that
            // way, the interaction is ignored.
            var door = Entity.TryGetToggleDoor();
            if (door != null)
            {
                // If the toggle door has been enabled and beyond the range
                if (door.Value.Style == ToggleDoorStyle.Open)
                {
                    // If going in the same direction don't update.
                    if (_startOnTheRight && _direction == -1 || !_startOnTheRight && _direction == 1)
                    {
                        return;
                    }

                    // This value is set against the start side because the flip below inverts it.
                    // The box then ends up moving away from its start.
                    _direction = _startOnTheRight ? 1 : -1;
                }

                // If the toggle door has been disabled and is within the range
                else if (door.Value.Style == ToggleDoorStyle.Close)
                {
                    // If going in the same direction don't update.
                    if (_startOnTheRight && _direction == 1 || !_startOnTheRight && _direction == -1)
                    {
                        return;
                    }

                    _direction = _startOnTheRight ? -1 : 1;
                }
            }


            // We are on the edge, Go the oppposite way
            if (_direction == 1)
            {
                // The event is chosen from the direction before the flip. A direction of 1 becomes
                // -1, so the box now heads left.
                Entity.SendAnimationEventMessage("toleft");
            }
            else
            {
                Entity.SendAnimationEventMessage("toright");
            }

            _direction = -_direction;
            // Resetting the speed makes each reversal start from rest instead of carrying the old
            // momentum.
            _currentSpeed = 0;
        }
    }
}
