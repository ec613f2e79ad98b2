using Bang.Components;
using Bang.Entities;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Core.Sounds;
using Bang.StateMachines;
using System.Collections.Generic;
using Murder.Messages;
using Murder;
using Murder.Utilities;
using System.Numerics;
using Bang.Contexts;
using Road.Services;
using Murder.Components;
using Murder.Core.Dialogs;
using Road.Interactions;
using Murder.Core.Physics;
using Murder.Assets;
using Murder.Data;
using Murder.Assets.Graphics;
using Murder.Utilities.Attributes;
using System.Linq;
using Road.Components;
using Road.Assets;
using Microsoft.Xna.Framework.Media;
using Murder.Attributes;
using Road.Core.Input;

namespace Road.StateMachines
{
    /// <summary>
    /// Stall menu for a generic NPC: lists the job choices that carry a message, then always ends
    /// with a Nevermind exit.
    /// </summary>
    public class GenericNpcStatusUiStateMachine : StatusUiStateMachine
    {
        public enum OptionAction
        {
            Exit,
            Jobs
        }

        public OptionAction ChosenAction { get; private set; }

        private readonly GenericNpcId _id;
        private readonly Entity? _interacted;

        // Custom actions map: option index -> (target entity, message to send)
        private readonly Dictionary<int, (Entity Target, IMessage Message)> _customActions = new();

        // Parallel array: non-custom options still need an OptionAction slot
        private OptionAction[] _optionActions = System.Array.Empty<OptionAction>();

        /// <summary>
        /// Starts in Show. With no id or entity, _interacted stays null, so only the exit option is
        /// offered.
        /// </summary>
        public GenericNpcStatusUiStateMachine()
        {
            State(Show);
        }

        public GenericNpcStatusUiStateMachine(GenericNpcId id, Entity interacted)
            : this()
        {
            _id = id;
            // Anchors the menu on the parent's "UiStatus" child when it exists and has a valid
            // position, otherwise on the interacted entity itself.
            _position = interacted.TryFetchParent()?.TryFetchChild("UiStatus")?.GetGlobalPositionIfValid() ?? interacted.GetGlobalPosition();
            _interacted = interacted;
        }

        private IEnumerator<Wait> Show()
        {
            // Ensures a save exists before any job option is read or sent.
            SaveServices.GetOrCreateSave();
            // Must run before Draw is installed, because drawing reads _menuInfo and _title.
            InitializeMenu();

            Entity.SetCustomDraw(Draw);
            SoundEventId soundId = LibraryServices.GetUiSoundDatabase().DialogueSounds.MenuInitiate;
            SoundServices.Play(soundId);

            // Waits one frame so the input that opened the menu is not read as a selection in
            // MainMenuInput.
            yield return Wait.NextFrame;

            yield return GoTo(MainMenuInput);
        }

        private IEnumerator<Wait> MainMenuInput()
        {
            while (true)
            {
                if (Game.Input.Pressed(InputButtons.Cancel))
                {
                    _exit = true;
                }

                if (Game.Input.VerticalMenu(ref _menuInfo))
                {
                    int selection = _menuInfo.Selection;
                    // Guards the selection index, since _optionActions is rebuilt together with
                    // the menu options and both should have the same length.
                    if (selection < _optionActions.Length)
                    {
                        OptionAction action = _optionActions[selection];
                        ChosenAction = action;

                        // Check if this is a custom action
                        if (_customActions.TryGetValue(selection, out var customTarget))
                        {
                            // Remove the stale draw callback and state machine BEFORE sending the message so
                            // the next state machine can install its own callback on this shared entity.
                            Entity.RemoveCustomDraw();
                            Entity.RemoveStateMachine();
                            SoundServices.Play(LibraryServices.GetUiSoundDatabase().DialogueSounds.MenuEnd);
                            // The message goes to the entity that owns the job options, not to
                            // this menu's entity.
                            customTarget.Target.SendMessage(customTarget.Message);
                            yield return Wait.Stop;
                        }
                        else if (action == OptionAction.Exit)
                        {
                            _exit = true;
                        }
                    }
                }

                // Every non-custom path out of the menu goes through here, so the draw callback and the state
                // machine are always removed together and the closing sound plays once.
                if (_exit)
                {
                    // Removes the draw callback installed in Show.
                    Entity.RemoveCustomDraw();
                    Entity.RemoveStateMachine();
                    SoundEventId soundId = LibraryServices.GetUiSoundDatabase().DialogueSounds.MenuEnd;
                    SoundServices.Play(soundId);
                    break;
                }

                yield return Wait.NextFrame;
            }

            yield return Wait.Stop;
        }

        private void InitializeMenu()
        {
            // Fallback title for any id without its own case below.
            _title = RoadGame.Resources.Unknown;

            switch (_id)
            {
                case GenericNpcId.MugsVendor:
                    _title = RoadGame.Resources.GenericNpcs.MugsCafe;
                    break;
                case GenericNpcId.CornVendor:
                    _title = RoadGame.Resources.GenericNpcs.CornCart;
                    break;
            }

            var options = new List<MenuOption>();
            var iconList = new List<Portrait>(); // we could use sprites, but lets use Portrait because it is easier to add to the UI
            var actionsList = new List<OptionAction>();

            var skin = LibraryServices.GetUiSkin();
            var sounds = LibraryServices.GetUiSoundDatabase();
            
            // Try to get jobs from the associated NPC entity
            Entity? jobs = _interacted?.TryFetchChild("Job") ?? _interacted?.TryFetchChild("Interaction")?.TryFetchChild("Job");
            // The job entity is looked up either as a direct child or one level deeper under
            // "Interaction"; the direct child wins when both exist.
            if (jobs is not null && jobs.TryGetNpcOptions() is NpcOptionsComponent npcOptions)
            {
                foreach (var choice in npcOptions.Choices)
                {
                    // Only process actual custom actions (those with a message to send)
                    if (choice.Message is not null)
                    {
                        // Store the custom action with the correct index
                        _customActions[options.Count] = (jobs, choice.Message);
                        
                        string label = LocalizationServices.GetLocalizedString(choice.Label);
                        options.Add(new MenuOption(label));
                        iconList.Add(choice.Icon);
                        actionsList.Add(OptionAction.Jobs);
                    }
                }
            }

            // Always add the Exit option
            options.Add(new MenuOption(RoadGame.Resources.Nevermind));
            actionsList.Add(OptionAction.Exit);
            iconList.Add(skin.Icons.ExitIcon);

            // With no job options the menu holds only Exit, and the default selection is that
            // single entry.
            _menuInfo = new MenuInfo(options, options.Count - 1) // default choice to the last one.
            {
                Sounds = sounds.BaseMenu,
                Icons = iconList.ToArray()
            };
            
            // Stays parallel to options and iconList: one entry per menu row, added in the same
            // order.
            _optionActions = actionsList.ToArray();
        }
    }
}
