/*
 * Shows a building's opening-times sign above its door while the player stands in range, with a
 * pop-in and fade animation. The machine idles in WaitToShow until an InteractMessage arrives or a
 * collision-enter message forces Show. Show loads today's open slots and the building status once,
 * installs Draw as a custom draw, and keeps it until a collision-exit sets _exit. Draw and
 * DrawSign read the shared _inRangeStart/_inRangeEnd timestamps every frame to compute the
 * animation.
 */
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Messages;
using Murder.Messages.Physics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Components.Harvest;
using Road.Core;
using Road.Services;
using System.Collections.Generic;
using System.Numerics;
using Bang;

namespace Road.StateMachines;

public class BuildingDoorSignStateMachine : StateMachine
{
    /// <summary>
    /// Unscaled time when the player entered range; the start of the pop-in animation.
    /// </summary>
    private float _inRangeStart;
    /// <summary>
    /// Unscaled time when the player left range; the start of the fade-out.
    /// </summary>
    private float _inRangeEnd;
    /// <summary>
    /// Set by a collision exit. Show polls it every frame, and Draw uses it to run the animations
    /// backwards.
    /// </summary>
    private bool _exit = false;
    private static readonly Vector2[] _verticesList = new Vector2[7];
    private const int _segments = 5;
    private TimeSlotFlags _openedTimesToday;
    private BuildingStatus _status;

    protected override bool PersistStateOnSave => false;

    public BuildingDoorSignStateMachine() : base()
    {
        State(WaitToShow);
    }

    public IEnumerator<Wait> WaitToShow()
    {
        // Clears any leftover exit flag so the next Show doesn't end on its first frame.
        _exit = false;
        yield return Wait.ForMessage<InteractMessage>();
        yield return GoTo(Show);
    }

    public IEnumerator<Wait> Show()
    {
        // Refreshed every time the sign appears, so the open slots and status match the current
        // day and state.
        InitializedOpenedTimesToday();
        Entity.SetCustomDraw(Draw);
        while (!_exit)
            yield return Wait.NextFrame;
        // Keeps the sign drawn for 0.1 s after the exit before the custom draw is removed.
        yield return Wait.ForSeconds(0.1f);
        Entity.RemoveCustomDraw();
        yield return GoTo(WaitToShow);
    }

    private void Draw(RenderContext render)
    {
        UiSkinAsset skin = LibraryServices.GetUiSkin();

        // Positions the sign from the parent entity when there is one, otherwise from this entity.
        Entity entity = Entity.TryFetchParent() ?? Entity;
        Vector2 offset = new(0, 36);
        // Eases 0 to 1 over 0.4 s since entering. BackOut makes the sign rise up to 8 px with a
        // slight overshoot.
        float easing = Calculator.ClampTime(Game.NowUnscaled - _inRangeStart, 0.4f);
        Vector2 position = entity.GetGlobalPosition() - new Vector2(0, 8 * Ease.BackOut(easing)) - offset;
        // Opacity goes 0 to 1 over 0.2 s after entering, or 1 to 0 over 0.2 s after exiting. For
        // example, 0.1 s after exiting it is 0.5.
        float instant = _exit ? 1 - Calculator.ClampTime(Game.NowUnscaled - _inRangeEnd, 0.2f) :
            Calculator.ClampTime(Game.NowUnscaled - _inRangeStart, 0.2f);
        // Same ramp delayed by 0.2 s and lasting 0.3 s.
        float tween = _exit ? 1 - Calculator.ClampTime(Game.NowUnscaled - _inRangeEnd - 0.2f, 0.3f) :
            Calculator.ClampTime(Game.NowUnscaled - _inRangeStart - 0.2f, 0.3f); ;

        DrawSign(render, skin, position, Entity.GetNpcDoorOpenTimes(), instant, tween);
    }

    private void DrawSign(RenderContext render, UiSkinAsset skin, Vector2 position, NpcDoorOpenTimesComponent info, float alpha, float tween)
    {
        int fontH = RoadFontServices.GetFontHeight(RoadFonts.PixelFont, false);
        // Subtracting a negative Y moves the base 4 px down.
        Vector2 basePosition = position - new Vector2(0, -4);
        basePosition += Entity.TryGetUiOffset()?.Position ?? default;

        Point dimensions = new(90, 0);
        // The text is wrapped to 90 px and anchored bottom-centre. The returned size drives the
        // box. Text alpha is squared, so it fades in later than the box.
        Point dim = RenderServices.DrawText(render.GameUiBatch, 11, MapServices.GetSignText(info, _openedTimesToday, _status),
            basePosition - new Vector2(0, 4 + (fontH > 8 ? 1 : 0)), dimensions.X, new DrawInfo(0.55f)
        { Origin = new(0.5f, 1), Color = Palette.Colors[6] * alpha * alpha, Shadow = Palette.Colors[1] * alpha * alpha });

        // The box pads the text by 15 px in width and 8 px in height; dimensions.Y is 0.
        Vector2 box = new(dim.X + 15, dimensions.Y + dim.Y + 8);
        // The box scales from half size to full size with alpha while staying horizontally
        // centred. For text 60 px wide the box is 75 px wide; at alpha 0.5 it is 56.25 px wide and
        // its left edge is base.X − 28.125.
        RenderServices.Draw9Slice(render.GameUiBatch, skin.InteractionBox.Guid, new(
            basePosition.X - box.X / 2 + box.X * (0.25f - 0.25f * alpha),
            basePosition.Y - box.Y, box.X * (0.5f + 0.5f * alpha), box.Y * (0.5f + 0.5f * alpha)
        ), new DrawInfo(0.61f) { Color = Color.White * alpha, Shadow = Palette.Colors[1] * alpha });

        Vector2 top = new(basePosition.X, basePosition.Y - box.Y - 32);
        // This Y keeps the arrow 3 px above the box's bottom edge as the box grows.
        RenderServices.DrawSprite(render.GameUiBatch, skin.InteractionArrow.Guid, top.X, basePosition.Y - 3 - (box.Y * (0.5f - 0.5f * alpha)), new DrawInfo(0.6f)
        { Color = Color.White * alpha, Shadow = Palette.Colors[1] * alpha });
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        switch (message)
        {
            case OnCollisionMessage collision:
                // Only the player's collisions count. If there is no player entity, any collision
                // passes.
                Entity? player = World.TryGetUniqueEntityPlayer();
                if (player is not null && collision.EntityId != player.EntityId)
                    return;
                if (collision.Movement == CollisionDirection.Enter)
                {
                    _exit = false;
                    _inRangeStart = Game.NowUnscaled;
                    // Restarts Show even if it is already running, so re-entering replays the
                    // pop-in.
                    SwitchState(Show);
                }
                else
                {
                    _exit = true;
                    _inRangeEnd = Game.NowUnscaled;
                }
                break;
        }
    }

    private void InitializedOpenedTimesToday()
    {
        var openTimes = Entity.GetNpcDoorOpenTimes();
        _openedTimesToday = MapServices.FetchOpenedTimesToday(openTimes);
        // ForceClose takes priority. Without it and without a status component, _status keeps its
        // previous value.
        if (openTimes.ForceClose)
            _status = BuildingStatus.ForceClosed;
        else if (Entity.TryGetBuildingStatus() is BuildingStatusComponent component)
            _status = component.Status;
    }
}
