/*
 * Decides when a break-taking spot in the world can be used and opens the break UI when the player
 * interacts with it. The state machine alternates between Idle, which shows a warning prompt or
 * disables the interaction, and Interactive, which shows the real prompt and tracks per-frame
 * cooldown. Both states poll IsInteractive each frame, and it combines day, time slot, stamina and
 * any stop-day-time entity. Interaction is refused up front when a blackboard DisableRule matches.
 * The cooldown state lives in _onCooldown so that its enter and exit effects run once per change.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Components;
using Road.Components.Interactions;
using Road.Core;
using Road.Services;
using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using System.Collections;
using System.Collections.Generic;
using Road.StateMachines.Ui;

namespace Road.StateMachines;

[Requires(typeof(BreakActivityIdComponent))]
[EventMessages(EventMessageAttributeFlags.DontRemoveOnHalt, "open", "close")]
public class TakeABreakTable : StateMachine
{
    /// <summary>
    /// Entity id of the open break UI, or -1 when none is open; it blocks a second UI from opening
    /// while one exists.
    /// </summary>
    private int _uiEntityId = -1;

    [Default("Link chest"), Serialize, GameAssetId<ChestAsset>]
    private readonly Guid? _linkedChest = default;

    /// <summary>
    /// Label shared by the interactive prompt and every warning prompt.
    /// </summary>
    [Serialize] private readonly LocalizedString _localizedInteractionName = new();
    /// <summary>
    /// Time slots checked with save.Time.HasFlag; Morning and Afternoon unless serialized
    /// otherwise.
    /// </summary>
    [Serialize] private readonly TimeSlotFlags _availableTime = Road.Core.TimeSlotFlags.Morning | Road.Core.TimeSlotFlags.Afternoon;

    [Serialize] private readonly ImmutableArray<BreakActivityInfo>? _startingActivities = default;
    /// <summary>
    /// When null, every day passes the day check in IsInteractive and Idle.
    /// </summary>
    [Serialize] private readonly DaysOfWeek? _availableDays = default;

    /// <summary>
    /// Per-table blackboard rules, checked after the global tracker rules in IsTakeABreakAllowed.
    /// </summary>
    [Serialize] public readonly ImmutableArray<DisableRule>? DisableOnRules = null;

    [Serialize] public readonly Requirements? Requirements = null;

    [Serialize] public readonly TakeABreakRules Rules = default;

    [Serialize] public readonly CooldownProperties? Cooldown;

    /// <summary>
    /// Lazily filled by IsOnCooldown from the tracker info, falling back to a default instance, so
    /// the lookup runs once.
    /// </summary>
    private BreakActivityUseAgainAfter? _canBeUsedEvery = null;
    /// <summary>
    /// Guards ApplyOnCooldown and UnapplyOnCooldown so their interactions and hide/show run only
    /// when the state actually flips.
    /// </summary>
    private bool _onCooldown = false;

    protected override bool PersistStateOnSave => false;

    public TakeABreakTable()
    {
        State(Idle);
    }

    protected override void OnMessage(IMessage message)
    {
        if (message is InteractMessage interactMessage)
        {
            // The save is fetched before the rule check because IsInteractive needs it.
            var save = SaveServices.GetOrCreateSave();

            // A matching disable rule spawns a dialog entity that plays the rule's reaction as the
            // player, instead of opening the UI.
            if (!IsTakeABreakAllowed(out var rule))
            {
                var situation = World.AddEntity();
                situation.SetSituation(rule.Value.Reaction);
                situation.SetStateMachine(new StateMachineComponent<RoadDialogStateMachine>(new RoadDialogStateMachine(true)));
                situation.SetSpeaker(LibraryServices.GetRoadLibrary().PlayerSpeaker);
            }
            else if (IsInteractive(save) && _uiEntityId == -1)
            {
                // The UI entity receives this entity's id plus the linked chest and starting
                // activities, so the UI can work with this table.
                var takeBreakUi = World.AddEntity(new IComponent[]
                {
                    new StateMachineComponent<TakeABreakUi>(new TakeABreakUi(Entity.EntityId) { LinkedChest = _linkedChest, StartingActivities = _startingActivities }),
                    new RenderUiComponent()
                });
                // The table's break activity id is copied to the UI, falling back to the generic
                // location id when it is absent.
                if (Entity.TryGetBreakActivityId() is BreakActivityIdComponent breakActivityId)
                {
                    takeBreakUi.SetBreakActivityId(breakActivityId);
                }
                else
                {
                    takeBreakUi.SetBreakActivityId(BreakActivityLocationId.Generic);
                }
                if (Entity.TryGetEventListener() is EventListenerComponent eventListener)
                {
                    takeBreakUi.SetEventListener(eventListener);
                }
                // The UI id is stored before restarting Idle. Interactive clears it to -1 on
                // entry, so the guard above only holds until Idle moves back to Interactive.
                _uiEntityId = takeBreakUi.EntityId;
                Transition(Idle);
            }
        }
    }

    /// <summary>
    /// Resets the highlight, arrow and disable flag, then shows a warning for why the table is
    /// unavailable. Days are checked first, then night or Never outside the allowed time, then the "too
    /// soon" case.
    /// </summary>
    private IEnumerator<Wait> Idle()
    {
        // The parent may carry a highlight from a previous interactive phase.
        Entity?.TryFetchParent()?.RemoveHighlightSprite();
     
        SetArrowUi(false);

        var ui = LibraryServices.GetUiSkin();
        var save = SaveServices.GetOrCreateSave();

        // When true, the loop below enters Interactive on its first check without waiting for
        // IsInteractive.
        bool skipCooldown = false;

        // The disable flag is cleared first so a warning prompt set below stays usable; only the
        // final else branch disables again.
        Entity.RemoveDisableInteractOnButtonPress();

        if (!IsInteractive(save))
        {
            if (_availableDays != null && !save.Time.HasFlag(_availableDays.Value))
            {
                Entity.SetInteractOnButtonPress(0, _localizedInteractionName, highlightOnRange: true, new (ui.UiStrings.TextUnavailable, ui.NotAllowed.Guid));
            }
            else if (!save.Time.HasFlag(_availableTime) && (save.Time.Slot == TimeSlot.Night || save.Time.Slot == TimeSlot.Never))
            {
                var warningText = save.Time.Slot == TimeSlot.Never?
                     ui.UiStrings.TextOnCursed : ui.UiStrings.TextOnTooLate;
                Entity.SetInteractOnButtonPress(0, _localizedInteractionName, highlightOnRange: true, new(warningText, ui.NotAllowed.Guid));
            }
            else if (World.TryGetUniqueEntityStopDayTime() == null)
            {
                skipCooldown = save.Time.Slot == TimeSlot.Night;
                Entity.SetInteractOnButtonPress(
                    0, 
                    _localizedInteractionName, 
                    highlightOnRange: true, 
                    new(ui.UiStrings.TextOnTooSoon, ui.NotAllowed.Guid));
            }
            else
            {
                Entity.SetDisableInteractOnButtonPress();
            }

            // With HideOnNotAllowed, the unavailable table is marked on cooldown and made
            // invisible. Interactive undoes both on entry.
            if (Rules.HasFlag(TakeABreakRules.HideOnNotAllowed))
            {
                ApplyOnCooldown();
                Hide();
            }
        }

        // One frame passes before polling so the prompt set above is in place first.
        yield return Wait.NextFrame;

        while (true)
        {
            if (skipCooldown || IsInteractive(save))
            {
                yield return GoTo(Interactive);
            }

            yield return Wait.NextFrame;
        }
    }

    private IEnumerator<Wait> Interactive()
    {
        // Entering Interactive clears the open-UI marker, so a new UI can be opened by the next
        // interaction.
        _uiEntityId = -1;

        if (Rules.HasFlag(TakeABreakRules.HideOnNotAllowed))
        {
            UnapplyOnCooldown();
            Show();
        }

        var ui = LibraryServices.GetUiSkin();
        var save = SaveServices.GetOrCreateSave();

        // At or below this stamina, the child arrow is activated to point the player to the table.
        const float StaminaThreshold = 1f;

        // Requirements apply only to the interactive prompt. The warning prompts set in Idle do
        // not carry Requirements.
        var interact = new InteractOnButtonPressComponent(
            2,
            new InteractionInfo(_localizedInteractionName, ui.Icons.Timer),
            !Rules.HasFlag(TakeABreakRules.DoNotHighlight),
            false,
            InteractOnRangeProperties.None)
        {
            Requirements = Requirements
        };

        Entity.SetInteractOnButtonPress(interact);
        Entity.RemoveDisableInteractOnButtonPress();

        yield return Wait.NextFrame;

        while (true)
        {
            // Leaves for Idle as soon as the table stops being usable, which rebuilds the warning
            // prompt.
            if (!IsInteractive(save))
            {
                yield return GoTo(Idle);
            }

            if (save.Stamina <= StaminaThreshold)
            {
                SetArrowUi(true);
            }

            // Cooldown is checked every frame. The flag inside Apply/Unapply keeps the side
            // effects from repeating.
            if (IsOnCooldown(save))
            {
                ApplyOnCooldown();
            }
            else
            {
                UnapplyOnCooldown();
            }

            yield return Wait.NextFrame;
        }
    }

    private bool IsInteractive(RoadSaveData save)
    {
        // The checks run in order and the first decisive one wins. Example: Total 0.003 with
        // stamina 0.8 gives false, since 0.003 is not above 0.005 and 0.8 is above 0.5. The same
        // time with stamina 0.4 gives true when the slot matches _availableTime.
        const float StartDayThreshold = 0.0f;
        const float EndDayThreshold = 0.005f;

        const float MaxStaminaThenAnyTime = 0.5f;

        float currentTime = save.Time.Total;

        if (World.TryGetUniqueEntityStopDayTime() != null) // we do not want them of change day
        {
            return false;
        }

        if (_availableDays != null )
        {
            if (!save.Time.HasFlag(_availableDays.Value))
            {
                return false;
            }
        }

        // In the Never slot the table is refused unless _availableTime includes its flag.
        if (save.Time.Slot == TimeSlot.Never)
        {
            if (!save.Time.HasFlag(_availableTime))
            {
                return false;
            }
        }

        // A night slot in _availableTime is accepted before any time-of-day or stamina check.
        if ((save.Time.HasFlag(_availableTime)) && save.Time.Slot == TimeSlot.Night)
        {
            return true;
        }

        // Exactly zero stamina allows use at any Total, as long as the slot flag matches.
        if (save.Stamina == 0f)
        {
            if (save.Time.HasFlag(_availableTime))
            {
                return true;
            }
        }

        if (currentTime < StartDayThreshold)
        {
            return false;
        }

        // Past the start-of-day threshold, or with stamina at or below 0.5, only the slot flag
        // must match.
        if (currentTime > EndDayThreshold || save.Stamina <= MaxStaminaThenAnyTime)
        {
            if (save.Time.HasFlag(_availableTime))
            {
                return true;
            }
        }

        return false;
    }

    private void SetArrowUi(bool active)
    {
        // Does nothing when no child named "Arrow" exists.
        if (Entity.TryFetchChild("Arrow") is Entity arrow)
        {
            if (active)
            {
                arrow.Activate();
            }
            else
            {
                arrow.Deactivate();
            }
        }
    }
    
    /// <summary>
    /// Returns false with the first matching rule. Global tracker rules take precedence over the
    /// table's own DisableOnRules, and a null DisableOnRules means only the global rules apply.
    /// </summary>
    private bool IsTakeABreakAllowed([NotNullWhen(false)] out DisableRule? result)
    {
        result = null;

        var trackerRules = LibraryServices.GetRoadLibrary().BreakActivitiesTracker.Asset.DisableOnRules;

        foreach (var rule in trackerRules)
        {
            if (BlackboardHelpers.Match(World, rule.Conditions))
            {
                result = rule;
                return false;
            }
        }

        if (DisableOnRules is not ImmutableArray<DisableRule> rules)
        {
            return true;
        }

        foreach (var rule in rules)
        {
            if (BlackboardHelpers.Match(World, rule.Conditions))
            {
                result = rule;
                return false;
            }
        }

        return true;
    }

    private void ApplyOnCooldown()
    {
        if (_onCooldown)
        {
            return;
        }

        // Each OnCooldown interaction runs with this entity as both interactor and target.
        if (Cooldown is CooldownProperties cooldownProperties)
        {
            foreach (var interactiveComponent in cooldownProperties.OnCooldown)
            {
                interactiveComponent.Interact(World, Entity, Entity);
            }
        }

        if (Rules.HasFlag(TakeABreakRules.HideOnCooldown))
        {
            Hide();
        }
       
        _onCooldown = true;
    }

    private void UnapplyOnCooldown()
    {
        if (!_onCooldown)
        {
            return;
        }

        if (Cooldown is CooldownProperties cooldownProperties)
        {
            foreach (var interactiveComponent in cooldownProperties.BackFromCooldown)
            {
                interactiveComponent.Interact(World, Entity, Entity);
            }
        }

        if (Rules.HasFlag(TakeABreakRules.HideOnCooldown))
        {
            Show();
        }

        _onCooldown = false;
    }

    /// <summary>
    /// A busy root entity keeps its alpha, but the interaction is disabled either way.
    /// </summary>
    private void Hide()
    {
        var rootEntity = EntityServices.FindRootEntity(Entity);

        if (rootEntity.HasBusy())
        {
            Entity.SetDisableInteractOnButtonPress();
            return;
        }

        rootEntity.SetAlpha(0);
        Entity.SetDisableInteractOnButtonPress();
    }

    /// <summary>
    /// Show removes the alpha component entirely instead of setting it back to 1.
    /// </summary>
    private void Show()
    {
        EntityServices.FindRootEntity(Entity).RemoveAlpha();
        Entity.RemoveDisableInteractOnButtonPress();
    }

    private bool IsOnCooldown(RoadSaveData save)
    {
        // The use-again period is resolved on the first call only. A missing activity id or
        // tracker entry falls back to a default BreakActivityUseAgainAfter.
        if (_canBeUsedEvery is null)
        {
            if (Entity.TryGetBreakActivityId() is not BreakActivityIdComponent breakActivityId)
            {
                _canBeUsedEvery = new BreakActivityUseAgainAfter();
                return false;
            }
            
            if (LibraryServices.GetRoadLibrary().BreakActivitiesTracker.Asset.TryGetInfo(breakActivityId.Id) 
                is not BreakActivityLocationInfo breakActivityLocation)
            {
                _canBeUsedEvery = new BreakActivityUseAgainAfter();
                return false;
            }

            _canBeUsedEvery = breakActivityLocation.CanUseAfter ?? new BreakActivityUseAgainAfter();
        }

        // A table with no recorded last use is never on cooldown.
        if (Entity.TryGetLastUsedAtTimeSlot() is not LastUsedAtTimeSlotComponent lastUsed)
        {
            return false;
        }

        // Any nonzero result from TimeServices.CanBreakActivityBeUsed counts as still on cooldown;
        // zero counts as usable.
        return TimeServices.CanBreakActivityBeUsed(
            _canBeUsedEvery, 
            save.TimeInSlots,
            lastUsed.TimeUsedInSlots) != 0;
    }
}
