/*
 * Draws the player's pocket item slot in the bottom-left corner while a save exists. Draw works
 * out the cinematic slide and bundles the save, render context and UI skin into a struct. It
 * passes that struct by ref to DrawItem, which draws the pocket item through DrawSkillIcon. When
 * the pocket holds no item asset, Draw falls back to the NoItem portrait. The slot slides 40 px
 * down out of view over 0.3 s while a cinematic border exists.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Components.Graphics;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Core.Ui;
using Road.Messages;
using Road.Services;
using System;
using System.Net.Security;
using System.Numerics;

namespace Road.Systems.Ui;

[Filter(typeof(PlayerComponent))]
public class HudSkillAndInteractionSystem : IMurderRenderSystem
{
    private float _lastInteractionTime = 0;
    /// <summary>
    /// Shared freeze timestamps: one is refreshed each frame in its state, and elapsed time since
    /// the other drives the slide.
    /// </summary>
    private float _lastFreeze = 0;
    private float _lastUnfreeze = 0;
    private string _lastInteractionText = string.Empty;

    public void Draw(RenderContext render, Bang.Contexts.Context context)
    {
        if (!context.HasAnyEntity || SaveServices.TryGetSave() is not RoadSaveData save)
        {
            return;
        }

        // The slot slides down out of view over 0.3 seconds during cinematics.
        float freezeDelta;
        if (context.World.TryGetUniqueEntityCinematicBorder() is not null)
        {
            freezeDelta = Ease.CubeInOut(Calculator.ClampTime(Game.NowUnscaled - _lastUnfreeze, 0.3f));
            _lastFreeze = Game.NowUnscaled;
        }
        else
        {
            freezeDelta = Ease.CubeInOut(1 - Calculator.ClampTime(Game.NowUnscaled - _lastFreeze, 0.3f));
            _lastUnfreeze = Game.NowUnscaled;
        }

        DynamicCtx ctx = new() { save = save, render = render, skin = LibraryServices.GetUiSkin() };
        // The icon sits raised while the pocket skill is in use.
        DynamicConstCtx constCtx = new() { activeItemLerp = save.IsPocketActive ? 1 : 0 };
        // The slot rests 20 px from the left and 20 px above the bottom edge.
        Vector2 position = new(20, render.Camera.Size.Y - 20 + 40 * freezeDelta);

        if (!DrawItem(position, ref ctx, ref constCtx))
        {
            RenderServices.DrawPortrait(render.UiBatch, ctx.skin.Hud.NoItem, position, new DrawInfo(0.91f));
        }
    }
    /// <summary>
    /// The background is drawn 2 px up at sorting + 0.02. When quantity is above 1, the icon is
    /// also raised 2 px and an "x" count is drawn at +10,+10 with sorting − 0.1.
    /// </summary>
    private static void DrawSkillIcon(RenderContext render, UiSkinAsset skin, Portrait icon, int quantity, Vector2 iconPosition, float sorting, Color color)
    {
        // -- Button
        RenderServices.DrawPortrait(render.UiBatch, skin.Hud.ItemBg, iconPosition + new Vector2(0, -2), new DrawInfo(sorting + 0.02f));

        // -- Icon
        RenderServices.DrawPortrait(render.UiBatch, icon,
            iconPosition + (quantity > 1 ? new Vector2(0, -2) : Vector2.Zero), new DrawInfo(sorting) { Color = color });

        if (quantity > 1)
        {
            // Draw icon quantity
            RenderServices.DrawText(render.UiBatch, Game.Profile.GetFontIndex("SmallestPixel"), $"x{quantity}", iconPosition+new Vector2(10,10),
                new DrawInfo(sorting-0.1f) { 
                    Color = Palette.Colors[4], 
                    Outline = Palette.Colors[1], 
                    Origin = new Vector2(1,1),
                    CultureInvariant = true
                });
        }
    }
    /// <summary>
    /// Draw Item asset, return true if something was drawn.
    /// </summary>
    private static bool DrawItem(
        Vector2 itemPosition,        
        ref HudSkillAndInteractionSystem.DynamicCtx context,
        ref HudSkillAndInteractionSystem.DynamicConstCtx constContext)
    {
        Vector2 iconOffset = Vector2.Zero;
        // draw pocket item
        if (Game.Data.TryGetAsset<ItemAsset>(context.save.Pocket) is ItemAsset item)
        {
            // With activeItemLerp 1 the back-out ease gives 1, so the offset is 0. With 0 the
            // offset is 4 px down.
            iconOffset = new Vector2(0, (1 - Ease.BackOut(constContext.activeItemLerp)) * 4);
            Vector2 iconPosition = itemPosition + iconOffset;
            HudSkillAndInteractionSystem.DrawSkillIcon(
                context.render, context.skin,
                item.Item.SmallInventoryIcon, context.save.GetItemQuantity(item.Guid), iconPosition, 0.91f, Color.White);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Per-draw values passed by ref to DrawItem.
    /// </summary>
    private struct DynamicCtx
    {
        public RoadSaveData save;
        public RenderContext render;
        public UiSkinAsset skin;
    }
    private struct DynamicConstCtx
    {
        public float activeItemLerp;
    }
}
