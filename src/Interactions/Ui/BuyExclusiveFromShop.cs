using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Components;
using Road.Core.Inventory;
using Road.Services;
using System.Collections.Generic;

namespace Road.Interactions.Ui;

/// <summary>
/// Player buys exclusive stock from the connected shop's purchasable
/// </summary>
public class BuyExclusiveFromShop : StateMachine
{
    [Serialize] private readonly AssetRef<ChestAsset> _chest;
    [Serialize, HideInEditor] private Item? _lastItemBeforeSell;

    private RuntimeItem? _targetItem;
    private bool _busy;

    [Serialize] private readonly Portrait _emptySprite = new();
    [Serialize] private readonly Portrait _itemSprite = new();

    private MenuInfo _choices = new();

    private float _lastInput;

    private float _open;
    private float _close = float.MaxValue;

    protected override bool PersistStateOnSave => false;

    public BuyExclusiveFromShop()
    {
        // Default state, we wait for input to activate the interaction.
        State(Idle);
    }

    private IEnumerator<Wait> Idle()
    {
        _busy = false;
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void OnMessage(IMessage message)
    {
        // While busy, every message is dropped, including restock notices.
        if (_busy)
        {
            return;
        }
        // Interact will move the state machine to the Open state.
        if (message is InteractMessage im)
        {
            // Velocity is cleared so the interactor does not keep sliding during the frozen
            // purchase.
            im.Interactor?.RemoveVelocity();
            Transition(OpenShop);
        }
        else if (message is RestockedMessage)
        {
            ApplyRestocked();
        }
    }

    private IEnumerator<Wait> OpenShop()
    {
        // The sound database and save data are fetched before freezing so both are ready for the
        // purchase branch after the freeze completes.
        UiSoundDatabaseAsset sounds = LibraryServices.GetUiSoundDatabase();
        RoadSaveData data = SaveServices.GetOrCreateSave();

        // The freeze starts here and ends when this routine does.
        using FreezeForCutscene freezer = new(World);
        yield return Wait.NextFrame;

        // If a chest asset is set, the stand is not a shop: it schedules its own destruction,
        // shows the sold-out look and unfreezes without touching the purchasable.
        if (_chest.TryGetAsset(out ChestAsset? _))
        {
            Entity.DelayThenDestroy();
            ApplySoldOut();

            yield break;
        }

        PurchasableComponent pc = Entity.DeepFetchPurchasable()!;
        // The exclusive item is popped only after the gold check, so a try with too little money
        // leaves it on the shop.
        _targetItem = data.HasGold(pc.SellToPlayerCost) ? pc.PopExclusiveItem() : null;

        // Too little gold or no item left skips the purchase, sound and sold-out look but still
        // unfreezes when the routine ends.
        if (_targetItem is not null)
        {
            // Buy from pc.
            PurchaseTask pt = new(pc,
                this,
                _targetItem.Value.Item,
                0, // Remove 1 from the selected item.
                null,
                1);

            Game.Data.AddToGlobalTask(pt);
            sounds.ShopBuy.Play();

            // Disable the object.
            ApplySoldOut();
        }

        // Back to waiting for the next try.
        yield return GoTo(Idle);
    }

    private void ApplyRestocked()
    {
        // Arrow and sprite live on the parent stand; without a parent there is nothing to restore.
        Entity? parent = Entity.TryFetchParent();
        if (parent is null)
        {
            return;
        }

        parent.TryFetchChild("Arrow")?.Activate();
        var ss = parent.GetSprite().WithPortrait(_itemSprite);
        parent.SetSprite(ss);
    }

    private void ApplySoldOut()
    {
        // Mirrors ApplyRestocked, swapping in the empty portrait and hiding the arrow.
        Entity? parent = Entity.TryFetchParent();
        if (parent is null)
        {
            return;
        }

        parent.TryFetchChild("Arrow")?.Deactivate();
        var ss = parent.GetSprite().WithPortrait(_emptySprite);
        parent.SetSprite(ss);
    }
}
