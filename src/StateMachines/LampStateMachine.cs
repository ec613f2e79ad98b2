/*
 * Drives a lamp through Off, On and Disabled states. InteractMessage and ToggleLampMessage move it
 * between Off and On. Entering either state plays a sprite animation and tweens the "LightSprite"
 * child's scale; when turning off, it also tweens the "Light" child's alpha. The tween clock
 * restarts whenever _canToggleLight is set. OnMessage sets it at once, or only when the configured
 * animation event arrives. When a tween completes, OnToggled interacts with named children and the
 * SendOnToggled components. _state tracks whether the lamp is lit and, with ForceStartAlwaysOn,
 * decides the state OnStart enters.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Core.Graphics;
using Murder.Messages;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Messages;
using System.Collections.Immutable;

namespace Road.StateMachines
{
    public class LampStateMachine : StateMachine
    {
        [Serialize]
        [Tooltip("Interact with children once this is turned on")]
        public readonly ImmutableArray<string>? SendInteractionToChildrenOnTurnOn;

        [Tooltip("Trigger a custom interaction if this is turned on or off")]
        public readonly ImmutableArray<IInteractiveComponent>? SendOnToggled;

        [Serialize]
        public readonly ImmutableArray<string>? OverrideTurnOnAnimation;

        [Serialize]
        public readonly ImmutableArray<string>? OverrideTurnOffAnimation;

        [Serialize]
        public readonly LampProperties Properties;


        /// <summary>
        /// Animation event required to toggle the lights.
        /// </summary>
        [Serialize]
        protected string? _waitForAnimationEvent;

        [Serialize]
        protected float _maxScale = 3f;

        // Current state, whether it's on or off.
        private bool _state;

        private bool _canToggleLight = false;

        /// <summary>
        /// Lamps forced on don't persist their state, since OnStart enters On for them regardless.
        /// </summary>
        protected override bool PersistStateOnSave => !Properties.HasFlag(LampProperties.ForceStartAlwaysOn);

        protected override void OnMessage(IMessage message)
        {
            // A plain InteractMessage behaves like ToggleLampKind.Toggle.
            if (message is InteractMessage or ToggleLampMessage)
            {
                if (message is ToggleLampMessage toggleMessage)
                {
                    switch (toggleMessage.Kind)
                    {
                        case ToggleLampKind.Toggle:
                            if (_state)
                            {
                                Transition(Off);
                            }
                            else
                            {
                                Transition(On);
                            }
                            break;

                        case ToggleLampKind.Off:
                            Transition(Off);
                            break;

                        case ToggleLampKind.On:
                            Transition(On);
                            break;

                    }
                }
                else
                {
                    if (_state)
                    {
                        Transition(Off);
                    }
                    else
                    {
                        Transition(On);
                    }
                }

                // This is set after the transition. Without a configured event the light may tween
                // right away. With one, it waits for a matching AnimationEventMessage.
                _canToggleLight = _waitForAnimationEvent is null;
            }
            else if (_waitForAnimationEvent is { } toWaitEvent && message is AnimationEventMessage animationEvent)
            {
                // Event names are matched ignoring case.
                if (animationEvent.Event.Equals(toWaitEvent, StringComparison.InvariantCultureIgnoreCase))
                {
                    _canToggleLight = true;
                }
            }
        }

        /// <summary>
        /// Initializes the component with default state and prepares its initial conditions.
        /// </summary>
        public LampStateMachine() : base()
        {
            State(Off);
        }

        protected override void OnStart()
        {
            base.OnStart();
            
            // Setting the flag makes On restart its tween clock on its first step.
            if (_state || Properties.HasFlag(LampProperties.ForceStartAlwaysOn))
            {
                _canToggleLight = true;

                State(On);
                return;
            }

            State(Off);
        }

        /// <summary>
        /// Hides both light children and marks the lamp unlit, then polls until the sprite's
        /// current animation is "enable". Once that animation completes, it goes to Off. Because
        /// _state is false, Off takes its already-off branch, with no fade.
        /// </summary>
        public IEnumerator<Wait> Disabled()
        {
            Entity.PlaySpriteAnimation("disabled");

            var light = Entity.TryFetchChild("LightSprite");
            light?.Deactivate();

            var physicalLight = Entity.TryFetchChild("Light");
            physicalLight?.Deactivate();

            var animation = Entity.GetSprite();
            _state = false;

            while (!animation.CurrentAnimation.Equals("enable", StringComparison.InvariantCultureIgnoreCase))
            {
                yield return Wait.NextFrame;
                animation = Entity.GetSprite();
            }

            Entity.RemoveAnimationComplete();

            yield return Wait.ForMessage<AnimationCompleteMessage>();

            yield return GoTo(Off);
        }

        public IEnumerator<Wait> Off()
        {
            // With DisableTriggerOnOff, the "trigger" child is active only while the lamp is on.
            // On reactivates it after its tween.
            if (Properties.HasFlag(LampProperties.DisableTriggerOnOff))
            {
                var trigger = Entity.TryFetchChild("trigger");
                trigger?.Deactivate();
            }

            // Only a lamp that was lit plays "turn_off" and fades. Otherwise it jumps straight to
            // "off" with both light children hidden.
            if (_state)
            {
                // Turn off!
                if (OverrideTurnOffAnimation != null)
                {
                    Entity.PlaySpriteAnimation(OverrideTurnOffAnimation.Value);
                }
                else
                {
                    Entity.PlaySpriteAnimation("turn_off", "off");
                }

                _state = false;

                var lightEntity = Entity.TryFetchChild("Light");
                var lightSprite = Entity.TryFetchChild("LightSprite");

                if (lightSprite != null)
                {
                    // With fadeStart at float.MaxValue the elapsed time is hugely negative. The
                    // fade therefore cannot complete until _canToggleLight restarts the clock.
                    float fadeStart = float.MaxValue;

                    bool tweenDone = false;
                    while (true)
                    {
                        if (_canToggleLight)
                        {
                            _canToggleLight = false;
                            fadeStart = Game.Now;
                        }

                        if (tweenDone)
                            break;

                        // Example with the default _maxScale of 3: 0.1 seconds after fadeStart, p
                        // is 0.4, the sprite scale is 1.8 on both axes, and the light alpha is
                        // CubeIn(0.6).
                        float p = Calculator.ClampTime(Game.Now - fadeStart, 0.25f);

                        lightSprite.SetScale(_maxScale * (1f -p), _maxScale * (1f - p));
                        
                        lightEntity?.SetAlpha(Murder.Utilities.Ease.CubeIn(1 - p));

                        // At p equal to 1 the sprite is hidden and OnToggled(false) runs. The loop
                        // breaks on the next frame.
                        if (p == 1f)
                        {
                            tweenDone = true;
                            lightSprite.Deactivate();
                            OnToggled(on: false);
                        }

                        yield return Wait.NextFrame;
                    }
                }

                lightEntity?.Deactivate();

                // Go back to idle
                while (true)
                {
                    yield return Wait.NextFrame;
                }
            }
            else
            {
                // Already turned off!
                if (OverrideTurnOffAnimation != null)
                {
                    Entity.PlaySpriteAnimation(OverrideTurnOffAnimation.Value);
                }
                else
                {
                    Entity.PlaySpriteAnimation("off");
                }

                var lightSprite = Entity.TryFetchChild("LightSprite");
                lightSprite?.Deactivate();

                var lightEntity = Entity.TryFetchChild("Light");
                lightEntity?.Deactivate();

                // Go back to idle
                while (true)
                {
                    yield return Wait.NextFrame;
                }
            }
        }

        public IEnumerator<Wait> On()
        {
            if (OverrideTurnOnAnimation != null)
            {
                Entity.PlaySpriteAnimation(OverrideTurnOnAnimation.Value);
            }
            else
            {
                // The turn-on animation plays even if the lamp was already lit.
                Entity.PlaySpriteAnimation("turn_on", "on");
            }
            
            _state = true;

            var lightSprite = Entity.TryFetchChild("LightSprite");
            if (lightSprite != null)
            {
                lightSprite.Activate();

                // Unlike Off, the grow tween starts right away. A later _canToggleLight restarts
                // it from zero scale.
                var fadeStart = Game.Now;

                const float duration = 0.2f;

                bool tweenDone = false;
                while (true)
                {
                    if (_canToggleLight)
                    {
                        _canToggleLight = false;
                        fadeStart = Game.Now;
                    }

                    if (tweenDone)
                        break;

                    // Example with a duration of 0.2 and the default _maxScale of 3: 0.1 seconds
                    // in, p is 0.5 and the scale is 1.5.
                    float p = Calculator.ClampTime(Game.Now - fadeStart, duration);

                    lightSprite.SetScale(_maxScale * p, _maxScale * p);
                    if (p == 1f)
                    {
                        tweenDone = true;
                        OnToggled(on: true);
                    }

                    yield return Wait.NextFrame;
                }
            }

            var physicalLight = Entity.TryFetchChild("Light");
            if (physicalLight != null)
            {
                physicalLight.Activate();
                // Alpha is removed because the turn-off fade may have left it lowered.
                physicalLight.RemoveAlpha();
            }

            if (Properties.HasFlag(LampProperties.DisableTriggerOnOff))
            {
                var trigger = Entity.TryFetchChild("trigger");
                trigger?.Activate();
            }

            while (true)
            {
                yield return Wait.NextFrame;
            }
        }

        /// <summary>
        /// Called only from the tween loops. A lamp without a "LightSprite" child therefore never
        /// reaches these interactions. Child names that match no child are skipped. Each
        /// interactive receives this entity as both of its entity arguments.
        /// </summary>
        private void OnToggled(bool on)
        {
            if (on && SendInteractionToChildrenOnTurnOn != null)
            {
                foreach (var name in SendInteractionToChildrenOnTurnOn.Value)
                {
                    var child = Entity.TryFetchChild(name);
                    child?.SendInteractMessage();
                }
            }

            if (SendOnToggled is { } interactives)
            {
                foreach (var i in interactives)
                {
                    i.Interact(World, Entity, Entity);
                }
            }
        }
    }
}
