/*
 * Reacts to each PostHitMessage on an entity that has a combo display receiver. It finds the
 * "effect" child of the entity's parent, or of the entity itself if it has no parent. It activates
 * that child and plays a sprite animation chosen from the hit counter, then stores the remapped
 * hit on the receiver. If the entity has no state machine, a coroutine watches the stored hit.
 * After 0.75 seconds without a change, and unless the hit reached 3, the coroutine resets the hit
 * to 0 and plays "x".
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Services;
using Road.Components;
using Road.Messages;

namespace Road.Systems;

[Filter(typeof(ComboDisplayReceiverComponent))]
[Messager(typeof(PostHitMessage))]
public class ComboDisplayerSystem : IMessagerSystem
{
    public void OnMessage(World world, Entity entity, IMessage message)
    {
        Entity? target = (entity.TryFetchParent() ?? entity).TryFetchChild("effect");
        if (target is null)
        {
            return;
        }
        
        var comboDisplay = entity.GetComboDisplayReceiver();

        target.Activate();
        target.SetDestroyOnAnimationComplete(DestroyOnAnimationCompleteFlags.ParticleSystem);

        string animation = "x";

        var args = (PostHitMessage)message;

        int currentHit = args.Counter;

        /*
         * flip-flop 1 -> 2 -> 1 -> 2...
         * flop-flop 1 -> 3 -> 1 -> 3...
         * flop-flip 1 -> 2 -> 3 -> 2 -> 3...
         * flip-flip 1 -> 2 -> 3 -> 1 -> 2...
         */
        switch (currentHit)
        {
            // A counter of 2 that does not follow a shown 1 is shown as 1. For example, LastHit 3
            // with Counter 2 displays 1.
            case 2 when comboDisplay.LastHit != 1: // flop-flop flop-flip
                currentHit = 1;
                break;
            case 3: // really weird
                // A counter of 3 restarts at 1 after a shown 3 and becomes 2 after a shown 1.
                // After a shown 2 it stays 3.
                if (comboDisplay.LastHit == 3) // flip <- flip
                {
                    currentHit = 1; // => 1
                }
                else if (comboDisplay.LastHit == 1) // flop -> 3
                {
                    currentHit = 2; // => 2
                }
                break;
        }

        // If the hit did not connect the combo, "x" plays, but the remapped hit is still stored
        // below.
        if (args.ComboConnected)
        {
            animation = currentHit switch
            {
                1 => "1",
                2 => "2",
                3 => "3",
                _ => animation
            };
        }

        entity.SetComboDisplayReceiver(currentHit);
        target.PlaySpriteAnimationOnce(animation);

        // The watcher starts only when no state machine runs on the entity, so repeated hits do
        // not start more than one watcher.
        if (!entity.HasStateMachine())
        {
            CoroutineServices.RunCoroutine(entity, WaitForNextComboOrError(entity, target));
        }
    }

    private static IEnumerator<Wait> WaitForNextComboOrError(Entity comboEntity, Entity target)
    {
        ComboDisplayReceiverComponent? hitCounter = comboEntity.TryGetComboDisplayReceiver();
        if (!hitCounter.HasValue)
        {
            yield return Wait.Stop;
            yield break;
        }

        int lastKnownHit = hitCounter.Value.LastHit;

        float startedWaitingAt = Game.Now;
        while (true)
        {
            // The 0.75 second window restarts whenever LastHit changes, so only a pause in hits
            // ends the wait.
            if (startedWaitingAt + 0.75f < Game.Now)
            {
                break;
            }

            hitCounter = comboEntity.TryGetComboDisplayReceiver();
            if (hitCounter.HasValue && hitCounter.Value.LastHit != lastKnownHit)
            {
                lastKnownHit = hitCounter.Value.LastHit;
                startedWaitingAt = Game.Now;
            }

            // Once the combo reaches 3, the watcher stops without resetting the counter or playing
            // "x".
            if (lastKnownHit == 3)
            {
                yield return Wait.Stop;
                yield break;
            }

            yield return Wait.NextFrame;
        }

        // This point is reached only after 0.75 seconds with no new hit.
        target.Activate();
        target.SetDestroyOnAnimationComplete(DestroyOnAnimationCompleteFlags.ParticleSystem);
        comboEntity.SetComboDisplayReceiver(0);
        target.PlaySpriteAnimationOnce("x");

        yield return Wait.Stop;
    }
}
