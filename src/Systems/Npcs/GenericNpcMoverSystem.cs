/*
 * Moves NPCs tagged with GenericNpcIdComponent instead of NpcIdComponent, using the same shared
 * per-frame logic, pathfind and route filters and unstoppable exclusion as NpcMoverSystem.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Systems;
using Road.Components;
using Murder.Components;

namespace Road.Systems.Npcs;

/// <summary>
/// Move the NPC's around
/// </summary>
[Filter(typeof(PathfindComponent), typeof(RouteComponent), typeof(GenericNpcIdComponent))]
[Filter(ContextAccessorFilter.NoneOf, typeof(NpcUnstoppableComponent))]
public class GenericNpcMoverSystem : IUpdateSystem
{
    public void Update(Context context)
    {
        NpcMoverSystem.UpdateImpl(context);
    }
}
