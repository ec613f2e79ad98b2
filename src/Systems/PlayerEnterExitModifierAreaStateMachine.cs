/*
 * Swaps the player's look while the player is inside a modifier area. Messages only record the
 * incoming PlayerModifierAreaComponent; the coroutines poll it each frame and consume it. The
 * states run in a fixed order, wait, enter, exit, enter and so on, so the message type does not
 * pick the next state. Entering can play a start animation while the player is frozen, applies the
 * area's sprite, idle and walk values, and stops selected skills; exiting plays the end animation,
 * restores the player sprite and resumes those skills.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Messages;
using Road.Components;
using Road.Services;

namespace Road.Systems;

public class PlayerEnterExitModifierAreaStateMachine : StateMachine
{
    /// <summary>
    /// Null means no area change is waiting; a second message that arrives before a state reads it
    /// overwrites the first.
    /// </summary>
    private PlayerModifierAreaComponent? _pendingModifier;

    public PlayerEnterExitModifierAreaStateMachine()
    {
        State(WaitUntilInteract);
    }

    private IEnumerator<Wait> WaitUntilInteract()
    {
        while (_pendingModifier == null)
        {
            yield return Wait.NextFrame;
        }
        yield return GoTo(EnterArea);
    }

    private IEnumerator<Wait> EnterArea()
    {
        Entity? player = World.TryGetUniqueEntityPlayer();
        if (player != null)
        {
            // yield break ends this state without going to another one; the same happens when
            // there is no player.
            if (_pendingModifier == null) { yield break; }

            // The modifier is copied and cleared before any waiting, so a message that arrives
            // during the animation is kept and triggers the next transition right away.
            var modifier = _pendingModifier.Value;
            _pendingModifier = null;
            if (modifier.Facing != null)
            {
                player.SetSpriteFacing(modifier.Facing.Value);
            }

            yield return Wait.NextFrame; // Give velocity and animation time to cycle. 
            player.RemoveVelocity();
            player.RemoveAgentImpulse();
            if (modifier.StartAnimation != null)
            {
                // Freeze player movement + AI so they stop moving
                using (new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
                {
                    player.SetAnimationOverload(modifier.StartAnimation, loop: false);
                    // The freeze lasts until the animation-complete message arrives, because the
                    // using block spans the wait.
                    yield return Wait.ForMessage<AnimationCompleteMessage>(player);
                }
            }

            // Builds on the current agent sprite, giving it the modifier's sprite, idle and walk
            // values.
            player.SetAgentSprite(player.GetAgentSprite()!.WithIdleAndWalkPrefix(
                modifier.Sprite,
                modifier.IdleAnimation,
                modifier.WalkAnimation
            ));

            // Skills stopped with the Map origin are resumed with the same origin in ExitArea.
            SkillServices.StopSelectedSkills(player, StopSelectedSkillOrigin.Map, StopSelectedFlags.All);

            while (_pendingModifier == null)
            {
                yield return Wait.NextFrame;
            }
            yield return GoTo(ExitArea);
        }
    }

    private IEnumerator<Wait> ExitArea()
    {
        Entity? player = World.TryGetUniqueEntityPlayer();
        if (player != null)
        {
            if (_pendingModifier == null) { yield break; }

            var modifier = _pendingModifier.Value;
            _pendingModifier = null;

            yield return Wait.NextFrame; // Give velocity and animation time to cycle. 
            player.RemoveVelocity();
            player.RemoveAgentImpulse();
            if (modifier.EndAnimation != null)
            {
                // Freeze player movement + AI so they stop moving
                using (new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
                {
                    player.SetAnimationOverload(modifier.EndAnimation, loop: false);
                    yield return Wait.ForMessage<AnimationCompleteMessage>(player);
                }
            }
            // On exit the facing is set after the end animation; on entry it is set before the
            // start animation.
            if (modifier.Facing != null)
            {
                player.SetSpriteFacing(modifier.Facing.Value);
            }

            // Restores the sprite from PlayerServices rather than from a saved copy of the sprite
            // the player had before entering.
            player.SetAgentSprite(PlayerServices.GetPlayerSpriteComponent(false));

            SkillServices.ResumeSelectedSkills(player, StopSelectedSkillOrigin.Map);

            while (_pendingModifier == null)
            {
                yield return Wait.NextFrame;
            }
            yield return GoTo(EnterArea);
        }
    }

    protected override void OnMessage(Bang.Components.IMessage message)
    {
        // Base handling runs first; then both message types write the same field.
        base.OnMessage(message);
        if (message is EnterModifierAreaMessage enterMessage)
        {
            _pendingModifier = enterMessage.Modifier;
        }
        else if (message is ExitModifierAreaMessage exitMessage)
        {
            _pendingModifier = exitMessage.Modifier;
        }
    }
}
