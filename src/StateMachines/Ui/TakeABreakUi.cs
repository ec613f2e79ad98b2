/*
 * Runs the take-a-break menu as a state machine. Start freezes the world for the menu, stamps the
 * fade start, registers Draw and hands control to MenuUpdate. After a one-second fade, MenuUpdate
 * builds the menu once from the location's activities, recomputes the health and stamina previews
 * each frame and reacts to input. Submit on a usable activity moves to Confirm, which shows a
 * one-button box and returns to MenuUpdate with _confirmed set. That pass spends the activity,
 * records pending buffs, advances time through AdvanceTime, may save and show a time prompt, then
 * waits for the cinematic border and destroys the entity.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Components;
using Road.Core;
using Road.Core.Ui;
using Road.Services;
using System.Collections.Immutable;
using System.Numerics;
using Bang.Contexts;
using Road.Core.Input;

namespace Road.StateMachines.Ui;

[RuntimeOnly]
[DoNotPersistEntityOnSave]
public partial class TakeABreakUi : StateMachine
{
    /// <summary>
    /// Name of the child entity under the activity place that receives OnBreakActivityChosenMessage
    /// once a break is confirmed.
    /// </summary>
    private const string CutsceneChild = "Cutscene";

    /// <summary>
    /// Passed as the Chest of every requirement check and of the spending call, so supplies held in
    /// that chest count for an activity.
    /// </summary>
    [GameAssetId<ChestAsset>]
    public Guid? LinkedChest { get; init; }
    /// <summary>
    /// Extra activities appended after the location's own list in MakeMenu; null adds none.
    /// </summary>
    public ImmutableArray<BreakActivityInfo>? StartingActivities { get; init; }
    private MenuInfo _confirmMenu = new();
    /// <summary>
    /// A length of zero marks the menu as not built yet: Draw then shows only the fade, and
    /// MenuUpdate builds the menu. Once built, it always holds at least the unselectable bottom
    /// option.
    /// </summary>
    private MenuInfo _menu = new();
    /// <summary>
    /// Activity ids grouped by category in ascending order. Index i is the activity of menu option
    /// i, and the bottom option's index equals this array's length.
    /// </summary>
    private ImmutableArray<Guid> _allActivities = ImmutableArray<Guid>.Empty;
    /// <summary>
    /// Activities that met their requirements when the menu was built, minus Aurora ones at the
    /// Bookshop; CanUseRecipe rejects anything not in this set.
    /// </summary>
    private ImmutableHashSet<Guid> _availableActivities = ImmutableHashSet<Guid>.Empty;
    /// <summary>
    /// Filled by CreateActivityOptions and never cleared, which holds only because the menu is
    /// built a single time.
    /// </summary>
    private readonly Dictionary<BreakActivityCategory, List<Guid>> _activitiesCategorized = new();
    /// <summary>
    /// These five sets reach save.TrackPendingStatus as copies; AdvanceTime first edits _buffsAdded
    /// and _buffsRemoved when an activity skips its non-instant effects.
    /// </summary>
    private readonly HashSet<Guid> _activitiesUnlocked = new();
    private readonly HashSet<Guid> _recipesLearned = new();
    private readonly HashSet<Guid> _buffsAdded = new();
    private readonly HashSet<Guid> _buffsKept = new();
    private readonly HashSet<Guid> _buffsRemoved = new();
    /// <summary>
    /// Buffs counted by the previews: UpdateTargetStamina and UpdateTargetHealth add the modifiers
    /// of the first set and subtract those of the second.
    /// </summary>
    private readonly HashSet<Guid> _buffsAddedToDisplay = new();
    private readonly HashSet<Guid> _buffsRemovedToDisplay = new();
    private readonly List<Guid> _orderedRecipesLearned = new();
    private readonly List<Guid> _orderedBuffsAddedToDisplay = new();
    private readonly List<Guid> _orderedBuffsKeptToDisplay = new();
    private readonly List<Guid> _orderedBuffsRemovedToDisplay = new();

    /// <summary>
    /// Preview values recomputed on every menu frame; with no activity selected they equal the
    /// save's current values.
    /// </summary>
    private int _targetStamina;
    private int _targetMaxStamina;

    private int _targetHealth;
    private int _targetMaxHealth;
    /// <summary>
    /// Unscaled time at which Start ran; DrawFadeout fades over the following second, and
    /// MenuUpdate waits that second before taking input.
    /// </summary>
    private float _start;
    /// <summary>
    /// Opening time of the confirmation box, from which Draw derives the box's quarter-second
    /// animation.
    /// </summary>
    private float _showConfirmationStart;
    private bool _showConfirmation;
    private bool _confirmed;
    private string? _categoryName;
    /// <summary>
    /// Vertical pixels per menu row; Draw places row i at (i + 1) times this value below the
    /// category title.
    /// </summary>
    private int _activitiesHeight = 11;
    /// <summary>
    /// The highlighted or submitted activity. It is Guid.Empty while the bottom option is selected,
    /// which makes both previews fall back to the current save values.
    /// </summary>
    private Guid _activity = Guid.Empty;

    private CalendarEventUnlockedInfo? _calendarUnlocked;
    /// <summary>
    /// float.MaxValue until Confirm confirms a break.
    /// </summary>
    private float _submittedApplyBreak = float.MaxValue;
    /// <summary>
    /// When false, DrawBar draws full bars and a question mark instead of numbers.
    /// </summary>
    private bool _showStaminaAndHealthNumbers = true;

    private CustomInfoUnlocked? _unlockCustom;
    /// <summary>
    /// Unscaled time of the last rejected submit or exit; a submit within 0.16666 seconds of it is
    /// ignored.
    /// </summary>
    private float _failClick;
    /// <summary>
    /// Id of the activity place in the World, given by the second constructor. It is looked up for
    /// its last-used slot, its cutscene child and the Porch checks, and it is the target of instant
    /// effects.
    /// </summary>
    private readonly int _activityEntityId = -1;
    /// <summary>
    /// Location read from this entity's BreakActivityId when the menu is built; null leaves the
    /// menu with only the bottom option.
    /// </summary>
    private BreakActivityLocationId? _id;
    /// <summary>
    /// True unless the location has DelayEffects; it gates instant effects in AdvanceTime and picks
    /// the value Confirm stores.
    /// </summary>
    private bool _applyEffects;
    /// <summary>
    /// Chosen on each confirmation. It is true unless the activity skips the time prompt,
    /// AlwaysSaveImmediately forces it back to true, and it is forced false on the Porch when no
    /// fade to the next slot happens.
    /// </summary>
    private bool _save;
    /// <summary>
    /// Set by AdvanceTime from SkipShowTimeAdvanced; MenuUpdate prompts only when this is true and
    /// the time changed since the last prompt.
    /// </summary>
    private bool _showPrompt;
    /// <summary>
    /// Result of TimeServices.CanBreakActivityBeUsed; only 0 leaves the options enabled.
    /// </summary>
    private int _canBeUsedAfter = -1;
    private static Mask2D? _mask;
    private bool _maskInitialized;
    /// <summary>
    /// TimeInSlots captured when the menu is built, then compared against the place's last-used
    /// slot.
    /// </summary>
    private int _currentSlot;
    private FreezeForCutscene? _modalFreeze;

    public TakeABreakUi()
    {
        // Every instance enters Start first.
        State(Start);
    }

    public TakeABreakUi(int activityEntityId) : this()
    {
        _activityEntityId = activityEntityId;
    }

    private IEnumerator<Wait> Start()
    {
        // Freeze the main menu until we get a confirmation: the freeze lasts while the menu runs
        // and ends with it (OnDestroyed).
        _modalFreeze ??= new FreezeForCutscene(World);

        _start = Game.NowUnscaled;
        // Draw runs from now on, even before the menu exists, so the fade shows while input is
        // still being held back.
        Entity.SetCustomDraw(Draw);

        yield return GoTo(MenuUpdate);
    }

    /// <summary>
    /// The screen fades in; then the location's activities are listed under its category, the selected one lit, and
    /// the confirmation box shows while it is asked.
    /// </summary>
    private void Draw(RenderContext render)
    {
        DrawFadeout(render);
        if (_menu.Length == 0)
        {
            return;
        }

        // The block is 160 pixels wide and centred on the camera, the same width as the
        // confirmation box.
        Point position = new(render.Camera.Width / 2 - 80, 40);
        if (_categoryName is not null)
        {
            render.UiBatch.DrawText((int)RoadFonts.PixelFont, _categoryName, position, new DrawInfo(Road.Core.Palette.Colors[4], 0.9f));
        }

        // The last option is the unselectable one at the bottom.
        for (int i = 0; i < _menu.Length - 1; i++)
        {
            // The selected row uses palette color 4 and the others color 2; rows start one row
            // below the title.
            render.UiBatch.DrawText((int)RoadFonts.PixelFont, _menu.Options[i].Text, position + new Point(8, (i + 1) * _activitiesHeight),
                new DrawInfo(Road.Core.Palette.Colors[i == _menu.Selection ? 4 : 2], 0.9f));
        }

        if (_showConfirmation)
        {
            // The box sits two rows below the last drawn activity. With three activities plus the
            // bottom option, Length is 4, the rows sit at 11, 22 and 33, and the box sits at 55.
            DrawConfirmBox(render, new IntRectangle(position + new Point(0, (_menu.Length + 1) * _activitiesHeight), new Point(160, 34)),
                Calculator.ClampTime(Game.NowUnscaled - _showConfirmationStart, 0.25f));
        }
    }

    private IEnumerator<Wait> MenuUpdate()
    {
        while (true)
        {
            // Wait for a fade
            while (_start + 1 > Game.NowUnscaled)
            {
                yield return Wait.NextFrame;
            }

            // Fetched on each frame and captured by SelectActivity below.
            var library = LibraryServices.GetRoadLibrary();
            var save = SaveServices.GetOrCreateSave();
            // The menu is built lazily on the first frame after the fade, then the first activity is
            // selected and UpdateInfo fills the preview sets.
            if (_menu.Length == 0)
            {
                _id = Entity.TryGetBreakActivityId()?.Id;
                _currentSlot = save.TimeInSlots;
                _menu = MakeMenu();
                SelectActivity();
            }

            // Recomputed every frame so the previews follow the current selection and save.
            UpdateTargetStamina(save);
            UpdateTargetHealth(save);

            if (World.TryGetUniqueEntityPlayer() is not Entity player)
            {
                // Without a player, the routine ends here and no choice is applied.
                yield break;
            }

            if (_confirmed)
            {
                // Save effects with Confirm button, but show prompt AFTER it 
                bool fadeToNextSlot = false;
                if (Game.Data.TryGetAsset<BreakActivityAsset>(_activity) is BreakActivityAsset confirmedActivity)
                {
                    // With SkipShowTimeAdvanced alone there is no save; with both flags, or with
                    // neither, there is a save. A missing asset leaves _save at its earlier value.
                    _save = !confirmedActivity.Flags.HasFlag(BreakActivityFlags.SkipShowTimeAdvanced) || confirmedActivity.Flags.HasFlag(BreakActivityFlags.AlwaysSaveImmediately);
                }
                if (World.TryGetEntity(_activityEntityId) is Entity activityEntity &&
                    activityEntity.TryGetBreakActivityId() is BreakActivityIdComponent act &&
                    LibraryServices.IsSpecificBreakActivity(activityEntity, BreakActivityLocationId.Porch))
                {
                    // On the Porch, the break fades to the next slot unless the pretend cycle was
                    // skipped; when it was skipped, nothing is saved here.
                    fadeToNextSlot = !SaveServices.DidSkipPretendCycle(save);
                    if (!fadeToNextSlot)
                    {
                        _save = false;
                    }
                }

                ShowCinematicBorder();

                // Cleared right away so this branch cannot run twice.
                _confirmed = false;
                if (_save)
                {
                    SaveServices.CreateSaveGame(World).SendStartMessage();
                }

                // The place remembers when it was used (for its cooldown), and its cutscene hears
                // which activity was chosen.
                World.TryGetEntity(_activityEntityId)?.SetLastUsedAtTimeSlot(save.TimeInSlots);
                // The last-used slot is stored before AdvanceTime, so the place's cooldown counts
                // from the slot in which the break was taken.
                AdvanceTime(save);
                // Sent after time has advanced and the effects are applied, and only to the
                // place's Cutscene child.
                World.TryGetEntity(_activityEntityId)?.TryFetchChild(CutsceneChild)?.SendMessage(new Road.Messages.OnBreakActivityChosenMessage(_activityEntityId, _activity));

                if (fadeToNextSlot)
                {
                    // Overrides the value AdvanceTime just wrote, so a Porch fade always leaves it
                    // false.
                    SaveServices.SetGameplayValue("SkippedLastCycleBeforeDone", false);

                    // The prompt shows the time slot that the break led to.
                    yield return Wait.ForRoutine(ShowTimePrompt(save));
                }
                else if (_showPrompt && save.Time != save.LastTimePrompted)
                {
                    // The time advanced by AdvanceTime is prompted once.
                    yield return Wait.ForRoutine(ShowTimePrompt(save));
                }

                // Exiting is held until the cinematic border exists, so the menu never closes
                // before the border covers the screen.
                while (World.TryGetUniqueEntityCinematicBorder() is null)
                {
                    yield return Wait.NextFrame;
                }

                Entity.Destroy();

                _failClick = Game.NowUnscaled;
                yield break;
            }
            else if (Game.Input.Pressed(InputButtons.Cancel) ||
                Game.Input.Pressed(InputButtons.Interact) ||
                Game.Input.Pressed(InputButtons.Attack))
            {
                // Leaving from the Porch waits for any running time prompt, brings up the border
                // and saves; leaving any other place just closes the menu.
                if (World.TryGetEntity(_activityEntityId) is Entity entity &&
                    entity.TryGetBreakActivityId() is BreakActivityIdComponent location &&
                    LibraryServices.IsSpecificBreakActivity(entity, BreakActivityLocationId.Porch))
                {
                    while (!save.LastTimePromptFinished)
                    {
                        yield return Wait.NextFrame;
                    }

                    ShowCinematicBorder();
                    while (World.TryGetUniqueEntityCinematicBorder() is null)
                    {
                        yield return Wait.NextFrame;
                    }

                    SaveServices.CreateSaveGame(World).SendStartMessage();
                }

                Entity.Destroy();
                _failClick = Game.NowUnscaled;

                yield break;
            }
            else
            {
                // The 0.16666-second gap is a debounce after a rejected submit.
                if (Game.Input.Pressed(InputButtons.Submit) &&
                    !_showConfirmation &&
                    Game.NowUnscaled - _failClick > 0.16666f)
                {
                    // Pressed submit
                    Guid activity = _menu.Selection < _allActivities.Length ? _allActivities[_menu.Selection] : Guid.Empty;
                    // The bottom option's index equals _allActivities.Length, so it maps to
                    // Guid.Empty. A rejected submit restarts the debounce.
                    if (CanUseRecipe(activity))
                    {
                        // The activity submitted is the one confirmed, also when the selection
                        // never moved.
                        _activity = activity;
                        yield return GoTo(Confirm);
                    }
                    else
                    {
                        _failClick = Game.NowUnscaled;
                    }
                }

                // Navigation is ignored while the confirmation box shows; a changed selection
                // refreshes _activity and the previews.
                if (!_showConfirmation && Game.Input.GetAxis(InputAxis.Ui).Pressed)
                {
                    // Pressed any menu direction
                    if (Game.Input.VerticalMenu(ref _menu, PlayerInput.SimpleMenuFlags.None))
                    {
                        SelectActivity();
                    }
                }
            }
            yield return Wait.NextFrame;

            // A local function, so it shares this iteration's library and save. It is called once
            // when the menu is built and again on every selection change.
            void SelectActivity()
            {
                // Update the activity we selected
                if (_menu.Selection < _menu.Length - 1)
                {
                    // Valid because option i and _allActivities[i] are the same activity.
                    _activity = _allActivities[_menu.Selection];
                }
                else
                {
                    _activity = Guid.Empty;
                }

                UpdateInfo(library, save);
            }
        }
    }

    private IEnumerator<Wait> Confirm()
    {
        // Stamped so Draw animates the box from the moment it opens.
        _showConfirmationStart = Game.NowUnscaled;
        _showConfirmation = true;
        _confirmMenu = MenuServices.CreateMenuInfo(1);

        while (true)
        {
            if (Game.Input.Pressed(InputButtons.Cancel))
            {
                // Cancel leaves the box without confirming, and MenuUpdate goes back to taking
                // input.
                break;
            }

            if (Game.Input.VerticalMenu(ref _confirmMenu, PlayerInput.SimpleMenuFlags.None))
            {
                if (_confirmMenu.Selection == 0)
                {
                    // Confirm
                    _confirmed = true;
                    // Replacing float.MaxValue tells DrawFadeout that a break was confirmed: 0.12
                    // when effects apply now, 0.2 when they are delayed.
                    _submittedApplyBreak = _applyEffects ? 0.12f : 0.2f;
                }
                break;
            }

            yield return Wait.NextFrame;
        }

        // Back to the menu, which goes on with the break once confirmed.
        _showConfirmation = false;
        // MenuUpdate restarts from its top. The menu is already built and the fade wait has
        // passed, so the confirmed branch runs on its first frame.
        yield return GoTo(MenuUpdate);
    }

    /// <summary>
    /// Shows the time prompt for the current time and waits for it to go away.
    /// </summary>
    private IEnumerator<Wait> ShowTimePrompt(RoadSaveData save)
    {
        // Marked before the prompt spawns, so the check in MenuUpdate does not show it again for
        // the same time.
        save.LastTimePrompted = save.Time;
        // The prompt entity runs its own state machine and is left out of saves; this routine just
        // waits until it is destroyed.
        Entity prompt = World.AddEntity(new StateMachineComponent<AdvanceTimePrompt>(), new Murder.Components.DoNotPersistEntityOnSaveComponent());
        while (!prompt.IsDestroyed)
        {
            yield return Wait.NextFrame;
        }
    }

    /// <summary>
    /// Passes only if the activity was available when the menu was built, its asset still loads and
    /// its requirements are met right now with LinkedChest.
    /// </summary>
    private bool CanUseRecipe(Guid value)
    {
        if (!_availableActivities.Contains(value))
        {
            return false;
        }

        if (Game.Data.TryGetAsset<BreakActivityAsset>(value) is not BreakActivityAsset activity)
        {
            return false;
        }

        return ItemServices.HasRequirements(activity, new() { Chest = LinkedChest });
    }

    /// <summary>
    /// Applies a confirmed break: it spends the cost, may apply instant effects, settles the
    /// pending buff sets, refills stamina, records the sets in the save and moves time forward.
    /// </summary>
    private void AdvanceTime(RoadSaveData save)
    {
        if (World.TryGetUniqueEntityPlayer() is not Entity player)
        {
            // With no player, nothing is spent and time stays where it is.
            return;
        }

        // An unknown activity still refills stamina and advances time.
        bool advanceTime = true;

        // Update break
        if (Game.Data.TryGetAsset<BreakActivityAsset>(_activity) is BreakActivityAsset breakActivity)
        {
            ItemServices.SpendBreakActivity(World, breakActivity, new() { Chest = LinkedChest });
            if (_applyEffects)
            {
                // Effects target the activity place when it exists, and this menu entity
                // otherwise.
                ActivityServices.ApplyActivityInstantEffects(breakActivity, World, save, World.TryGetEntity(_activityEntityId) ?? Entity);
            }

            advanceTime = !breakActivity.Flags.HasFlag(BreakActivityFlags.SkipAdvanceTime);
            _showPrompt = !breakActivity.Flags.HasFlag(BreakActivityFlags.SkipShowTimeAdvanced);

            // For example, a buff that was both added and kept is dropped from added and put in
            // removed, while a buff listed in RemoveBuffs is dropped from removed, so it stays.
            if (breakActivity.Flags.HasFlag(BreakActivityFlags.SkipApplyingNonInstantEffects) && breakActivity.Effect is PlayerEffect effect)
            {
                // Remove these buffs we just though about adding
                if (effect.AddBuffs is not null)
                {
                    foreach (var buff in effect.AddBuffs.Value)
                    {
                        _buffsAdded.Remove(buff);

                        // We don't need to worry about clearing kept buffs, but we need to readd any buffs that might
                        // have been removed
                        if (_buffsKept.Contains(buff))
                        {
                            _buffsRemoved.Add(buff);
                        }
                    }
                }

                if (effect.RemoveBuffs is not null)
                {
                    // Readd buffs that we removed earlier, that we're removing again
                    foreach (var buff in effect.RemoveBuffs.Value)
                    {
                        _buffsRemoved.Remove(buff);
                    }
                }
            }

            GameLogger.Log($"Taking a break of {breakActivity.LocalizedActivityName} at {save.Time.TimeRatio}.");
        }

        SkillServices.UpdatePlayerPassives(World);

        // Stamina is refilled to the maximum with modifiers, without an alert, before the pending
        // buffs are tracked.
        save.SetStamina(World, save.MaxStaminaWithModifiers, StaminaAlertStyle.NoAlert);

        // A ratio within 0.01 of the slot's maximum counts as the first pretend cycle; for
        // example, 0.995 against a maximum of 1 counts, and 0.9 does not.
        bool isFirstPretendCycle = Math.Abs(save.Time.TimeRatio - save.Time.MaximumTimeRatioForSlot) < 0.01f;
        SaveServices.SetGameplayValue("SkippedLastCycleBeforeDone", !isFirstPretendCycle);

        // The mutable sets are copied into new immutable sets, so later edits to these fields do
        // not reach the save.
        save.TrackPendingStatus(
            _activitiesUnlocked.ToArray().ToImmutableHashSet(),
            _recipesLearned.ToArray().ToImmutableHashSet(),
            _buffsAdded.ToArray().ToImmutableHashSet(),
            _buffsKept.ToArray().ToImmutableHashSet(),
            _buffsRemoved.ToArray().ToImmutableHashSet()
            );

        if (advanceTime)
        {
            // Skipped when the activity has SkipAdvanceTime.
            save.AdvanceTime(World);
        }
    }

    private void DrawFadeout(RenderContext render)
    {
        // Fraction of the first second since Start, from 0 to 1. The cover's height is the camera
        // height times BackIn of the remainder, so it starts full and shrinks to nothing.
        float fadeIn = Calculator.ClampTime(_start, Game.NowUnscaled, 1f);
        // After a confirmation, the cover is drawn at depth 0.99 instead of 1.
        if (_submittedApplyBreak != float.MaxValue)
        {
            render.UiBatch.DrawRectangle(new Rectangle(0, 0, render.Camera.Width, render.Camera.Height * Ease.BackIn(1f - fadeIn)),
            Road.Core.Palette.Colors[1], 0.99f);
        }
        else
        {
            render.UiBatch.DrawRectangle(new Rectangle(0, 0, render.Camera.Width, render.Camera.Height * Ease.BackIn(1f - fadeIn)),
            Road.Core.Palette.Colors[1], 1f);
        }
    }

    private void DrawConfirmBox(RenderContext render, IntRectangle box, float confirmationFade)
    {
        var ui = LibraryServices.GetUiSkin();

        // Draw background
        render.UiBatch.Draw9Slice(ui.Box.Label, box, new DrawInfo(0.95f));

        var save = SaveServices.GetOrCreateSave();

        var resources = RoadGame.Resources.TakeABreak;

        string message;
        // The text comes from the current time slot; any other slot logs an error and falls back
        // to the Unknown text.
        switch (save.Time.Slot)
        {
            case TimeSlot.Morning:
                message = resources.SpendMorning;
                break;
            case TimeSlot.Afternoon:
                message = resources.SpendAfternoon;
                break;
            case TimeSlot.Night:
                message = resources.SpendNight;
                break;
            case TimeSlot.Never:
                message = resources.SpendNever;
                break;
            default:
                GameLogger.Error("You shouldn't be taking a break a this moment");
                message = RoadGame.Resources.Unknown;
                break;
        }

        // Confirm buttons so far
        var confirmBox = new IntRectangle(box.TopLeft + new Point(8, 7), new Point(box.Width - 16, 20 * Calculator.Remap(confirmationFade, 0.9f, 1f)));

        // Draw the timer sprite
        render.UiBatch.DrawSprite(ui.Timer.Guid, confirmBox.TopLeft + new Point(3, confirmBox.Height / 2f + 7),
            new DrawInfo(0.75f) { Outline = Road.Core.Palette.Colors[4] }, new AnimationInfo("clock"));

        // The button is drawn in the selected style while option 0 is selected. Its rectangle is
        // inset 8 pixels on each side and 7 from the top, with a height of 20 scaled by
        // Calculator.Remap of the fade.
        UiServices.DrawButton(render.UiBatch, confirmBox, message, _confirmMenu.Selection == 0 ? ui.ButtonStyles.SelectableSelected : ui.ButtonStyles.SelectableFocus, 0.87f, new Point(8, 0));
    }

    /// <summary>
    /// Draws a bar going from previousValue out of previousMaxValue to value out of maxValue: a
    /// filled part in barColor, the change in color 7, an icon, and text describing the change.
    /// </summary>
    private void DrawBar(Batch2D batch, IntRectangle rect, UiSkinAsset skin, Guid icon, int value, int maxValue, float previousValue, int previousMaxValue, Color barColor)
    {
        // Twelve pixels of the bar are margin; for example, a width of 112 and a max of 20 give 5
        // pixels per unit.
        float pixelsPerUnit = (rect.Width - 12) / (float)maxValue;

        // Below 1 only when the maximum shrank. With a previous max of 25 and a max of 20, the
        // solid bar covers 0.8 of the width over a faded full bar, and units use that shorter
        // width.
        var prevRatio = Math.Clamp(maxValue / (float)previousMaxValue, 0, 1);
        if (prevRatio < 1)
        {
            // There is a previous max value, so draw it under
            batch.Draw9Slice(skin.PlayerHpBarFaded, rect, NineSliceStyle.Tile, new DrawInfo(0.9f), AnimationInfo.Default);
            batch.Draw9Slice(skin.PlayerHpBar, new Rectangle(rect.X, rect.Y, rect.Width * prevRatio, rect.Height), new DrawInfo(0.8f));
            pixelsPerUnit = (rect.Width * prevRatio - 12) / (float)maxValue;
        }
        else
        {
            batch.Draw9Slice(skin.PlayerHpBar, rect, new DrawInfo(0.8f));
        }

        if (!_showStaminaAndHealthNumbers)
        {
            // Hidden numbers draw as a full bar with no change.
            previousValue = maxValue;
            value = maxValue;
        }

        // At 5 pixels per unit, a previous value of 10 and a value of 14 give 50 pixels of
        // barColor, then 20 pixels of color 7, starting 8 pixels in.
        float xProgress = Math.Clamp(previousValue, 0, maxValue) * pixelsPerUnit;
        float xAddition = value * pixelsPerUnit - xProgress;

        batch.DrawRectangle(new Rectangle(rect.TopLeft + new Point(8, 3), new Vector2(xProgress, 2)), barColor, 0.795f);
        batch.DrawRectangle(new Rectangle(rect.TopLeft + new Point(8 + xProgress, 3), new Vector2(xAddition, 2)), Road.Core.Palette.Colors[7], 0.79f);

        batch.DrawSprite(icon, rect.TopLeft + new Point(4, 4), new DrawInfo(0.77f));

        // Draw the value
        int prevValueRounded = Calculator.FloorOrCeilFromThreshold(previousValue, 1);

        // No need to calculate things that we don't really need to
        if (!_showStaminaAndHealthNumbers || (previousValue == value && previousMaxValue == maxValue))
        {
            // Draw it without any funky buttons or anything on top
            batch.DrawText(11,
                !_showStaminaAndHealthNumbers ? "?" :
                previousValue == previousMaxValue ?
                $"{previousMaxValue}" :
                $"{prevValueRounded}/{previousMaxValue}", new(rect.X + rect.Width / 2, rect.Y + 4), new DrawInfo(0.75f) with
                {
                    Color = Road.Core.Palette.Colors[3],
                    Outline = Road.Core.Palette.Colors[1],
                    Shadow = Road.Core.Palette.Colors[2],
                    Origin = new Vector2(0.5f, 0),
                    CultureInvariant = true
                });
        }
        else
        {
            // Draw the change between the two
            int positionMod = 5;

            // Each text shifts from the centre by 5 plus a count made of digit counts times 2 and
            // 3, plus 4 when the value is below its max, so longer texts move further out.
            bool drawPrevValueIfDifferentThanMax = previousValue != previousMaxValue;
            bool drawValueIfDifferentThanMax = value != maxValue;

            // Keep track of how many characters we want to account for; we need these to calculate the draw positions
            int numberCharsPrevMax = Calculator.FloorToInt((float)Calculator.Digits((int)previousValue)) * 2 +
                Calculator.FloorToInt((float)Calculator.Digits(previousMaxValue)) * 3 +
                (drawPrevValueIfDifferentThanMax ? 4 : 0);

            int numberCharsCurMax = Calculator.FloorToInt((float)Calculator.Digits(value)) * 2 +
                Calculator.FloorToInt((float)Calculator.Digits(maxValue)) * 3 + // Max + New Max
                (drawValueIfDifferentThanMax ? 4 : 0);

            batch.DrawText(11,
                previousValue == previousMaxValue ?
                $"{previousMaxValue}" :
                $"{prevValueRounded}/{previousMaxValue}", new(rect.X + rect.Width / 2 - positionMod - numberCharsPrevMax, rect.Y + 4),
                     new DrawInfo(0.75f)
                     {
                         Color = Road.Core.Palette.Colors[3],
                         Outline = Road.Core.Palette.Colors[1],
                         Shadow = Road.Core.Palette.Colors[2],
                         Origin = new Vector2(0.5f, 0),
                         CultureInvariant = true
                     });

            batch.DrawSprite(skin.SimpleArrow, new Vector2(rect.X + rect.Width / 2, rect.Y + 7),
             new DrawInfo(0.77f)
             {
                 Color = Road.Core.Palette.Colors[3],
                 Outline = Road.Core.Palette.Colors[1],
                 Shadow = Road.Core.Palette.Colors[1],
             });

            // Max color is 7 when the maximum grew, 2 when it shrank and 4 when unchanged; value
            // color is 7 when it rose, 8 when it fell and 4 when unchanged.
            int colMax = 4;
            if (maxValue > previousMaxValue)
            {
                colMax = 7;
            }
            else if (maxValue < previousMaxValue)
            {
                colMax = 2;
            }

            int colCur = 4;
            if (value > previousValue)
            {
                colCur = 7;
            }
            else if (value < previousValue)
            {
                colCur = 8;
            }

            // Assemble the text on the right
            string rightText;
            // A full value shows only the max; otherwise each number carries its own color markup.
            if (value == maxValue)
            {
                rightText = $"{maxValue}";
            }
            else
            {
                rightText = $"<c={Road.Core.Palette.Colors[colCur]}>{value}</c>" + $"/<c={Road.Core.Palette.Colors[colMax]}>{maxValue}</c>";
            }

            batch.DrawText(11, rightText,
                new(rect.X + rect.Width / 2 + positionMod + numberCharsCurMax, rect.Y + 4), new DrawInfo(0.75f)
                {
                    Color = Road.Core.Palette.Colors[value == maxValue ? colMax : 4],
                    Outline = Road.Core.Palette.Colors[1],
                    Origin = new Vector2(0.5f, 0),
                    CultureInvariant = true
                });
        }
    }

    /// <summary>
    /// Both stamina targets become the maximum plus the displayed buff modifiers, never below 0;
    /// for example, a max of 10, an added buff of +3 and a removed buff of +1 give 12.
    /// </summary>
    private void UpdateTargetStamina(RoadSaveData save)
    {
        if (_activity == Guid.Empty)
        {
            _targetStamina = save.StaminaRounded;
            _targetMaxStamina = save.MaxStaminaWithModifiers;
            return;
        }

        // An added buff's modifier is added, and a removed buff's modifier is subtracted.
        float maxStamina = save.MaxStaminaWithModifiers;

        foreach (var buff in _buffsAddedToDisplay)
        {
            if (Game.Data.TryGetAsset<BuffAsset>(buff) is BuffAsset buffAsset)
            {
                maxStamina += buffAsset.Modifier.GetMaxStaminaModifier();
            }
        }
        foreach (var buff in _buffsRemovedToDisplay)
        {
            if (Game.Data.TryGetAsset<BuffAsset>(buff) is BuffAsset buffAsset)
            {
                maxStamina -= buffAsset.Modifier.GetMaxStaminaModifier();
            }
        }

        _targetStamina = Calculator.RoundToInt(Math.Max(0, maxStamina));
        _targetMaxStamina = Calculator.RoundToInt(Math.Max(0, maxStamina));
    }

    private void UpdateTargetHealth(RoadSaveData save)
    {
        // A missing asset falls back to the current health, the same as having no selection.
        if (_activity == Guid.Empty || Game.Data.TryGetAsset<BreakActivityAsset>(_activity) is not BreakActivityAsset activity)
        {
            _targetHealth = Calculator.RoundToInt(save.Health);
            _targetMaxHealth = save.MaxHealthWithModifier;
            return;
        }
        // Full health is shown for AdvanceToNextDay activities or for any heal that maximizes
        // health; other heals add their amounts.
        bool fillToMax = false;

        if (activity.Flags.HasFlag(BreakActivityFlags.AdvanceToNextDay))
        {
            fillToMax = true;
        }

        float maxHealth = save.MaxHealthWithModifier;
        float health = save.Health;
        foreach (var buff in _buffsAddedToDisplay)
        {
            if (Game.Data.TryGetAsset<BuffAsset>(buff) is BuffAsset buffAsset)
            {
                maxHealth += buffAsset.Modifier.GetMaxHealthModifier();
            }
        }
        if (activity.Effect?.Effect is ImmutableArray<InstantEffect> effects)
        {
            foreach (var effect in effects)
            {
                if (effect is HealEffect healEffect)
                {
                    if (healEffect.MaximizeHealth)
                    {
                        fillToMax = true;
                    }
                    else
                    {
                        health += healEffect.Amount;
                    }
                }
            }
        }

        foreach (var buff in _buffsRemovedToDisplay)
        {
            if (Game.Data.TryGetAsset<BuffAsset>(buff) is BuffAsset buffAsset)
            {
                maxHealth -= buffAsset.Modifier.GetMaxHealthModifier();
            }
        }

        _targetMaxHealth = Calculator.RoundToInt(Math.Clamp(maxHealth, 0, maxHealth));
        // Health also rises by any gain in max health, never by a loss. For example, health 6 of
        // 10 with a +4 buff and a heal of 3 gives a max of 14 and a target of 6 + 3 + 4 = 13.
        float plus = Math.Max(0, maxHealth - save.MaxHealthWithModifier);
        _targetHealth = Calculator.RoundToInt(Math.Clamp(fillToMax ? _targetMaxHealth : health + plus, 0, maxHealth));
    }

    private MenuInfo MakeMenu()
    {
        RoadLibraryAsset roadLibrary = LibraryServices.GetRoadLibrary();

        // Stays -1 when the place has no last-used record.
        int timeUsed = -1;

        if (World.TryGetEntity(_activityEntityId) is Entity entity &&
            entity.TryGetLastUsedAtTimeSlot() is LastUsedAtTimeSlotComponent c)
        {
            timeUsed = c.TimeUsedInSlots;
        }

        List<MenuOption> activitiesAvailable = new();
        if (_id is BreakActivityLocationId id && roadLibrary.BreakActivitiesTracker.Asset.TryGetInfo(id) is BreakActivityLocationInfo breakActivityInfo)
        {
            _canBeUsedAfter = TimeServices.CanBreakActivityBeUsed(breakActivityInfo.CanUseAfter, _currentSlot, timeUsed);

            var allInfos = breakActivityInfo.Activities;
            if (StartingActivities is not null)
            {
                allInfos = allInfos.AddRange(StartingActivities.Value);
            }

            activitiesAvailable = CreateActivityOptions(breakActivityInfo, allInfos);
        }

        // Fake another option that we can't select, on the bottom
        activitiesAvailable.Add(new() { SoundOnClick = false });

        // The bottom option is always added, also when _id or the location info is missing, so a
        // built menu is never empty.
        return MenuServices.CreateMenuInfo(activitiesAvailable);
    }

    private List<MenuOption> CreateActivityOptions(BreakActivityLocationInfo info, ImmutableArray<BreakActivityInfo> recipes)
    {
        // A place still cooling down lists its activities, but with every option disabled.
        bool canClick = _canBeUsedAfter == 0;

        var save = SaveServices.GetOrCreateSave();

        List<MenuOption> options = new(recipes.Length + 1);
        ImmutableHashSet<Guid>.Builder availableBuilder = ImmutableHashSet.CreateBuilder<Guid>();

        const int maxActivities = 10;
        // The cap counts only usable activities, so the list can hold more than 10 options when
        // some are unusable.
        for (var i = 0; i < recipes.Length && availableBuilder.Count < maxActivities; i++)
        {
            var recipe = recipes[i];
            if (Game.Data.TryGetAsset<BreakActivityAsset>(recipe.Guid) is BreakActivityAsset breakActivity)
            {
                if (breakActivity.Flags.HasFlag(BreakActivityFlags.MustBeUnlocked) &&
                    !save.HasBreakActivity(breakActivity.Guid))
                {
                    continue;
                }

                // Test if we can use it in this current time
                if (!save.Time.HasFlag(breakActivity.AvailableAtTime))
                {
                    continue;
                }

                // Test if we have enough supplies for this
                bool canUse = ItemServices.HasRequirements(breakActivity, new() { Chest = LinkedChest });

                // Unusable activities are still listed unless ShowOnlyWhenRequirementsAreMet is
                // set.
                if (!canUse && breakActivity.Flags.HasFlag(BreakActivityFlags.ShowOnlyWhenRequirementsAreMet))
                {
                    // As this don't have enough requirements, skip these
                    continue;
                }

                if (!_activitiesCategorized.ContainsKey(breakActivity.Category))
                {
                    _activitiesCategorized.Add(breakActivity.Category, new List<Guid>());
                }
                _activitiesCategorized[breakActivity.Category].Add(breakActivity.Guid);

                // Add to Available lists
                if (canUse && breakActivity.Category == BreakActivityCategory.Aurora
                    && info.Id == BreakActivityLocationId.Bookshop)
                {
                    // We only want to disable it if its a bookstore of aurora and its the bookshop
                    canUse = false;
                }

                // The option goes where _allActivities lists its activity, after those of the
                // categories before its own, so a menu index picks its own activity.
                int place = _activitiesCategorized.Where(c => c.Key <= breakActivity.Category).Sum(c => c.Value.Count) - 1;
                // With two category-0 activities and one category-2 activity already placed, a new
                // category-1 activity sums 2 + 1 and gets place 2, ahead of the category-2 option,
                // which moves to 3.
                options.Insert(place, new(breakActivity.FetchName(), true)
                {
                    Enabled = canClick
                });
                if (canUse)
                {
                    availableBuilder.Add(breakActivity.Guid);
                }
            }
        }

        ImmutableArray<Guid>.Builder activitiesOrderedBuilder = ImmutableArray.CreateBuilder<Guid>();
        // Activities are regrouped by category, from 0 to 5, the order the menu's options were put in.
        for (var i = 0; i < 6; i++)
        {
            if (_activitiesCategorized.TryGetValue((BreakActivityCategory)i, out var value))
            {
                activitiesOrderedBuilder.AddRange(value);
            }
        }

        _allActivities = activitiesOrderedBuilder.ToImmutable();
        _availableActivities = availableBuilder.ToImmutable();
        // Null when the location has no localized category name, and Draw then skips the title.
        _categoryName = info.LocalizedCategoryName is LocalizedString categoryName ? categoryName : null;

        _applyEffects = !info.Properties.HasFlag(BreakActivityLocationProperties.DelayEffects);

        return options;
    }
}
