using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Core.Physics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Messages;
using System;
using System.Collections.Generic;

namespace Road.StateMachines
{
    /// <summary>
    /// The door's message events are named "open" and "closed".
    /// </summary>
    [EventMessages("open", "closed")]
    public class NpcDoorStateMachine : StateMachine
    {
        /// <summary>
        /// When set, this sort offset replaces the sprite's y-sort while the door is open, and the
        /// closed value is stored so it can be put back.
        /// </summary>
        [SerializeAttribute] private readonly int? _ySortCompensationWhenOpen;

        [SerializeAttribute]
        [Murder.Attributes.Tooltip("Whether this door will be set to the floor batch when opened")]
        private readonly bool _setToFloorWhenOpened = true;

        [SerializeAttribute]
        [Murder.Attributes.Tooltip("Whether this door will add a passage once it's opened")]
        private readonly bool _addPassageWhenOpened;

        /// <summary>
        /// This holds the y-sort from before the open compensation. Close restores it, and it stays
        /// null until a compensated open has happened.
        /// </summary>
        [SerializeAttribute]
        [HideInEditor]
        private int? _previousYSortWhenClosed;

        /// <summary>
        /// These flags let an open or close request sent mid-transition be kept. OnMessage sets
        /// them and the waiting state clears them, so a request that arrives during an animation is
        /// not lost.
        /// </summary>
        [SerializeAttribute]
        [HideInEditor]
        private bool _openPending;

        [SerializeAttribute]
        [HideInEditor]
        private bool _closePending;

        public NpcDoorStateMachine()
        {
            State(Start);
        }

        public IEnumerator<Wait> Start()
        {
            yield return GoTo(Closed);
        }

        public IEnumerator<Wait> Closed()
        {
            {
                RemovePassageWhenClosed();
                Entity.PlaySpriteAnimation("closed");

                // A bit of a hack, but the idea is to have signs hovering in front of villagers.
                Entity.TryFetchChild("Sign")?.Activate();

                // Doors are no longer under construction (in case they were)
                Entity.RemoveBuildingStatus();

                // If an open was requested while closing, go straight on without waiting.
                // Otherwise a message that came early would be missed.
                if (!_openPending)
                {
                    yield return Wait.ForMessage<OpenMessage>();
                }
                _openPending = false;

                yield return GoTo(Open);
            }
        }

        public IEnumerator<Wait> Open()
        {
            {
                // Off-screen doors skip the animation and open at once, since nobody can see it.
                if (Entity.IsInCamera(World))
                {
                    Entity.PlaySpriteAnimation("open", "opened");
                    // Waiting one frame keeps the completion of an earlier animation from ending
                    // this wait. The 30 passed in keeps a missing completion from stalling the
                    // door.
                    yield return Wait.NextFrame;
                    yield return Wait.ForMessage<AnimationCompleteMessage>(30); // Wait for a while...
                }
                yield return GoTo(Opened);
            }
        }

        /// <summary>
        /// Closes the door in case it was not open
        /// </summary>
        public IEnumerator<Wait> Close()
        {
            {
                // The collider turns solid before the animation starts, so the player can't slip
                // through a door that is closing.
                if (Entity.TryGetCollider() is { } coll)
                {
                    Entity.SetCollider(coll.SetLayer(CollisionLayersBase.SOLID));
                }


                // Restore the y-sort the door had while closed
                var sprite = Entity.TryGetSprite();
                if (sprite is { } currentSprite)
                {
                    // The sort is only restored if an open compensated it. A door with no
                    // compensation keeps its current sort.
                    if (_previousYSortWhenClosed is { } prevZIndex)
                    {
                        sprite = currentSprite.WithSort(prevZIndex);
                        Entity.SetSprite(sprite.Value);
                    }
                }

                // Only play the animation if the entity is in camera
                if (Entity.IsInCamera(World))
                {
                    sprite = Entity.PlaySpriteAnimation("close", "closed");

                    // The door stays on the floor batch while the close plays, if it was put there
                    // on open. It returns to batch 0 once the close has finished.
                    if (_setToFloorWhenOpened)
                    {
                        sprite = sprite?.SetBatch(1);

                        if (sprite is { } s1)
                        {
                            Entity.SetSprite(s1);
                        }
                    }

                    yield return Wait.NextFrame;
                    yield return Wait.ForMessage<AnimationCompleteMessage>(30); // Wait for a while...

                    if (Entity.TryGetSprite() is { } closedSprite)
                    {
                        Entity.SetSprite(closedSprite.SetBatch(0));
                    }
                }
                else
                {
                    var newSprite = sprite?.SetBatch(0);
                    if (newSprite is { } s2)
                    {
                        Entity.SetSprite(s2);
                    }
                }

                yield return GoTo(Closed);
            }
        }

        /// <summary>
        /// Opened runs passage setup again even if an "open_passage" animation event already ran
        /// it. Calling it twice changes nothing and still covers doors opened off-screen, where no
        /// animation ran.
        /// </summary>
        public IEnumerator<Wait> Opened()
        {
            // This code needs to always run
            AddPassageWhenOpened();

            // Rendering mode & floor render mode
            var sprite = Entity.PlaySpriteAnimation("opened");
            if (_setToFloorWhenOpened)
            {
                sprite = sprite?.SetBatch(1);
            }

            if (sprite is { } s)
            {
                Entity.SetSprite(s);
            }

            // A close requested while opening is taken at once instead of waiting for a new
            // message.
            if (!_closePending)
            {
                yield return Wait.ForMessage<CloseMessage>();
            }

            _closePending = false;
            yield return GoTo(Close);
        }

        /// <summary>
        /// Converts the door into a path, useful to run after the opening animation has finished.
        /// </summary>
        private void AddPassageWhenOpened()
        {
            // Disable Solid and Interactable
            if (Entity.TryGetCollider() is { } coll)
            {
                Entity.SetCollider(coll.SetLayer(CollisionLayersBase.NONE));
            }

            Entity.TryFetchChild("Sign")?.Deactivate();
            Entity.TryFetchChild("Block")?.Deactivate();

            if (_addPassageWhenOpened)
            {
                Entity.SetCarve(CarveComponent.CarveClearPath);
            }

            // Override rendering
            if (_ySortCompensationWhenOpen is { } newZIndex)
            {
                // The closed sort is only recorded when the current value is neither the stored
                // one nor the open one. This keeps a second call from overwriting the stored value
                // with the compensated sort.
                var sprite = Entity.GetSprite();
                
                // Compensate for the difference in the rendering height to keep the objects in a more simulated 3d
                if (sprite.YSortOffset != _previousYSortWhenClosed && 
                    sprite.YSortOffset != _ySortCompensationWhenOpen)
                {
                    _previousYSortWhenClosed = sprite.YSortOffset;
                }

                // Using a value already unwrapped as newZIndex; the same non-null value.
                Entity.SetSprite(sprite.WithSort(_ySortCompensationWhenOpen.Value));
            }
        }

        /// <summary>
        /// Converts the door back into a solid block, useful to run when the door closes.
        /// </summary>
        private void RemovePassageWhenClosed()
        {
            // Enable Solid and Interactable
            if (Entity.TryGetCollider() is { } coll)
            {
                Entity.SetCollider(coll.SetLayer(CollisionLayersBase.SOLID));
            }

            Entity.TryFetchChild("Block")?.Activate();
        }
        // State Machines are also handy to handle messages differently based on the state we are in.
        protected override void OnMessage(IMessage message)
        {
            // OpenedMessage forces the open state with no animation and drops any pending
            // requests.
            if (message is OpenedMessage)
            {
                _openPending = false;
                _closePending = false;

                SwitchState(Opened);
            }
            else if (message is OpenMessage)
            {
                _openPending = true;
                _closePending = false;
            }
            else if (message is CloseMessage)
            {
                _openPending = false;
                _closePending = true;
            }
            else if (message is AnimationEventMessage animationEvent)
            {
                // Animation events let the collision change partway through the animation instead
                // of at its end. The match ignores case.
                if (string.Equals(animationEvent.Event, "open_passage",
                    StringComparison.InvariantCultureIgnoreCase))
                {
                    AddPassageWhenOpened();
                }
                if (string.Equals(animationEvent.Event, "close_passage",
                    StringComparison.InvariantCultureIgnoreCase))
                {
                    RemovePassageWhenClosed();
                }
            }
        }
    }
}
