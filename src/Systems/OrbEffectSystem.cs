/*
 * Each update, moves every orbiting entity smoothly toward a slot on a circle around the player.
 * The slots are spaced evenly and rotate over time.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Steamworks;
using System;
using System.Numerics;

namespace Road.Systems;

[Filter(typeof(IsOrbingAroundComponent))]
public class OrbEffectSystem : IUpdateSystem
{
    public void Update(Context context)
    {
        // With no orbs there is no need to look up the player.
        if (!context.HasAnyEntity)
        {
            return;
        }

        Entity? player = context.World.TryGetUniqueEntityPlayer();
        if (player is null)
        {
            return;
        }

        Vector2 playerPos = player.GetGlobalPosition();
        int orbCount = context.Entities.Length;
        for (int i = 0; i < orbCount; i++)
        {
            Entity seenEntity = context.Entities[i];

            var c = seenEntity.GetIsOrbingAround();
            // Spreads the orbs evenly by index: with four orbs the offsets are 0, π/2, π and 3π/2.
            float finalSeparation = 2f * MathF.PI * i / (orbCount);

            float x = c.Radius * MathF.Cos(Game.Now * c.Speed + finalSeparation);
            float y = c.Radius * MathF.Sin(Game.Now * c.Speed + finalSeparation);



            // The target sits Radius from the player and 4 units lower on Y.
            Vector2 finalPos = playerPos + new Vector2(x, y) + new Vector2(0f, -4f);
            // Eases toward the target rather than snapping, so slots shift smoothly when the orb
            // count changes.
            Vector2 newPosition = Calculator.LerpSmooth(seenEntity.GetGlobalPosition(), finalPos, Game.DeltaTime, 0.05f);

            // Set position
            seenEntity.SetPosition(newPosition);
        }
    }
}
