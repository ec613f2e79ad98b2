/*
 * Makes an actor wander inside a ranch area. Every 3 to 7 seconds it picks a random offset scaled
 * by 256 units, clamps the target to the area's collider bounds, and cuts the path short at the
 * first solid hit before setting it as the move target. Stop and Continue messages switch between
 * standing still and wandering. Go starts wandering, and Skip places the actor at the "Sleep1"
 * anchor facing left.
 */
using Bang.StateMachines;
using Bang.Entities;
using Murder;
using Murder.Services;
using Murder.Components;
using Murder.Assets.Graphics;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core.Geometry;
using Murder.Core.Physics;
using Murder.Messages;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Components;
using Road.Services;
using Road.Interactions;
using System.Numerics;
using Murder.Helpers;
using Road.Messages;
using System;
using Murder.Messages.Physics;
using Bang.Components;

namespace Road.StateMachines;

public class SheepStateMachine : RoutineStateMachine
{
    /// <summary>
    /// Scale of the random offset: a random point of (0.5, 0) puts the target 128 units to the
    /// sheep's right before clamping.
    /// </summary>
    private readonly float _range = 256f;
    
    public SheepStateMachine() : base()
    {
        State(Wander);
    }


    private IEnumerator<Wait> Wander()
    {
        Vector2 target = Vector2.Zero;
        Vector2 position = Vector2.Zero;

        // The actor is fetched without activation, and the same flags are used in every state.
        var sheep = FetchRequiredActor(NpcId.None, ClothesKind.None, NpcInitializeFlags.DoNotActivate);

        var ranch = FetchRequiredTarget("Area");
        var bounds = PhysicsServices.GetColliderBoundingBox(ranch);

        while (true)
        {
            // Pick a new position
            float delay = Game.Random.NextFloat(3, 7);

            position = sheep.GetGlobalPosition();
            target = position + Calculator.RandomPointInsideCircle() * _range;
            // Clamping happens before the raycast, so the ray only tests the segment to a point
            // inside the area.
            target = bounds.Clamp(target);

            // Stop at the first obstacle on the way
            if (PhysicsServices.Raycast(World, position, target, CollisionLayersBase.SOLID, Enumerable.Empty<int>(), out var hit))
            {
                // The target becomes the hit point, so the sheep stops at the first obstacle
                // rather than pushing into it.
                target = hit.Point;
            }

            sheep.SetMoveTo(target);

            // The next target is picked after this delay whether or not the sheep has arrived.
            yield return Wait.ForSeconds(delay);
        }

    }

    private IEnumerator<Wait> DoNotMove()
    {
        // Clearing the move target stops any wander already in progress, and then the state idles.
        FetchRequiredActor(NpcId.None, ClothesKind.None, NpcInitializeFlags.DoNotActivate).RemoveMoveTo();

        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void OnMessage(IMessage message)
    {
        // Only these two messages change state; all others are ignored here.
        switch (message)
        {
            case StopMessage _:
                SwitchState(DoNotMove);
                break;

            case ContinueMessage _:
                SwitchState(Wander);
                break;
        }
    }

    protected override IEnumerator<Wait> Go()
    {
        yield return GoTo(Wander);
    }

    protected override void Skip()
    {
        var actor = FetchRequiredActor(NpcId.None, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        actor.SetGlobalPosition(FetchRequiredAnchor("Sleep1"));
        actor.SetFacing(Direction.Left);
    }
}
