/*
 * Overrides the line-of-sight check in pathfinding to use a fixed collision layer mask.
 */
using Murder.Components;
using Murder.Systems;

namespace Road.Systems;
public class RoadCalculatePathfindSystem : CalculatePathfindSystem
{
    public override int GetLineOfSightCollisionMask()
    {
        return 4209;
    }
}
