/*
 * Targets the entity's recorded attacker only when that attacker still exists in the world, has a
 * faction, and belongs to a faction other than the entity's own. Otherwise targetId is reset to -1
 * and the search fails.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Murder.Diagnostics;
using Murder.Utilities;
using Road.Components;
using Road.Messages;
using Road.Services;
using Road.StateMachines.AiStates;
using Murder.Attributes;
using Murder.Core.Geometry;
using Road.Components.Damage;

namespace Road.StateMachines.AiDecisions
{
    public readonly struct IfThreatNearby : IAiFinder
    {        
        public IfThreatNearby() { }

        public bool Search(World world, Entity entity, out int targetId)
        {
            if (entity.TryGetAttackedBy() is AttackedByComponent attackedBy)
            {
                // Set early, but overwritten with -1 below if any of the following checks fails.
                targetId = attackedBy.Attacker;

                // A null from TryGetEntity or an attacker without a faction component makes the
                // pattern match false.
                if (world.TryGetEntity(attackedBy.Attacker)?.TryGetFaction() is FactionComponent targetFaction)
                {
                    FactionComponent entityFaction = entity.GetFaction();

                    if (entityFaction.Faction != targetFaction.Faction)
                    {
                        return true;
                    }
                }
            }

            targetId = -1;
            
            return false;
        }
    }
}
