using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Murder.Messages.Physics;
using Murder.Diagnostics;
using Murder.Core.Geometry;
using Murder.Utilities.Attributes;
using Murder.Utilities;
using Murder.Assets;
using Murder.Serialization;
using Murder.Services;
using Bang;
using Murder.Messages;
using Bang.Components;

namespace Road.Systems;

/// <summary>
/// Runs OnEnter or OnExit when the player, or an allowed other entity, enters or leaves the area.
/// InteractMessage also triggers it through the rule-match path.
/// </summary>
[Filter(typeof(OnEnterOnExitComponent))]
[Messager(typeof(OnCollisionMessage), typeof(InteractMessage))]
internal class OnEnterOnExitInteractionSystem : IMessagerSystem
{
    public void OnMessage(World world, Entity entity, IMessage message)
    {
        var player = world.TryGetUniqueEntityPlayer();
        if (player is null)
        {
            return;
        }

        if (GetValidOnEnterExitTrigger(world, entity, player.EntityId, message) is not CollisionDirection direction)
        {
            return;
        }
       
        OnEnterOnExitComponent g = entity.GetOnEnterOnExit();
        // With OnlyTriggerWhenActive set, a deactivated entity swallows the trigger completely,
        // both enter and exit.
        if (g.Kind.HasFlag(OnEnterOnExitKind.OnlyTriggerWhenActive) && !entity.IsActive)
        {
            return;
        }

        // Target and CreateNewEntity log an error and pass a null subject, but the action still
        // runs.
        Entity? subject;
        switch (g.Target)
        {
            case TargetEntity.Self:
                subject = entity;
                break;
            case TargetEntity.Parent:
                subject = entity.TryFetchParent();
                break;
            case TargetEntity.Player:
                subject = world.TryGetEntity(player.EntityId);
                break;
            case TargetEntity.Target:
                GameLogger.Error("TargetEntity.Target is not supported yet.");
                subject = null;
                break;
            case TargetEntity.CreateNewEntity:
                GameLogger.Error("TargetEntity.CreateNewEntity is not supported yet.");
                subject = null;
                break;
            case TargetEntity.FirstChild:
                // This is null when the entity has no children.
                subject = entity.TryFetchChild(0);
                break;
            default:
                GameLogger.Error("Unknown TargetEntity.");
                subject = null;
                break;
        }

        // Any direction other than Enter is treated as an exit.
        if (direction == CollisionDirection.Enter)
        {
            if (g.OnEnter is not null)
            {
                g.OnEnter.Interact(world, entity, subject);
            }
        }
        else
        {
            if (g.OnExit is not null)
            {
                g.OnExit.Interact(world, entity, subject);
            }
        }       
    }

    /// <summary>
    /// This method will make sure this collision shouldn't be ignored, or determine the direction of the collision.
    /// </summary>
    private CollisionDirection? GetValidOnEnterExitTrigger(World world, Entity entity, int playerEntityId, IMessage message)
    {
        // Only collisions and interact messages can produce a direction; anything else yields
        // null.
        if (message is not OnCollisionMessage && message is not InteractMessage)
        {
            return null;
        }
        
        // Figure out if we should just let enter
        bool shouldEnter = true;
        InteractOnRuleMatchComponent? interactOnRuleMatch = entity.TryGetInteractOnRuleMatch();
        if (interactOnRuleMatch is not null)
        {
            // When the rule does not match, an enter is blocked, while an exit still goes through.
            shouldEnter = BlackboardHelpers.Match(world, interactOnRuleMatch.Value.Requirements);
        }
        
        // Figure out if we should still apply, but as if the collision was inversed
        // This is used for requirements that interacting is blocked, but should still work once cleared!
        if (entity.TryGetOnlyApplyOnRule() is OnlyApplyOnRuleComponent requirements)
        {
            if (!BlackboardHelpers.Match(world, requirements))
            {
                // A failing OnlyApplyOnRule also blocks enter, even when InteractOnRuleMatch
                // passed.
                shouldEnter = false;
            }
        }

        var onEnterExit = entity.GetOnEnterOnExit();

        // First validate the interaction
        bool isValidInteraction = false;
        if (message is OnCollisionMessage onCollisionMessage)
        {
            isValidInteraction = IsValidCollision(
                world, onCollisionMessage, entity, onEnterExit.Kind, playerEntityId, onEnterExit.TriggerOnLayer);
        }
        
        // If this is a valid interaction by collision...
        if (message is OnCollisionMessage collisionMessage && isValidInteraction)
        {
            // We remapped our enter -> exit, so let the exit through
            if (!shouldEnter && collisionMessage.Movement == CollisionDirection.Exit)
            {
                return CollisionDirection.Exit;
            }
            
            // If we disable the entered, we don't need anything, we can ignore this.
            if (!shouldEnter)
            {
                return null;
            }

            return collisionMessage.Movement;
        }
            
        // If it's not an interaction collision, then let's check the interact button.
        if (interactOnRuleMatch is not null && entity.HasPlayerInside())
        {
            return shouldEnter ? CollisionDirection.Enter : CollisionDirection.Exit;
        }

        // This was not triggered by a collision of the player, it's probably something else
        // like an item collided with a block, or it's showing the enter, which we already sent.
        return null;
    }

    /// <summary>
    /// This method validates if the OnCollisionMessage will trigger the OnEnter or OnExit action.
    /// </summary>
    public static bool IsValidCollision(World world, OnCollisionMessage onCollisionMessage, Entity entity, OnEnterOnExitKind supportedKind, int playerEntityId, int? allowActorOnLayers)
    {
        // With no layer given, the mask defaults to 8, which the inline comment names the Actor
        // layer.
        var finalLayers = allowActorOnLayers ?? 8; // <- Default value for "Actor" layer.

        // The player can always interact
        if (onCollisionMessage.EntityId == playerEntityId)
        {
            if (!supportedKind.HasFlag(OnEnterOnExitKind.Player))
            {
                // If the player is disallowed, there's no valid trigger
                return false;
            }

            // If it's an area, let's check if there's anything else inside
            if (supportedKind.HasFlag(OnEnterOnExitKind.OnlyIfNobodyElseIsInside))
            {
                var cache = entity.TryGetCollisionCache();

                if (cache is not null)
                {
                    foreach (var e in cache.Value.CollidingWith)
                    {
                        if (e != playerEntityId && IsEntityValidCandidate(world, e, supportedKind, finalLayers))
                        {
                            // There are other valid entities inside, do not react yet
                            return false;
                        }
                    }
                }
            }

            // The player is valid, let's return it as a valid trigger.
            return true;
        }
        
        // Check if we support interacting with other stuff.
        if (supportedKind.HasFlag(OnEnterOnExitKind.TriggerOnEnter))
        {
            if (!IsEntityValidCandidate(world, onCollisionMessage.EntityId, supportedKind, finalLayers))
            {
                return false;
            }

            // This entity is a valid candidate! Is not the player enters, nobody else can.

            if (onCollisionMessage.Movement == CollisionDirection.Exit 
                && entity.HasPlayerInside())
            {
                // Ignore exits of other entities while the player is inside
                return false;
            }
            
            // An exit from a non-player only counts when it leaves the area empty of other valid
            // entities.
            if (onCollisionMessage.Movement == CollisionDirection.Exit 
                && supportedKind.HasFlag(OnEnterOnExitKind.OnlyIfNobodyElseIsInside))
            {
                // Check if anyone valid entity (other than this, of course) is inside
                var cache = entity.TryGetCollisionCache();

                if (cache is not null)
                {
                    foreach (var e in cache.Value.CollidingWith)
                    {
                        if (e != onCollisionMessage.EntityId 
                            && IsEntityValidCandidate(world, e, supportedKind, finalLayers))
                        {
                            // There are other valid entities inside, do not react yet
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// This method validates if the entity matches the entity filters (NpcId and Layer).
    /// </summary>
    private static bool IsEntityValidCandidate(World world, int entityId, OnEnterOnExitKind supportedKind, int layer)
    {
        if (world.TryGetEntity(entityId) is not Entity entity)
        {
            return false;
        }

        // If has an Id, check if matches the any flags
        if ((supportedKind.HasFlag(OnEnterOnExitKind.FirstNpc) || supportedKind.HasFlag(OnEnterOnExitKind.AnyNpc)) && !entity.HasNpcId())
        {
            return false;
        }

        // If there is a layer...
        if (entity.TryGetCollider() is ColliderComponent collider && (collider.Layer & layer) != 0)
        {
            // Check if this entity's layer matches the allowed layers.
            return true;
        }

        return false;
    }
}
