using System.Numerics;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Services;
using Road.Assets;
using Road.Core;
using Road.Core.Inventory;
using Road.Services;

namespace Road.StateMachines
{
    public abstract partial class GenericShop
    {
        /// <summary>
        /// Draws the purchase box above the item list: the item, the quantity chosen and its total
        /// price, grown by the easing. Returns how far the list moves down to make room for it.
        /// </summary>
        private float DrawConfirmationBox(RenderContext render, Rectangle leftWindow, RuntimeItem item, float easing)
        {
            UiSkinAsset skin = LibraryServices.GetUiSkin();
            const float height = 28;

            Rectangle box = new(leftWindow.X, leftWindow.Y, leftWindow.Width, height * easing);
            RenderServices.Draw9Slice(render.UiBatch, skin.Box.Ornate, box, new DrawInfo(0.45f));

            if (easing > 0.5f)
            {
                string text = $"{item.Item.FetchFormattedItemName()} x{_currentQuantity}: {item.Item.Price * _currentQuantity}";
                render.UiBatch.DrawText(11, text, box.Center, (int)box.Width - 12, new DrawInfo(0.44f)
                {
                    Origin = new Vector2(0.5f, 0.5f),
                    Color = Palette.Colors[4],
                    Outline = Palette.Colors[1]
                });
            }

            return (height + 2) * easing;
        }
    }
}
