/*
 * Once an interaction message arrives, the entity targeted as "enemy" plays its "appear" animation
 * with its agent paused and its alpha removed, and its agent resumes after the animation
 * completes. The "door" target is opened only once that enemy is no longer active.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Messages;
using Murder.Services;

namespace Road.StateMachines;

public class AppearEnemyWhenNearby : CutsceneStateMachine
{
    public AppearEnemyWhenNearby()
    {
        State(WaitUntilGo);
    }

    private IEnumerator<Wait> WaitUntilGo()
    {
        yield return Wait.ForMessage<InteractMessage>();
        Entity enemy = EntityServices.FetchTarget(Entity, World, "enemy");

        if (enemy is not null)
        {
            enemy.PlayAnimationOverload("appear", AnimationOverloadProperties.Destroy);
            enemy.SetAgentPause();
            enemy.RemoveAlpha();

            yield return Wait.ForMessage<AnimationCompleteMessage>(enemy, 2f);

            enemy.RemoveAgentPause();
        }

        // A null enemy skips both blocks, so the door opens right after the interaction.
        while (enemy is not null && enemy.IsActive)
        {
            yield return Wait.NextFrame;
        }

        // Remove the blocker.
        var door = EntityServices.FetchTarget(Entity, World, "door");
        if (door is not null)
        {
            door.SendOpenMessage();
        }
    }
}
