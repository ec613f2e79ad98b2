/*
 * Draws a progress bar on a sign and then plays its arrival. After a StartMessage, it waits 6 s
 * and then draws a bar that fills over TimeUntilArrive seconds. It then plays "arrive" for 2 s,
 * switches to "off" and returns to waiting for the next StartMessage. A SkipMessage jumps straight
 * to the arrival from any state.
 */
using Bang.Components;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Messages;
using Murder.Services;
using Road.Core;
using System.Collections.Generic;
using Murder.Utilities;
using Road.Messages;
using Murder.Core.Geometry;
using Bang;
using Murder.Systems;
using Bang.Entities;
using Bang.Contexts;
using Murder.Diagnostics;
using Murder.Utilities.Attributes;
using Murder.Attributes;
using Murder.Assets;
using Road.Services;

namespace Road.StateMachines;

public class TrainSign : StateMachine
{
    public readonly float TimeUntilArrive;

    /// <summary>
    /// Written each frame by Arriving and read by Draw; it runs from 0 to 1.
    /// </summary>
    private float _progress = 0;

    public TrainSign()
    {
        State(WaitToArrive);
    }

    public IEnumerator<Wait> WaitToArrive()
    {
        yield return Wait.ForMessage<StartMessage>();
        yield return GoTo(Arriving);
    }

    public IEnumerator<Wait> Arriving()
    {
        Entity.SetCustomDraw(Draw);
        yield return Wait.ForSeconds(6.0f);

        // For example, with TimeUntilArrive at 10 and 4 s left, the progress is 1 - 0.4 = 0.6.
        float target = TimeUntilArrive + Game.Now;
        while (Game.Now < target)
        {
            float timeLeft = target - Game.Now;
            float progress = 1 - Calculator.Clamp01(timeLeft / TimeUntilArrive);

            _progress = progress;
            yield return Wait.NextFrame;
        }

        // Removing the custom draw stops the bar from showing during the arrival animation.
        Entity.RemoveCustomDraw();
        yield return GoTo(Arrive);
    }
    public IEnumerator<Wait> Arrive()
    {
        EntityServices.PlaySpriteAnimation(Entity, "arrive");
        yield return Wait.ForSeconds(2f);
        EntityServices.PlaySpriteAnimation(Entity, "off");
        yield return Wait.NextFrame;
        yield return GoTo(WaitToArrive);
    }

    void Draw(RenderContext render)
    {
        Point position = Entity.GetGlobalPosition().ToPoint() + new Point(2, 17);

        // The bar grows from 0 to 31 px wide and is 3 px tall, drawn at (2,17) from the entity's
        // global position in palette colour 8.
        int size = Calculator.RoundToInt(_progress * 31);
        RenderServices.DrawRectangle(render.GameplayBatch, new(position, new(size, 3)), Palette.Colors[8], 0);
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        if (message is SkipMessage)
        {
            // Switches straight to Arrive, whatever state the machine is in.
            SwitchState(Arrive);
        }
    }
}
