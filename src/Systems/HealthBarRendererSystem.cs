/*
 * Draws a small health bar above each entity of the player faction that has a health and a
 * position component. The bar has a 12 by 3 px black frame with an inner fill that scales with the
 * health ratio.
 */
using System.Numerics;
using Bang;
using Bang.Systems;
using Bang.Contexts;
using Murder;
using Microsoft.Xna.Framework.Input;
using Murder.Utilities;
using Road.Components;
using Road.Core;
using Murder.Core.Graphics;
using Murder.Core.Geometry;
using Murder.Services;
using Murder.Utilities.Attributes;
using Road.Components.Harvest;
using Bang.Entities;
using Bang.Components;

namespace Road.Systems;

[Filter(typeof(HealthComponent), typeof(PositionComponent))]
public class HealthBarRendererSystem : IMurderRenderSystem
{
    public void Draw(RenderContext render, Context context)
    {
        Point size = new(12, 3);

        foreach (var e in context.Entities)
        {
            var health = e.GetHealth();

            bool isPlayers = e.TryGetFaction()?.Faction == Factions.Player;
            bool isInteracting = e.HasPlayer();

            // Together with the next check, only player-faction entities get past this point.
            if (!isPlayers && health.Ratio >= 1f)
                continue;
            
            if (!isPlayers)
                continue;

            // An entity at zero health gets no bar.
            if (health.Health == 0)
                continue;

            Vector2 downOffset = e.GetGlobalPosition() + new Vector2(0, -4);

            // The fill is at most 10 by 1 px inside the frame; at a ratio of 0.5 it is 5 px wide.
            Point barSize = new Vector2((size.X - 2) * health.Ratio, size.Y - 2).Point();

            // The frame is centred horizontally on the entity and starts 28 px above its position
            // (4 + 24).
            RenderServices.DrawRectangle(render.GameUiBatch, new Rectangle(downOffset - new Point(Calculator.RoundToInt(size.X / 2f), 24), size),
                Murder.Core.Graphics.Color.Black);
            // Every entity that reaches this line is of the player faction, so the fill is drawn
            // in the green.
            RenderServices.DrawRectangle(render.GameUiBatch, new Rectangle(downOffset - new Point(Calculator.RoundToInt(size.X / 2f), 24) + new Point(1, 1), barSize),
                isPlayers || isInteracting ?
                new Murder.Core.Graphics.Color(0.42f, 0.75f, 0.19f, 1f) :
                Murder.Core.Graphics.Color.Red);
        }
    }
}
