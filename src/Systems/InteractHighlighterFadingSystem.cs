/*
 * Draws a short fade-out of the interaction sign above entities the player has just left the range
 * of, for important button-press interactions only. Each frame it checks, per entity, that it is
 * not the current interaction target and that its requirements would let it show, then
 * DrawSignFadeOut animates the sign over 0.2 seconds from the component's EndTime. When the fade
 * finishes, WasInInteractionRangeComponent is removed, which drops the entity from this system's
 * filter, so its sign is not drawn again until the component is added back.
 */
using Bang;
using System.Numerics;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Murder.Core;
using Road.Assets;
using Road.Components;
using Road.Components.Harvest;
using Road.Components.Interactions;
using Road.Core;
using Road.Services;

namespace Road.Systems;

[Filter(typeof(WasInInteractionRangeComponent), typeof(InteractOnButtonPressComponent))]
[Filter(ContextAccessorFilter.NoneOf, typeof(DisableInteractOnButtonPressComponent))]
public class InteractHighlighterFadingSystem : IMurderRenderSystem<RoadRenderContext>
{
    public void Draw(RoadRenderContext render, Context context)
    {
        var playerEntity = context.World.TryGetUniqueEntityPlayer();
        if (playerEntity is null || context.World.TryGetUniqueEntityStopPauseOrInteractions() is not null
            || (context.World.TryGetUniqueFreezeWorld() is FreezeWorldComponent freezeWorld && !freezeWorld.ShowUi))
        {
            // Don't show hints when no player is found; don't show hints when game is paused
            return;
        }

        // The save is fetched once per frame, before the loop, and is read by the item and level
        // checks below.
        RoadSaveData save = SaveServices.GetOrCreateSave();
        var interacting = playerEntity.TryGetIsInInteractionRange();
        foreach (var e in context.Entities)
        {
            if (e.TryGetWasInInteractionRange() is not WasInInteractionRangeComponent inRange)
            {
                continue;
            }

            // An entity that is still the player's current interaction target gets no fade; only
            // entities the player has moved away from are animated. When the player has no
            // interaction target at all, every entity goes on to the checks.
            if (interacting is null || interacting.Value.InteractionId != e.EntityId)
            {
                InteractOnButtonPressComponent buttonPress = e.GetInteractOnButtonPress();

                if (buttonPress.Important 
                    && !e.HasIgnoreUntil() // Show important is disabled while not active...we need it for OnEnter/ OnExit though!
                    && !render.HideUi
                    && !SkillServices.IsSkillEquippedOverridingInteraction(playerEntity))
                {
                    // Requirements are tested only when the button press has them and the
                    // ShowImportantEvenWithoutRequirements flag is not set. Each failing check
                    // skips the entity without calling DrawSignFadeOut, so its
                    // WasInInteractionRange component is not removed and it stays in this system's
                    // filter.
                    if (buttonPress.Requirements is Requirements requirements)
                    {
                        if (!buttonPress.Properties.HasFlag(InteractOnRangeProperties.ShowImportantEvenWithoutRequirements))
                        {
                            if (requirements.Item is Guid itemId && !save.HasItem(itemId))
                            {
                                continue;
                            }

                            if (requirements.Level is LevelRequirement level && !save.HasLevel(level))
                            {
                                continue;
                            }
                            
                            if (requirements.Clothes is ClothesRequirement clothes && !PlayerServices.IsMet(clothes))
                            {
                                continue;
                            }

                            if (requirements.Buffs is BuffsRequirements buffs && !PlayerServices.IsMet(buffs))
                            {
                                continue;
                            }
                            
                            if (requirements.RuleMatch is RuleMatchRequirement ruleMatchRequirement 
                                && !BlackboardHelpers.Match(context.World, ruleMatchRequirement.Requirements))
                            {
                                continue;
                            }

                            // Any DisableWithDisplay requirement hides the fade, whatever its
                            // value.
                            if (requirements.DisableWithDisplay is UiWarningDisplay)
                            {
                                continue;
                            }
                        }
                    }
                    
                    UiSkinAsset skin = LibraryServices.GetUiSkin();
                    DrawSignFadeOut(render, skin, e, inRange, buttonPress);
                }
            }

        }
    }

    private static void DrawSignFadeOut(RenderContext render, UiSkinAsset skin, Entity entity,
        WasInInteractionRangeComponent wasInRange, InteractOnButtonPressComponent buttonPress)
    {
        // ClampTime scales the time since leaving range against 0.2 seconds. For example, 0.05
        // seconds after EndTime the percentage is 0.75, and from 0.2 seconds on it is 0.
        float percentage = 1.0f - Calculator.ClampTime(Game.NowUnscaled - wasInRange.EndTime, 0.2f);
        
        if(percentage <= 0)
        {
            entity.RemoveWasInInteractionRange();
            return;
        }

        Vector2 uiOffset = new Vector2(0, 24);
        // By default the sign sits 24 units above the entity. A UiOffsetComponent replaces that
        // with its own Position, negated because the offset is subtracted below.
        if (entity.TryGetUiOffset() is UiOffsetComponent offset)
        {
            uiOffset = -offset.Position;
        }
        
        // The BackIn-eased 8-unit lift shrinks to zero as percentage falls, so the sign drops back
        // as it fades; percentage is also passed on to DrawSign.
        var pos = entity.GetGlobalPosition() - new Vector2(0, 8f * Ease.BackIn(percentage)) - uiOffset;
        InteractHighlighterSystem.DrawSign(render, skin, pos, wasInRange.InteractionName,
            buttonPress.Info.InteractionIcon, percentage);

    }
}
