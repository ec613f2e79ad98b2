/*
 * Plays an animation on the player while player control is frozen, then adds or otherwise changes
 * a buff once the animation completes. The coroutine runs on a child of the player tagged Action,
 * and a new action is refused while that child still has a state machine.
 */
using System.Collections.Generic;
using System;
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Helpers;
using Murder.Messages;
using Murder.Serialization;
using Murder.Services;
using Road.Assets;
using Road.Interactions.Buffs;
using Road.Services;
using Murder.Diagnostics;

namespace Road.Interactions
{
    public readonly struct PlayerAnimatedActionInteraction : IInteraction
    {
        public PlayerAnimatedActionInteraction() { }
        [GameAssetId<BuffAsset>]
        public readonly Guid Buff = Guid.Empty;

        public readonly ModifyBuffKind BuffKind = ModifyBuffKind.Add;

        [GameAssetId<SpriteAsset>]
        public readonly Guid? Sprite = null;

        public readonly string Animation = string.Empty;

        public void Interact(World world, Entity interactor, Entity interacted)
        {
            var player = world.TryGetUniqueEntityPlayer();
            if (player is null)
            {
                return;
            }

            var anim = CreateChild(world, player);
            if (anim is null)
            {
                return;
            }

            // The coroutine gets a copy of this struct as info, since a static iterator cannot
            // capture it.
            CoroutineServices.RunCoroutine(anim, DoAnimationAndApplyBuff(world, player, this));
        }

        public static IEnumerator<Wait> DoAnimationAndApplyBuff(World world, Entity player, PlayerAnimatedActionInteraction info)
        {
            
            using (var freeze = new FreezeForCutscene(world, FreezeForCutsceneFlags.StopPlayer))
            {
                EntityServices.PlayAnimationOverload(
                    player, info.Animation,
                    AnimationOverloadProperties.DefaultOnComplete, 0,
                    info.Sprite);

                // Waits for the player's AnimationCompleteMessage while the freeze stays in
                // effect.
                yield return Wait.ForMessage<AnimationCompleteMessage>(player);

                // Facing is reset to down before the freeze lifts.
                player.SetFacing(Direction.Down);
            }

            // The buff change happens after the freeze ends; an empty Buff id changes nothing.
            if (info.Buff != Guid.Empty)
            {
                ApplyBuffInteraction.Apply(world, player, info.Buff, info.BuffKind);
            }
        }

        public static Entity? CreateChild(World world, Entity? target)
        {
            if (target is null)
            {
                GameLogger.Error("Error while interacting with empty entity.");
                return null; // Can't spawn.
            }

            // See if we have an action already.
            var actionChild = target.TryFetchChild(ACTION_CHILD);
            // A child that exists without a state machine is reused rather than replaced.
            if (actionChild is not null && actionChild.HasStateMachine())
            {
                return null; // There's an action running.
            }

            actionChild ??= world.AddEntity();
            // AddChild is called for reused and new children alike.
            target.AddChild(actionChild.EntityId, ACTION_CHILD);
            return actionChild;
        }

        public static readonly string ACTION_CHILD = "Action";
    }
}
