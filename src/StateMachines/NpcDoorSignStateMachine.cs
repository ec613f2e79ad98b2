/*
 * Shows a floating label and lock icon over a locked door while the player is in range, and
 * unlocks the door once the save has unlocked any of the listed NPC names. Player collisions drive
 * it. Entering stamps a start time and switches to Show. Leaving sets _exit and stamps an end
 * time, which ends Show's loop and returns the machine to WaitToShow. Draw turns the two
 * timestamps into fade and slide amounts. An OpenMessage or an unlocked name runs Unlock, which
 * rewires the parent's children and destroys this entity.
 */
using Bang;
using Bang.StateMachines;
using Murder.Messages;
using Murder;
using Murder.Utilities;
using Road.Services;
using Murder.Diagnostics;
using Murder.Assets;
using Road.Assets;
using Road.Core;
using Murder.Components;
using Bang.Components;
using Murder.Core.Graphics;
using Bang.Entities;
using Murder.Messages.Physics;
using System.Collections.Immutable;
using System.Collections.Generic;
using System;
using System.Numerics;
using Murder.Services;
using Road.Messages;
using Murder.Core.Geometry;

namespace Road.StateMachines;

public class NpcDoorSignStateMachine : StateMachine
{
    /// <summary>
    /// Unscaled timestamps of the last enter and exit collision; Draw measures all animation
    /// progress from these rather than from frame counts.
    /// </summary>
    private float _inRangeStart;
    private float _inRangeEnd;
    /// <summary>
    /// Set on exit. It ends Show's loop and makes Draw fade out instead of in. Enter and WaitToShow
    /// clear it.
    /// </summary>
    private bool _exit;

    /// <summary>
    /// With an empty array no collision can unlock the door; only an OpenMessage can.
    /// </summary>
    public readonly ImmutableArray<NpcId> Ids = ImmutableArray<NpcId>.Empty;
    public readonly LocalizedString? Label;

    protected override bool PersistStateOnSave => false;

    public NpcDoorSignStateMachine() : base()
    {
        State(WaitToShow);
    }

    public IEnumerator<Wait> WaitToShow()
    {
        _exit = false;
        yield return Wait.ForMessage<InteractMessage>();
        yield return GoTo(Show);
    }

    public IEnumerator<Wait> Show()
    {
        Entity.SetCustomDraw(Draw);

        while (!_exit)
        {
            yield return Wait.NextFrame;
        }

        // Keeps the custom draw a moment after exit, so the fade-out has begun before the callback
        // is removed.
        yield return Wait.ForSeconds(0.1f);
        Entity.RemoveCustomDraw();
        yield return GoTo(WaitToShow);
    }

    private void Draw(RenderContext render)
    {
        if (!Label.HasValue)
        {
            return;
        }

        var skin = LibraryServices.GetUiSkin();

        Entity entityToFollow = Entity.TryFetchParent() ?? Entity;
        
        Vector2 offset = new Vector2(0, 24);
        // inTime grows with time since entering, limited by ClampTime over 0.4 s. BackOut of it
        // lifts the sign by up to about 8 pixels.
        float inTime = Calculator.ClampTime(Game.NowUnscaled - _inRangeStart, 0.4f); 
        Vector2 position = entityToFollow.GetGlobalPosition() - new Vector2(0, 8 * Ease.BackOut(inTime)) - offset;

        // Animate towards 1 while inside range and back to 0 after leaving
        float alpha = _exit ?
            1-Calculator.ClampTime(Game.NowUnscaled - _inRangeEnd, 0.2f) :
            Calculator.ClampTime(Game.NowUnscaled - _inRangeStart, 0.2f);

        // This one animates a little bit after
        float subAlpha = _exit ?
            1-Calculator.ClampTime(Game.NowUnscaled - _inRangeEnd - 0.2f, 0.3f) :
            Calculator.ClampTime(Game.NowUnscaled - _inRangeStart - 0.2f, 0.3f);

        DrawSign(render, skin, position, alpha, subAlpha);
    }

    private void DrawSign(RenderContext render, UiSkinAsset skin, Vector2 position, float alpha, float a)
    {
        // Subtracting a negative offset moves the origin 4 pixels down.
        Point origin = position.ToPoint() - new Point(0, -4);

        // The text colour is scaled by alpha twice, so the text fades faster than the box. At
        // alpha 0.5 the text is at 0.25.
        var textSizing = RenderServices.DrawText(
            render.GameUiBatch,
            11,
            LocalizationServices.GetLocalizedString(Label.Value),
            origin - new Vector2(0, 6), 80,
            new DrawInfo(0.55f)
            {
                Origin = new Vector2(.5f, 1),
                Color = Palette.Colors[6] * alpha * alpha,
                Shadow = Palette.Colors[1]  * alpha * alpha
            });

        int fontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);

        // Pads the measured text by 10 horizontally and 11 vertically. Fonts taller than 8 pixels
        // get 2 less vertical padding.
        Point bounds = new Point(textSizing.X + 10, textSizing.Y + 11 + (fontHeight > 8 ? -2 : 0));
        // The box grows from half size at alpha 0 to full size at alpha 1, and x shifts to keep it
        // centred. For bounds.X = 40 at alpha 0, x moves right by 10 and the width is 20.
        var rect = new IntRectangle(origin.X - Calculator.RoundToInt(bounds.X / 2f) + bounds.X * (0.25f - 0.25f * alpha), origin.Y - bounds.Y + (fontHeight > 8 ? -1 : 0), bounds.X * (0.5f + 0.5f * alpha), bounds.Y * (0.5f + 0.5f * alpha));

        RenderServices.Draw9Slice(
            render.GameUiBatch, 
            skin.InteractionBox.Guid,
            rect, new DrawInfo(0.61f)
            {
                Color = Color.White * alpha,
                Shadow = Palette.Colors[1] * alpha 
            });

        // Places the lock 4 pixels above the box, lowered by half the box height when alpha is 0.
        RenderServices.DrawPortrait(
            render.GameUiBatch,
            skin.Icons.Lock,
            new Vector2(rect.Center.X, origin.Y - rect.Height - 4 - bounds.Y * (0.5f - 0.5f * alpha)),
            new DrawInfo(0.6f)
            {
                Color = Color.White * alpha,
                Shadow = Palette.Colors[1] * alpha 
            }
        );
    }

    private void Unlock()
    {
        Entity? entity = Entity.TryFetchParent();

        entity?.TryFetchChild("Block")?.Destroy();
        entity?.TryFetchChild("Interact indoor")?.Deactivate();

        // The parent was captured earlier, so the "Interact" child can still be looked up after
        // this entity is destroyed.
        Entity.Destroy();

        var child = entity?.TryFetchChild("Interact");

        if (child is not null && child.TryGetOnEnterOnExit() is OnEnterOnExitComponent component)
        {
            // Makes the parent's interact trigger respond to a player pressing interact.
            child.SetOnEnterOnExit(component with { Kind = 
                OnEnterOnExitKind.OnPress | 
                OnEnterOnExitKind.WhenPlayer | 
                OnEnterOnExitKind.WhenInteract});
        }
        else
            GameLogger.Warning($"Unable to enable door {Label}");
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        if (message is OpenMessage)
        {
            Unlock();
            return;
        }

        if (message is not OnCollisionMessage onCollision)
        {
            return;
        }

        Entity? player = World.TryGetUniqueEntityPlayer();
        
        // When no unique player exists, every collision is handled.
        if (player is not null && onCollision.EntityId != player.EntityId)
        {
            return;
        }

        bool anyUnlocked = false;
        
        var save = SaveServices.GetOrCreateSave();

        foreach (var id in Ids)
        {
            if (save.HasUnlockedNpcName(id))
            {
                anyUnlocked = true;
                break;
            }
        }

        if (anyUnlocked)
        {
            // The root is fetched before Unlock destroys this entity, so the open message can
            // still be sent to it.
            var parent = Entity.FindRootEntity();
            Unlock();
            parent.SendOpenMessage();
            return;
        }

        if (onCollision.Movement == CollisionDirection.Enter)
        {
            _exit = false;
            _inRangeStart = Game.NowUnscaled;
            SwitchState(Show);
        }
        else
        {
            _exit = true;
            _inRangeEnd = Game.NowUnscaled;
        }
    }
}
