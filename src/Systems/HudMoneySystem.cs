/*
 * Draws the player's gold counter at the top right of the screen. When the save has mortgage
 * points and a HideHealthByDefault entity exists, it also draws a mortgage counter just below. The
 * box slides right off screen during a cinematic border and drops in from above while gold is
 * positive. It also nudges sideways briefly whenever the gold amount changes. All animation state
 * lives in fields carried across frames, and the save is read on every Draw.
 */
using Bang;
using Bang.Contexts;
using Bang.Systems;
using Murder;
using Murder.Utilities;
using Murder.Core.Graphics;
using Murder.Services;
using Road.Assets;
using Road.Core;
using Murder.Core.Sounds;
using Murder.Components;
using Murder.Core.Geometry;
using Bang.Entities;
using Road.Services;
using Murder.Utilities.Attributes;
using System.Numerics;
using System.Runtime.CompilerServices;
using Murder.Core;

namespace Road.Systems;

[Filter(ContextAccessorFilter.None)]
internal class HudMoneySystem : IMurderRenderSystem
{
    private int _previousGold;
    private float _goldChangeTime;
    private float _goldPosition;
    private float _lastFreeze;
    private float _lastUnfreeze;

    public void Draw(RenderContext render, Context context)
    {
        int offset = 0;
        // Narrow viewports shift the boxes 8 pixels up.
        if (render.Viewport.Size.X < 600)
        {
            offset = -8;
        }

        var skin = Game.Data.GetAsset<UiSkinAsset>(LibraryServices.GetRoadLibrary().UiSkin);
        Point cameraSize = ((MonoWorld)context.World).Camera.Size;

        bool isFrozen = context.World.TryGetUniqueEntityCinematicBorder() is not null;

        float freezeDelta;

        // _lastFreeze and _lastUnfreeze hold the latest frame spent in each state, so the time
        // since the opposite stamp is the time since the switch. freezeDelta moves between 0 (on
        // screen) and 1 (pushed right by the full width) over 0.3s.
        if (isFrozen)
        {
            freezeDelta = Ease.CubeInOut(Calculator.ClampTime(Game.NowUnscaled - _lastUnfreeze, 0.3f));
            _lastFreeze = Game.NowUnscaled;
        }
        else
        {
            freezeDelta = Ease.CubeInOut(1 - Calculator.ClampTime(Game.NowUnscaled - _lastFreeze, 0.3f)); // invert
            _lastUnfreeze = Game.NowUnscaled;
        }

        var save = SaveServices.TryGetSave();
        if (save is null)
        {
            // The freeze timestamps are still updated before this return, so there is no jump once
            // a save appears.
            return;
        }

        // Slides in at twice the rate it slides out: 0.5s in versus 1s out.
        if (save.GoldPoints > 0)
        {
            _goldPosition = (_goldPosition + Game.DeltaTime * 2).Clamp01();
        }
        else
        {
            _goldPosition = (_goldPosition - Game.DeltaTime).Clamp01();
        }

        if (_previousGold != save.GoldPoints)
        {
            _previousGold = save.GoldPoints;
            _goldChangeTime = Game.NowUnscaled;
        }

        // The box is 51 pixels wide.
        float width = 75 * 0.68f;
        float shakingOffset = 0;

        // Right after a change, the box moves 3 pixels left and eases back over 0.3s. BackInOut
        // adds a small overshoot.
        float position = (1 - Ease.BackInOut(Calculator.ClampTime(Game.NowUnscaled - _goldChangeTime, 0.3f))) * 3;
        float deltaScroll = width * freezeDelta;

        // ySpot runs from 0 to 50 as _goldPosition goes from 0 to 1, with BackOut overshoot. At 0
        // the box sits 14 pixels above the top edge.
        int ySpot = Calculator.RoundToInt(Ease.BackOut(_goldPosition) * 50);        

        var pointsBounds = new Murder.Core.Geometry.Rectangle(
            cameraSize.X - width - position + deltaScroll, 
            ySpot - 14 + shakingOffset + offset, 
            width, 
            18);

        RenderServices.DrawPortrait(render.UiBatch, skin.Icons.MoneyPoints, pointsBounds.TopLeft + new Vector2(8 + 3, 9), new(0.98f));
        RenderServices.DrawText(render.UiBatch, 11, $"{save.GoldPoints}", new Vector2(pointsBounds.TopCenter.X + 10, pointsBounds.Y + 5), new(0.99f) { Origin = new(0.5f, 0), Color = Palette.Colors[4], CultureInvariant = true });
        RenderServices.Draw9Slice(render.UiBatch, skin.Box.Money, pointsBounds, new(0.995f));

        if (save.MortgagePoints > 0)
        {
            if (context.World.TryGetUniqueHideHealthByDefault() is not null)
            {
                var mortageBounds = pointsBounds;
                // The mortgage box stacks one box height below, overlapping the gold box by 1
                // pixel.
                mortageBounds.Y += 18 - 1;

                RenderServices.DrawPortrait(render.UiBatch, skin.Icons.MortgagePoints, mortageBounds.TopLeft + new Vector2(8 + 3, 7), new(0.98f));
                RenderServices.DrawText(render.UiBatch, 11, $"{save.MortgagePoints}", new Vector2(mortageBounds.TopCenter.X + 10, mortageBounds.Y + 5), new(0.99f) { Origin = new(0.5f, 0), Color = Palette.Colors[4], CultureInvariant = true });
                RenderServices.Draw9Slice(render.UiBatch, skin.Box.Money, mortageBounds, new(0.995f));
            }
        }
    }
}
