/*
 * Watches for F9 or button 14 on each drawn frame; holding either for three seconds queues one
 * debug report, sent at the start of the next Draw through ReportServices.SaveLogAndReport.
 * Releasing clears the press so another hold can send again, and a progress overlay is drawn while
 * the hold is under way.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Microsoft.Xna.Framework.Input;
using Murder;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Road.Core;
using Road.Services;
using System.Numerics;

[Filter(ContextAccessorFilter.None)]
public class SendFeedbackSystem : IMurderRenderSystem
{
    float _pressStart = 0;

    float _sentData = 0;
    bool _isDown = false;

    bool _sendFeedBackNextFrame = false;
    bool _dataSent = false;

    public void Draw(RenderContext render, Context context)
    {
        if (_sendFeedBackNextFrame)
        {
            _sendFeedBackNextFrame = false;
            ReportServices.SaveLogAndReport(context.World);
        }

        bool isDown = Game.Input.Down(Keys.F9) || Game.Input.GetOrCreateButton(14).Down;
        // Only the first frame of a press sets _pressStart, and later held frames keep it, so
        // elapsed time runs from the press.
        if (isDown && !_isDown)
        {
            _isDown = true;
            _pressStart = Game.NowUnscaled;
        }
        else if (!isDown)
        {
            _dataSent = false;
            _isDown = false;
            return;
        }

        // Holds down for 3 seconds then sends
        float completion = Calculator.ClampTime(Game.NowUnscaled - _pressStart, 3);
        // _dataSent stops a long hold from queuing more than one report.
        if (completion >= 1.0f && !_dataSent)
        {
            _sendFeedBackNextFrame = true;
            _dataSent = true;
            _sentData = Game.NowUnscaled;
        }
        else if (_isDown && !_dataSent && completion > 0.05f && completion < 1.0f)
        {
            // Two translucent bars grow from the top and bottom edges toward the middle; at
            // completion 0.5 each bar covers a quarter of the screen height.
            RenderServices.DrawRectangle(
                render.UiBatch, 
                new Murder.Core.Geometry.Rectangle(0, 0, render.Camera.Width, (render.Camera.Height / 2f) * completion), 
                Road.Core.Palette.Colors[1] * 0.2f,
                0.1f);

            RenderServices.DrawRectangle(
                render.UiBatch,
                new Murder.Core.Geometry.Rectangle(0, render.Camera.Height - (render.Camera.Height / 2f) * completion, render.Camera.Width, (render.Camera.Height / 2f)),
                Road.Core.Palette.Colors[1] * 0.2f,
                0.1f);

            RenderServices.DrawText(
                render.UiBatch,
                12,
                "Keep holding button to send debug data to Elvefen Inc.",
                new Vector2(render.Camera.HalfWidth, render.Camera.Height / 2f),
                new DrawInfo(depth: 0)
                {
                    Color = Road.Core.Palette.Colors[Calculator.Blink(10) ? 5 : 6],
                    Outline = Road.Core.Palette.Colors[2],
                    Shadow = Road.Core.Palette.Colors[3],
                    Origin = new Vector2(0.5f, 0.5f)
                });
        }
    }
}
