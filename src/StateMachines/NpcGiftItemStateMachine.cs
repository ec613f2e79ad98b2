/*
 * Shows the player's giftable items for one NPC as a horizontal menu, with a custom draw callback,
 * a slight zoom and the player frozen. Choosing an item runs ConfirmInteraction as a nested
 * routine: Submit delivers the item either through the NPC's "Gift" child entity or, when that is
 * missing or the NPC is inactive, through the save's gift call, which may trigger a give-item
 * interaction and a talk routine. Cancel or a pointer press returns to the list. Every way out of
 * MainInput removes the custom draw and this state machine from the entity.
 */
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Physics;
using Murder.Services;
using Murder.Utilities;
using System.Collections.Generic;
using System.Linq;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Core.Inventory;
using Road.Services;
using System.Numerics;
using System;
using Murder.Core;
using Road.Core.Input;

namespace Road.StateMachines;

/// <summary>
/// State machine used to show a menu of items that the player can show.
/// </summary>
[DoNotPersistEntityOnSave]
public partial class NpcGiftItemStateMachine : CutsceneStateMachine
{
    private readonly NpcId _id;

    private readonly List<RuntimeItem> _playerItemsFiltered = new();

    /// <summary>
    /// The animation for opening.
    /// </summary>
    private float _open = 0;

    // We need to give it a best effort to present a fire and forget SFX/VFX here before closing this.
    private bool _exit = false;

    // When not null this value is set
    private RuntimeItem? _choosingItem;

    private bool _confirming = false;
    private float _showConfirmationStart;

    private MenuInfo _menu = new();
    private Mask2D? _itemsGridMask;

    protected override bool PersistStateOnSave => false;

    /// <summary>
    /// Starts at float.MaxValue and is stamped with the current unscaled time once closing begins.
    /// </summary>
    private float _close = float.MaxValue;

    private Vector2 _itemGridPosition = Vector2.Zero;

    public NpcGiftItemStateMachine()
    {
        State(MainInput);
    }

    public NpcGiftItemStateMachine(NpcId id) : this()
    {
        _id = id;
    }

    private IEnumerator<Wait> MainInput()
    {
        var save = SaveServices.GetOrCreateSave();

        RefreshItems(save);

        _open = Game.NowUnscaled;

        // Labels follow the filtered list in order, so menu index i is _playerItemsFiltered[i].
        _menu = new MenuInfo(_playerItemsFiltered.Select(i => i.UpperCaseName))
        {
            VisibleItems = 4,
            CapacityToShowUi = 4,
            Sounds = LibraryServices.GetUiSoundDatabase().BaseMenu
        };
        Entity.SetCustomDraw(Draw);

        // Zooms toward 1.05; both exit paths call this again with 1 to undo it.
        RoadEffectServices.StartZoomFromCurrent(World, 1.05f, 1f);

        // The freeze is disposed whenever the routine ends, including the yield break after a
        // gift.
        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        while (true)
        {
            if (Game.Input.HorizontalMenu(ref _menu, PlayerInput.SimpleMenuFlags.Confirm))
            {
                // TryGet guards an out-of-range selection, such as an empty list, which ends the
                // menu through the normal closing steps.
                if (!(_playerItemsFiltered.TryGet(_menu.Selection) is RuntimeItem item))
                {
                    break;
                }

                // The menu loop resumes only after the confirmation routine finishes.
                yield return Wait.ForRoutine(ConfirmInteraction(save, item));

                // After a delivered gift the machine closes at once, without the 0.1 second delay
                // of the cancel path.
                if (_exit)
                {
                    RoadEffectServices.StartZoomFromCurrent(World, 1f, 1f);
                    Entity.RemoveCustomDraw();
                    Entity.RemoveStateMachine();
                    yield break;
                }
            }

            // Either cancel signal falls through to the closing steps below.
            if (_menu.Canceled || Game.Input.PressedAndConsume(InputButtons.Cancel))
            {
                break;
            }

            yield return Wait.NextFrame;
        }

        _close = Game.NowUnscaled;
        RoadEffectServices.StartZoomFromCurrent(World, 1f, 1f);

        // The draw callback stays for 0.1 seconds after the close time is stamped.
        yield return Wait.ForSeconds(0.1f);

        Entity.RemoveCustomDraw();
        Entity.RemoveStateMachine();
    }

    private IEnumerator<Wait> ConfirmInteraction(RoadSaveData save, RuntimeItem item)
    {
        _choosingItem = item;
        _showConfirmationStart = Game.NowUnscaled;
        _confirming = true;


        // Clears pending input so the press that picked the item is not read again as Submit.
        Game.Input.ConsumeAll();
        while (true)
        {
            // Confirming using gifts
            if (Game.Input.PressedAndConsume(InputButtons.Submit))
            {
                _close = Game.NowUnscaled;
                yield return Wait.ForSeconds(0.1f);
                // The draw goes away after 0.1 seconds, then 0.25 more seconds pass before the
                // gift is delivered.
                Entity.RemoveCustomDraw();

                yield return Wait.ForSeconds(0.25f);

                Entity? vendorEntity = NpcServices.FindEntityWithNpcId(World, _id);
                // An inactive or missing NPC entity is handled like one with no Gift child.
                Entity? giftInteraction = vendorEntity is not null && vendorEntity.IsActive ? vendorEntity.TryFetchChild("Gift") : null;
                if (giftInteraction is not null)
                {
                    // Frozen gift interaction - use the same gift interaction that was used during dialogue
                    giftInteraction.SendOnGiftMessage(item.AssetGuid);
                }
                else
                {
                    // Gift disabled or no gift interaction - use old system, get the gift message from the npc profile
                    var giftResponse = save.GiftNpc(World, _id, item.AssetGuid, out bool disallowed);
                    // Only a non-null response stores the lowercased item name, triggers the
                    // give-item interaction and runs the talk routine.
                    if (giftResponse is not null)
                    {
                        SaveServices.SetGameplayValue("GiftName", item.UpperCaseName.ToLower());


                        // Trigger!
                        Interactions.GiveItemInteraction.Trigger(World, _id, item.AssetGuid, 1, false);

                        // Talk about the item first
                        yield return Wait.ForRoutine(Talk(giftResponse.Value));

                        yield return Wait.NextFrame;
                    }
                }

                // Set in both delivery branches so MainInput tears down right after this routine
                // returns.
                _exit = true;
                yield break;
            }

            // Exit
            if (Game.Input.PressedAndConsume(InputButtons.Cancel) || Game.Input.GetAxis(InputAxis.Pointer).Pressed)
            {
                // Cancel or a pointer press backs out to the item list.
                break;
            }

            yield return Wait.NextFrame;
        }

        // Restamps the confirmation time with _confirming cleared, then waits 0.2 seconds before
        // the menu loop resumes.
        _showConfirmationStart = Game.NowUnscaled;
        _confirming = false;
        yield return Wait.ForSeconds(0.2f);
    }

    private void RefreshItems(RoadSaveData save)
    {
        _playerItemsFiltered.Clear();
        // Replaces the list with the save's giftable items for this NPC; it runs once, when the
        // menu opens.
        _playerItemsFiltered.AddRange(save.FetchItemsForGift(World, _id));
    }

    public override void OnDestroyed()
    {
        // Releases the grid mask, if one was created, when the state machine is destroyed.
        _itemsGridMask?.Dispose();
    }
}
