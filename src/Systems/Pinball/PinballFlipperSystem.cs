/*
 * Animates pinball flippers and draws them. FixedUpdate tracks press and release times for two
 * inputs and eases each flipper's angle between its rest angle and its maximum rotation. It stores
 * that angle, with the previous one, in PinballRotationComponent and rebuilds a six-point outline
 * in _cachedVertices. Draw reads that cache, so a flipper appears only after its first fixed
 * update, and adds debug lines that sweep the latest angle change. Cancel sends the first pinball
 * player back out through a map transition.
 */
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Road.Components.Pinball;
using Road.Core;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Systems.Pinball;

[Filter(typeof(PinballFlipperComponent))]
public class PinballFlipperSystem : IFixedUpdateSystem, IMurderRenderSystem<RoadRenderContext>
{
    /// <summary>
    /// Outline points keyed by entity id: the entry is created the first time an entity is seen,
    /// refilled in place by FixedUpdate, and only read by Draw.
    /// </summary>
    private readonly Dictionary<int, List<Vector2>> _cachedVertices = new();

    public void Draw(RoadRenderContext render, Context context)
    {
        foreach (var e in context.Entities)
        {
            if (!_cachedVertices.TryGetValue(e.EntityId, out var cached))
            {
                continue;
            }
            if (EntityServices.GetGlobalPositionIfValid(e) is not Vector2 position)
            {
                continue;
            }
            var flipper = e.GetPinballFlipper();
            var rotation = e.TryGetPinballRotation();
            var renderAngle = rotation is not null ? rotation.Value.Angle : flipper.RestAngle;
            var previousAngle = rotation is not null ? rotation.Value.PreviousAngle : flipper.RestAngle;
            var length = flipper.Length;
            // Angle moved since the previous fixed update, used only to space the debug sweep
            // lines.
            var MaxSpeed = renderAngle - previousAngle;

            var vertices = cached.ToImmutableArray();
            RenderServices.DrawPolygon(render.GameplayBatch, position, vertices, new DrawInfo(Palette.Colors[3], RenderServices.YSort(position.Y)));
            RenderServices.DrawPoints(render.GameplayBatch, Vector2.Zero, Vector2.One, vertices, Palette.Colors[1], RenderServices.YSort(position.Y + 2));

            var centerOfGravityPos = cached.Select(v => v - position).ToImmutableArray();

            const float interval = MathF.PI / 12;
            // Uses one step per 15 degrees swept, with at least one step: a 45-degree sweep gives
            // 3 steps and 4 lines, shaded from red at the previous angle to blue at the current
            // one.
            var iterations = Calculator.CeilToInt(MathF.Max(1,Math.Abs(MaxSpeed / interval)));
            for (var i = 0; i <= iterations; i++)
            {
                var x = i / (float)iterations;
                var a = Calculator.Lerp(previousAngle, renderAngle, x);
                RenderServices.DrawLine(render.DebugBatch, position, position + (Vector2Helper.Right.Rotate(a)) * length, Color.Lerp(Color.Red, Color.Blue, x));
            }
        }
    }

    /// <summary>
    /// Each side holds the time of its last press or release, and the other field of the pair is
    /// -1, which marks the edge that happened last. Releases start at 0 so that flippers begin at
    /// rest.
    /// </summary>
    private float _leftSidePressedAt = -1;
    private float _rightSidePressedAt = -1;
    private float _leftSideReleasedAt = 0;
    private float _rightSideReleasedAt = 0;

    public void FixedUpdate(Context context)
    {
        // A press is recorded only once per hold, because pressedAt stays non-negative until the
        // release; input 15 drives flippers with IsLeft set and input 16 drives the others.
        if (Game.Input.Down(15) && _leftSidePressedAt < 0)
        {
            _leftSidePressedAt = Game.Now;
            _leftSideReleasedAt = -1;
        }
        else if (!Game.Input.Down(15) && _leftSideReleasedAt < 0)
        {
            _leftSideReleasedAt = Game.Now;
            _leftSidePressedAt = -1;
        }

        if (Game.Input.Down(16) && _rightSidePressedAt < 0)
        {
            _rightSidePressedAt = Game.Now;
            _rightSideReleasedAt = -1;
        }
        else if (!Game.Input.Down(16) && _rightSideReleasedAt < 0)
        {
            _rightSideReleasedAt = Game.Now;
            _rightSidePressedAt = -1;
        }

        // Cancel leaves the table, back through the way the player came in.
        if (Game.Input.Pressed(Road.Core.Input.InputButtons.Cancel) && context.World.GetEntitiesWith(typeof(PinballPlayerComponent)) is [Entity ball, ..])
        {
            Road.Services.MapServices.TriggerTransition(context.World, ball, null, new());
        }

        var blocks = context.World.GetEntitiesWith(typeof(PinballActorComponent));
        foreach (var e in context.Entities)
        {
            var flipper = e.GetPinballFlipper();
            if (!_cachedVertices.ContainsKey(e.EntityId))
            {
                _cachedVertices[e.EntityId] = new();
            }
            var cached = _cachedVertices[e.EntityId];
            cached.Clear();

            // Flipper angles are configured in degrees and used in radians: a RestAngle of 30
            // becomes about 0.524.
            var restAngle = flipper.RestAngle * MathF.PI / 180;
            var maxRotation = flipper.MaxRotation * MathF.PI / 180;

            var pressedAt = flipper.IsLeft ? _leftSidePressedAt : _rightSidePressedAt;
            var releasedAt = flipper.IsLeft ? _leftSideReleasedAt : _rightSideReleasedAt;

            float normalizedTime;
            // Progress runs from 0 to 1 over FlipInDuration while the input is held and falls from
            // 1 to 0 over FlipOutDuration after release; at 0 the eased angle is the rest angle,
            // and at 1 it is the maximum rotation.
            if (pressedAt > releasedAt)
            {
                // pressed recently
                normalizedTime = Calculator.ClampTime(Game.Now - pressedAt, flipper.FlipInDuration);
            }
            else
            {
                // released recently
                normalizedTime = 1 - Calculator.ClampTime(Game.Now - releasedAt, flipper.FlipOutDuration);
            }

            var angle = Calculator.Lerp(restAngle, maxRotation, Ease.CubeInOut(normalizedTime));
            // The angle stored by the previous step becomes previousAngle; before any angle is
            // stored, the rest angle in radians is used.
            var previousAngle = e.TryGetPinballRotation() is PinballRotationComponent rotation ? rotation.Angle : flipper.RestAngle * MathF.PI / 180;

            e.SetPinballRotation(angle, previousAngle);

            // An entity without a valid position gets its outline built around the origin.
            var position = e.GetGlobalPositionIfValid() ?? Vector2.Zero;

            var _smallRadius = flipper.RadiusStart;
            var _bigRadius = flipper.RadiusEnd;
            var _size = flipper.Length;
            var dir = Vector2Helper.FromAngle(angle);
            var perp = dir.Perpendicular();

            // The outline has three points around the hinge at RadiusStart and three around the
            // tip, Length along the facing, at RadiusEnd; the two end points sit at 0.8 of their
            // radius.
            cached.Add(position + perp * _smallRadius);
            cached.Add(position - dir * _smallRadius * 0.8f);
            cached.Add(position - perp * _smallRadius);
            cached.Add(position - perp * _bigRadius + dir * _size);
            cached.Add(position + dir * _size + dir * _bigRadius * 0.8f);
            cached.Add(position + perp * _bigRadius + dir * _size);
        }
    }
}
