/*
 * Gives NPCs free movement when they have not moved far enough over a two-second window. Each NPC
 * keeps a sampled position and time that is refreshed whenever the window is checked.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core.Dialogs;
using Murder.Diagnostics;
using Murder.Services;
using System.Collections.Immutable;
using System.Numerics;
using Road.Components;
using Road.Components.Util;

namespace Road.Systems.Npcs;

[Filter(ContextAccessorFilter.AllOf,
    typeof(NpcIdComponent),
    typeof(VelocityComponent),
    typeof(PositionComponent)
)]
public class NpcUnstuckSystem : IFixedUpdateSystem
{
    public void FixedUpdate(Context context)
    {
        const float MaximumWaitTimeSeconds = 2.0f;
        const float MinimumExpectedDistance = 2f;

        foreach (Entity e in context.Entities)
        {
            // NPCs without a valid position are skipped. The first valid position only records a
            // sample.
            if (e.GetGlobalPositionIfValid() is Vector2 position 
                && e.TryGetPreviousNpcPosition() is PreviousNpcPositionComponent previousPos)
            {
                // Unstuck if the other is blocking them
                if (Game.Now - previousPos.When > MaximumWaitTimeSeconds) // Check if the NPCs are stuck for X seconds
                {
                    // For example, a sample at (0,0) at time 5 checked at 7.1 at (1,1) has moved
                    // about 1.41 units, which is not over 2. FreeMovement is set and the sample
                    // resets. A later check that finds a 5-unit move removes it.
                    if ((position - previousPos.Position).Length() > MinimumExpectedDistance)
                    {
                        // Update the new position.
                        e.SetPreviousNpcPosition(position, Game.Now);

                        // Remove blocker
                        if (e.TryGetFreeMovement() is FreeMovementComponent free
                            && !free.Flags.HasFlag(FreeMovementFlags.Player))
                        {
                            // FreeMovement carrying the Player flag is left in place.
                            e.RemoveFreeMovement();
                        }
                    }
                    else
                    {
                        e.SetFreeMovement();
                        e.SetPreviousNpcPosition(position, Game.Now);
                    }
                }
            }
            else if (e.GetGlobalPositionIfValid() is Vector2 currentPosition)
            {
                e.SetPreviousNpcPosition(currentPosition, Game.Now);
            }
        }
    }
}
