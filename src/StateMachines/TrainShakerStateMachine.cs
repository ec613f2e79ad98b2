/*
 * Drives the camera by hand instead of using CameraFollowSystem. It first centres the camera on
 * _centerAnchor and waits for a StartMessage. After that, every frame it eases the unshaken centre
 * toward an offset based on the nearest active area and adds a sine/cosine shake. OnMessage feeds
 * the coroutine through shared fields. StartMessage sets _start, and StopMessage stores the stop
 * time, which switches the shake to a slower, wider sway. MoveMessage adds a position to
 * _insideAreas, or removes it when Exit is set.
 */
using Bang.Components;
using Bang.StateMachines;
using System.Collections.Generic;
using System.Numerics;
using Murder;
using Bang;
using Road.Messages;
using Murder.Utilities;
using Bang.Entities;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Core.Geometry;
using Murder.Serialization;

using System;
using Murder.Diagnostics;
using Murder.Utilities.Attributes;
using Murder.Attributes;
using Murder.Assets;

namespace Road.StateMachines;

public class TrainShakerStateMachine : StateMachine
{
    /// <summary>
    /// Filled either by the serializer or by the second constructor; it is the world point kept at
    /// the middle of the screen.
    /// </summary>
    [Serialize]
    private readonly Vector2 _centerAnchor = default;

    bool _start = false;

    /// <summary>
    /// Remembers the last area chosen, so a new 1 s transition starts only when the nearest area
    /// changes.
    /// </summary>
    Vector2? _currentTarget;
    private float _startedTransitionAt;
    
    /// <summary>
    /// _mainCenter is the camera top-left that centres the anchor, and _center is the current
    /// unshaken position. _originCenter and _targetCenter are the two ends of the current ease.
    /// </summary>
    private Vector2 _mainCenter = Vector2.Zero;
    private Vector2 _center = Vector2.Zero;
    private Vector2 _originCenter = Vector2.Zero;
    private Vector2 _targetCenter = Vector2.Zero;

    readonly HashSet<Vector2> _insideAreas = new();
    /// <summary>
    /// -1 means the train has not stopped; StopMessage replaces it with Game.Now, which the
    /// coroutine checks as greater than zero.
    /// </summary>
    float _trainStopped = -1;

    public TrainShakerStateMachine()
    {
        State(ShakeCameraFromTrain);
    }
    public TrainShakerStateMachine(Vector2 centerAnchor) : this()
    {
        _centerAnchor = centerAnchor;
    }

    private IEnumerator<Wait> ShakeCameraFromTrain()
    {
        var world = (MonoWorld)World;

        world.DeactivateSystem<Road.Systems.CameraFollowSystem>();

        var camera = world.Camera;

        // Converts the anchor to a camera top-left: an anchor at (400,300) with a 320x180 camera
        // gives (240,210).
        _center = _mainCenter = _centerAnchor - new Vector2(camera.Width, camera.Height) / 2;
        _originCenter = _targetCenter = _center;

        camera.Position = _center;

        // These are the starting shake values; the first random re-roll happens 0.35 s after
        // entering this state.
        float shakeMagnitude = 0.125f;
        float shakeStart = Game.Now;
        float moveAgainAfter = Game.Now + 0.35f;

        while(!_start)
        {
            yield return Wait.NextFrame;
        }

        while (true)
        {
            float shakePower;

            float shakenDirectionDuration = 2;

            Vector2 shakeDiretion = Vector2.Zero;

            // Update center position
            _mainCenter = _centerAnchor - new Vector2(camera.Width, camera.Height) / 2;

            // Get all the areas we're in
            Vector2? closest = null;
            float dist = float.MaxValue;
            // Picks the area position closest to _mainCenter. With an empty set, closest stays
            // null and the previous target is kept, so leaving every area does not move the camera
            // back.
            foreach (var insideArea in _insideAreas)
            {
                float insideAreaDist = Vector2.Distance(insideArea, _mainCenter);
                if (insideAreaDist < dist)
                {
                    dist = insideAreaDist;
                    closest = insideArea;
                }
            }

            // Push the current center towards the closest
            if (closest != null)
            {
                if (_currentTarget != closest)
                {
                    _originCenter = _center;
                    // Only X is offset by the area's X. For example, a _mainCenter of (240,210)
                    // with an area at (40,0) gives a target of (200,210).
                    _targetCenter = new Vector2(_mainCenter.X - closest.Value.X, _mainCenter.Y);
                    _startedTransitionAt = Game.Now;
                    _currentTarget = closest;
                }
            }

            // After a stop, the power curve ramps over three times the duration and the sway
            // reaches about 8 px in X and 1 px in Y.
            if (_trainStopped > 0)
            {
                float localNow = Game.Now - _trainStopped;
                shakePower = Calculator.PowerCurve(Calculator.ClampTime(localNow, shakenDirectionDuration * 3), 0.1f, 4);

                shakeDiretion.X = MathF.Sin(localNow * 3) * 8;
                shakeDiretion.Y = MathF.Cos(localNow * 8) * 1;
            }
            else
            {
                // Before a stop, the ramp restarts at every re-roll and the jitter is small and
                // fast: up to 0.9 px in X and 0.75 px in Y.
                shakePower = Calculator.PowerCurve(Calculator.ClampTime(Game.Now - shakeStart, shakenDirectionDuration), 0.4f, 4);

                shakeDiretion.X = MathF.Sin(Game.Now * 12) * 0.9f;
                shakeDiretion.Y = MathF.Cos(Game.Now * 18) * 0.75f;
            }

            
            // centerting transition
            const float duration = 1f;
            float transitionNow = Calculator.ClampTime(Game.Now - _startedTransitionAt, duration);

            // Every 2.14 s the magnitude is re-rolled between 0.5 and 1 and the ramp start is
            // reset.
            if (Game.Now > moveAgainAfter)
            {
                shakeMagnitude = Game.Random.NextFloat(0.5f, 1f);
                shakeStart = Game.Now;
                moveAgainAfter = Game.Now + 2.14f;
                shakenDirectionDuration = Game.Random.NextFloat(0.9f, 1.1f);
            }

            // Eases from _originCenter to _targetCenter with CubeInOut over 1 s; after that it
            // stays at the target.
            _center = Calculator.Lerp(_originCenter, _targetCenter, Ease.CubeInOut(transitionNow));

            camera.Position = _center + shakeDiretion * shakePower * shakeMagnitude;

            yield return Wait.NextFrame;
        }
    }
    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        if (message is StartMessage)
        {
            _start = true;
            return;
        }
        if (message is StopMessage)
        {
            _trainStopped = Game.Now;
        }

        if (message is MoveMessage trainStop)
        {
            // Because _insideAreas is a set, repeated entries for the same position collapse, and
            // a single exit removes it.
            if (trainStop.Exit)
            {
                _insideAreas.Remove(trainStop.Amount);
            }
            else
            {
                _insideAreas.Add(trainStop.Amount);
            }
        }
    }
}
