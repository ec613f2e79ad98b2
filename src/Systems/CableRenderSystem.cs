/*
 * Draws each entity's cables as sagging lines that sway over time. Each cable's start and end are
 * offsets from the entity's global position. The span between them is split into eight straight
 * pieces, and a sine-shaped sag pushes each piece's y downward. All pieces share one y-sort depth,
 * taken from the entity's y plus YSortOffset.
 */
using Bang.Entities;
using Bang.Contexts;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Graphics;
using System.Numerics;
using Murder.Services;
using Murder.Utilities;
using Murder.Diagnostics;
using Murder.Core.Geometry;
using Road.Components;

namespace Road.Systems;

[ShowInEditor]
[Filter(ContextAccessorFilter.AllOf, typeof(CableRendererComponent))]
class CableRenderSystem
    : Murder.Core.Graphics.IMurderRenderSystem
{
    public void Draw(RenderContext render, Bang.Contexts.Context context)
    {
        foreach (var e in context.Entities)
        {
            Point pos = e.GetGlobalPosition().ToPoint();

            var cr = e.GetCableRenderer();
            foreach (var cable in cr.Cables)
            {
                Point start = pos + cable.Start;
                Point end = pos + cable.End;
                Vector2 last = pos + cable.Start;

                const int steps = 8;

                // Steep cables are drawn slightly thicker: with start.Y 0 and end.Y 10, the
                // vertical span of 10 is over 4, so thickness is 1.26.
                float thickness = MathF.Abs(start.Y - end.Y) > 4 ? 1.26f : 1f;
                for (int i = 1; i <= steps; i++)
                {
                    float percentage = i / (float)steps;

                    Vector2 nextPos = new(
                        start.X + percentage * (end.X - start.X),
                        start.Y + (percentage) * (end.Y - start.Y));

                    float sag = i / (float)steps;
                    // sin(PI * t) is 0 at both ends and 1 at the midpoint, so the cable stays
                    // pinned at start and end and sags most at i = 4. The amplitude varies with
                    // Game.Now * 0.25, and cable.Start.Y shifts the phase so cables at different
                    // heights sway out of step.
                    float realSag = Calculator.Remap(1 + MathF.Sin(Game.Now * 0.25f + cable.Start.Y), 4, 5) * MathF.Sin(MathF.PI * sag);
                    nextPos = new(nextPos.X, nextPos.Y + realSag);

                    render.GameplayBatch.DrawLine(last, nextPos, cable.Color, thickness, RenderServices.YSort(pos.Y + cr.YSortOffset));

                    last = nextPos;
                }

            }
        }
    }
}
