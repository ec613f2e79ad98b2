using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Road.Components;

namespace Road.StateMachines;

public partial class DigitalTrainingFangReactingWhileTrainingBossCutscene
{
    /// <summary>
    /// The player died and came back: Fang reacts to the death once the player is there again,
    /// then the fight (and its timers) starts over.
    /// </summary>
    private IEnumerator<Wait> Respawn()
    {
        if (World.TryGetUniqueEntityLine() is not null)
        {
            Entity.RemoveLine();
        }

        Entity? player = World.TryGetUniqueEntityPlayer();
        while (player is null)
        {
            yield return Wait.NextFrame;
            player = World.TryGetUniqueEntityPlayer();
        }

        if (OnDeath is { } onDeath)
        {
            onDeath.Interact(World, player, Entity);
        }

        yield return Wait.ForSeconds(1);
        yield return GoTo(Fight);
    }
}
