using System.Collections.Immutable;
using System.Numerics;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Messages;
using Road.Services;
using Bang;
using Murder.Messages;
using Murder.Attributes;
using Bang.Components;

namespace Road.Systems;

/// <summary>
/// Tracks the cart HUD state: the last cart, hide timing, and the item-info retract animation.
/// </summary>
[Filter(typeof(CartComponent))]
[Watch(typeof(CartComponent))]
[Messager(typeof(ShowInfoMessage))]
public class HudCartSystem : IReactiveSystem, IMurderRenderSystem, IMessagerSystem
{
    private float _lastHide;
    private float _lastUnhide;

    /// <summary>
    /// Is the cart retracted to show item info?
    /// </summary>
    /// <remarks>
    /// This is used to show the item info. On the right side, the cart will show
    /// the item info when this is true.
    /// </remarks>
    private bool _showingItemInfo;

    /// <summary>
    /// Last time the cart was retracted to show item info (<see cref="_showingItemInfo" />).
    /// </summary>
    /// <remarks>
    /// This is used to animate the cart and so the item info will appear from the right side
    /// of the screen to the actual position.
    /// </remarks>
    private float _lastRetract;

    /// <summary>
    /// Last time the cart was un-retracted to leave item info (<see cref="_showingItemInfo" />
    /// becomes <see langword="false" />).
    /// </summary>
    /// <remarks>
    /// This is used to animate the cart and so the item info will go back to the right side
    /// of the screen from the actual position.
    /// </remarks>
    /// <seealso cref="_lastRetract" />
    private float _lastUnretract;

    private CartComponent? _lastCart;

    /// <summary>
    /// The starting height is 100, used until a measured height replaces it.
    /// </summary>
    private float _lastHeight = 100f;

    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        // Adding a cart also restarts the hide timer.
        _lastHide = Game.NowUnscaled;
        foreach (var e in entities)
        {
            // When several entities are added, only the first one's cart is kept.
            _lastCart = e.GetCart();
            return;
        }
    }

    /// <summary>
    /// Repeated show or hide messages are ignored, so the animation timestamps are not reset while
    /// the state is unchanged.
    /// </summary>
    public void OnMessage(World world, Entity entity, IMessage message)
    {
        if (message is not ShowInfoMessage refreshAvailabilityMessage)
        {
            return;
        }

        if (refreshAvailabilityMessage.Show)
        {
            if (_showingItemInfo)
            {
                return;
            }
            _showingItemInfo = true;
            _lastRetract = Game.NowUnscaled;
        }
        else
        {
            if (!_showingItemInfo)
            {
                return;
            }
            _showingItemInfo = false;
            _lastUnretract = Game.NowUnscaled;
        }
    }
    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
        foreach (var e in entities)
        {
            _lastCart = e.GetCart();
            return;
        }
    }
    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
    }

    public void Draw(RenderContext render, Context context)
    {
        float now = Game.NowUnscaled;

        // The cart slides in from the right once one exists, and back out once it is gone.
        float shown;
        if (context.HasAnyEntity)
        {
            shown = Ease.CubeOut(Calculator.ClampTime(now - _lastHide, 0.3f));
            _lastUnhide = now;
        }
        else
        {
            shown = 1 - Ease.CubeIn(Calculator.ClampTime(now - _lastUnhide, 0.3f));
        }

        if (shown <= 0 || _lastCart is not CartComponent cart)
        {
            return;
        }

        // While item info is shown the cart retracts to the right to make room for it.
        float retracted = _showingItemInfo ?
            Ease.CubeOut(Calculator.ClampTime(now - _lastRetract, 0.3f)) :
            1 - Ease.CubeOut(Calculator.ClampTime(now - _lastUnretract, 0.3f));

        const float width = 80;
        _lastHeight = Calculator.LerpSmooth(_lastHeight, 14 + cart.Items.Length * 14, Game.UnscaledDeltaTime, 0.1f);
        Murder.Core.Geometry.Rectangle box = new(render.Camera.Size.X - (width + 4) * (shown - retracted), 40, width, _lastHeight);

        UiSkinAsset skin = LibraryServices.GetUiSkin();
        RenderServices.Draw9Slice(render.UiBatch, skin.Box.Item, box, new DrawInfo(0.9f));
        for (int i = 0; i < cart.Items.Length; i++)
        {
            var stack = cart.Items[i];
            if (stack.Item.TryAsset is not ItemAsset item)
            {
                continue;
            }

            Vector2 position = box.TopLeft + new Vector2(12, 14 + i * 14);
            RenderServices.DrawPortrait(render.UiBatch, item.Item.SmallInventoryIcon, position, new DrawInfo(0.85f));
            RenderServices.DrawText(render.UiBatch, 11, $"x{stack.Quantity}", position + new Vector2(12, -4),
                new DrawInfo(0.85f) { Color = Road.Core.Palette.Colors[4], CultureInvariant = true });
        }
    }
}
