/*
 * Each frame before drawing, places every look-at-player entity at an offset from its parent that
 * points at the player, MaxDistance long. An animation event fires when an offset moves
 * noticeably, throttled by one cooldown shared across all entities.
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
using System.Numerics;
using System.Runtime.ExceptionServices;

namespace Road.Systems;

[Filter(ContextAccessorFilter.AllOf, typeof(LookAtPlayerComponent), typeof(PositionComponent))]
public class LookAtPlayerSystem : IMonoPreRenderSystem
{
    /// <summary>
    /// A single timestamp for every entity, so at most one look event fires per 0.25 seconds.
    /// </summary>
    private float _allowNextSound = 0f;
    public void BeforeDraw(Context context)
    {
        Entity? player = context.World.TryGetUniqueEntityPlayer();
        if (player is null)
        {
            return;
        }
        Vector2 playerPos = player.GetPosition().ToVector2();
        foreach (Entity entity in context.Entities)
        {
            var parent = entity.TryFetchParent();
            if (parent is null)
            {
                continue;
            }

            var c = entity.GetLookAtPlayer();
            
            var gp = parent.GetGlobalPositionIfValid();
            if (gp is null)
            {
                continue;
            }
            Vector2 position = gp.Value;

            // For a parent at (0,0), a player at (10,0) and MaxDistance 3, the offset is (3,0).
            // This offset is assigned as the entity's position.
            var dir = (playerPos - position).NormalizedWithSanity() * c.MaxDistance;

            Vector2 lookDesiredPosition = dir;
            Vector2 lookDifference = lookDesiredPosition - entity.GetPosition().ToVector2();

            // Compares the new offset with the entity's current position before overwriting it.
            // Movements of 0.05 or less stay silent.
            if (lookDifference.Length() > 0.05f && _allowNextSound < Game.Now)
            {
                entity.SendAnimationEventMessage("look_at_player");
                _allowNextSound = Game.Now + 0.25f;
            }

            // Set position
            entity.SetPosition(dir);
        }
    }
}
