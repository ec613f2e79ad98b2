/*
 * On world startup, deactivates the silhouette system; the empty filter means it needs no
 * entities.
 */
using Bang.Contexts;
using Bang.Systems;
using Road.Systems.Graphics;

namespace Road.Systems;

[Filter(ContextAccessorFilter.None)]
public class CreepyMoodSystem : IStartupSystem
{
    public void Start(Context context)
    {
        context.World.DeactivateSystem<SilhouetteSystem>(includeSystemsThatHaventActivatedThisFrameYet: false);
    }
}
