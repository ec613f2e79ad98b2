/*
 * Runs an NPC's interaction menu as a coroutine state machine. Show loads the NPC's saved
 * information and profile, builds the rows in InitializeMenu, registers the custom draw and hands
 * control to MainMenuInput. The input loop maps the selected row either to a message stored for
 * that row or to an OptionAction; these can play dialogue, send job messages to a child entity or
 * open a gift menu entity. Leaving goes through ExitSmooth, which plays a closing sound and waits
 * EXIT_TIME, or straight to OnExit, which removes the draw callback and the state machine. Lock,
 * close and stop messages can redirect the state at any point.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Components;
using Road.Core;
using Road.Core.Inventory;
using Road.Core.Npcs;
using Road.Interactions;
using Road.Messages;
using Road.Services;
using Road.Core.Input;

namespace Road.StateMachines;

/// <summary>
/// Menu rows, their icons and their actions are kept as parallel collections indexed by the menu
/// selection, so InitializeMenu must add exactly one entry to each list per row, in the same order.
/// </summary>
[RuntimeOnly]
class NpcStatusUiStateMachine : StatusUiStateMachine
{
    readonly NpcId _id;
    /// <summary>
    /// Fetched from the save each time Show runs; the row choices and the quest and job branches
    /// all read this snapshot.
    /// </summary>
    NpcInformation _info;
    readonly Entity _interacted;

    /// <summary>
    /// Cached after the first lookup, so the quest title line is fetched at most once per instance.
    /// </summary>
    string? _questName;
    NpcMood _mood;
    
    public enum OptionAction
    {
        Exit,
        Gift,
        LevelUp,
        Jobs,
        OngoingQuest
    }

    public OptionAction ChosenAction { get; private set; }
    /// <summary>
    /// One entry per menu row, in display order; a selection at or beyond its length is ignored by
    /// the input loop.
    /// </summary>
    OptionAction[] _optionActions = Array.Empty<OptionAction>();

    // For Job-related interactions or more complex stuff, set them as entities
    readonly Dictionary<int, (Entity origin, IMessage action)> _customActions = new();

    /// <summary>
    /// The machine starts in Show; with this constructor alone, _id and _interacted keep their
    /// default values.
    /// </summary>
    public NpcStatusUiStateMachine() : base()
    {
        State(Show);
    }

    public NpcStatusUiStateMachine(NpcId id, Entity interacted) : this()
    {
        _id = id;
        // The menu's anchor position is taken once, from the interacted entity's global position
        // at construction.
        _position = interacted.GetGlobalPosition();
        _interacted = interacted;
    }

    private IEnumerator<Wait> Show()
    {
        var save = SaveServices.GetOrCreateSave();
        _info = save.FetchNpcInfo(World, _id);
        
        var profile = save.GetProfile(_id);
        // Without a profile the routine ends before any menu, sound or draw callback is set up.
        if (profile is null)
        {
            yield break;
        }

        InitializeMenu(save, profile);

        var sfx = LibraryServices.GetUiSoundDatabase().DialogueSounds;

        SoundServices.Play(sfx.MenuInitiate);

        // The draw callback is registered only after the menu data has been built.
        Entity.SetCustomDraw(Draw);

        // Waiting one frame means input is first read on the frame after the menu opens.
        yield return Wait.NextFrame;

        yield return GoTo(MainMenuInput);
    }

    /// <summary>
    /// Keeps the machine idle with the draw callback still registered, reading no input, until
    /// another message switches state.
    /// </summary>
    private IEnumerator<Wait> LockInput()
    {
        while(true)
        {
            yield return Wait.NextFrame;            
        }
    }

    private IEnumerator<Wait> MainMenuInput()
    {
        while (true)
        {
            if (Game.Input.Pressed(InputButtons.Cancel))
            {
                _exit = true;
            }

            // A row found in _customActions is handled by its stored message first; only other
            // rows reach the OptionAction switch.
            if (Game.Input.VerticalMenu(ref _menuInfo) && _menuInfo.Selection < _optionActions.Length)
            {
                int vertical = _menuInfo.Selection;
                
                var option = _optionActions[vertical];
                ChosenAction = option;
                
                // If this is a custom action, use the action instead.
                if (_customActions.TryGetValue(vertical, out var t))
                {
                    // The draw is removed before the message is sent, because this machine then
                    // exits and the message's receiver takes over.
                    Entity.RemoveCustomDraw();
                    
                    t.origin.SendMessage(t.action);
                    _exit = true;
                }
                else switch (option)
                {
                    case OptionAction.OngoingQuest:
                        // _exit is held true while the dialogue plays and reset afterwards, so the
                        // menu stays open once the quest talk ends.
                        _exit = true;
                        _timeSinceLastAction = Game.NowUnscaled;
                        if (_info.CanCompleteQuest) // Brings dialogue
                        {
                            var quest = _info.OngoingQuest!.Value;
                            var response = quest.OnCompleted!.Value;
                            // The quest is advanced before the completion dialogue, and that
                            // dialogue is skipped when the response is empty.
                            StoryServices.AdvanceQuestForNpc(_id, World);
                            if (!response.Empty)
                            {
                                yield return Wait.ForRoutine(RoadTalkToInteraction.DoAndWaitTalk(World.AddEntity(), response));
                            }

                            yield return Wait.NextFrame;
                        }
                        else
                        {
                            var quest = _info.OngoingQuest!.Value;
                            var information = quest.OnInformation!.Value;
                            yield return Wait.ForRoutine(RoadTalkToInteraction.DoAndWaitTalk(World.AddEntity(), information));
                            yield return Wait.NextFrame;
                        }

                        _exit = false;
                        _timeSinceLastAction = Game.NowUnscaled;
                        // After the talk the open timer is reset to -1 and the cursor moves to the
                        // last row, which InitializeMenu always fills with the exit option.
                        _timeSinceOpen = -1;
                        
                        _menuInfo.Select(_menuInfo.Length - 1);
                        break;
                    case OptionAction.Jobs:
                        // At this point we absolutely need to send a message to the entity to do this:
                        var entity = (_interacted?.TryFetchChild("Job")) ?? (_interacted?.TryFetchChild("Interaction")?.TryFetchChild("Job"));
                        // Without a job entity only an error is logged and the menu stays open on
                        // this row.
                        if (entity is null)
                        {
                            GameLogger.Error("No job child entity found! Implement one.");
                            break;
                        }

                        Entity.RemoveCustomDraw();
                        
                        // Go to JOB, if they're busy they'll say so, if not we open the crafting menu.
                        
                        var j = _info.OngoingJob;
                        // A finished job goes to the job entity as a completion message; an
                        // unfinished one plays the NPC's ask-about-job dialogue and closes the
                        // menu with ChosenAction set to Exit.
                        if (j.HasValue)
                        {
                            var job = j.Value;
                            if (job.RemainingTime == 0)
                            {
                                entity.SendJobCompleteMessage(job.Target);
                            }
                            else
                            {
                                var save = SaveServices.GetOrCreateSave();
                                // RemainingTime divided by 3 and floored, e.g. 7 gives 2. When
                                // that is 0, the time slot decides: Night gives 1, Afternoon gives
                                // 1 only above 1, Morning only above 2, so a remaining 2 gives 1
                                // in the Afternoon but 0 in the Morning.
                                var readyInDays = Calculator.FloorToInt(job.RemainingTime / 3f);
                                if (readyInDays == 0)
                                {
                                    if (save.Time.Slot == TimeSlot.Night)
                                        readyInDays = 1;
                                    else if (save.Time.Slot == TimeSlot.Afternoon)
                                        readyInDays = job.RemainingTime > 1 ? 1 : 0;
                                    else if (save.Time.Slot == TimeSlot.Morning)
                                        readyInDays = job.RemainingTime > 2 ? 1 : 0;
                                }

                                if (save.GetProfile(_id)?.OnAskAboutJob is { } response)
                                {
                                    // The job name and day count are stored as gameplay values
                                    // before the talk starts, so the response dialogue can read
                                    // them.
                                    SaveServices.SetGameplayValue("Job_Name", job.Name);
                                    SaveServices.SetGameplayValue("Job_ReadyInDays", readyInDays);
                                    yield return Wait.ForRoutine(RoadTalkToInteraction.DoAndWaitTalk(World.AddEntity(), response));
                                    yield return Wait.NextFrame;
                                }

                                ChosenAction = OptionAction.Exit;
                            }
                        }
                        else
                        {
                            // With no ongoing job the job entity receives a plain interact
                            // message.
                            entity.SendInteractMessage();
                        }

                        _exit = true;
                        _timeSinceLastAction = Game.NowUnscaled;
                        break;
                    case OptionAction.Gift:
                        // The Gift_Menu child is reused when present and created otherwise; this
                        // routine then polls each frame until that entity has no state machine,
                        // and goes straight to OnExit without the closing sound or delay.
                        if (_interacted is { } interacted)
                        {
                            var menu = _interacted.TryFetchChild("Gift_Menu");
                            if (menu is null)
                            {
                                menu = World.AddEntity();
                                _interacted.AddChild(menu!.EntityId, "Gift_Menu");
                            }

                            _exit = true;
                            _timeSinceLastAction = Game.NowUnscaled;

                            menu!.SetPosition(Vector2.Zero);
                            menu.SetStateMachine(new StateMachineComponent<NpcGiftItemStateMachine>(new NpcGiftItemStateMachine(_id)));

                            while (menu!.HasStateMachine())
                            {
                                yield return Wait.NextFrame;
                            }

                            yield return GoTo(OnExit);
                        }
                        
                        break;
                    
                    // These rows only close the menu.
                    case OptionAction.Exit:
                    case OptionAction.LevelUp:
                        _exit = true;
                        break;
                }
            }

            // Cancel, or any branch that left _exit set, leaves through ExitSmooth on this frame.
            if (_exit)
            {
                yield return GoTo(ExitSmooth);
            }

            yield return Wait.NextFrame;
        }
    }



    private IEnumerator<Wait> ExitSmooth()
    {
        var sfx = LibraryServices.GetUiSoundDatabase().DialogueSounds;

        SoundServices.Play(sfx.MenuEnd);

        // The close time is recorded and _exit forced, since CloseMessage can enter this state
        // without the input loop having set it.
        _timeSinceClose = Game.NowUnscaled;
        _exit = true;

        yield return Wait.ForSeconds(EXIT_TIME);

        yield return GoTo(OnExit);
    }

    private IEnumerator<Wait> OnExit()
    {
        // Removing the state machine ends this instance; the Gift branch and StopMessage arrive
        // here directly.
        Entity.RemoveCustomDraw();
        Entity.RemoveStateMachine();

        yield return Wait.Stop;
    }

    /// <summary>
    /// Rows are added in a fixed order (ongoing quest, job rows, gift, then exit), and each row
    /// adds one option, one icon and one action, so the three lists stay aligned by index.
    /// </summary>
    private void InitializeMenu(RoadSaveData save, NpcProfileAsset profile)
    {
        _title = save.GetNpcName(_id)!;
        
        var menuOptions = new List<MenuOption>();
        var plaqueIcons = new List<Portrait>();
        var optionAction = new List<OptionAction>();

        var icons = LibraryServices.GetUiSkin();

        if (_info.OngoingQuest is { } q && q.Name is { } name)
        {
            _questName ??= DialogueServices.FetchFirstLine(World, null, name);
            menuOptions.Add(new MenuOption(_questName, true));
            optionAction.Add(OptionAction.OngoingQuest);

            if (_info.CanCompleteQuest)
            {
                plaqueIcons.Add(icons.Icons.CompleteQuestIcon);
            }
            else
            {
                plaqueIcons.Add(icons.Icons.InfoQuestIcon);
            }
        }

        _mood = NpcServices.GetNpcMood(World, profile);

        if (_info.IsJobAvailable)
        {
            // Time above zero shows a progress row whose icon comes from the job target's crafting
            // recipe, else its break activity, else an empty Portrait.
            if (_info.OngoingJob is { } j && j.RemainingTime > 0)
            {
                string jobMenuInfo = profile.Job == JobKind.Research ? "How's the manual?" : "How's work?";

                Portrait icon = new Portrait();
                if (Game.Data.TryGetAsset<CraftingRecipeAsset>(j.Target) is {} recipe)
                {
                    icon = recipe.RecipeIcon;
                }
                else if (Game.Data.TryGetAsset<BreakActivityAsset>(j.Target) is { } activity)
                {
                    icon = activity.SmallIcon;
                }
                
                menuOptions.Add(new MenuOption(jobMenuInfo, true));
                plaqueIcons.Add(icon);
                optionAction.Add(OptionAction.Jobs);
            }
            else if (_info.OngoingJob is { } j2 && j2.RemainingTime == 0)
            {
                 // Zero remaining time shows a completion row with the quest-complete icon.
                 string jobMenuInfo = profile.Job == JobKind.Research ? "Clay worm is ready" : "Finish job";

                 menuOptions.Add(new MenuOption(jobMenuInfo, true));
                 plaqueIcons.Add(icons.Icons.CompleteQuestIcon);
                 optionAction.Add(OptionAction.Jobs);
            }
            else
            {
                var entity = (_interacted?.TryFetchChild("Job")) ?? (_interacted?.TryFetchChild("Interaction")?.TryFetchChild("Job"));
                if (entity is not null && 
                    entity.TryGetNpcOptions() is {} options)
                {
                    // Each NPC option that carries a message becomes a row; its key is the row
                    // count before the add, which equals the selection index MainMenuInput looks
                    // up. Options without a message are skipped.
                    foreach (var choice in options.Choices)
                    {
                        if (choice.Message is { } message)
                        {
                            _customActions[menuOptions.Count] = (entity, message);
                            string menuResource = LocalizationServices.GetLocalizedString(choice.Label);
                            
                            menuOptions.Add(new MenuOption(menuResource, true));
                            plaqueIcons.Add(choice.Icon);
                            optionAction.Add(OptionAction.Jobs);
                        }
                    }
                }
            }
        }
        
        // Give option
        var giftableItems = save.FetchItemsForGift(World, profile.Id);
        if (giftableItems.Count > 0)
        {
            menuOptions.Add(new MenuOption(RoadGame.Resources.GenericNpcs.Give.FormatSafe(_title), true));
            optionAction.Add(OptionAction.Gift);

            var giftIcon = icons.Icons.GiveItemSmall;
            // The special icon is used if any giftable entry has no Item present.
            foreach (var g in giftableItems)
            {
                if (!g.Item.IsPresent)
                {
                    giftIcon = icons.Icons.GiveItemSpecialSmall;                    
                }
            }
            plaqueIcons.Add(giftIcon);
        }

        // Exit option (always)
        {
            menuOptions.Add(new MenuOption(RoadGame.Resources.Nevermind, true));
            optionAction.Add(OptionAction.Exit);
            plaqueIcons.Add(icons.Icons.ExitIcon);
        }

        // The initial selection is the last row, the exit option.
        _menuInfo = new MenuInfo(menuOptions, menuOptions.Count - 1)
        {
            Sounds = LibraryServices.GetUiSoundDatabase().BaseMenu,
            Icons = plaqueIcons.ToArray()
        };
        _optionActions = optionAction.ToArray();
    }

    /// <summary>
    /// The base handler runs first; then Lock freezes input, Close leaves with the closing sound,
    /// and Stop removes the machine at once.
    /// </summary>
    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        switch (message)
        {
            case LockMessage:
                SwitchState(LockInput);
                break;
            case CloseMessage:
                SwitchState(ExitSmooth);
                break;
            case StopMessage:
                SwitchState(OnExit);
                break;
        }
    }
}
