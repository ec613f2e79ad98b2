/*
 * Each update, removes the AttackedBy component from every matched entity whose recorded attack
 * time is more than one fixed step before now.
 */
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Road.Components.Damage;

namespace Road.Systems;

[Filter(typeof(AttackedByComponent))]
internal class AttackedByCleanupSystem : IUpdateSystem
{
    public void Update(Context context)
    {
        foreach (var entity in context.Entities)
        {
            if (entity.GetAttackedBy().Time + Game.FixedDeltaTime < Game.Now)
            {
                entity.RemoveAttackedBy();
            }
        }
    }
}
