/*
 * At startup, adds one entity with DoNotShowPauseUiComponent unless the world already has one.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Systems;
using Road.Components;

namespace Road.Systems;

[Filter(typeof(DoNotShowPauseUiComponent))]
internal class DoNotPauseSystem : IStartupSystem
{
    public void Start(Context context)
    {
        if (context.HasAnyEntity)
        {
            return;
        }
        
        context.World.AddEntity(new DoNotShowPauseUiComponent());
    }
}
