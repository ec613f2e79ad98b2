/*
 * Makes an agent flee from a target: each run of State paths to a point MaxDistance from the
 * target on the agent's side, with a speed boost, for FleeDuration seconds. Beyond MaxDistance it
 * stops pathing instead, and with no target it stops for a frame. ExitState removes everything
 * State may add.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core.Ai;
using Murder.Core.Geometry;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Road.Services;
using Point = Murder.Core.Geometry.Point;

namespace Road.StateMachines.AiStates;

public class StateRunFromTarget : IAiTargetedState
{
    public readonly float MaxDistance = 100;
    public readonly float SpeedBoost = 1f;
    public readonly PathfindAlgorithmKind PathfindAlgorithm = PathfindAlgorithmKind.HAAstar;
    public readonly float FleeDuration = 1;
    
    public void EnterState(World world, Entity entity) { }
    public void ExitState(World world, Entity entity) 
    {
        entity.RemovePathfind();
        entity.RemoveFriction();
        entity.RemoveMoveTo();
        EntityServices.RemoveSpeedMultiplier(entity, 2);
    }

    public IEnumerator<Wait> State(World world, Entity entity, int targetId)
    {
        // get our running speed
        var target = world.TryGetEntity(targetId);
        var agent = entity.GetAgent();

        if (target is not null)
        {
            // Try to move.
            var targetPosition = target.GetGlobalPosition();
            var selfPosition = entity.GetGlobalPosition();
            var diff = targetPosition - selfPosition;
            
            // Check max distance to flee
            if (diff.LengthSquared() > MathF.Pow(MaxDistance, 2))
            {
                // Too far, stop running
                entity.RemovePathfind();
                entity.RemoveRoute();
            }
            else
            {
                // Example: target at (0,0), agent at (30,0): diff is (-30,0), its unit vector
                // (-1,0), so with MaxDistance 100 moveTo is (100,0), straight away from the
                // target.
                var moveTo = targetPosition - diff.Normalized() * MaxDistance;
                
                entity.RemoveFriction();
                // Passes 2, the same argument given to both RemoveSpeedMultiplier calls, so those
                // calls take this boost off again.
                EntityServices.SetAgentSpeedMultiplier(entity, 2, SpeedBoost);
                entity.SetPathfind(new PathfindComponent(moveTo, PathfindAlgorithm));
            }

            yield return Wait.ForSeconds(FleeDuration);
            
            // Runs on both branches, including the out-of-range one where no multiplier was set.
            EntityServices.RemoveSpeedMultiplier(entity, 2);
            
            yield break;
        }
        
        // Make sure we are always stopped
        entity.RemovePathfind();

        yield return Wait.NextFrame;
    }
}
