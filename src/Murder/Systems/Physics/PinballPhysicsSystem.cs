/*
 * Moves pinball balls each fixed update in sub-steps of at most two units, resolving contact
 * against other balls, flipper segments and solid collider polygons at every sub-step. FixedUpdate
 * splits the frame's travel and calls MoveBall per step, stopping at the first step that reports
 * contact. MoveBall checks balls, then flippers, then polygon edges, carrying the adjusted
 * position and velocity from stage to stage and writing results straight onto the entities.
 * ApplyBasicCollision turns one contact into a capped, partly reflected, partly tangential
 * velocity and advances the entity one fixed step.
 */
using Murder.Core.Physics;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Components.Pinball;
using System.Collections.Immutable;
using System.Linq;
using System.Numerics;

namespace Murder.Systems.Physics;

/// <summary>
/// A very basic physics capable of checking collisions between a point and an entity with Collider component.
/// </summary>
[Filter(typeof(PositionComponent), typeof(PinballActorComponent), typeof(VelocityComponent))]
public class PinballPhysicsSystem : IFixedUpdateSystem
{
    public void FixedUpdate(Context context)
    {
        var colliders = context.World.GetEntitiesWith(typeof(ColliderComponent));
        var flippers = context.World.GetEntitiesWith(typeof(PinballFlipperComponent));
        var balls = context.Entities;
        // Go through all balls and update them.
        foreach (var entity in context.Entities)
        {
            var ball = entity.GetPinballActor();

            if (EntityServices.GetGlobalPositionIfValid(entity) is not Vector2 ballPosition)
            {
                continue;
            }

            if (entity.TryGetVelocity()?.Velocity is not Vector2 velocity)
            {
                continue;
            }

            // divisions is the longest distance covered per sub-step. Example: speed 300 with
            // FixedDeltaTime 1/60 gives distance 5, so three steps of 2, 2 and 1.
            int divisions = 2;
            float distance = velocity.Length() * Game.FixedDeltaTime;
            var direction = velocity.NormalizedWithSanity();
            int iterations = Calculator.CeilToInt(distance / divisions);
            Vector2 targetPosition = ballPosition;

            for (int i = 0; i < iterations; i++)
            {
                float moveDistance = MathF.Min(distance, divisions);
                var moveStep = direction * moveDistance;
                targetPosition += moveStep;

                // MoveBall writes the entity's position on every call; a true return means
                // something was touched and the rest of this frame's sub-steps are dropped.
                if (MoveBall(entity, colliders, flippers, balls, ball, targetPosition, velocity))
                {
                    // If we collided, we stop trying
                    break;
                }

                distance -= moveDistance;
            }
        }
    }

    /// <summary>
    /// Tests one candidate position against balls, flippers and solid edges in that order, moving
    /// the entity and changing velocities as contacts are found, and returns whether anything was
    /// touched.
    /// </summary>
    private bool MoveBall(Entity e, ImmutableArray<Entity> colliders, ImmutableArray<Entity> flippers, ImmutableArray<Entity> balls, PinballActorComponent ball, Vector2 targetPosition, Vector2 velocity)
    {
        bool wasAnythingTouched = false;

        // Verify if we're balling with other balls
        foreach (var otherBall in balls)
        {
            if (otherBall.EntityId == e.EntityId)
            {
                // Don't verify collision with yourself
                continue;
            }

            if (EntityServices.GetGlobalPositionIfValid(otherBall) is not Vector2 otherBallPosition)
            {
                continue;
            }

            PinballActorComponent otherBallComponent = otherBall.GetPinballActor();

            float dist = Vector2.Distance(targetPosition, otherBallPosition);
            float distToConsiderCollision = ball.Radius + otherBallComponent.Radius;
            // Balls overlap only when the centre distance is below the sum of radii; exactly
            // touching counts as no contact.
            if (dist >= distToConsiderCollision)
            {
                continue;
            }

            // direction is the unit normal from the other ball toward this one; directionTangent
            // is that normal turned a quarter turn.
            var direction = (targetPosition - otherBallPosition).NormalizedWithSanity();
            var directionTangent = new Vector2(-direction.Y, direction.X);

            Vector2 otherBallVelocity = otherBall.TryGetVelocity()?.Velocity ?? Vector2.Zero;

            float massBall = otherBallComponent.Weight;
            var relativeVelocity = velocity - otherBallVelocity;

            float fallingOnNormal = Vector2.Dot(relativeVelocity, direction);
            float fallingOnTangent = Vector2.Dot(relativeVelocity, directionTangent);

            float elasticity = Math.Min(ball.Elasticity, otherBallComponent.Elasticity);

            // A negative normal component means the balls approach each other; separating balls
            // keep their velocities and are only pushed apart.
            if (fallingOnNormal < 0)
            {
                // Push in the opposite direction
                Vector2 force = -(1 + elasticity) * fallingOnNormal / ((1 / ball.Weight + 1 / massBall)) * direction;

                // The impulse is shared by mass. Example: both weights 1, elasticity 0.5, normal
                // speed -10 gives an impulse of 1.5 * 10 / 2 = 7.5, so this ball gains +7.5 along
                // the normal and the other loses 7.5.
                velocity += force / ball.Weight;
                otherBallVelocity -= force / massBall;

                e.SetVelocity(velocity);
                otherBall.SetVelocity(otherBallVelocity);
            };

            // Without this, the ball will get stuck on the other one
            Vector2 resolution = (distToConsiderCollision - dist) / 2 * direction;
            // Each ball moves half the overlap along the normal, so they end exactly touching.
            // Example: radii 4 and 4 at distance 6 moves each by 1.
            targetPosition += resolution;

            e.SetPosition(targetPosition);
            otherBall.SetPosition(otherBallPosition - resolution);
            wasAnythingTouched = true;
        }


        foreach (var flipper in flippers)
        {
            if (EntityServices.GetGlobalPositionIfValid(flipper) is not Vector2 flipperPosition)
            {
                continue;
            }

            PinballFlipperComponent flipperComponent = flipper.GetPinballFlipper();


            // Without a rotation component the flipper rests at RestAngle, converted from degrees,
            // so delta is zero and a single slice is tested.
            float angle = flipper.TryGetPinballRotation()?.Angle ?? flipperComponent.RestAngle * Calculator.DegToRad;
            float previousAngle = flipper.TryGetPinballRotation()?.PreviousAngle ?? flipperComponent.RestAngle * Calculator.DegToRad;
            float delta = angle - previousAngle;
            float maxAnglePerStep = 15 * Calculator.DegToRad;
            // Fast flipper swings are checked in slices of at most 15 degrees. Each pass tests the
            // next slice of the swing, stopping at the first contact.
            int iterations = Calculator.CeilToInt(MathF.Max(1, Math.Abs(delta / maxAnglePerStep)));
            for (int ii = 0; ii < iterations; ii++)
            {
                // Slices end at evenly spaced angles up to the current one; a 40 degree swing
                // gives ceil(40 / 15) = 3 slices ending about 13.3, 26.7 and 40 degrees past
                // previousAngle.
                float sliceAngle = previousAngle + delta * (ii + 1) / iterations;
                Vector2 flipperTip = flipperPosition + Vector2Helper.Right.Rotate(sliceAngle) * flipperComponent.Length;
                (var closestPoint, var i) = Calculator.DetailedClosestPointOnSegment(targetPosition, flipperPosition, flipperTip);
                // i serves as the blend factor taking the flipper's thickness from RadiusStart at
                // the pivot end toward RadiusEnd at the tip end.
                float radius = Calculator.Lerp(flipperComponent.RadiusStart, flipperComponent.RadiusEnd, i);

                float distanceFromFlipper = Vector2.Distance(targetPosition, closestPoint);
                if (distanceFromFlipper > ball.Radius + radius)
                {
                    // Ball is not touching this flipper
                    continue;
                }

                // dir is the unit vector from the nearest segment point to the ball centre, so
                // closestPoint + dir * radius lies on the flipper's rounded surface.
                var dir = (targetPosition - closestPoint) * (1f / distanceFromFlipper);

                var pushDirection = (closestPoint + dir * radius - flipperPosition).Perpendicular();
                // The push is perpendicular to the lever arm from the pivot and scales with this
                // step's swing delta times 25, so a resting flipper adds nothing and a reversed
                // swing pushes the opposite way.
                var pushForce = delta * 25 * pushDirection;

                Vector2 applicationPoint = closestPoint + dir * radius;
                (Vector2 newVelocity, Vector2 newPosition) = ApplyBasicCollision(e, ball, targetPosition, applicationPoint, velocity, (applicationPoint - targetPosition).NormalizedWithSanity());

                // The swing push is added only when it points along the bounced velocity, so a
                // flipper moving away does not pull the ball back.
                if (Vector2.Dot(newVelocity.NormalizedWithSanity(), pushForce.NormalizedWithSanity()) > 0)
                {
                    newVelocity += pushForce;
                    e.SetVelocity(newVelocity);
                }

                (velocity, targetPosition) = (newVelocity, newPosition);
                e.SetPosition(newPosition);
                wasAnythingTouched = true;
                // Only the first touching slice per flipper is applied; later flippers are tested
                // from the updated position and velocity.
                break;
            }
        }

        // Every solid edge within the ball's radius is gathered before any response, so corners
        // and narrow gaps are handled together.
        List<(Vector2 closestPoint, Vector2 normal)> allCollisions = [];

        foreach (var collider in colliders)
        {
            var colliderComponent = collider.GetCollider();
            if ((colliderComponent.Layer & CollisionLayersBase.SOLID) == 0)
            {
                continue;
            }

            if (EntityServices.GetGlobalPositionIfValid(collider) is not Vector2 position)
            {
                continue;
            }

            foreach (var shape in colliderComponent.Shapes)
            {
                Polygon polygon = shape.GetPolygon().Polygon;
                for (int i = 0; i < polygon.Vertices.Length; i++)
                {
                    Vector2 v1 = polygon.Vertices[i] + position;
                    // The modulo wraps the last vertex back to the first, so each polygon's
                    // closing edge is tested too.
                    Vector2 v2 = polygon.Vertices[(i + 1) % polygon.Vertices.Length] + position;
                    Vector2 closestPoint = Calculator.ClosestPointOnSegment(targetPosition, v1, v2);

                    // There must be a more efficient way to do this.
                    Vector2 normal = Vector2.Normalize((v1 - v2).Perpendicular());

                    // The normal depends only on the edge's vertex order, not on which side the
                    // ball is on; contact uses squared distances to avoid a square root.
                    if (Vector2.DistanceSquared(targetPosition, closestPoint) < ball.Radius * ball.Radius)
                    {
                        allCollisions.Add((closestPoint, normal));
                    }
                }
            }
        }

        // We only care about the 2 closest collisions.
        int collisionCount = allCollisions.Count;
        switch (collisionCount)
        {
            case 0:
                // No wall contact: the candidate position, possibly already moved by ball or
                // flipper stages, becomes the global position.
                e.SetGlobalPosition(targetPosition);
                break;

            case 1:
                ApplyBasicCollision(e, ball, targetPosition, allCollisions[0].closestPoint, velocity, allCollisions[0].normal);
                wasAnythingTouched = true;
                break;

            default:
                // Get the two closest collisions and we'll use them to guess the shape.
                var c1 = allCollisions[0];
                var c2 = allCollisions[1];

                // With three or more contacts one pass keeps the nearest (c1) and second nearest
                // (c2) by squared distance; with exactly two, list order is kept.
                if (collisionCount > 2)
                {
                    float d1 = Vector2.DistanceSquared(targetPosition, c1.closestPoint);
                    float d2 = Vector2.DistanceSquared(targetPosition, c2.closestPoint);

                    for (int i = 2; i < collisionCount; i++)
                    {
                        (Vector2 closestPoint, Vector2 normal) = allCollisions[i];
                        float distance = Vector2.DistanceSquared(targetPosition, closestPoint);
                        if (distance < d1)
                        {
                            c2 = c1;
                            d2 = d1;
                            c1 = allCollisions[i];
                            d1 = distance;
                        }
                        else if (distance < d2)
                        {
                            c2 = allCollisions[i];
                            d2 = distance;
                        }
                    }
                }

                float distanceBetweenCollisions = (c1.closestPoint - c2.closestPoint).Length();
                // Contacts under 4 units apart, such as two edges reporting their shared vertex,
                // count as one point, and the bounce uses the direction from the ball toward c1.
                if (distanceBetweenCollisions < 4)
                {
                    var direction = (c1.closestPoint - targetPosition).NormalizedWithSanity();
                    ApplyBasicCollision(e, ball, targetPosition, c1.closestPoint, velocity, direction);
                    wasAnythingTouched = true;

                    break;
                }

                // Otherwise the ball bounces off a line through both contacts, touching at the
                // point on it nearest the ball, with that line's perpendicular as normal.
                var midPoint = Calculator.ClosestPointOnSegment(targetPosition, c1.closestPoint, c2.closestPoint);
                float distance1 = (c1.closestPoint - c2.closestPoint).Length();
                // Contacts more than three quarters of the radius apart cut the speed to 80%
                // first; a radius of 8 gives a threshold of 6 units.
                if (distanceBetweenCollisions > ball.Radius * 0.75f)
                {
                    // Walls that are too close to themselves - should slow down.
                    velocity *= 0.8f;
                }

                ApplyBasicCollision(e, ball, targetPosition, midPoint, velocity, Vector2.Normalize((c1.closestPoint - c2.closestPoint).Perpendicular()));
                wasAnythingTouched = true;

                break;
        }
        return wasAnythingTouched;
    }

    /// <summary>
    /// Stores the new velocity on the entity and moves it one fixed step along it from its stored
    /// position, returning both; the contact point and targetPosition only matter when speed is
    /// zero.
    /// </summary>
    private static (Vector2, Vector2) ApplyBasicCollision(Entity entity, PinballActorComponent ball, Vector2 targetPosition, Vector2 contactPointOnSegment, Vector2 velocityAtContact, Vector2 segmentNormal)
    {
        float dt = Game.FixedDeltaTime;

        Vector2 newVelocity = Vector2.Zero;

        var radialOffset = segmentNormal * ball.Radius;
        Vector2 ballCenterAtHit = contactPointOnSegment + radialOffset;

        float speed = velocityAtContact.Length();
        // A resting ball has no direction to reflect, so nothing is written and the inputs are
        // returned.
        if (speed == 0f)
            return (velocityAtContact, targetPosition);

        Vector2 incomingDir = velocityAtContact / speed;

        // Elastic bounce
        Vector2 reflectDir = Vector2.Reflect(velocityAtContact, segmentNormal) * ball.Elasticity;

        // Tangential direction along the wall
        Vector2 tangent = new(-segmentNormal.Y, segmentNormal.X);
        Vector2 tangentialVelocity = Vector2.Dot(velocityAtContact, tangent) * tangent;

        // Optional tangential deflection
        float dragAlongTangent = 0.04f;
        tangentialVelocity *= (1f - dragAlongTangent);

        // Control how much of the reflection is used based on how head-on the hit was
        float alignment = Vector2.Dot(incomingDir, segmentNormal);

        // A head-on hit (|alignment| = 1) uses only the reflection scaled by Elasticity; a grazing
        // hit (0) keeps only the tangential part after 4% drag; at 0.5 each contributes half.
        newVelocity = reflectDir * MathF.Abs(alignment) + tangentialVelocity * (1f - MathF.Abs(alignment));

        // Cap max speed after combining so as not to go too crazy
        float maxSpeed = 200f;
        float newSpeed = newVelocity.Length();
        if (newSpeed > maxSpeed)
        {
            // Scaling by maxSpeed / newSpeed keeps direction and sets the length to 200; a speed
            // of 400 is halved.
            newVelocity *= maxSpeed / newSpeed;
        }

        entity.SetVelocity(newVelocity);

        // Update pinball position after collision response
       targetPosition = entity.GetPosition().ToVector2() + newVelocity * dt;

        // The position advances from the entity's stored position, not from the incoming
        // targetPosition.
        entity.SetPosition(targetPosition);

        return (newVelocity, targetPosition);
    }
}
