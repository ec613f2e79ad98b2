/*
 * Draws the shelf's floating label, fading it in over 0.15 seconds after the player comes within
 * 24 units and out over 0.10 seconds after they leave, timed on unscaled game time. The label's
 * measured width is kept so the hold bar drawn under it spans the same width.
 */
using System.Numerics;
using Bang;
using Bang.Entities;
using Murder;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;

namespace Road.StateMachines
{
    public partial class DisplayItemForSaleStateMachine
    {
        /// <summary>
        /// While the player stands by the shelf, shows the item's name above it (with how many
        /// are in the cart) and, during a hold, the bar that fills until everything is returned.
        /// </summary>
        private void Draw(RenderContext render)
        {
            Vector2 position = Entity.GetGlobalPosition();
            bool inRange = World.TryGetUniqueEntityPlayer() is Entity player &&
                Calculator.DistanceCheck(player.GetGlobalPosition(), position, 24);

            // Start times are set only when the range state flips, so each fade is measured from
            // the moment of crossing.
            if (inRange != _isInRange)
            {
                _isInRange = inRange;
                if (inRange)
                {
                    _startedInRange = Game.NowUnscaled;
                }
                else
                {
                    _startedDisappear = Game.NowUnscaled;
                }
            }

            float fade = _isInRange ?
                Ease.CubeOut(Calculator.ClampTime(_startedInRange, Game.NowUnscaled, 0.15f)) :
                1 - Ease.CubeIn(Calculator.ClampTime(_startedDisappear, Game.NowUnscaled, 0.10f));
            // Nothing is drawn once a fade-out ends, or when there is no item for sale or its
            // asset is not found.
            if (fade <= 0 || Entity.TryGetItemForSell() is not { } forSell ||
                Game.Data.TryGetAsset<ItemAsset>(forSell.Item)?.Item is not { } item)
            {
                return;
            }

            string label = _itemsCount > 0 ? $"{item.FetchFormattedItemName()} x{_itemsCount}" : item.FetchFormattedItemName();
            // The label rises as it fades in: at fade 1 it sits 28 units above the entity, at fade
            // 0.5 it sits 26.
            Vector2 labelPosition = position + new Vector2(0, -24 - 4 * fade);
            Point size = render.GameUiBatch.DrawText(11, label, labelPosition, new DrawInfo(0.2f)
            {
                Origin = new Vector2(0.5f, 1f),
                Color = Palette.Colors[4].FadeAlpha(fade),
                Outline = Palette.Colors[1].FadeAlpha(fade)
            });
            _lastWidth = size.X;

            if (_pressing && _startedPressing >= 0)
            {
                float progress = Calculator.ClampTime(_startedPressing, Game.NowUnscaled, 0.9f);
                // The text is centred on labelPosition, so the bar starts half the width to the
                // left and grows to full width after 0.9 seconds of holding.
                render.GameUiBatch.DrawRectangle(new Rectangle(labelPosition.X - _lastWidth / 2f, labelPosition.Y + 2, _lastWidth * progress, 2),
                    Palette.Colors[6].FadeAlpha(fade), 0.19f);
            }
        }
    }
}
