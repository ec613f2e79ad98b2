/*
 * Each frame, picks which in-range entity each colliding interactor may interact with, stores that
 * choice as an IsInInteractionRange component on the interactor, and draws a floating sign above
 * the player's chosen target. Update walks every entity with a potential interaction and filters
 * its collisions through rule, sitting, block, shovel and facing checks. It then settles
 * competition with the interactor's currently stored target by priority, then facing, then
 * distance. Draw only reads the player's IsInInteractionRange that Update wrote, and uses its
 * StartTime to drive the sign's rise animation. Highlights are removed when an entity keeps no
 * interactor, and when its interact component is removed or the entity is deactivated.
 */
using Blackboards = Road.Core.Blackboards;
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Components.Harvest;
using Road.Components.Interactions;
using Road.Core;
using Road.Services;
using System;
using System.Collections.Immutable;
using System.Numerics;
using LibraryServices = Road.Services.LibraryServices;
using SaveServices = Road.Services.SaveServices;

namespace Road.Systems;

[Filter(typeof(PotentialInteractionComponent), typeof(InteractOnButtonPressComponent))]
[Filter(ContextAccessorFilter.NoneOf, typeof(DisableInteractOnButtonPressComponent))]
[Watch(typeof(InteractOnButtonPressComponent))]
class InteractHighlighterSystem : IUpdateSystem, IReactiveSystem, IMurderRenderSystem<RoadRenderContext>
{
    /// <summary>
    /// Remembers the target id the error sound last played for, so it plays once per target; reset
    /// to zero whenever the player has no target.
    /// </summary>
    private int _lastInteractionId = 0;
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
    }
    public void OnModified(World world, ImmutableArray<Entity> entities) { }
    /// <summary>
    /// Deactivation is handled like removal so a deactivated entity does not keep its range
    /// highlight.
    /// </summary>
    public void OnDeactivated(World world, ImmutableArray<Entity> entities) => OnRemoved(world, entities);
    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
        foreach (var e in entities)
        {
            RoadEffectServices.RemoveHighlightOnRange(e);
        }
    }

    public void Update(Context context)
    {
        var player = context.World.TryGetUniqueEntityPlayer();
        if (player is null)
        {
            return;
        }

        var save = SaveServices.GetOrCreateSave();

        // Interactions pause while a stop-pause-or-interactions entity exists, while the world is
        // frozen with its UI hidden, or when health is zero; the player's target is dropped so no
        // sign lingers.
        if (!(context.World.TryGetUniqueEntityStopPauseOrInteractions() is null &&
            context.World.TryGetUniqueFreezeWorld() is not { ShowUi: false } &&
            save.Health != 0))
        {
            player.RemoveIsInInteractionRange();
            return;
        }

        // Set only when some entity becomes or stays the player's target; decides the tutorial
        // request and whether the player's target is cleared at the end.
        bool interactedWithPlayer = false;

        foreach (var e in context.Entities)
        {
            // Without a collision cache the entity has no colliding interactors to consider.
            if (e.TryGetCollisionCache() is not CollisionCacheComponent cc)
            {
                continue;
            }

            if (e.TryGetIgnoreUntil() is { } ignoreUntil && !ignoreUntil.AllowInteract)
            {
                continue;
            }

            // True when at least one collider holds this entity as its target; otherwise the
            // entity's highlight is removed after the loop.
            bool job = false;
            foreach (var collision in cc.GetCollidingEntities(context.World))
            {
                if (e.TryGetInteractOnButtonPress() is not InteractOnButtonPressComponent interactOnButtonPress)
                {
                    continue;
                }
                
                // Rule gate: when the entity has OnlyApplyOnRule and the world blackboards do not
                // match it, no collider can target it.
                if (e.TryGetOnlyApplyOnRule() is OnlyApplyOnRuleComponent onlyApplyOnRule &&
                    !BlackboardHelpers.Match(context.World, onlyApplyOnRule))
                {
                    continue;
                }

                IHighlightOnRangeComponent highlight = interactOnButtonPress;
                
                if (highlight.Properties.HasFlag(InteractOnRangeProperties.DisableInteractionWhenSitting) &&
                    collision.HasIsSitting())
                {
                    continue;
                }

                // Only colliders carrying Interactor can hold an interaction target.
                if (!collision.HasInteractor())
                {
                    continue;
                }

                // A BlockAllInteractOnButtonPress on the collider with no exception list ends the
                // whole Update for this frame, so later entities, the highlight cleanup and the
                // tutorial logic are skipped; with a list, only the listed entity ids stay
                // eligible.
                if (collision.TryGetBlockAllInteractOnButtonPress() is { } blockInteractions)
                {
                    if (blockInteractions.ExceptFor is null)
                    {
                        return;
                    }
                    
                    if (!blockInteractions.ExceptFor.Contains(e.EntityId))
                    {
                        continue;
                    }
                }

                // Returning here also skips the end-of-frame cleanup, so every interactor's stored
                // target stays as it was.
                if (collision.TryGetShovelEquipped() is ShovelEquippedComponent shovel && shovel.ExitEntityId != e.EntityId)
                {
                    // Player is in shovel mode and can't interact with this entity.
                    return;
                }
                // A collider without Facing is treated as facing Up.
                Direction facing = collision.TryGetFacing()?.Direction ?? Direction.Up;

                var interactionCenter = collision.GetGlobalPosition();
                var directionToInteraction = (e.GetGlobalPosition() - interactionCenter);
                // Direction from this entity back to the collider; e.g. an entity to the right of
                // the player gives a leftward direction, so a player facing left has its back to
                // it and is filtered out below.
                var desiredInteraction = DirectionHelper.FromVectorWith4Directions(-directionToInteraction);

                // If we can interact from behind, or the player is not facing away from this interaction hitbox, then allow interaction.
                if (!(collision.HasIsSitting() || interactOnButtonPress.Properties.HasFlag(InteractOnRangeProperties.AllowInteractionFromBehind)) && facing == desiredInteraction)
                {
                    // Skip if we are facing away from the interaction position, and the entity can not interact from behind.
                    
                    continue;
                }

                // The collider's stored target, written earlier this frame by another entity or
                // kept from a previous frame.
                var interactionRange = collision.TryGetIsInInteractionRange();

                // If we can interact, then we check to see if we should override the current highlighted interaction, depending on the priority.
                if (interactionRange is IsInInteractionRangeComponent current &&
                        current.InteractionId != e.EntityId)
                {
                    // If we have an overriden position and the priority, we might be priorized.
                    if (context.World.TryGetEntity(current.InteractionId) is Entity interactionEntity && interactionEntity.IsActive)
                    {
                        // Higher Priority wins; when the stored target is missing, inactive or
                        // lacks the component, this entity takes over without any comparison.
                        if (interactionEntity.TryGetInteractOnButtonPress() is IHighlightOnRangeComponent interactOnButtonPressWithPriority)
                        {
                            // Dismiss this interaction from consideration if the other has a higher priority.
                            if (highlight.Priority < interactOnButtonPressWithPriority.Priority)
                            {
                                continue;
                            }
                            else if (highlight.Priority == interactOnButtonPressWithPriority.Priority)
                            {
                                // If they have the same priority level, we check which is the closest to the player.
                                var otherPosition = interactionEntity.GetGlobalPosition();

                                var previousInteractionDirection = otherPosition - interactionCenter;

                                // On equal priority, facing decides first: if the stored target
                                // lies in the facing direction this entity is dismissed, and if
                                // this entity does it wins without a distance check.
                                var currentDirection = DirectionHelper.FromVectorWith4Directions(directionToInteraction);
                                var otherDirection = DirectionHelper.FromVectorWith4Directions(previousInteractionDirection);
                                bool add = true;

                                if (currentDirection != otherDirection)
                                {
                                    // If they are on different directions, we pick the closest one, but if they are closest by the same amount (i.e. corners)
                                    // then we pick the one facing the player.
                                    if (otherDirection == facing)
                                    {
                                        continue; // Dismiss
                                    }
                                    else if (currentDirection == facing)
                                    {
                                        add = false; // Use me.
                                    }
                                }

                                // Check based on distance.
                                if (add)
                                {
                                    // Squared lengths compare distances without a square root, and
                                    // an exact tie lets this entity replace the stored one; e.g.
                                    // stored at offset (3,4) gives 25 and this one at (0,4) gives
                                    // 16, so this one wins.
                                    var previousLength = previousInteractionDirection.LengthSquared();
                                    var currentLength = directionToInteraction.LengthSquared();

                                    if (previousLength < currentLength)
                                    {
                                        // Dismiss
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }

                // Keep track of important interactions that were in range.
                if (interactionRange is IsInInteractionRangeComponent previous &&
                    context.World.TryGetEntity(previous.InteractionId) is Entity previousEntity &&
                    previousEntity.TryGetInteractOnButtonPress()?.Important == true)
                {
                    // Before a possible override, stamps the stored target, if Important, with its
                    // shown name and the time it was last in range; this also runs when the stored
                    // target is this same entity.
                    previousEntity.SetWasInInteractionRange(previous.InteractionName, Game.NowUnscaled);
                }

                // Or override the interaction.
                if (!highlight.HighlightOnRange || RoadEffectServices.ApplyHighlightOnValidRange(context.World, e, interactOnButtonPress))
                {
                    // Display the UI to interact.
                    if (collision.TryGetIsInInteractionRange()?.InteractionId != e.EntityId)
                    {
                        string text;
                        // While a skill that overrides interaction is equipped, the label becomes
                        // the unequip text instead of the formatted interaction name.
                        if (SkillServices.IsSkillEquippedOverridingInteraction(player))
                        {
                            text = RoadGame.Resources.Interaction.UnequipItem;
                        }
                        else
                        {
                            BlackboardHelpers.FormatText(highlight.InteractionName, BlackboardHelpers.FormatTextFlags.None, out text);
                        }

                        collision.SetIsInInteractionRange(text, Game.NowUnscaled, e.EntityId, interactOnButtonPress.Requirements?.Item);
                        job = true;
                        if (collision.HasPlayer())
                            interactedWithPlayer = true;
                    }

                    // Also covers a collider that already held this entity as its target before
                    // this frame.
                    if (collision.TryGetIsInInteractionRange()?.InteractionId == e.EntityId)
                    {
                        job = true;
                        if (collision.HasPlayer())
                            interactedWithPlayer = true;
                    }
                }
            }

            // No collider kept this entity as its target, so its highlight is cleared.
            if (!job)
            {
                RoadEffectServices.RemoveHighlightOnRange(e);
            }
        }

        // The interact tutorial is requested while the player has a target and turned off only on
        // the frame the player loses one; the player's target is then cleared.
        if (interactedWithPlayer)
        {
            SaveServices.RequestTutorial(Blackboards.Tutorial.Interact, true);
        }
        else
        {
            if (player.HasIsInInteractionRange())
                SaveServices.RequestTutorial(Blackboards.Tutorial.Interact, false);

            player.RemoveIsInInteractionRange();
        }
    }

    /// <summary>
    /// Draws a sign only for the player's stored target; each failed check returns without drawing.
    /// </summary>
    public void Draw(RoadRenderContext render, Context context)
    {
        var skin = LibraryServices.GetUiSkin();
        var save = SaveServices.GetOrCreateSave();

        var player = context.World.TryGetUniqueEntityPlayer();
        if (player is null ||
            context.World.TryGetUniqueEntityStopPauseOrInteractions() is not null ||
            context.World.TryGetUniqueFreezeWorld() is { ShowUi: false })
        {
            return;
        }

        if (player.TryGetIsInInteractionRange() is IsInInteractionRangeComponent ic)
        {

        }
        else
        {
            _lastInteractionId = 0;
            return;
        }

        var highlightInteraction = ic.InteractionName;
        if (string.IsNullOrWhiteSpace(highlightInteraction))
        {
            return;
        }

        // A target id that no longer resolves to an entity draws nothing.
        var target = context.World.TryGetEntity(ic.InteractionId);
        if (target is null)
        {
            return;
        }

        var lastChecked = ic.StartTime;

        // While the target has IgnoreUntil nothing is drawn, and a StartTime earlier than Until is
        // moved up to it, so the rise animation is measured from Until rather than from when the
        // target was chosen.
        if (target.TryGetIgnoreUntil() is { } ignoreUntil)
        {
            if (lastChecked < ignoreUntil.Until)
            {
                lastChecked = ignoreUntil.Until;
                player.SetIsInInteractionRange(ic with { StartTime = lastChecked });
            }
            return;
        }

        if (target.TryGetInteractOnButtonPress() is not InteractOnButtonPressComponent interact)
        {
            return;
        }

        if (target.HasDisableInteractOnButtonPress())
        {
            return;
        }

        // Time elapsed since StartTime, clamped against 0.4 seconds, goes through Ease.BackOut and
        // is scaled by 8 pixels to lift the sign.
        var p = Calculator.ClampTime(Game.NowUnscaled - lastChecked, 0.4f);
        var offset = new Vector2(0f, 24f);

        // A UiOffset replaces the default 24-pixel vertical offset with its negated position; the
        // offset is subtracted from the target position below.
        if (target.TryGetUiOffset() is { } o)
        {
            offset = -o.Position;
        }

        // Just to draw the fancy dialog box
        var position = target.GetGlobalPosition() - new Vector2(0, 8 * Ease.BackOut(p)) - offset;
        var stamina = save.Stamina;

        //Sounds UI    
        var UiSoundDatabase = LibraryServices.GetUiSoundDatabase();

        var skipRequirements = true;
        // Requirements are checked only when present and the entity lacks
        // ShowImportantEvenWithoutRequirements; any unmet one, or a DisableWithDisplay value,
        // hides the sign.
        if (interact.Requirements is not null && 
            !interact.Properties.HasFlag(InteractOnRangeProperties.ShowImportantEvenWithoutRequirements)) 
        {
            var requirements = interact.Requirements.Value;

            if (requirements.DisableWithDisplay is not null)
                return;

            if (requirements.Item is Guid item)
            {
                if (!save.HasItem(item))
                    return;
            }

            if (requirements.Level is Core.LevelRequirement newLevel)
            {
                if (!save.HasLevel(newLevel))
                    return;
            }

            if (requirements.Clothes is ClothesRequirement clothes)
            {
                if (!PlayerServices.IsMet(clothes))
                    return;
            }

            if (requirements.Buffs is BuffsRequirements buffs)
            {
                if (!PlayerServices.IsMet(buffs))
                    return;
            }

            if (requirements.RuleMatch is RuleMatchRequirement rulesRequirement && 
                !BlackboardHelpers.Match(context.World, rulesRequirement.Requirements))
            {
                return;
            }
        }
        // If this shows even without the player satisfying the requirements for the action, then we only display if the player does not have a BlockAllInteractOnButtonPress on the player.
        else if (player.HasBlockAllInteractOnButtonPress())
        {
            return;
        }

        // If the player can't afford the stamina the interaction costs.
        if (skipRequirements)
        {
            // An interaction with a positive total stamina cost gets no sign once stamina is zero
            // or below.
            if (interact.Info.TotalStaminaCost.Float > 0 && stamina <= 0)
                return;
        }

        // If the player does still have ENOUGH for the item.
        if (skipRequirements)
        {
            // Only Important interactions get a sign; hidden UI, an empty name or an equipped
            // overriding skill also suppress it.
            if (!interact.Important)
            {
                return;
            }
            if (render.HideUi)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(ic.InteractionName))
            {
                return;
            }

            if (SkillServices.IsSkillEquippedOverridingInteraction(player))
            {
                return;
            }

            DrawSign(render,
                     skin,
                     position,
                     ic.InteractionName,
                     interact.Info.InteractionIcon,
                     1f);
        }


        if (!skipRequirements && _lastInteractionId != ic.InteractionId)
        {
            SoundServices.Play(UiSoundDatabase.HarvestError);
            _lastInteractionId = ic.InteractionId;
        }
    }

    /// <summary>
    /// Draws a 9-slice box centred horizontally on the given point with an arrow sprite under it,
    /// holding either the portrait icon or, without one, the name text. Size is the content plus 6
    /// by 4 padding on each side; e.g. an icon gives 12+12 by 14+8, which is 24 by 22. Most colours
    /// are multiplied by alpha twice, while the arrow and the box shadow use it once.
    /// </summary>
    public static void DrawSign(RenderContext render, UiSkinAsset skin, Vector2 position, string name, Portrait? icon = null, float alpha = 1f)
    {
        // Fonts taller than 8 pixels get the text nudged up by one pixel.
        int height = RoadFontServices.GetFontHeight(RoadFonts.PixelFont, false);
        position = position.Round() + new Vector2(0, -5);


        var buffer = new Point(6, 4);

        Vector2 size;
        if (icon is Portrait p)
        {
            render.GameUiBatch.DrawPortrait(p, position, new DrawInfo(.55f) { Origin = new Vector2(0,0), Color = Color.White * alpha * alpha});
            size = new Point(12, 14) + buffer * 2;
        }
        else
        {
            size = render.GameUiBatch.DrawText(11, name, position + new Vector2(0, height > 8 ? -1 : 0), 50, new DrawInfo(.55f) { Origin = new Vector2(0.5f, 1), Color = Palette.Colors[6] * alpha * alpha, Shadow = Palette.Colors[1] * alpha * alpha }) + buffer*2;
        }        

        // For the icon size 24 by 22 at point (100, 50), the box spans x 88 to 112 and y 32 to 54,
        // so its bottom sits buffer.Y below the point.
        var rectangle = new IntRectangle(
            position.X - MathF.Ceiling(size.X / 2f),
            position.Y - size.Y + buffer.Y, 
            size.X, 
            size.Y);

        render.GameUiBatch.Draw9Slice(skin.InteractionBox.Guid, rectangle, new DrawInfo(0.61f) { Color = Color.White * alpha * alpha, Shadow = Palette.Colors[1] * alpha });
        // The arrow is centred on the box and drawn 3 pixels above its bottom edge.
        render.GameUiBatch.DrawSprite(skin.InteractionArrow.Guid, rectangle.Center.X, rectangle.Bottom - 3, new DrawInfo(0.6f) { Color = Color.White * alpha, Shadow = Palette.Colors[1] * alpha });
    }
}
