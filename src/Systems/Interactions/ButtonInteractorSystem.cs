/*
 * Handles the interact button for entities that have an InteractorComponent. After a cooldown
 * check and a check for skills that override interaction, it first looks for the closest on-camera
 * walk-to-interact entity in range. If it finds one, a MoveToInteract coroutine walks the
 * interactor there, turns the target item magnetic and presses its button on arrival. If it finds
 * none, it presses the button of the entity stored in the interactor's IsInInteractionRange.
 * SimplePressButton records the interaction time that the cooldown reads. Both coroutines try
 * another pickup at their end while Interact still reads as down, so holding the button chains
 * pickups.
 */
using Road.Core.Input;
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using System.Collections.Immutable;
using Bang.StateMachines;
using Murder.Data;
using Murder.Core.Sounds;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Components.Interactions;
using Road.Services;
using Bang.Interactions;
using Bang.Components;
using Road.Components.Objects;
using Murder.Components.Graphics;
using Murder.Core;
using Murder.Messages.Physics;
using System.Numerics;
using Murder.Messages;
using Murder.Interactions;
using Road.Core;

namespace Road.Systems.Interactions;

[Filter(typeof(InteractorComponent))]
[Messager(typeof(InteractorMessage))]
public partial class ButtonInteractorSystem : IMessagerSystem, Bang.Systems.ISystem
{
    /// <summary>
    /// Window in seconds after the recorded InteractedAt time during which new attempts are
    /// dropped. MoveToInteract also waits this long before it makes the target item magnetic.
    /// </summary>
    public const float INTERACT_COOLDOWN = .2f;
    public const float VIBRATION_INTERVAL = 0.8f;
    /// <summary>
    /// Each InteractorMessage starts a pickup attempt that may fall back to the in-range button
    /// press.
    /// </summary>
    public void OnMessage(World world, Entity entity, IMessage message)
    {
        TryToPickupNearbyItem(world, entity, pressButtonOnFail: true);
    }

    /// <summary>
    /// Finds an item that are close to the player and pickup them.
    /// </summary>
    public static void TryToPickupNearbyItem(World world, Entity entity, bool pressButtonOnFail)
    {
        // An inactive entity only logs a warning and does nothing else.
        if (!entity.IsActive)
        {
            GameLogger.Warning("Tried to interact with a destroyed or inactive entity");
            return;
        }

        // For example, with an interaction at time 10.0, any attempt before 10.2 returns early.
        if (entity.TryGetInteractedAt() is InteractedAtComponent interactedAt)
        {
            if (Game.Now < interactedAt.When + INTERACT_COOLDOWN)
            {
                // Don't let it spam so soon
                return;
            }
        }

        // An equipped skill that overrides interaction blocks both pickup and button press.
        if (entity.IsSkillEquippedOverridingInteraction())
        {
            return;
        }

        // Calculate first if player picked up item
        RoadSaveData save = SaveServices.GetOrCreateSave();

        Vector2 from = entity.GetGlobalPosition();

        // Check if we are sitting. If we are, don't bother trying to pickup any nearby item.
        if (!entity.HasIsSitting() &&
            TryFindClosestItemForPickup(world, save, from) is int entityId)
        {
            // The walk and the press happen over later frames, so this returns at once and the
            // button fallback is skipped whenever a pickup target exists.
            world.RunCoroutine(MoveToInteract(world, entity, entityId));
            return;
        }

        // The coroutines call back with pressButtonOnFail false, so a held button keeps collecting
        // items but does not press the in-range button again.
        if (pressButtonOnFail && entity.TryGetIsInInteractionRange() is IsInInteractionRangeComponent interaction)
        {
            // The stored interaction id may point to a missing, destroyed or deactivated entity,
            // or to one without InteractOnButtonPress, so each case is checked before pressing.
            if (world.TryGetEntity(interaction.InteractionId) is Entity interactionEntity &&
                !interactionEntity.IsDestroyed && 
                !interactionEntity.IsDeactivated && 
                interactionEntity.HasInteractOnButtonPress())
            {
                InteractOnButtonPressComponent other = interactionEntity.GetInteractOnButtonPress();
                TryToPressButton(world, entity, interactionEntity, other);
            } 
        }
    }

    /// <summary>
    /// Scans walk-to-interact entities that are in camera and compares squared distances, returning
    /// null if none is in range. For example, with WalkToRange 10 the limit is 100: an item 8 away
    /// (64) qualifies and one 11 away (121) does not. The strict comparison keeps the first found
    /// on ties.
    /// </summary>
    private static int? TryFindClosestItemForPickup(World world, RoadSaveData save, Vector2 from)
    {
        int? entityId = null;
        float minimumDistance = float.MaxValue;

        foreach (Entity possiblyPickable in world.GetEntitiesWith(typeof(WalkToInteractComponent), typeof(InCameraComponent)))
        {
            if (!possiblyPickable.HasPosition())
            {
                continue;
            }
            
            if (possiblyPickable.TryGetInventoryItem() is InventoryItemComponent item)
            {
                // Items whose inventory slot is full are skipped unless ForceAcquired is set or
                // the item id is Guid.Empty.
                if (!item.ForceAcquired && item.Item != Guid.Empty && save.IsInventoryFull(item.Item))
                {
                    // Ignore those items
                    continue;
                }
            }

            float currentDistance = (possiblyPickable.GetGlobalPosition() - from).LengthSquared();
            // The range is squared so it can be compared with the squared distance without a
            // square root.
            float pickupRange = MathF.Pow(possiblyPickable.GetWalkToInteract().WalkToRange, 2);
            if (currentDistance < pickupRange && currentDistance < minimumDistance)
            {
                entityId = possiblyPickable.EntityId;
                minimumDistance = currentDistance;
            }
        }

        return entityId;
    }

    /// <summary>
    /// Each requirement that is set must hold and unset ones are skipped. Checks run in order and
    /// return false at the first failure. A non-null DisableWithDisplay fails even when every other
    /// check passes.
    /// </summary>
    public static bool MatchRequirements(World world, Requirements requirements)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        if (requirements.Item is Guid itemToCheck && !save.HasItem(itemToCheck))
        {
            return false;
        }

        if (requirements.Level is LevelRequirement levelToCheck && !save.HasLevel(levelToCheck))
        {
            return false;
        }

        if (requirements.Clothes is ClothesRequirement clotheToCheck && !clotheToCheck.IsMet()) 
        {
            return false;
        }

        if (requirements.Buffs is BuffsRequirements buffsToCheck && !buffsToCheck.IsMet())
        {
            return false;
        }

        if (requirements.RuleMatch is RuleMatchRequirement ruleToMatch && !world.Match(ruleToMatch.Requirements))
        {
            return false;
        }
        
        if (requirements.DisableWithDisplay != null)
        {
            // This interaction is permanently disabled.
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// The move-to deadline is Game.Now plus 0.5 seconds, matching the loop's own elapsed limit.
    /// Selected skills are stopped for the walk and resumed after the loop.
    /// </summary>
    private static IEnumerator<Wait> MoveToInteract(World world, Entity interactor, int targetEntityId)
    {               
        const float MAX_SECONDS_BEFORE_MEDICINE_EFFECT = 0.5f;
        

        float maxTime = MAX_SECONDS_BEFORE_MEDICINE_EFFECT;
        // Once elapsed passes 0.2 seconds this is set to float.MaxValue, so the item update runs
        // at most once per coroutine.
        float timeVibratrion = INTERACT_COOLDOWN;
        interactor.SetMoveToTarget(targetEntityId, 8, 18);
        interactor.SetMoveToMaxTime(Game.Now + maxTime);
        interactor.StopSelectedSkills(StopSelectedSkillOrigin.Map, StopSelectedFlags.All);

        float elapsed = 0;
        while (true)
        {
            // Elapsed time comes from per-frame deltas; at 60 frames per second that is about 12
            // frames to 0.2 seconds and 30 frames to 0.5.
            elapsed += Game.DeltaTime;

            if (elapsed > timeVibratrion)
            {
                timeVibratrion = float.MaxValue;
                if (world.TryGetEntity(targetEntityId) is Entity other)
                {
                    if (other.TryGetItem() is ItemComponent item)
                    {
                        other.SetItem(item with
                        {
                            Magnectic = true,
                            AutoPickup = true,
                        });
                    }
                }

            }

            // The loop ends on timeout, an invalid position or a missing target. Within 12 units
            // (squared 144) of a target with InteractOnButtonPress it presses the button once and
            // stops.
            bool reachedMaxTime = elapsed > maxTime;

            if (!reachedMaxTime && interactor.GetGlobalPositionIfValid() is Vector2 currentPos &&
                world.TryGetEntity(targetEntityId) is Entity targetEntity && targetEntity.GetGlobalPositionIfValid() is Vector2 otherPos)
            {
                if (targetEntity.TryGetInteractOnButtonPress() is InteractOnButtonPressComponent other && 
                    (otherPos - currentPos).LengthSquared() < 12 * 12)
                {
                    TryToPressButton(world, interactor, targetEntity, other);
                    break;
                }

                // A target without InteractOnButtonPress is never pressed here, so the loop just
                // waits frames until the timeout.
                yield return Bang.StateMachines.Wait.NextFrame;
            }
            else
            {
                break;
            }
        }

        // Every break and the timeout lead here, so skills paused above are always resumed.
        interactor.ResumeSelectedSkills(StopSelectedSkillOrigin.Map);

        // Re-checks input so that holding Interact goes straight on to the next nearby item.
        if (Game.Input.Down(InputButtons.Interact, true))
        {
            TryToPickupNearbyItem(world, interactor, pressButtonOnFail: false);
        }
    }

    /// <summary>
    /// InteractedAt is set before the condition check, so the cooldown applies even when the
    /// conditions fail.
    /// </summary>
    private static void SimplePressButton(World world, Entity entity, Entity other)
    {
        entity.SetInteractedAt(entity.GetGlobalPosition().ToPoint(), other.EntityId);

        // Checks if we are able to interact.
        if (other.TryGetOnlyTriggerInteractionOn() is OnlyTriggerInteractionOnComponent onlyInteractOn && 
            !world.IsSatisfied(onlyInteractOn.Conditions))
        {
            // Do not interact.
            onlyInteractOn.OnFailure?.Interact(world, entity, other);
            // The OnFailure interaction, if any, runs in place of the normal interact messages.
            return;
        }

        // Send the interact message. If the entity has any subscribers, they will handle the
        other.SendInteractMessage(entity);
        // Entities can react to the interaction through the "interacted" animation event as well
        // as the interact message.
        other.SendAnimationEventMessage("interacted");

        // The player animation runs only when the interacted entity asks for it, and it runs as a
        // separate coroutine.
        if (other.TryGetAnimatePlayerOnInteraction() is AnimatePlayerOnInteractionComponent animatePlayerOnInteraction)
        {
            if (entity.HasSkillEquipped())
            {
                System.Diagnostics.Debugger.Break();
            }

            // Send the player to stop. This is to give stability to the button system. A cutscene would be recommended for a complex interaction.
            world.RunCoroutine(AnimatePlayer(entity, world, animatePlayerOnInteraction));
        }
    }

    /// <summary>
    /// Quits at once if the player is busy. Otherwise it pauses the agent, stops skills, removes
    /// impulse and sets the animation overload, then waits frame by frame until that overload
    /// component is gone before restoring control.
    /// </summary>
    private static IEnumerator<Wait> AnimatePlayer(Entity entity, World world, AnimatePlayerOnInteractionComponent animate)
    {
        if (entity.IsPlayerBusy())
        {
            yield return Wait.Stop;
        }

        entity.PauseAgent();
        entity.StopSelectedSkills(StopSelectedSkillOrigin.Map, StopSelectedFlags.All);
        entity.SetAnimationOverload(animate.Animation);
        entity.RemoveAgentImpulse();
        while (true)
        {
            // Friction is set again on every waiting frame while the overload is present.
            entity.SetFriction(0.5f);
            if (!entity.HasAnimationOverload())
            {
                break;
            }
            yield return Wait.NextFrame;
        }

        entity.UnpauseAgent();
        entity.ResumeSelectedSkills(StopSelectedSkillOrigin.Map);
        yield return Wait.ForSeconds(0.1f); // A little leeway time

        // As in MoveToInteract, a held Interact continues into the next pickup once control
        // returns.
        if (Game.Input.Down(InputButtons.Interact, true))
        {
            TryToPickupNearbyItem(world, entity, pressButtonOnFail: false);
        }
    }
}
