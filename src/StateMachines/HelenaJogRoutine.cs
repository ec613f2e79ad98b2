/*
 * Moves Helena around a fixed circuit of numbered anchors, resting between runs. RunToGoal
 * pathfinds to the anchor named by the current _goals entry, advances the index and switches to
 * Rest. Rest plays a random rest animation, then switches back. Skip resets her idle and walk
 * sprite prefixes and removes any overload.
 */
using System.Collections.Generic;
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder.Assets;
using Murder.Core.Ai;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using Road.StateMachines;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.ImplementedButNoArt)]
public class HelenaJogRoutine : RoutineStateMachine
{
    /// <summary>
    /// Position in _goals; marked [Serialize] so it is saved with the state machine.
    /// </summary>
    [Serialize]
    private int _currentIndex = 0;

    /// <summary>
    /// Each value becomes an anchor name through ToString, so the circuit is "0", "1", "2", "3",
    /// "4", "3", "5", "6", "5", "2", "1", after which it repeats.
    /// </summary>
    private static readonly int[] _goals =
    {
        0, 1, 2, 3, 4, 3, 5, 6, 5, 2, 1
    };

    public HelenaJogRoutine()
    {
    }

    protected override IEnumerator<Wait> Go()
    {
        yield return GoTo(RunToGoal);
    }

    protected IEnumerator<Wait> RunToGoal()
    {
        var helena = FetchRequiredActor(NpcId.Helena, flags: NpcInitializeFlags.DoNotActivate);

        string goalName = _goals[_currentIndex].ToString();

        helena.SetPathfind(FetchRequiredAnchor(goalName), PathfindAlgorithmKind.HAAstar);

        while (helena.IsMoving())
        {
            yield return Wait.NextFrame;
        }

        // With 11 entries, index 10 becomes (10 + 1) % 11 = 0, so the circuit wraps back to anchor
        // "0".
        _currentIndex = (_currentIndex + 1) % _goals.Length;

        yield return GoTo(Rest);
    }

    protected IEnumerator<Wait> Rest()
    {
        var helena = FetchRequiredActor(NpcId.Helena, flags: NpcInitializeFlags.DoNotActivate);

        // On heads she plays "drink_water_s" twice with rests in between; on tails she plays
        // "tired_s" once.
        bool drinkWater = Murder.Game.Random.FlipACoin();
        string animation = drinkWater ? "drink_water_s" : "tired_s";

        helena.SetFacing(Murder.Helpers.Direction.Down);

        EntityServices.PlayAnimationOverload(helena, animation, AnimationOverloadProperties.Loop);

        yield return Wait.ForSeconds(Murder.Game.Random.NextFloat(3, 5));

        helena.RemoveAnimationOverload();

        yield return Wait.ForSeconds(2);

        if (drinkWater)
        {
            EntityServices.PlayAnimationOverload(helena, animation, AnimationOverloadProperties.Loop);

            yield return Wait.ForSeconds(Murder.Game.Random.NextFloat(3, 5));

            helena.RemoveAnimationOverload();

            yield return Wait.ForSeconds(1);
        }

        yield return GoTo(RunToGoal);
    }
	/// <summary>
	/// Restores the "idle_" and "walk_" sprite prefixes and clears any animation overload.
	/// </summary>
	protected override void Skip()
	{
        var helena = FetchRequiredActor(NpcId.Helena, flags: NpcInitializeFlags.DoNotActivate);

        var sprite = helena.GetAgentSprite();

        helena.SetAgentSprite(sprite.WithIdleAndWalkPrefix("idle_", "walk_"));

        helena.RemoveAnimationOverload();
    }
}
