/*
 * Drives a hold-to-interact action. A short press window either runs the target's quick
 * interaction or shows a hold hint. A sustained hold plays a directional animation on the player,
 * fills the target's partial work, charges stamina in ticks and completes once progress reaches 1,
 * resuming from any earlier partial work. Every way out of the hold, including InterruptMessage
 * and destruction, goes through Interrupt, which runs once and either restores the target or
 * applies the completion effects. After the hold ends, a separate coroutine rechecks the button to
 * pick up a nearby item.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Components;
using Road.Core;
using Road.Core.Sounds;
using Road.Messages;
using Road.Services;
using Road.Systems.Interactions;
using System.Collections;
using System.Diagnostics;
using Murder.Attributes;
using Road.Core.Input;

namespace Road.Components;

[DoNotPersistOnSave]
public class PlayerHoldingInteractionStateMachine : StateMachine
{
    /// <summary>
    /// These are null only when the parameterless constructor is used; StartInteracting then treats
    /// the target as destroyed and exits.
    /// </summary>
    private readonly Entity? _interactor;
    private readonly Entity? _interacted;
    /// <summary>
    /// The original button-press component; it is put back on the target if the hold ends
    /// unfinished, since an unhighlighted copy replaces it during the hold.
    /// </summary>
    private readonly InteractOnButtonPressComponent _component;

    /// <summary>
    /// Set only when the target has a pressed-loop sound; Interrupt uses it to stop that sound and
    /// reset the ProcessKind sound value.
    /// </summary>
    private SoundEventId? _loopSound;

    /// <summary>
    /// Prefix of the animation played on the player; Interrupt removes the player's overload only
    /// if the current animation still starts with it.
    /// </summary>
    private string? _playerAnimationPrefix;
    private bool _showedTutorial = false;
    /// <summary>
    /// Set in the same frame the agent is paused, so Interrupt unpauses the agent only if it was
    /// actually paused.
    /// </summary>
    private bool _startedHolding = false;
    /// <summary>
    /// Set once progress reaches 1; decides whether Interrupt applies the completion effects or
    /// restores the target.
    /// </summary>
    private bool _completed = false;

    /// <summary>
    /// Guards Interrupt so it runs once, even when the hold ending, an InterruptMessage and
    /// destruction all call it.
    /// </summary>
    private bool _interrupted = false;
    /// <summary>
    /// Set when the quick interaction reports that it was cancelled. It stops the hold from
    /// starting and keeps Interrupt from restoring the button-press component.
    /// </summary>
    private bool _cancelled = false;

    /// <summary>
    /// Coroutine that replays an animation on animation events; Interrupt stops it and swaps in a
    /// fresh empty one.
    /// </summary>
    private Coroutine _runningAnimationCoroutine = new();
    
    public PlayerHoldingInteractionStateMachine()
    {
        State(StartInteracting);
    }

    public PlayerHoldingInteractionStateMachine(Entity interactor, Entity interacted, InteractOnButtonPressComponent component) : this()
    {
        _interactor = interactor;
        _interacted = interacted;
        _component = component;
    }

    private IEnumerator<Wait> StartInteracting()
    {
        // A missing or inactive entity ends the state before any animation, highlight or sound
        // changes, so Interrupt has nothing to undo.
        if (_interactor is null || _interacted is null || !_interactor.IsActive || !_interacted.IsActive)
        {
            GameLogger.Log("Tried to interact with a destroyed or inactive entity");
            yield break;
        }

        bool triggeredQuickPress = false;
        // For 0.2 seconds the button must stay down. A release inside this window counts as a
        // quick press, and only the first release triggers anything.
        float minimumWaitTime = 0.2f;

        float lastVibrationTime = Game.Now;
        int vibrationCount = 0;
        while (minimumWaitTime > 0)
        {
            minimumWaitTime -= Game.DeltaTime;

            if (!Game.Input.Down(InputButtons.Interact, ignoreConsumed: true) && !triggeredQuickPress)
            {
                // With a custom quick interaction, the release runs it and waits for its
                // completion message. The window then resets to 0.5 seconds, which only delays the
                // exit, because the button is normally up by the check after the loop.
                if (_interacted.TryGetCustomInteractOnButtonPress() is CustomInteractOnButtonPressComponent customInteract)
                {
                    customInteract.Interaction.Interact(World, _interactor, _interacted);

                    triggeredQuickPress = true;
                    minimumWaitTime = 0.5f; // We need to wait even longer for the animation to transition.

                    yield return Wait.ForMessage<InteractionCompleteMessage>(_interacted);
                    // True only when the received message is an InteractionCompleteMessage flagged
                    // Cancelled.
                    _cancelled = LastMessage is InteractionCompleteMessage interactionComplete && interactionComplete.Cancelled;
                }
                else
                {
                    // Without a custom interaction, the release is tracked as a failed hold. Only
                    // when tracking succeeds does a hint show and the state end; otherwise the
                    // window keeps counting down.
                    bool clickTrackedSucessfully = SaveServices.TrackFailedHoldButton();

                    if(clickTrackedSucessfully)
                    {
                        // The first hint from this instance shows the longer HoldToInteract text
                        // for 2 seconds; later hints show the short Hold text for 1 second.
                        if (!_showedTutorial)
                        {
                            _showedTutorial = true;
                            UiServices.DrawAlertText(World, RoadGame.Resources.Tutorial.HoldToInteract, _interactor.GetGlobalPosition(), 2f);
                        }
                        else
                        {
                            UiServices.DrawAlertText(World, RoadGame.Resources.Tutorial.Hold, _interactor.GetGlobalPosition(), 1f);
                        }
                        yield break;
                    }
                    
                }   

                
            }

            yield return Wait.NextFrame;
        }

        // Processing starts only if nothing was cancelled and the button is still down after the
        // window, so a quick press never falls through into the hold.
        if (_cancelled || !Game.Input.Down(InputButtons.Interact, ignoreConsumed: true))
        {
            yield break;
        }

        var save = SaveServices.GetOrCreateSave();
        // Stamina at or below 0.4 picks the low-stamina start animation on the target.
        if (save.Stamina <= 0.4f)
        {
            _interacted.SendAnimationEventMessage("pressed-start-low-stamina");
        }
        else
        {
            _interacted.SendAnimationEventMessage("pressed-start");
        }

        // Remove the highlight while the player is doing their routine
        _interacted.SetInteractOnButtonPress(_component.WithHighlightAndImportance(false));

        // This is the timer of the player to complete the action.
        float start = Game.Now;
        // Earlier partial work is added to the new ratio. For example, a target already at 0.5
        // needs only half of ProcessingTime to finish.
        float previousAmount = _interacted.TryGetPartialWork()?.Amount ?? 0;

        // Stamina is charged in ticks of 0.5 seconds, and steps is the number of ticks in the full
        // processing time. For example, ProcessingTime 2 gives 4 steps, each costing a quarter of
        // TotalStaminaCost.
        const float tickDuration = 0.5f;
        // Starts at 0, so the first frame where the ratio is above 0 already charges a tick.
        float nextTick = 0;
        float steps = _component.Info.ProcessingTime / tickDuration;


        // This plays the animation on the player. This is the only time we're doing this action rather than playing the animation on the target.
        Guid animationToPlay;

        // Try to get a custom animation for the specific item we're holding, otherwise play with a default animation
        var overload = _component.Info.AnimationOverload;
        // Null when there is no overload; in that case the player faces one of four directions and
        // no extra flag is added.
        var facingSettings = overload?.SupportedFacing;
       
        if (overload.HasValue)
        {
            animationToPlay = overload.Value.Sprite;
            _playerAnimationPrefix = overload.Value.Prefix;
        }
        else
        {
            // Without an overload, the default process animation plays under the "process" prefix.
            animationToPlay = LibraryServices.TryGetAnimation(PlayerAnimation.Process);
            _playerAnimationPrefix = "process";
        }

        // Facing is taken from the player toward the centre of the target's collider.
        var position = ColliderServices.GetCenterOf(_interacted);
        var direction = position - _interactor.GetGlobalPosition();
        var flags = AnimationOverloadProperties.OverridePrevious;

        Direction playerFacing;
        switch (facingSettings)
        {
            case null:
                playerFacing = DirectionHelper.FromVectorWith4Directions(direction);
                break;
            case SupportedDirections.EightDirections:
                playerFacing = DirectionHelper.FromVector(direction);
                break;
            case SupportedDirections.HorizontalDirections:
                flags |= AnimationOverloadProperties.Horizontal;
                playerFacing = DirectionHelper.FromVectorWithHorizontal(direction);
                break;
            case SupportedDirections.VerticalDirections:
                flags |= AnimationOverloadProperties.Vertical;
                playerFacing = DirectionHelper.FromVectorWithVertical(direction);
                break;
            // Any other SupportedDirections value also falls back to four directions, but unlike
            // null it adds the Fourway flag.
            default:
                flags |= AnimationOverloadProperties.Fourway;
                playerFacing = DirectionHelper.FromVectorWith4Directions(direction);
                break;
        }

        // We're overriding the player facing by item because there's almost no reason to not have directions
        _interactor.SetFacing(playerFacing);
        _interactor.PlayAnimationOverload(_playerAnimationPrefix, flags, customSprite: animationToPlay);

        // Stores the target's collider centre and entity id on the player as its interaction
        // point.
        _interactor.SetInteractedAt(position, _interacted.EntityId);

        // The target's parent also loses its highlight, and it is the entity that gets the harvest
        // or message-driven animation.
        Entity? parent = _interacted.TryFetchParent();

        // Remove the highlight while the player is interacting
        _interacted.RemoveHighlightSprite();
        parent?.RemoveHighlightSprite();
          

        bool waitAndLoopHarvestAnimation = false;
        // Only targets with a parent animate. With PlayAnimationOnMessage set, that animation is
        // replayed on player animation events; otherwise harvest is set once the hold loop begins.
        if (parent is not null)
        {
            // Normal object
            string? playAnimationOnMessage = overload?.PlayAnimationOnMessage;
            if (playAnimationOnMessage != null)
            {
                _runningAnimationCoroutine = World.RunCoroutine(WatchAndAnimateOnMessage(parent, _interactor, playAnimationOnMessage));
            }
            else
            {
                waitAndLoopHarvestAnimation = true;
            }
        }

        yield return Wait.NextFrame;

        _startedHolding = true;
        // The looping sound also sets the global ProcessKind sound value from the target's
        // processing kind, or Generic if it has none; Interrupt resets it to Generic.
        _loopSound = _interacted.TryGetSoundForEvent("pressed-loop");
        if (_loopSound != null)
        {
            SoundServices.Play((SoundEventId)_loopSound, _interacted, SoundLayer.World, SoundProperties.Positional);

            InteractionProcessKind kind = _interacted.TryGetInteractOnButtonPressingKind() is InteractOnButtonPressingKindComponent k ? k.ProcessKind : InteractionProcessKind.Generic;

            SaveServices.SetSoundValue("ProcessKind", kind);

        }

        _interactor.PauseAgent();
        // The loop ends on release, when the target no longer has the player inside, when a
        // freeze-world entity exists, when stamina runs out, or after completion. Every one of
        // these paths reaches Interrupt below.
        while (Game.Input.Down(InputButtons.Interact, ignoreConsumed: true))
        {
            if (waitAndLoopHarvestAnimation)
            {
                // Applied on the first loop frame only; clearing the flag stops the overload from
                // being set again every frame.
                parent?.SetAnimationOverload("harvest", true, false);
                waitAndLoopHarvestAnimation = false;
            }

            if (!_interacted.HasPlayerInside())
            {
                // The player pressed a direction. Stop the interaction!
                break;
            }


            if (World.TryGetUniqueEntityFreezeWorld() is not null)
            {
                // If the world is frozen, let's interrupt the interaction!
                break;
            }

            // Example: with ProcessingTime 2, previousAmount 0.25 and one second held, the ratio
            // is 0.5 + 0.25 = 0.75.
            float ratio = (Game.Now - start) / _component.Info.ProcessingTime + previousAmount;

            // Only tick to save the value once in a while
            if (nextTick < ratio)
            {
                // A stamina-costing action with no stamina left spends 0 only to raise the
                // low-stamina alert, then stops the hold without completing it.
                if (_component.Info.TotalStaminaCost.Float > 0f && save.Stamina <= 0f)
                {
                    // If use stamina, make sure we actually have enough to run a tick; otherwise, interrupt.
                    save.SpendStamina(World, 0, Core.Ui.StaminaAlertStyle.AlertIfLow);
                    break;
                }

                // The next tick comes half a second of holding later, measured in ratio units.
                // With ProcessingTime 2 that is 0.25 further on.
                nextTick = ratio + tickDuration / _component.Info.ProcessingTime;

                if (_component.Info.TotalStaminaCost.Float > 0f)
                {
                    save.SpendStamina(World, _component.Info.TotalStaminaCost.Float / steps, Core.Ui.StaminaAlertStyle.AlertIfLow);
                }
            }

            _interactor.SetVelocity();
            _interactor.SetFacing(playerFacing);

            // Progress is stored on the target every frame together with the save time, and a
            // later hold resumes from this value.
            _interacted.SetPartialWork(ratio, save.Time);

            // If this is above 1, we have completed the interaction! 
            if (ratio >= 1)
            {
                // Set before the ready wait below, so the completion effects in Interrupt still
                // apply even if that wait is cut short.
                _completed = true;
                _interacted.SendAnimationEventMessage("pressed-ready");

                // The ratio keeps rising at 3 per second from about 1 to 2, roughly a third of a
                // second, while the ready animation plays. Leaving or a freeze ends this wait
                // early, but releasing the button does not.
                while (ratio <= 2)
                {
                    // Force wait for the animation to get there. Interactions can break, too, during this.
                    if (!_interacted.HasPlayerInside())
                    {
                        break;
                    }
                    if (World.TryGetUniqueEntityFreezeWorld() is not null)
                    {
                        break;
                    }

                    _interacted.SetPartialWork(ratio, save.Time);
                    ratio += Game.DeltaTime * 3f; // magic number. :(

                    yield return Wait.NextFrame;
                }

                break; // Cool, the cycle is completed!
            }

            // Unless DoNotVibrate is set, a short pulse fires every 0.25 seconds of hold, with its
            // second argument alternating between 0 and 1.
            if (!_component.Info.DoNotVibrate && Calculator.ClampTime((Game.Now - lastVibrationTime), 0.25f) >= 1f)
            {
                lastVibrationTime = Game.Now;
                HapticsServices.Vibrate(0.1f, vibrationCount++ % 2 == 0 ? 0 : 1f, 0.05f);
            }

            yield return Wait.NextFrame;
        }

        // Every exit from the loop reaches this call, and the guard inside keeps a later
        // destruction from repeating the teardown.
        Interrupt();

        // A stronger pulse marks the end of the hold, whether or not it completed.
        HapticsServices.Vibrate(0.25f, 0.5f, 0.05f);

        // Started on the world rather than this machine, so it keeps running independently of this
        // state machine.
        World.RunCoroutine(WatchForNearbyItemAfterEnd(World, _interactor, _interacted));

        yield return Wait.Stop;
    }

    /// <summary>
    /// Half a second after the hold, if the target is still active, no freeze exists and the button
    /// is still down, tries to pick up a nearby item with pressButtonOnFail off.
    /// </summary>
    private static IEnumerator<Wait> WatchForNearbyItemAfterEnd(World world, Entity interactor, Entity interacted)
    {
        // Here we wait a couple of frames to recheck if the player input down!
        // In case they're pressing it, let's quickly scan for an item!!

        yield return Wait.ForSeconds(0.5f);
        if (!interacted.IsActive || world.TryGetUniqueEntityFreezeWorld() is not null)
        {
            yield break;
        }

        if (Game.Input.Down(InputButtons.Interact, ignoreConsumed: true))
        {
            ButtonInteractorSystem.TryToPickupNearbyItem(world, interactor, pressButtonOnFail: false);
        }
    }

    /// <summary>
    /// One-time teardown shared by the end of the hold, InterruptMessage and destruction, so every
    /// step checks what was actually set up. An unfinished hold stops the parent's overload from
    /// looping and, unless cancelled, restores the original component. A completed hold clears the
    /// highlight and partial work, may deal non-lethal damage to the player, sends the interact
    /// message and grants experience.
    /// </summary>
    private void Interrupt()
    {
        if(_interrupted)
        {
            return;
        }

        _interrupted = true;

        if (_loopSound != null)
        {
            SoundServices.Stop(_loopSound, fadeOut: false, entityId: _interacted?.EntityId ?? -1);
            SaveServices.SetSoundValue("ProcessKind", InteractionProcessKind.Generic);
        }

        if (_interactor is not null)
        {
            if (_startedHolding)
            {
                _interactor.UnpauseAgent();
            }
            // The overload is removed only if the current animation still starts with this
            // action's prefix, so an animation set by something else since is left alone.
            if (_playerAnimationPrefix is not null && _interactor.TryGetAnimationOverload() is AnimationOverloadComponent overload
                    && overload.CurrentAnimation.StartsWith(_playerAnimationPrefix))
            {
                _interactor.RemoveAnimationOverload();
            }
        }

        var parent = _interacted?.TryFetchParent();
        if (_interacted is not null)
        {
            // On an unfinished hold, the parent's current overload is replaced with its NoLoop
            // form.
            if (!_completed && parent is not null && parent.TryGetAnimationOverload() is AnimationOverloadComponent oldOverload)
            {
                parent.SetAnimationOverload(oldOverload.NoLoop);
            }

            // A cancelled quick interaction keeps the component it left. Otherwise the
            // unhighlighted copy set at the start is swapped back for the original.
            if (!_cancelled && !_completed)
            {
                // Stop animating this.
                _interacted.SetInteractOnButtonPress(_component);
            }
        }

       

        if (_completed && _interacted != null)
        {
            // If completed, remove highlight!
            _interacted.RemoveHighlight();

            // Play the producing animation on the object
            parent?.RemoveAnimationOverload();

            if (parent?.TryGetDamageOnInteractionComplete() is DamageOnInteractionCompleteComponent damage)
            {
                // Damage comes from the parent's component, with the other two values set to zero,
                // and is marked non-lethal.
                var data = new Road.Core.DamageInfo(damage.Damage, 0f, 0f)
                {
                    Type = DamageType.NonLethal,
                };


                // Damage goes to the player's child named Health, with the target as the source
                // and the target's position attached.
                var victimHealth = _interactor?.TryFetchChild("Health");
                if (victimHealth is not null)
                {
                    victimHealth.SendDamageReceivedMessage(_interacted.EntityId, victimHealth.EntityId, _interacted.GetPosition().ToVector2(), data);
                }

                
            }

            if (_interactor is not null)
            {
                _interacted.SendInteractMessage(_interactor);
            }

            // Partial work is cleared only on completion, so an interrupted hold keeps its
            // progress for the next attempt.
            _interacted.RemovePartialWork();

            if (_component.Info.Experience is Core.ExperienceInfo experience)
            {
                SaveServices.GainExperience(World, _interactor, experience.Trace, experience.Amount);
            }
        }

        // Reached on every first call, so the message-watching coroutine never outlives the
        // interaction.
        _runningAnimationCoroutine.Stop(World);
        _runningAnimationCoroutine = new();
    }

    /// <summary>
    /// Destruction also runs the teardown, so removing the machine mid-hold still unpauses the
    /// player and restores the target.
    /// </summary>
    public override void OnDestroyed()
    {
        Interrupt();
        base.OnDestroyed();
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        // Tears down first and then removes this state machine from its entity.
        if (message is InterruptMessage)
        {
            Interrupt();
            Entity.RemoveStateMachine();
        }
    }

    /// <summary>
    /// Runs until Interrupt stops it, setting the given animation overload on the target each time
    /// an AnimationEventMessage reaches the player.
    /// </summary>
    private static IEnumerator<Wait> WatchAndAnimateOnMessage(Entity target, Entity interactor, string animation)
    {
        while (true)
        {
            yield return Wait.ForMessage<AnimationEventMessage>(interactor, 3);
            target.SetAnimationOverload(animation, false, true);
        }
    }
}
