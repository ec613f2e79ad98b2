/*
 * Once an entity's pop-out time has passed, detaches it from its parent and disables its particle
 * system. This repeats every frame while the entity keeps its pop-out setting.
 */
using System.Numerics;
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Road.Components.Effects;

namespace Road.Systems.Effects;

[Filter(ContextAccessorFilter.AllOf, typeof(PopOutParticlesComponent))]
public class PopOutParticleSystem : IUpdateSystem
{
    public void Update(Context context)
    {
        foreach (var e in context.Entities)
        {
            if (e.GetPopOutParticles().PopOutTime <= Game.Now)
            {
                e.Unparent();
                e.SetDisableParticleSystem();
            }
        }
    }
}
