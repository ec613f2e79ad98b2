/*
 * Scripts a train leaving a station and later returning, as a chain of coroutine states. Leave
 * sends the targeted train off toward an anchor and nudges the station sign. WaitToArrive
 * re-checks a save blackboard flag until it is set, then removes the dread buff from the player.
 * Arrive and Arriving restart the sign and move the train in from one anchor to another. Stopping
 * waits for that move to end, opens the door and deactivates the door collider. Each state
 * re-fetches the train by name and ends with a logged error if it is missing.
 */
using System.Collections.Generic;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Services;

namespace Road.StateMachines
{
    [EventMessages("Stopping", "Stop")]
    public class TrainWayBackController : StateMachine
    {
        [Target]
        public readonly string Train = string.Empty;

        [Target]
        public readonly string DoorCollider = string.Empty;

        [Anchor]
        public readonly string LeaveGoal = string.Empty;

        [Anchor]
        public readonly string ArriveStart = string.Empty;

        [Anchor]
        public readonly string ArriveGoal = string.Empty;

        [GameAssetId<BuffAsset>]
        public readonly System.Guid DreadBuff = System.Guid.Empty;
        public TrainWayBackController()
        {
            // Leave is the entry state, and each state hands control to the next through GoTo.
            State(Leave);
        }
        public IEnumerator<Wait> Leave()
        {
            Bang.Entities.Entity? train = Entity.FetchTarget(World, Train);
            if (train is null)
            {
                GameLogger.Error($"Unable to find {Train} for TrainWayBackController.");
                yield break;
            }
            // This gives a one-second pause before the start animation, then two more seconds of
            // animation before the train actually moves.
            yield return Wait.ForSeconds(1f);


            train.SendAnimationEventMessage("StartMoving");
            yield return Wait.ForSeconds(2f);
            
            // Eases toward LeaveGoal with a duration argument of 4. The state moves on without
            // waiting for this move to finish.
            train.SetMoveToPerfect(Entity.GetAnchorPosition(LeaveGoal), 4f, EaseKind.CubeInOut, MoveToPerfectSettings.Constant);

            // send a message to the staion sign to start approaching
            Bang.Entities.Entity? trainSign = Entity.FetchTarget(World, "TrainSign");
            // The sign is optional, so a missing one is skipped without logging.
            if (trainSign is not null)
                trainSign.SendSkipMessage();
            
            yield return GoTo(WaitToArrive);
        }
        
        public IEnumerator<Wait> WaitToArrive()
        {
            RoadSaveData saveData = SaveServices.GetOrCreateSave();

            // check for the message coming from Lucy's Neighbor
            if (saveData.GameplayBlackboard.TrainToGoBackToApartmentArrive)
            {
                // Remove "Dread" from Lucy
                Bang.Entities.Entity player = World.GetUniqueEntityPlayer();
                // This uses the DreadBuff id configured on this component, and once the buff is
                // removed the state jumps straight to Arrive.
                saveData.RemoveBuff(World, player, DreadBuff);
                
                yield return GoTo(Arrive);
                yield break;
            }
            
            // The state loops by re-entering itself after every interact message, so the flag is
            // only re-checked when such a message arrives, not every frame.
            yield return Wait.ForMessage<InteractMessage>();
            yield return GoTo(WaitToArrive);
        }

        public IEnumerator<Wait> Arrive()
        {
            Bang.Entities.Entity? train = Entity.FetchTarget(World, Train);

            if (train is null)
            {
                GameLogger.Error($"Unable to find {Train} or {DoorCollider} for TrainWayBackController.");
                yield break;
            }

            // Start the station sign
            Bang.Entities.Entity? trainSign = Entity.FetchTarget(World, "TrainSign");
            if (trainSign is not null)
                trainSign.SendStartMessage();

            // Plays the stopping animation for four seconds before Arriving repositions the train.
            train.SendAnimationEventMessage("Stopping");
            yield return Wait.ForSeconds(4f);
            
            yield return GoTo(Arriving);
        }

        public IEnumerator<Wait> Arriving()
        {
            Bang.Entities.Entity? train = Entity.FetchTarget(World, Train);
            if (train is null)
            {
                GameLogger.Error($"Unable to find {Train} or {DoorCollider} for TrainWayBackController.");
                yield break;
            }
            // Snaps the train to ArriveStart first, so the eased move always begins there no
            // matter where Leave left it.
            train.SetPosition(Entity.GetAnchorPosition(ArriveStart));
            train.SetMoveToPerfect(Entity.GetAnchorPosition(ArriveGoal), 4f, EaseKind.CubeOut, MoveToPerfectSettings.Constant);

            // Stopping then polls IsMoving to wait for this move to end.
            yield return GoTo(Stopping);
        }
        public IEnumerator<Wait> Stopping()
        {
            Bang.Entities.Entity? door = Entity.FetchTarget(World, DoorCollider);
            Bang.Entities.Entity? train = Entity.FetchTarget(World, Train);
            
            if (train is null || door is null)
            {
                GameLogger.Error($"Unable to find {Train} or {DoorCollider} for TrainWayBackController.");
                yield break;
            }

            // Wait until the train we just moved has arrived
            while (train.IsMoving() == true)
            {
                yield return Wait.NextFrame;
            }

            // Start the animation
            train.SendAnimationEventMessage("Stop");

            // The door child is optional, and the collider is still deactivated without it.
            Bang.Entities.Entity? trainDoor = train.TryFetchChild("Door");

            if (trainDoor != null)
            {
                trainDoor.PlaySpriteAnimation(new string[] { "open", "opened" });
            }
            
            // Take the door collider out of service so that we don't collide
            yield return Wait.ForSeconds(1f);

            // This runs only after the one-second delay, so the collider keeps blocking while the
            // door animation starts.
            door.Deactivate();

            yield return GoTo(WaitToGetInside);
        }

        public IEnumerator<Wait> WaitToGetInside()
        {
            // This is the terminal state: it ends at once and no further state follows.
            yield break;
        }

    }
}
