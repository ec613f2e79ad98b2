/*
 * Keeps shop slots and chest contents in step with in-game days, using a state machine that starts
 * in OnTimeSlotChange and then alternates with WaitForChange. Each time WaitForChange runs, it
 * first zeroes sale items that are listed as pending purchases in the save. It then waits for a
 * time slot change message plus one frame, builds the slot-to-entity map once, and goes back to
 * OnTimeSlotChange. OnTimeSlotChange passes the sale chest to Refresh on every new day and the
 * configured chests only on reset days. _lastDayChecked, which is saved with the machine, makes
 * sure each day is handled once.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Attributes;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;

namespace Road.Interactions;

public partial class InventoryManagement : StateMachine
{
    #region Constructor
    public InventoryManagement()
    {
        State(OnTimeSlotChange);
    }
    #endregion

    /// <summary>
    /// These are the weekdays on which the entries in _chests are refreshed; the sale chest does
    /// not use this setting.
    /// </summary>
    [Serialize]
    private readonly DaysOfWeek _resetInventoryEvery;

    [Serialize]
    private readonly ImmutableArray<InventoryChestKind> _chests = [];

    [Serialize]
    private readonly InventoryChestKind _saleChest = new();

    #region Save States

    /// <summary>
    /// Maps a shop slot number to an entity id; it stays null until the first time slot change has
    /// been handled, which is how WaitForChange knows to call Initialize.
    /// </summary>
    [Serialize, HideInEditor]
    private Dictionary<int, int>? _idToEntities = null;

    /// <summary>
    /// A value of -1 means no day has been handled yet, and this forces a reset on the first check.
    /// </summary>
    [Serialize, HideInEditor]
    private int _lastDayChecked = -1;

    #endregion

    private IEnumerator<Wait> WaitForChange()
    {
        CheckForItemsBought();
        yield return Wait.ForMessage<OnTimeSlotChangeMessage>();
        yield return Wait.NextFrame;

        if (_idToEntities == null)
        {
            Initialize();
        }

        yield return GoTo(OnTimeSlotChange);
    }

    /// <summary>
    /// Access save data and find items bought from Sellmart.
    /// </summary>
    private void CheckForItemsBought()
    {
        if (SaveServices.TryGetSave() is not RoadSaveData save)
        {
            return;
        }

        if (save.PendingItemsToBuyFromSellmart.Count == 0)
        {
            return;
        }

        var arr = World.GetEntitiesWith(typeof(ItemForSellComponent));

        foreach (var e in arr)
        {
            var itemForSell = e.GetItemForSell();
            var isPendingBuyable = save.PendingItemsToBuyFromSellmart.Contains(itemForSell.Item);
            if (isPendingBuyable)
            {
                ItemServices.SetEmptySlotSpriteForSellmart(e);
                // The slot keeps its item, but its quantity drops to 0 along with the empty-slot
                // sprite.
                e.SetItemForSell(itemForSell with { Quantity = 0 });
            }
        }

        // The whole pending list is cleared after one pass, so pending items with no matching
        // entity in this world are dropped as well.
        save.PendingItemsToBuyFromSellmart.Clear();
    }

    /// <summary>
    /// Refresh the chest items.
    /// </summary>
    private IEnumerator<Wait> OnTimeSlotChange()
    {
        var save = SaveServices.GetOrCreateSave();

        // Are we already on a new day?
        if (_lastDayChecked < save.Time.Day)
        {
            // Example: last checked day 4 and save day 5 count as a new day, and the weekday test
            // then decides the reset. On the first run the -1 check makes it a reset day whatever
            // the weekday.
            bool isResetDay =
                // Reset chests if this is the first day.
                _lastDayChecked == -1 ||
                SaveServices.DoesWeekDayMatch(save, _resetInventoryEvery);

            _lastDayChecked = save.Time.Day;

            Refresh(_saleChest);

            if (isResetDay)
            {
                foreach (var info in _chests)
                {
                    Refresh(info);
                }
            }
        }

        yield return GoTo(WaitForChange);
    }

    /// <summary>
    /// Initialize the structure `_idToEntities`.
    /// </summary>
    [MemberNotNull(nameof(_idToEntities))]
    private void Initialize()
    {
        if (_idToEntities is not null)
        {
            return;
        }

        _idToEntities = [];

        var arr = World.GetEntitiesWith(typeof(ItemForSellShopSlotComponent));

        foreach (var e in arr)
        {
            var itemForSellShop = e.GetItemForSellShopSlot();
            // A duplicate slot number overwrites the earlier entry, so the last entity seen for
            // that slot wins.
            _idToEntities[itemForSellShop.Slot] = e.EntityId;
        }
    }
}
