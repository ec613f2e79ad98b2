/*
 * Lets the player drink from the cooler. An interact message switches from the idle state to
 * Drink. Drink freezes the player while still allowing damage, plays the player's pickup animation
 * and then the cooler's "blurb" followed by "idle". It turns the player to face down, consumes the
 * configured water item through an interaction and returns to idle. Without a player, Drink goes
 * straight back to idle.
 */
using Bang;
using Bang.StateMachines;
using Bang.Entities;
using Murder;
using Murder.Services;
using Murder.Components;
using Murder.Assets.Graphics;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core.Geometry;
using Murder.Helpers;
using Murder.Messages;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Components;
using Road.Services;
using Road.Interactions;

using Road.Messages;
using Road.Systems;
using System.ComponentModel.DataAnnotations;
using Bang.Components;

namespace Road.StateMachines;
public class WatercoolerStateMachine : StateMachine
{
    /// <summary>
    /// Item asset id handed to the consume interaction on each drink.
    /// </summary>
    [GameAssetId<ItemAsset>]
    public readonly Guid Water;

    public WatercoolerStateMachine()
    {
        State(StayCool);
    }

    private IEnumerator<Wait> StayCool(){
        while(true){
            yield return Wait.NextFrame;
        }
    }

    private IEnumerator<Wait> Drink(){


        var player = World.TryGetUniqueEntityPlayer();
        if (player is null){
            yield return GoTo(StayCool);
            yield break;
        }
        
        // The freeze spans the whole drink sequence, from the pickup animation until the switch
        // back to idle.
        using (_ = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer | FreezeForCutsceneFlags.AllowDamage)) {
            var animation = Road.Services.LibraryServices.TryGetAnimation(PlayerAnimation.Pickup);
            // The pickup overload ignores facing, so it plays the same way whatever direction the
            // player faces.
            EntityServices.PlayAnimationOverload(player, "pickup_n", AnimationOverloadProperties.IgnoreFacing, 0, animation);

            yield return Wait.ForMessage<AnimationCompleteMessage>(player, 2);

            EntityServices.PlaySpriteAnimation(Entity, "blurb", "idle");
            EntityServices.TurnFaceTowards(player, Direction.Down, 0.3f);

            yield return Wait.ForSeconds(0.3f);

            var lib = Road.Services.LibraryServices.GetRoadLibrary();
            var useItem = new ConsumeItemInteraction(Water);
            
            // The player is the interactor and the cooler is the interacted entity.
            useItem.Interact(World, player, Entity);

            yield return Wait.ForMessage<AnimationCompleteMessage>(2);
            yield return GoTo(StayCool);
        }
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        switch (message)
        {
            case InteractMessage _:
                {
                    // Any interact message switches to Drink; the handler does not check the
                    // current state.
                    SwitchState(Drink);
                    break;
                }
        }
    }

}
