/*
 * Records how far along its route each NPC is, so that it can be placed again after a load. The
 * reactive system writes an NpcMoveTracker whenever a route is added to or changed on an NPC
 * agent. When the route is removed, it drops the tracker and clears the code-origin situation
 * override. At startup, NpcPathfindOnLoadSystem places each tracked NPC by the fraction of its
 * recorded duration that has passed.
 */
using System.Collections.Immutable;
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Services;

namespace Road.Systems;

[Filter(typeof(NpcIdComponent), typeof(PositionComponent), typeof(AgentComponent))]
[Watch(typeof(RouteComponent))]
public partial class NpcPathfindTrackerSystem : IReactiveSystem
{
    /// <summary>
    /// Both added and modified routes record the walk again, so a new route restarts its timing
    /// from Game.Now.
    /// </summary>
    public void OnAdded(World world, ImmutableArray<Entity> entities) => TrackEntities(entities);
    public void OnModified(World world, ImmutableArray<Entity> entities) => TrackEntities(entities);

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
        foreach (var e in entities)
        {
            e.RemoveNpcMoveTracker();
            e.InteractionTarget().RemoveOverrideSituation(Murder.Components.SituationOrigin.Code);
        }
    }
}

[Filter(typeof(NpcMoveTrackerComponent), typeof(RouteComponent))]
public class NpcPathfindOnLoadSystem : IStartupSystem
{
    public void Start(Context context)
    {
        foreach (var e in context.Entities)
        {
            var npcMoveTracker = e.GetNpcMoveTracker();

            var route = e.GetRoute();
            var goalCount = route.Nodes.Count;

            // This is the fraction of the walk that has passed; for example, 1 second into a
            // duration of 4 gives 0.25. A StartedAt later than Game.Now counts as complete.
            float delta = (npcMoveTracker.StartedAt > Game.Now ? npcMoveTracker.Duration : Game.Now - npcMoveTracker.StartedAt) / npcMoveTracker.Duration;

            if (delta >= 1)
            {
                // A finished walk snaps to the recorded goal and stops moving.
                e.SetGlobalPosition(e.GetNpcMoveTracker().Goal);
                e.StopMoving();
            }
            else
            {
                int goalIndex = 0;
                // moveTo is how many nodes to step from Initial; for example, 8 nodes at 0.25
                // gives 2. A moveTo of 0 matches no node, so the position stays as loaded.
                int moveTo = Calculator.RoundToInt(goalCount * delta);
                var cRoute = route.Initial;
                while (goalIndex < goalCount)
                {
                    goalIndex++;
                    // Nodes maps each cell to the next one, so the loop follows the chain of cells
                    // from Initial.
                    var node = route.Nodes[cRoute];
                    if (goalIndex == moveTo)
                    {
                        e.SetGlobalPosition(node.FromCellToVector2CenterPosition());
                        break;
                    }
                    cRoute = node;
                }
            }
        }
    }
}

public partial class NpcPathfindTrackerSystem
{
    /// <summary>
    /// Records where the route starts and ends and how long walking it takes at the agent's
    /// speed, one cell per route node, so NpcPathfindOnLoadSystem can place the NPC on load. An
    /// agent that can't move is not tracked.
    /// </summary>
    private static void TrackEntities(ImmutableArray<Entity> entities)
    {
        foreach (Entity e in entities)
        {
            RouteComponent route = e.GetRoute();
            float speed = e.GetAgent().Speed;
            if (speed <= 0 || route.Nodes.Count == 0)
            {
                // It won't move: nothing to track.
                continue;
            }

            // One cell per node at the agent's speed; for example, if there are 10 nodes, the cell
            // size is 16 and the speed is 80, the walk takes 2 seconds.
            float duration = route.Nodes.Count * Grid.CellSize / speed;
            e.SetNpcMoveTracker(new NpcMoveTrackerComponent(
                e.GetGlobalPosition(), route.Target.FromCellToVector2CenterPosition(), duration, Game.Now));
        }
    }
}
