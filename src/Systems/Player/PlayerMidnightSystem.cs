using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.StateMachines;

namespace Road.Systems.Player;

/// <summary>
/// Ends the day when midnight reaches a player who is still up: by Fiona's bed where there is one,
/// else where the player stands. A world in a cutscene (frozen) ends its own day.
/// </summary>
[Messager(typeof(IsMidnightMessage))]
[Filter(typeof(PlayerComponent))]
public class PlayerMidnightSystem : IMessagerSystem
{
    public void OnMessage(World world, Entity entity, IMessage message)
    {
        if (world.TryGetUniqueEntityFreezeWorld() is not null)
        {
            return;
        }

        if (world.TryGetUniqueEntityFionaBed() is not null)
        {
            world.AddEntity(new StateMachineComponent<AdvanceEndOfDayWithFadeOutStateMachine>(
                new AdvanceEndOfDayWithFadeOutStateMachine(AdvanceTimeFlags.SkipWakeUpFlags)));
        }
        else
        {
            world.AddEntity(new StateMachineComponent<ShowEndOfDay>(new ShowEndOfDay(AdvanceTimeFlags.SkipWakeUpFlags)));
        }
    }
}
