/*
 * Runs one shop display slot. It waits for an InteractMessage, then samples the interact button
 * for up to 1.5 seconds to decide what happens. A press released within about 0.6 seconds adds the
 * slot's item to the player's cart through AddToCartInteraction. Holding for the full 1.5 seconds
 * while _hasAnyItem is set returns every item from the cart. Press timestamps are taken from
 * unscaled time for the Draw callback registered in OnStart. The static ResetCart and the private
 * helpers keep the cart-related save values and the slot sprite in step with the cart.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Components;
using Murder.Components.Graphics;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Core.Physics;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Core.Blackboards;
using Road.Core.Inventory;
using Road.Diagnostics;
using Road.Interactions;
using Road.Messages;
using Road.Services;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.StateMachines
{
    /// <summary>
    /// This state machine manages the interaction with the item that is being displayed on the shop.
    /// </summary>
    [EventMessages("add", "return", "error")]

    public partial class DisplayItemForSaleStateMachine : StateMachine
    {
        /// <summary>
        /// Button index passed to Game.Input.Down while the press is timed.
        /// </summary>
        private const int InteractButton = 1;

        private Direction _direction = Direction.Left;

        private bool _displayDescription = false;
        /// <summary>
        /// Holds -1 until a long press passes the 0.6 second mark; then holds the unscaled time of
        /// that moment.
        /// </summary>
        private float _startedPressing = -1;
        /// <summary>
        /// Time of the first successful add since the last return-all; -1 means no add yet, which
        /// is what the &lt;= 0 check in AddToCart looks for.
        /// </summary>
        private float _firstStartedPressed = -1;
        private float _startedPressed;
        private float _startedInRange;
        private float _startedShowUp;
        private float _startedShowUpInfo;
        private float _startedDisappear;
        private float _lastWidth = 0;
        private float _lastDescriptionWidth = 0;
        private bool _isInRange = false;

        private bool _pressing = false;
        /// <summary>
        /// Gates the return-all path: while false, PickupOrShowInformation leaves its loop on the
        /// first frame and adds an item instead.
        /// </summary>
        private bool _hasAnyItem = false;
        /// <summary>
        /// Goes up by one on each successful add and goes back to zero when the items are returned.
        /// </summary>
        private int _itemsCount = 0;

        public DisplayItemForSaleStateMachine()
        {
            // Every press cycle starts and ends in WaitForInteractionRange.
            State(WaitForInteractionRange);
        }

        protected override void OnStart()
        {
            // Draw is registered once at start so the timestamps kept by this machine drive the
            // slot's custom rendering.
            Entity.SetCustomDraw(Draw);
        }

        public IEnumerator<Wait> WaitForInteractionRange()
        {
            // Clears any press state left over from an earlier cycle before blocking on the next
            // InteractMessage.
            _pressing = false;
            yield return Wait.ForMessage<InteractMessage>();
            yield return GoTo(PickupOrShowInformation);
        }

        public IEnumerator<Wait> PickupOrShowInformation()
        {
            // Input is first sampled one frame after the interaction message.
            yield return Wait.NextFrame;
            bool returnAll = true;

            float minimumWaitTime = 1.5f;

            // Timeline of 1.5 seconds: once 0.6 seconds have passed (remaining < 0.9), _pressing
            // latches true; if the button is still down when the time runs out, returnAll stays
            // true.
            while (minimumWaitTime > 0)
            {
                minimumWaitTime -= Game.DeltaTime;
                // A release, or having nothing in the cart, ends the wait early as a normal press;
                // with no items this happens on the first frame.
                if (!Game.Input.Down(InteractButton, true) || !_hasAnyItem)
                {
                    returnAll = false;
                    break;
                }

                if (minimumWaitTime < 0.9f && !_pressing)
                {
                    _pressing = true;
                    _startedPressing = Game.NowUnscaled;
                }

                yield return Wait.NextFrame;
            }

            Entity? player = World.GetUniqueEntityPlayer();

            if (returnAll)
            {
                // Clears the first-press time so the next add starts a fresh sequence.
                _firstStartedPressed = -1;
                ReturnItems(player);
                yield return GoTo(WaitForInteractionRange);
            }
            
            // Release before 0.6 s adds one item; release between 0.6 s and 1.5 s does neither add
            // nor return.
            if (!_pressing)
            {
                AddToCart(player);
                
            }
            _pressing = false;

            yield return GoTo(WaitForInteractionRange);
                
        }

        private void AddToCart(Entity player)
        {
            _startedPressed = Game.NowUnscaled;
            // Only the first add after a reset records _firstStartedPressed; later adds only move
            // _startedPressed.
            if (_firstStartedPressed <= 0)
            {
                _firstStartedPressed = _startedPressed;
            }

            // A failed add plays the "error" event and leaves the count and flags unchanged.
            if (!AddToCartInteraction.AddToCart(player, Entity))
            {
                Entity.SendAnimationEventMessage("error");
                return;
            }

            Entity.SendAnimationEventMessage("add");
            // Turns the player toward the slot, snapped to four directions: the vector points from
            // the player to the slot.
            Direction facing = DirectionHelper.FromVectorWith4Directions(Entity.GetGlobalPosition() - player.GetGlobalPosition());
            player.SetFacing(facing);

            EntityServices.PlayAnimationOverload(player, "pickup", AnimationOverloadProperties.None);
            UpdateStatus(player);
            _hasAnyItem = true;
            _itemsCount++;
        }

        private void ReturnItems(Entity player)
        {
            // The "return" event plays only if something was removed, but the counters are reset
            // and the tutorial is completed either way.
            if (AddToCartInteraction.RemoveItemsFromCart(player, Entity))
            {
                Entity.SendAnimationEventMessage("return");
            }
            UpdateStatus(player);

            _hasAnyItem = false;
            _itemsCount = 0;
            _startedPressed = Game.NowUnscaled;

            SaveServices.CompleteTutorial(Tutorial.ShopReturn, true);
        }

        /// <summary>
        /// Recomputes _hasAnyItem from the cart; without a player or an item for sale the old value
        /// is kept.
        /// </summary>
        private void Refresh()
        {
            var player = World.TryGetUniqueEntityPlayer();
            if (player is null)
            {
                return;
            }

            if (Entity.TryGetItemForSell() is not { } item)
            {
                return;
            }

            _hasAnyItem = AddToCartInteraction.HasItemOnCart(player, item.Item);
        }

        /// <summary>
        /// Clears the cart flags and sets the stored price to zero in the save.
        /// </summary>
        public static void ResetCart()
        {
            SaveServices.SetStateValue("HasCart", false);
            SaveServices.SetStateValue("CanPayCart", false);
            SaveServices.SetStateValue("CanAlmostPayCart", false);
            SaveServices.SetStateValue("Cart_IsScooterPresent", false);
            SaveServices.SetGameplayValue("CartPrice", 0);
        }

        /// <summary>
        /// Sets Cart_IsScooterPresent to true if any stack's item Guid matches the Scooter quest
        /// item, and false otherwise, including for an empty array.
        /// </summary>
        private void UpdateCustomItemReactions(ImmutableArray<ItemStack> items)
        {
            bool isScooterOnCart = false;
            var library = LibraryServices.GetRoadLibrary();
            foreach (var itemStack in items)
            {
                if (itemStack.Item.Guid == library.Quests.Scooter)
                {
                    isScooterOnCart = true;
                }
            }

            SaveServices.SetStateValue("Cart_IsScooterPresent", isScooterOnCart);
        }

        private void UpdateSlotDisplaySprite()
        {
            if (Entity.TryGetItemForSell() is not { } item)
            {
                return;
            }

            // A sold-out slot gets the empty sprite; the item asset is not looked up.
            if(item.Quantity == 0)
            {
                ItemServices.SetEmptySlotSpriteForSellmart(Entity);
                return;
            }
            
            // When the item asset is missing, the current sprite is left unchanged.
            if (Game.Data.TryGetAsset<ItemAsset>(item.Item)?.Item is not { } itemData)
            {
                return;
            }
            
            ItemServices.SetSlotSpriteForSellmart(Entity, itemData);
        }
    }
}
