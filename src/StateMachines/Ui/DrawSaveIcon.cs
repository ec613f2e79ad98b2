/*
 * Draws a save icon near the bottom-right corner. The icon fades in over half a second, stays
 * until an InteractMessage arrives, then fades out over half a second before the entity is
 * destroyed. The draw lambda and the routine share _startedAt and _fadeIn, and the routine resets
 * both on the interact so the same lambda runs the fade in reverse.
 */
using System.Collections.Generic;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Services;

using static Murder.Services.EntityServices;

namespace Road.StateMachines.Ui;

public class DrawSaveIcon : StateMachine
{
    private float _startedAt = 0f;
    private bool _fadeIn = true;

    public DrawSaveIcon() : base()
    {
        State(Start);
    }

    private IEnumerator<Wait> Start()
    {
        _startedAt = Game.NowUnscaled;
        var skin = LibraryServices.GetUiSkin();

        Entity.SetCustomDraw(render =>
        {
            // Fade progress over 0.5 seconds from _startedAt. During fade-out it is inverted, so
            // 0.25 seconds after the interact a is 0.5.
            float a = Calculator.ClampTime(_startedAt, Game.NowUnscaled, 0.5f);
            if (!_fadeIn) {
                a = 1f - a;
            }

            var alpha = Ease.CubeIn(a);

            // The icon sits 55 units in from the bottom-right of the viewport, and that offset is
            // multiplied by the viewport scale.
            var pos = render.Viewport.Size - new System.Numerics.Vector2(55f, 55f) * render.Viewport.Scale;
            render.GetBatch(10).DrawPortrait(
                skin.Icons.SaveIcon, pos,
                new DrawInfo(0f)
                {
                    Color = Color.White * alpha,
                    Scale = render.Viewport.Scale
                }
            );
        });

        yield return Wait.ForMessage<InteractMessage>();

        _fadeIn = false;
        // Restarting the clock here makes the inverted fade begin at full opacity. It finishes as
        // the half-second wait ends.
        _startedAt = Game.NowUnscaled;
        yield return Wait.ForSeconds(0.5f);

        Entity.Destroy();
        yield break;
    }
}
