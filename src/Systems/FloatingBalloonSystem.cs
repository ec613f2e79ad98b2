/*
 * Draws floating text balloons over entities. The first frame only stamps a start time. The text
 * then types in while the balloon rises and fades in, holds for a time that grows with the text
 * length, and finally shrinks and fades out before it is removed.
 */
using System.Numerics;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Components.Harvest;
using Road.Core;
using Road.Data;
using Road.Services;

namespace Road.Systems;

/// <summary>
/// Balloons reveal text letter by letter, hold for a duration based on text length, then shrink and
/// fade before the balloon is taken off its entity, or its own entity is destroyed.
/// </summary>
[Filter(typeof(FloatingBalloonComponent))]
public class FloatingBalloonSystem : IMurderRenderSystem
{
    public void Draw(RenderContext render, Context context)
    {
        var skin = LibraryServices.GetUiSkin();
        // Built once per frame from the skin and shared by every balloon.
        var ui = new CachedNineSlice(skin.FloatingBalloon);

        foreach (var e in context.Entities)
        {
            var balloonComponent = e.GetFloatingBalloon();
            // A Start of 0 marks a balloon that has never been drawn; this frame only records the
            // current time, and drawing begins on the next frame.
            if (balloonComponent.Start == 0)
            {
                e.SetFloatingBalloon(balloonComponent.Now());
                continue;
            }

            float delta = Game.Now - balloonComponent.Start;
            // A balloon with 20 characters lasts 1 + 20 * 0.1 = 3 s before it starts to shrink.
            float time = GetBalloonDuration(balloonComponent.Text.Length);
            float timeRatio;
            float timeAlphaRatio;
            if (delta < time)
            {
                // The text types in and the balloon rises over 0.4 s, while the frame fades in
                // over the first 0.1 s.
                timeRatio = Calculator.ClampTime(delta, .4f);
                timeAlphaRatio = Calculator.ClampTime(delta, .1f);
            }
            else
            {
                delta = Game.Now - (balloonComponent.Start + time);
                // After the hold, timeRatio falls from 1 to 0 over 0.3 s, which both lowers the
                // balloon and removes letters from the end.
                timeRatio = 1 - Calculator.ClampTime(delta, .3f);
                if (timeRatio <= 0)
                {
                    // A balloon on its own entity goes with it; one shown over a television or an
                    // npc that talks is only taken off it.
                    if (e.HasSprite() || e.HasAgentSprite())
                    {
                        e.RemoveFloatingBalloon();
                    }
                    else
                    {
                        e.Destroy();
                    }
                    continue;
                }
                // Alpha holds for the first 0.1 s of the shrink and then fades out over the next
                // 0.1 s.
                timeAlphaRatio = 1 - Calculator.ClampTime(delta - .1f, .1f);
                
            }

            Point size = new(8, 18);
            int balloonOffset = 25;
            // The balloon sits 25 px plus 25 * BackOut(timeRatio) above the entity, so it rises
            // from 25 to about 50 px as it opens.
            var at = e.GetGlobalPosition() + new Vector2(-20, -balloonOffset - balloonOffset * Ease.BackOut(timeRatio));

            var uiOffset = e.TryGetUiOffset()?.Position;
            if(uiOffset.HasValue)
            {
                at += uiOffset.Value;
            }

            // Below this alpha the text is skipped, and the frame keeps the default 8 by 18 size.
            if (timeAlphaRatio > 0.05f)
            {
                int smallFontOffset = RoadFontServices.GetFontHeight(RoadFonts.PixelFont) > 8 ? -1 : 0;
                // The number of visible characters is the text length scaled by timeRatio, which
                // gives the letter-by-letter reveal.
                var textSize = RenderServices.DrawText(render.GameUiBatch, 11,
                    balloonComponent.Text, at + new Vector2(5, 4 + smallFontOffset), LocalizationServices.IsTextWrapOnlyOnSpace() ? 200 : 240,
                    (int)(balloonComponent.Text.Length * timeRatio), new Murder.Core.Graphics.DrawInfo(.68f)
                    {
                        Color = Core.Palette.Colors[1],
                    });

                // The frame is sized from the measured text plus padding, so it follows the text
                // as it types in.
                size = new Point(textSize.X + 9, textSize.Y + 10 + smallFontOffset);
            }
            var rec = new Rectangle(at, size);
            ui.Draw(render.GameUiBatch, rec, new Murder.Core.Graphics.DrawInfo(.7f)
            {
                Color = Color.White*timeAlphaRatio,
            });
        }
    }

    public static float GetBalloonDuration(int length) => 1 + length * .1f;
}
