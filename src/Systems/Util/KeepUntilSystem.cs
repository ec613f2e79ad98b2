/*
 * Removes a timed component once its deadline passes. On each update, any entity whose KeepUntil
 * time has been reached loses its FreeMovement component; for any other kind, a warning is logged
 * instead.
 */
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Diagnostics;
using Road.Components;

namespace Road.Systems.Util;

[Filter(ContextAccessorFilter.AllOf, typeof(KeepUntilComponent))]
public class KeepUntilSystem : IUpdateSystem
{
    public void Update(Context context)
    {
        for (int i = 0; i < context.Entities.Length; ++i)
        {
            var entity = context.Entities[i];

            var component = entity.GetKeepUntil();
            if (Game.Now >= component.Until)
            {
                if (component.ComponentType == RoadComponentKind.FreeMovement)
                {
                    entity.RemoveFreeMovement();
                }
                else
                {
                    GameLogger.Warning($"Component type {component.ComponentType} isn't supported yet");
                }

                // KeepUntil is removed in both branches, so each entity is handled only once.
                entity.RemoveKeepUntil();
            }
        }
    }
}
