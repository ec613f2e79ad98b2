/*
 * When an entity with DestroyOnAttackComponent gains a DamageHitComponent, which
 * DamageColliderSystem adds on a recorded hit, the entity is destroyed at once or given a
 * DestroyAtTime. Later hits only modify that component and are ignored here.
 */
using Bang;
using Bang.Entities;
using Bang.Systems;
using Road.Components;
using System.Collections.Immutable;

namespace Road.Systems.Damage;

[Filter(typeof(DestroyOnAttackComponent))]
[Watch(typeof(DamageHitComponent))]
internal class DestroyOnAttackSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        foreach (Entity e in entities)
        {
            if (e.GetDestroyOnAttack().DestroyImmediatelly)
            {
                if (!e.IsDestroyed)
                {
                    e.Destroy();
                }
            }
            else
            {
                e.SetDestroyAtTime();
            }
        }
    }

    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
    }
}
