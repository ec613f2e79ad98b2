/*
 * Faction rules between entities: a plain enemy test, and the check that decides whether a damage
 * dealer may hurt a receiver. Both read FactionComponent; the damage check also falls back to each
 * entity's parent when the entity has no faction of its own.
 */
using Bang;
using Bang.Entities;
using Murder.Services;
using Road.Core;

using K = Bang.Contexts.Context;

namespace Road.Services
{
    public static class FactionServices
    {
        /// <summary>
        /// Entities without a faction are never enemies. Otherwise any difference counts, including
        /// Factions.None against a named faction.
        /// </summary>
        public static bool IsEnemy(this Entity entity, Entity other)
        {
            if (entity.TryGetFaction() is not Road.Components.FactionComponent faction)
            {
                return false;
            }

            if (other.TryGetFaction() is not Road.Components.FactionComponent otherFaction)
            {
                return false;
            }

            return faction.Faction != otherFaction.Faction;
        }

        /// <summary>
        /// A receiver reported as the dealer's child is never hit. A dealer with no faction, on
        /// itself or its parent, hits everything.
        /// </summary>
        public static bool ShouldDamageBecauseOfFaction(World world, Entity dealer, Entity receiver)
        {
            if (EntityServices.IsChildOf(world, receiver, dealer))
            {
                return false;
            }

            Components.FactionComponent? faction = dealer.TryGetFaction() ?? dealer.TryFetchParent()?.TryGetFaction();
            if(faction is not Components.FactionComponent dealerFaction)
            {
                return true;
            }

            // FactionWhenApplyingDamage, when set, replaces the dealer's faction. The faction None
            // hits everything; any other faction spares a receiver that has it on itself or on its
            // parent.
            Factions f = dealerFaction.FactionWhenApplyingDamage ?? dealerFaction.Faction;
            if(f  != Factions.None)
            {
                if (receiver.TryGetFaction() is Components.FactionComponent receiverFaction && f == receiverFaction.Faction)
                { 
                    return false;
                }
                else if (receiver.TryFetchParent()?.TryGetFaction() is Components.FactionComponent receiverFaction2 && f == receiverFaction2.Faction) 
                { 
                    return false;
                }   
            }

            return true;
        }
    }
}
