/*
 * Makes an agent wander around the spot where it entered this state: each run of State sends it
 * toward a random point within Range of that spot and waits one to three seconds.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Serialization;
using Murder.Utilities;
using System.Collections.Generic;
using System.Numerics;
using Murder;
using Murder.Services;
namespace Road.StateMachines.AiStates;

public class StateWander : IAiSimpleState
{
    [Serialize]
    public float Range = 32;

    private Vector2 _startPosition = Vector2.Zero;
    public void EnterState(World world, Entity entity)
    {
        entity.RemoveMoveTo();
        entity.RemovePathfind();
        // Stored once on entry, so later targets stay anchored here instead of drifting with the
        // agent.
        _startPosition = entity.GetGlobalPosition();
    }

    public void ExitState(World world, Entity entity) { }

    public IEnumerator<Wait> State(World world, Entity entity)
    {
        float wait = Game.Random.NextFloat(1, 3);

        // Get a random target.
        var targetPosition = _startPosition + Calculator.RandomPointInsideCircle() * Range;
        entity.SetMoveTo(targetPosition);

        yield return Wait.ForSeconds(wait);
    }
}
