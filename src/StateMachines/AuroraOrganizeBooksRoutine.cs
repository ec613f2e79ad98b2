/*
 * Sends Aurora by A* pathfinding to Work1, then into the Work state. Work is an endless loop that
 * picks one of four Work anchors at random and walks there. At the anchor she either stands or
 * reaches, and away from Work4 the reach can lead into reading. Before each walk and several later
 * steps the loop waits while the actor has an agent pause, so a pause halts the routine between
 * steps. Skip only clears the animation and speak overrides and leaves Aurora where she stands.
 */
using System.Collections.Generic;
using Bang.Components;
using Bang.StateMachines;
using Murder.Core.Ai;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using Bang.Entities;
using Murder;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class AuroraOrganizeBooksRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        var actor = FetchRequiredActor(NpcId.Aurora, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        var workPosition = FetchRequiredAnchor("Work1");
        actor.SetPathfind(workPosition, PathfindAlgorithmKind.Astar);
        while (actor.IsMoving())
            yield return Wait.NextFrame;
        
        yield return GoTo(Work);
    }

    protected IEnumerator<Wait> Work()
    {
        var actor = FetchRequiredActor(NpcId.Aurora, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        // Order matters: index 3 is Work4, the anchor excluded from the reading sequence below.
        var works = new[]
        {
            FetchRequiredAnchor("Work1"),
            FetchRequiredAnchor("Work2"),
            FetchRequiredAnchor("Work3"),
            FetchRequiredAnchor("Work4"),
        };
        while (true)
        {
            // A new index is drawn for the four-entry array each pass; nothing stops the same
            // anchor from being picked twice in a row.
            var targetIndex = Game.Random.Next(0, works.Length);
            var target = works[targetIndex];
            // Pathfinding waits while the agent is paused, so Aurora never sets off during a
            // pause.
            while (actor.HasAgentPause())
                yield return Wait.NextFrame;

            actor.SetPathfind(target, PathfindAlgorithmKind.Astar);
            while (actor.IsMoving())
                yield return Wait.NextFrame;
            
            yield return Wait.ForSeconds(Game.Random.Next(1, 2));
            actor.SetFacing(Direction.Up);

            // One branch just stands facing up for a random time. The other branch plays the reach
            // and, at anchors other than Work4, goes on to read.
            if (Game.Random.FlipACoin())
                yield return Wait.ForSeconds(Game.Random.Next(5, 15));
            else
            {
                actor.SetAnimationOverload("reach", false, true);
                yield return Wait.ForSeconds(Game.Random.Next(3, 7));

                while (actor.HasAgentPause())
                    yield return Wait.NextFrame;

                // targetIndex 3 is Work4, so there the branch ends after the reach wait and the
                // loop picks a new target.
                if (targetIndex is not 3)
                {
                    // She turns up over 0.5 seconds, matched by the 0.5 second wait, then faces
                    // down to read.
                    actor.TurnFaceTowards(Direction.Up, 0.5f);
                    yield return Wait.ForSeconds(0.5f);
                    actor.SetFacing(Direction.Down);
                    yield return Wait.ForSeconds(Game.Random.Next(1, 2));
                    while (actor.HasAgentPause())
                        yield return Wait.NextFrame;

                    actor.PlayAnimationOverload("read", AnimationOverloadProperties.Loop | AnimationOverloadProperties.PauseUntilComplete);
                    // While she reads, speaking uses the notes_look_up and notes_looking_up
                    // animations instead of her usual ones.
                    actor.SetOverrideOnSpeakAnimation("notes_look_up", "notes_looking_up");
                    yield return Wait.ForSeconds(Game.Random.Next(10, 14));

                    while (actor.HasAgentPause())
                        yield return Wait.NextFrame;
                    
                    // Both overrides are removed before she turns back to the shelf. Skip removes
                    // the same pair, so stopping mid-read leaves neither behind.
                    actor.RemoveAnimationOverload();
                    actor.RemoveOverrideOnSpeakAnimation();
                    
                    actor.TurnFaceTowards(Direction.Up, 0.5f);
                    yield return Wait.ForSeconds(0.5f);
                    actor.PlayAnimationOverload("reach", AnimationOverloadProperties.PauseUntilComplete);
                    yield return Wait.ForSeconds(Game.Random.Next(3, 5));
                }
            }
        }
    }

    protected override void Skip()
    {
        var actor = FetchRequiredActor(NpcId.Aurora, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        
        actor.RemoveAnimationOverload();
        actor.RemoveOverrideOnSpeakAnimation();
    }
}
