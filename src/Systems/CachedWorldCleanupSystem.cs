using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Road.Components.Effects;

namespace Road.Systems
{
    [Filter<CachedWorldInstanceComponent>]
    internal class CachedWorldCleanupSystem : IExitSystem
    {
        /// <summary>
        /// We must remove the world under EVERY circumstances. 
        /// </summary>
        void IExitSystem.Exit(Context context)
        {
            foreach (var e in context.Entities)
            {
                // Each cached world is owned by its entity; a world that is already exiting
                // handles its own disposal.
                var world = e.GetCachedWorldInstance().World;
                
                // If we aren't exiting, it's our responsabiliity to dispose:
                if (!world.IsExiting)
                {
                    world.Dispose();;    
                }
            }
        }
    }
}
