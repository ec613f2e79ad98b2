/*
 * Makes an NPC stop impatiently while the player is inside its interaction target and visible
 * ahead of it, and interrupts that stop otherwise. Each NPC keeps a child entity, named by
 * StopMovingStateMachineName, that carries a StopMovingImpatientlyStateMachine. UpdateImpl adds
 * the state machine when the condition first holds and sends an interrupt each frame it fails. The
 * static UpdateImpl is also what GenericNpcMoverSystem runs, so both entity filters share this
 * behavior.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder.Components;
using Murder.Core;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.StateMachines;
using System.Numerics;

namespace Road.Systems.Npcs;

/// <summary>
/// Move the NPC's around
/// </summary>
[Filter(typeof(PathfindComponent), typeof(RouteComponent), typeof(NpcIdComponent))]
[Filter(ContextAccessorFilter.NoneOf, typeof(NpcUnstoppableComponent))]
public class NpcMoverSystem : IUpdateSystem
{
    /// <summary>
    /// Child name used both to look up and to attach the stop-moving entity, so the lookup and
    /// AddChild must use the same value.
    /// </summary>
    public const string StopMovingStateMachineName = "Impatient";

    public void Update(Context context)
    {
        UpdateImpl(context);
    }

    public static void UpdateImpl(Context context)
    {
        // While a freeze-world entity exists, no state machine is added or interrupted for any
        // NPC.
        if (context.World.TryGetUniqueFreezeWorld() is not null)
        {
            return;
        }

        foreach (var e in context.Entities)
        {
            var stopMoving = e.TryFetchChild(StopMovingStateMachineName);
            // A child without a state machine counts as absent, and it is reused later instead of
            // a second child being created.
            bool isStopMovingPresent = stopMoving is not null && stopMoving.HasStateMachine();

            var interactionTarget = Services.NpcServices.InteractionTarget(e);
            // if the player is inside receiving movement (right now).
            bool playerIsInside = interactionTarget.HasPlayerInside();
            if (!playerIsInside)
            {
                if (isStopMovingPresent)
                {
                    StopWaitingForPlayer(stopMoving);
                }
                continue;
            }

            if (!IsPlayerInFront(context.World, e))
            {
                if (isStopMovingPresent)
                {
                    StopWaitingForPlayer(stopMoving);
                }
                continue;

            }
            // The state machine is set only when missing, so one that is already running is not
            // restarted every frame.
            if (!isStopMovingPresent)
            {
                if (stopMoving is null)
                {
                    stopMoving = context.World.AddEntity();
                    e.AddChild(stopMoving.EntityId, StopMovingStateMachineName);
                }
                stopMoving.SetStateMachine(new StateMachineComponent<StopMovingImpatientlyStateMachine>());
            }
        }
    }

    public static bool IsPlayerInFront(World world, Entity e)
    {
        Entity? player = world.TryGetUniqueEntityPlayer();
        Vector2 pos = e.GetGlobalPosition();
        // Without a facing component there is no direction, which makes the whole check false.
        Vector2? dir = e.TryGetFacing() is FacingComponent facingComponent ? DirectionHelper.ToVector(facingComponent.Direction) : null;
        // Needs both a player and a facing; the sight test then runs between two points ahead of
        // the NPC, half a cell and one full cell along its facing, passing the NPC's and the
        // player's ids.
        if (player is null || dir is null)
        {
            return false;
        }
        // Has a clear line of sight.
        if (!PhysicsServices.CanSeeEntity(world, pos + dir.Value * Grid.HalfCellSize, pos + dir.Value * Grid.CellSize, e.EntityId, player.EntityId))
        {
            return false;
        }
        return true;

    }

    /// <summary>
    /// Tolerates null, because callers pass the child even when only a bare child without a state
    /// machine was found.
    /// </summary>
    private static void StopWaitingForPlayer(Entity? stopMovingEntity)
    {
        if (stopMovingEntity is { })
        {
            stopMovingEntity.SendInterruptMessage();
        }
    }
}
