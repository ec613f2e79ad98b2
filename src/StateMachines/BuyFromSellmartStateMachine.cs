/*
 * Runs the Sellmart checkout as a coroutine state machine that waits in Idle for a StartMessage.
 * OpenShop plays the confirming dialogue and charges the player's cart. On success it animates a
 * package on the belt and grants the items; in every case it then closes the interaction and shows
 * a goodbye balloon. A StopMessage switches to ReturnItems, which empties the cart while the actor
 * walks to a random item anchor and back. Both routines share the cached location and end back in
 * Idle.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core;
using Murder.Core.Ai;
using Murder.Core.Dialogs;
using Murder.Core.Graphics;
using Murder.Core.Physics;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Assets.Inventory;
using Road.Components;
using Road.Systems.Ui;
using System.Collections.Immutable;
using System;
using Road.Core.Inventory;
using Murder.Attributes;
using Road.Core;
using Road.Services;
using Road.Messages;
using System.Runtime.CompilerServices;
using Road.Interactions;
using Murder.Helpers;
using Road.Systems;
using System.Numerics;
using System.Collections;
using System.Collections.Generic;

namespace Road.StateMachines;
public partial class BuyFromSellmartStateMachine : CutsceneStateMachine
{
    [Bang.Serialize] private readonly BuyFromSellmartFlags _flags;

    /// <summary>
    /// Dialogue situations: _confirming plays before payment, _goodbye as a balloon after closing,
    /// and _onReturning when items are put back.
    /// </summary>
    [Bang.Serialize] private readonly SituationComponent _goodbye = new();
    [Bang.Serialize] private readonly SituationComponent _confirming = new();
    [Bang.Serialize] private readonly SituationComponent _onReturning = new();

    /// <summary>
    /// One key is picked at random and looped on the actor after items are returned; an empty array
    /// plays none.
    /// </summary>
    [Bang.Serialize] private readonly ImmutableArray<string> _idleAnimations = ImmutableArray<string>.Empty;
    
    /// <summary>
    /// Set after the first location search, whether or not it found anything. _locationEntity keeps
    /// an id that is resolved on each call, so a removed entity yields null.
    /// </summary>
    [Bang.Serialize, HideInEditor]
    private bool _initialized = false;
    
    [Bang.Serialize, HideInEditor]
    private int? _locationEntity = null;
    
    public BuyFromSellmartStateMachine()
    {
        State(Idle);
    }
    private IEnumerator<Wait> Idle()
    {
        yield return Wait.ForMessage<StartMessage>();

        yield return GoTo(OpenShop);
    }

    private IEnumerator<Wait> OpenShop()
    {
        // Every target and anchor below is fetched from the location, so without it the routine
        // logs a warning and returns to Idle.
        var location = GetLocation();
        
        if (location is null)
        {
            GameLogger.Warning("Unable to find LocationIdComponent for sellmart.");
            yield return GoTo(Idle);
            yield break;
        }

        // The freeze is declared with using var, so it lasts until the routine ends and covers the
        // package animation. The cinematic border is removed as soon as the dialogue finishes.
        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        using (var border = new CinematicBorder(World))
        {
            yield return Wait.ForRoutine(Talk(_confirming));
        }

        // Pay 
        var player = World.GetUniqueEntityPlayer();
        // PayCart runs only when a cart exists; with no cart or a failed payment nothing is
        // granted, and the flow goes straight to closing.
        if (player.TryGetCart() is CartComponent cart && PayCart(cart))
        {
            player.RemoveCart();

            var package = FetchRequiredTarget(location, "package", nameof(OpenShop));
            package.Activate();
            package.SetGlobalPosition(FetchRequiredAnchor(location, "package1", nameof(OpenShop)));

            var belt = FetchRequiredTarget(location, "belt", nameof(OpenShop));
            belt.PlaySpriteAnimation("Loop");

            package.SetMoveToPerfect(FetchRequiredAnchor(location, "package2", nameof(OpenShop)), time: 1f, ease: EaseKind.ExpoIn);
            
            player.SetFacing(Direction.Up);
            while(package.IsMoving()) yield return Wait.NextFrame;

            yield return Wait.ForSeconds(1f);

            belt.PlaySpriteAnimation("on");

            // Kept so it can be restored after the items are granted; if no carry style is found,
            // the current look stays.
            var previousAppearance = player.GetAgentSprite();
            var newAppearance = LibraryServices.GetPlayerStyles().GetAgentSprite(PlayerClothes.PlayerHoodieWithBackpack, animation: PlayerAnimation.Carry);
            if (newAppearance != null)
            {
                player.SetAgentSprite(newAppearance.Value);
            }

            package.SetGlobalPosition(player.GetPosition().ToVector2() - new System.Numerics.Vector2(0, 21));

            player.TurnFaceTowards(Direction.Down, 0.25f);

            yield return Wait.ForSeconds(0.25f);

            // The fanfare system stays off until after AcquireItems and the sprite restore.
            World.DeactivateSystem<LevelUpFanfareSystem>();

            yield return Wait.ForSeconds(0.5f);

            package.Deactivate();

            AcquireItems(player, cart);

            yield return Wait.ForSeconds(0.25f);

            player.SetAgentSprite(previousAppearance);
            World.ActivateSystem<LevelUpFanfareSystem>();
        }
        
        // Runs whether or not payment succeeded. The actor is the parent's parent; a missing
        // reaction target is created as a "Reaction" child of the actor's root, or of the actor
        // itself when no root is found.
        Entity? parent = Entity.TryFetchParent();
        SendCloseMessage(parent);
        
        var actor = parent?.TryFetchParent();
        if (actor != null)
        {
            Entity? reactionTarget = RoadDialogueServices.FetchReactionTarget(actor);
            if (reactionTarget is null)
            {
                reactionTarget = World.AddEntity();
                (actor.FindRootEntity() ?? actor).AddChild(reactionTarget.EntityId, "Reaction");
            }

            reactionTarget.RunCoroutine(RoadTalkToInteraction.FireBalloon(World, actor, _goodbye));
        }
        
        yield return GoTo(Idle);
    }

    /// <summary>
    /// Each stack is added to the save with a bought notification and recorded as a purchase.
    /// ResetCart comes last so that the loop reads the full cart; two stacks give two notifications
    /// and two records.
    /// </summary>
    private void AcquireItems(Entity player, CartComponent cart)
    {
        var save = SaveServices.GetOrCreateSave();
        foreach (ItemStack item in cart.Items)
        {
            var acquireInformation = new ItemServices.AcquiredItemInformation(item.Item.Guid)
            {
                Quantity = item.Quantity,
                Target = player,
                Type = ItemFoundType.Bought,
            };

            save.AddItemToInventoryAndNotify(World, acquireInformation);
            save.RecordItemBought(item.Item.Guid, item.Quantity);
        }

        ResetCart();
    }

    private IEnumerator<Wait> ReturnItems()
    {
        var location = GetLocation();
        
        if (location is null)
        {
            GameLogger.Warning("Unable to find LocationIdComponent for sellmart.");
            yield return GoTo(Idle);
            yield break;
        }

        using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        using (var border = new CinematicBorder(World))
        {
            yield return Wait.ForRoutine(Talk(_onReturning));
        }

        var parent = Entity.TryFetchParent();
        SendCloseMessage(parent);

        var player = World.GetUniqueEntityPlayer();

        if (player.TryGetCart() is not CartComponent cart)
        {
            yield return GoTo(Idle);
        }

        // Interaction on the parent stays disabled through the actor's walk, and both exits below
        // remove the flag again.
        AddToCartInteraction.RemoveAllFromCart(World, player);
        ResetCart();

        parent?.SetDisableInteractOnButtonPress();

        var actor = parent?.TryFetchParent();
        if (actor == null || parent == null)
        {
            parent?.RemoveDisableInteractOnButtonPress();
            yield return GoTo(Idle);
            yield break;
        }

        // The actor is moved 7 units toward lower Y, walks from there and back, and then snaps to
        // its exact starting position.
        Vector2 originalPosition = actor.GetPosition().ToVector2();
        Vector2 pathfindGoal = originalPosition - new Vector2(0, 7);

        actor.RemoveAnimationOverload();
        actor.SetGlobalPosition(pathfindGoal);
        actor.SetFacing(Direction.Down);

        yield return Wait.ForSeconds(0.5f);

        // Next(3) yields 0, 1 or 2: 1 picks items1, 2 picks items2, and 0 falls to the default
        // arm, items3.
        var randomItemIndex = Game.Random.Next(3);
        var goal = randomItemIndex switch
        {
            1 => FetchRequiredAnchor(location, "items1", nameof(ReturnItems)),
            2 => FetchRequiredAnchor(location, "items2", nameof(ReturnItems)),
            _ => FetchRequiredAnchor(location, "items3", nameof(ReturnItems))
        };

        actor.SetPathfind(goal, PathfindAlgorithmKind.Direct);

        while (actor.IsMoving()) yield return Wait.NextFrame;

        actor.SetFacing(Direction.Right);
        yield return Wait.ForSeconds(2);

        actor.SetPathfind(pathfindGoal, PathfindAlgorithmKind.Direct);

        while (actor.IsMoving()) yield return Wait.NextFrame;

        actor.SetPosition(originalPosition);

        if (_idleAnimations.Length > 0)
        {
            int randomIndex = Game.Random.Next(_idleAnimations.Length);
            string key = _idleAnimations[randomIndex];

            actor.PlayAnimationOverload(
                key,
                AnimationOverloadProperties.Loop | AnimationOverloadProperties.IgnoreProgress,
                8);
        }

        actor.SetFacing(Direction.Down);

        parent?.RemoveDisableInteractOnButtonPress();
        yield return GoTo(Idle);
    }

    /// <summary>
    /// The base handler runs first. A StopMessage then interrupts whichever state is running with
    /// ReturnItems, even in the middle of OpenShop.
    /// </summary>
    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        if (message is StopMessage)
        {
            SwitchState(ReturnItems);
        }
    }

    /// <summary>
    /// Closes the parent when present, and the root whenever it differs from the parent, so a
    /// parent that is the root gets one close message. With a null parent only the root is closed.
    /// </summary>
    void SendCloseMessage(Entity? parent)
    {
        if (parent != null)
        {
            parent.SendCloseMessage();
        }

        var root = EntityServices.FindRootEntity(Entity);
        if (parent != root)
        {
            root.SendCloseMessage();
        }
    }

    private void ResetCart()
    {
        // Reset the cart.
        DisplayItemForSaleStateMachine.ResetCart();
    }
    
    /// <summary>
    /// Searches for the Sellmart location only on the first call; a failed search is not retried,
    /// so every later call returns null.
    /// </summary>
    private Entity? GetLocation()
    {
        if (!_initialized)
        {
            var entity = NpcServices.FindLocation(World, Components.WorldLocation.Sellmart);
            if (entity is not null)
            {
                _locationEntity = entity.EntityId;
            }

            _initialized = true;
        }

        return _locationEntity != null ? World.TryGetEntity(_locationEntity.Value) : null;
    }
}
