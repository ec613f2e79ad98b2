/*
 * Runs a one-shot knocking sequence. It spawns an entity carrying a door scene state machine,
 * shows the parent's "Peek" child and plays knock sounds on a temporary entity until the peek is
 * interacted with. Then it freezes the player under a cinematic border, starts the door scene and
 * advances it on any input or after seven seconds. It waits for that entity to finish, fades the
 * screen and forwards an interaction to the parent's "Interaction" child. OnDestroyed reverses the
 * peek activation and the interaction lock made at the start.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Core;
using Road.Services;
using System.Numerics;

namespace Road.StateMachines
{
    [RuntimeOnly]
    public class KnockStateMachine : StateMachine
    {

        public readonly Vector2 Position1 = Vector2.Zero;
        public readonly Vector2 Position2 = Vector2.Zero;
        /// <summary>
        /// The default constructor leaves a fresh component here. The three-argument constructor
        /// wraps the result of SerializationHelper.DeepCopy(doorScene) instead of doorScene itself.
        /// </summary>
        private readonly StateMachineComponent<MagicDoorFullStateMachine> _magicDoor = new();

        public KnockStateMachine()
        {
            State(Knock);
        }

        /// <summary>
        /// Chains to this() so the Knock state is registered before the fields are assigned.
        /// </summary>
        public KnockStateMachine(Vector2 p1, Vector2 p2, MagicDoorFullStateMachine doorScene) : this()
        {
            Position1 = p1;
            Position2 = p2;
            _magicDoor = new(SerializationHelper.DeepCopy(doorScene));
        }

        private IEnumerator<Wait> Knock()
        {
            var entity = World.AddEntity(new PositionComponent(), _magicDoor);
            var parent = Entity.TryFetchParent();
            var peek = parent?.TryFetchChild("Peek");

            // If any of the three is missing, the error is logged and the coroutine ends before
            // anything is activated.
            if (parent == null || peek == null || entity == null)
            {
                GameLogger.Error("Invalid parent for knock!");
                yield break;
            }

            var interactEntity = parent.TryFetchChild("Interaction");
            // Blocks button-press interaction while the knock runs. OnDestroyed removes this flag
            // again.
            interactEntity?.SetDisableInteractOnButtonPress();

            peek.Activate();

            // Spawn the entity for the knocking sound effects
            var soundManager = World.AddEntity();
            soundManager.RunCoroutine(RoadEffectServices.DoKnock(World, Position1, Position2));

            yield return Wait.ForMessage<InteractMessage>(peek);

            peek.Deactivate();

            // Destroying the entity also ends the DoKnock coroutine it was running.
            soundManager.Destroy();

            var player = World.TryGetUniqueEntityPlayer();
            player?.TurnFaceTowards(parent);

            // start the cutscene, unfreeze player and camera
            using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
            using var border = new CinematicBorder(World);

            // Play the peek animation
            parent.SendAnimationEventMessage("peek");
            entity.SendStartMessage();

            // Wait a few seconds before we accept input
            float timeToWait = Game.NowUnscaled;
            while (true)
            {
                if (RoadInputServices.PressedAnything())
                {
                    break;
                }

                yield return Wait.NextFrame;

                if (Game.NowUnscaled - timeToWait >= 7f)
                {
                    break;
                }
            }

            entity.SendNextMessage();

            // wait for the tutorial to be closed
            while (entity.HasStateMachine() && entity.IsActive)
                yield return Wait.NextFrame;

            Entity.SetFadeScreenWithSolidColor(3, Palette.Colors[(int)RoadColor.DarkCharcoal], FadeType.InLinear, 0.5f);

            yield return Wait.ForSeconds(0.25f);

            // Sent a quarter second into the fade, followed by another quarter-second wait.
            interactEntity?.SendInteractMessage();
            yield return Wait.ForSeconds(0.25f);
        }
        public override void OnDestroyed()
        {
            base.OnDestroyed();

            var parent = Entity.TryFetchParent();

            // Deactivate peek sprite
            parent?.TryFetchChild("Peek")?.Deactivate();

            var interactEntity = parent?.TryFetchChild("Interaction");
            interactEntity?.RemoveDisableInteractOnButtonPress();
        }
    }
}
