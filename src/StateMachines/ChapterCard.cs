/*
 * Draws a "Chapter 1" caption at the left, halfway down the UI, for two seconds, then destroys its
 * own entity.
 */
using Bang.StateMachines;
using Murder;
using Murder.Services;
using System.Collections.Generic;
using Bang.Entities;

namespace Road.StateMachines;

public class ChapterCard : StateMachine
{
    public ChapterCard()
    {
        State(Reveal);
    }

    private IEnumerator<Wait> Reveal()
    {
        Entity.SetCustomDraw(render =>
        {
            RenderServices.DrawText(render.UiBatch, 0, "Chapter 1", new(20, render.Camera.Height / 2f));
        });
        yield return Wait.ForSeconds(2);
        Entity.Destroy();
    }
}
