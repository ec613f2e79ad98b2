/*
 * Returns the source of a pending imminent-explosion component as the target and removes that
 * component, so each component yields a target only once. Without the component, the search fails
 * with targetId -1.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Murder.Diagnostics;
using Murder.Utilities;
using Road.Components;
using Road.Services;
using Road.StateMachines.AiStates;
using Murder.Attributes;
using Road.Components.Damage;

namespace Road.StateMachines.AiDecisions
{
    public readonly struct IfImminentExplosion : IAiFinder
    {
        public IfImminentExplosion() { }

        public bool Search(World world, Entity entity, out int targetId)
        {
            if (entity.TryGetImminentExplosion() is ImminentExplosionComponent imminentExplosion)
            {
                targetId = imminentExplosion.Source;
                entity.RemoveImminentExplosion();
                return true;
            }

            targetId = -1;
            
            return false;
        }
    }
}
