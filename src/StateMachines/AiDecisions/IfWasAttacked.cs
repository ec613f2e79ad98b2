/*
 * Succeeds with the recorded attacker as target only while the entity has both an attacked-by
 * component and temporary invulnerability. Unlike the threat check, the attacker's existence and
 * faction are not examined.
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
    public readonly struct IfWasAttacked : IAiFinder
    {
        public IfWasAttacked() { }

        public bool Search(World world, Entity entity, out int targetId)
        {
            if (entity.TryGetAttackedBy() is AttackedByComponent attackedBy)
            {
                // An attack record without active invulnerability yields no target.
                if (entity.HasTemporaryInvulnerability())
                {
                    targetId = attackedBy.Attacker;
                    return true;
                }
            }

            targetId = -1;
            return false;
        }
    }
}
