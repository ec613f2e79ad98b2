/*
 * When a FatalDamageMessage arrives, Animate pauses the parent entity, or the owner when there is
 * no parent. It deactivates the interaction target, records TriedHitting for its situation's
 * character and plays Animations. It then restores the entity and the interaction, fully heals the
 * owner and returns to WaitUntil.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using Bang;
using Bang.StateMachines;
using Murder;
using Murder.Services;
using Murder.Components;
using Murder.Attributes;
using Murder.Messages;
using Murder.Serialization;
using Murder.Utilities.Attributes;
using Road.Services;
using static Road.Services.LibraryServices;
using Bang.Entities;
using static Murder.Utilities.PositionExtensions;
using Road.Components;

namespace Road.StateMachines;

public class PauseAgentAndAnimateStateMachine : CutsceneStateMachine
{
    public ImmutableArray<string> Animations = [];

    public PauseAgentAndAnimateStateMachine()
    {
        State(WaitUntil);
    }
    
    public IEnumerator<Wait> WaitUntil()
    {
        yield return Wait.ForMessage<FatalDamageMessage>();
        yield return GoTo(Animate);
    }

    public IEnumerator<Wait> Animate()
    {
        Entity target = Entity.TryFetchParent() ?? Entity;

        target.PauseAgent();
        
        // Setup situation buttons
        Entity interaction = target.InteractionTarget();
        if (interaction.TryGetSituation() is SituationComponent situation)
        {
            interaction.Deactivate();
            SaveServices.SetSelfValue(situation.Character, "TriedHitting", true);
        }

        // Agent sprites get a frozen overload. Other sprites play Animations as a plain sprite
        // animation.
        if (target.HasAgentSprite())
        {
            target.PlayAnimationOverload(Animations, AnimationOverloadProperties.Freeze);
        }
        else
        {
            target.PlaySpriteAnimation(Animations);
        }

        // Two completions are awaited one frame apart, each giving up after 5 seconds, before the
        // overload is removed.
        yield return Wait.ForMessage<AnimationCompleteMessage>(target, 5f);
        yield return Wait.NextFrame;

        yield return Wait.ForMessage<AnimationCompleteMessage>(target, 5f);
        target.RemoveAnimationOverload();
        
        target.UnpauseAgent();

        interaction.Activate();

        // Health is read from Entity, the owner, not from target. The owner is healed to MaxHealth
        // even when a parent was animated.
        if (Entity.TryGetHealth() is HealthComponent health)
        {
            Entity.SetHealth(health.Heal(health.MaxHealth));
        }

        yield return GoTo(WaitUntil);
    }
}
