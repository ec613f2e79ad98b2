/*
 * Lets the player or the NPC Aurora ride inside a mine cart and climb out again. The machine idles
 * in Waiting, and OnMessage switches to Fiona on an interact message or to Aurora on the "aurora"
 * story tag. Both ride states run the same steps in order. They hide the rider with zero alpha,
 * mark the cart busy, play the cart's ridden animation with an "enter" event and set a save flag.
 * After their loop ends they clear the flag, drop the rider beside the cart, play "idle_n" with an
 * "exit" event and go back to Waiting. _forceQuit is set by ExitMessage, cleared in Waiting and
 * read by both loops.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Messages;
using Road.Messages.Puzzle;
using Road.Services;
using System.Numerics;
using Road.Core.Input;

namespace Road.StateMachines.Objects
{
    [EventMessages(EventMessageAttributeFlags.AnimationEvent, "enter", "exit", "moving")]
    public class EnterMineCartStateMachine : StateMachine
    {
        /// <summary>
        /// An ExitMessage sets this so the current ride ends on its next frame. Waiting clears it,
        /// so a leftover request cannot cut the next ride short.
        /// </summary>
        private bool _forceQuit;

        /// <summary>
        /// Offset from the cart's global position where the rider lands. For the player it is
        /// multiplied by the chosen direction, which is 1, -1 or -2.
        /// </summary>
        [Serialize, ShowInEditor]
        private Vector2 _dropOffset = Vector2.Zero;

        public EnterMineCartStateMachine()
        {
            State(Waiting);
        }

        IEnumerator<Wait> Waiting()
        {
            _forceQuit = false;
            // Releases the busy mark that the ride states set on the cart.
            Entity.RemoveBusy();
            while (true)
            {
                yield return Wait.NextFrame;
            }
        }

        protected override void OnMessage(IMessage message)
        {
            switch (message)
            {
                case InteractMessage:
                    Transition(Fiona);
                    break;
                
                case StoryTagMessage tag when tag.Tag == "aurora":
                    Transition(Aurora);
                    break;

                case ExitMessage:
                    _forceQuit = true;
                    break;
            }
        }

        IEnumerator<Wait> Aurora()
        {
            // Aurora is hidden, stopped and moved onto the cart so she seems to sit inside it
            // until the drop.
            var aurora = NpcServices.FindEntityWithNpcId(World, Road.Core.NpcId.Aurora);
            aurora.SetAlpha(0);
            aurora.StopMoving();
            aurora.SetPosition(Entity.GetPosition());

            Entity.SetBusy();

            EntityServices.PlaySpriteAnimation(Entity, "aurora_idle_n");
            Entity.SendAnimationEventMessage("enter");

            SaveServices.SetGameplayValue("AuroraInsideCart", true);

            // Only an ExitMessage, through _forceQuit, ends Aurora's ride.
            while(true)
            {
                if (_forceQuit)
                    break;

                yield return Wait.NextFrame;
            }

            SaveServices.SetGameplayValue("AuroraInsideCart", false);

            // jump logic.
            aurora.SetGlobalPosition((Entity.GetGlobalPositionIfValid() ?? aurora.GetPosition().ToVector2()) + _dropOffset);
            // Aurora was just placed at the cart's global position plus _dropOffset. When the cart
            // has no valid global position, her own position plus the offset is used instead.
            aurora.SetAlpha(1);
            aurora.SetSquish(Murder.Utilities.EaseKind.SineOut, Game.Now, 0.15f, 0.15f);
            aurora.SetFacing(Murder.Helpers.Direction.Right);

            EntityServices.PlaySpriteAnimation(Entity, "idle_n");
            Entity.SendAnimationEventMessage("exit");

            yield return GoTo(Waiting);
        }

        IEnumerator<Wait> Fiona()
        {
            // The StopPlayer freeze lasts through the whole ride. It is released when this
            // enumerator ends or is disposed.
            using var f = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
            {
                var player = World.GetUniqueEntityPlayer();
                player.SetAlpha(0);

                Entity.SetBusy();

                EntityServices.PlaySpriteAnimation(Entity, "fiona_idle_n");
                Entity.SendAnimationEventMessage("enter");

                SaveServices.SetGameplayValue("FionaInsideCart", true);

                // timerEnableLeaving holds the Game.Now at which a nonzero movement hold began,
                // with 0 meaning no hold. direction scales _dropOffset at the drop.
                float timerEnableLeaving = 0;
                int direction = 1;
                // Input polling starts on the following frame.
                yield return Wait.NextFrame;
                while (true)
                {
                    // While the player blocks interaction on button press, input is ignored and
                    // the ride goes on.
                    if (!player.HasBlockAllInteractOnButtonPress())
                    {
                        // Any press, a force quit or a missing axis value breaks out at once with
                        // direction 1, which drops the player at +_dropOffset.
                        if (!RoadInputServices.PressedAnything() && !_forceQuit && Game.Input.GetAxis(InputAxis.Movement).Value is { } axis)
                        {
                            if (axis == Vector2.Zero)
                            {
                                timerEnableLeaving = 0;
                            }
                            else if (timerEnableLeaving == 0)
                            {
                                timerEnableLeaving = Game.Now;
                            }

                            // Leaving by movement needs the axis held nonzero for more than 0.25
                            // seconds. Letting go resets the timer.
                            if (timerEnableLeaving != 0 && Game.Now - timerEnableLeaving > 0.25f)
                            {
                                // For example, _dropOffset (16, 0) with the stick pushed left
                                // gives direction -1, so the player lands at (-16, 0) from the
                                // cart.
                                if (_dropOffset.Y == 0 && axis.X < 0)
                                {
                                    direction = -1;
                                }

                                // For example, _dropOffset (0, 8) with negative Y input gives -2,
                                // so the player lands at (0, -16). This check runs last, so it
                                // wins when both checks apply.
                                if (_dropOffset.X == 0 && axis.Y < 0)
                                {
                                    direction = -2;
                                }

                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    yield return Wait.NextFrame;
                }

                SaveServices.SetGameplayValue("FionaInsideCart", false);

                // jump logic.
                player.SetGlobalPosition((Entity.GetGlobalPositionIfValid() ?? player.GetPosition().ToVector2()) + _dropOffset * direction);
                player.SetAlpha(1);
                player.SetSquish(Murder.Utilities.EaseKind.SineOut, Game.Now, 0.15f, 0.15f);
                player.SetFacing(Murder.Helpers.Direction.Right);

                EntityServices.PlaySpriteAnimation(Entity, "idle_n");
                Entity.SendAnimationEventMessage("exit");

                yield return GoTo(Waiting);
            }
        }
    }
}
