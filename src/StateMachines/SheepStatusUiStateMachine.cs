/*
 * Opens an action menu over an interacted entity, records the player's choice, and removes itself.
 * Show builds the menu from the parent entity's resources, sets the title and the inherited Draw
 * as custom draw, and sends the parent a "menu" animation event. MainMenuInput then reads input
 * each frame. Options and _optionActions are filled in parallel, so a selection index maps
 * straight to an action. Picking an option or cancelling sets _exit, which removes the draw and
 * the state machine and plays the dialogue end sound. The result stays readable through
 * ChosenAction.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;

namespace Road.StateMachines;

[RuntimeOnly]
class SheepStatusUiStateMachine : StatusUiStateMachine
{
    /// <summary>
    /// Holds Exit, the enum's default, until an option is picked; cancelling leaves it unchanged.
    /// </summary>
    public OptionAction ChosenAction { get; private set; }

    private readonly Entity _interacted;
    private OptionAction[] _optionActions = [];
    public SheepStatusUiStateMachine() 
    {
        State(Show);
    }

    public SheepStatusUiStateMachine(Entity interacted) : this()
    {
        // The menu is anchored at the interacted entity's global position as captured at
        // construction.
        _position = interacted.GetGlobalPosition();

        _interacted = interacted;
    }

    private IEnumerator<Wait> Show()
    {
        // If the parent has no resources, the machine ends without ever drawing.
        if (!InitializeMenu())
        {
            yield break;
        }

        _title = "Rebecca";

        Entity.SetCustomDraw(Draw);

        // The null-conditional skips the message when there is no parent.
        Entity.TryFetchParent()?.SendMessage(new AnimationEventMessage("menu"));

        yield return Wait.NextFrame;

        yield return GoTo(MainMenuInput);
    }

    public enum OptionAction
    {
        Exit,
        Pet,
        Harvest,
        Follow
    }

    private IEnumerator<Wait> MainMenuInput()
    {
        while (true)
        {
            // Input 106 closes the menu without setting ChosenAction.
            if (Game.Input.Pressed(106))
            {
                _exit = true;
            }

            if (Game.Input.VerticalMenu(ref _menuInfo))
            {
                int selection = _menuInfo.Selection;

                // The bounds check relies on _optionActions being built index for index with the
                // menu options.
                if (selection < _optionActions.Length)
                {
                    OptionAction action = _optionActions[selection];
                    ChosenAction = action;

                    _exit = true;

                    // Only Harvest does work here, by sending a HarvestMessage to the parent's
                    // "Actions" child. Pet and Exit only set ChosenAction.
                    switch (action)
                    {
                        case OptionAction.Harvest:
                            Entity.TryFetchParent()?.TryFetchChild("Actions")?.SendMessage<HarvestMessage>();
                            break;
                    }
                }
            }

            if (_exit)
            {
                // Removes the draw and the state machine, plays the end sound, then stops the
                // coroutine.
                Entity.RemoveCustomDraw();
                Entity.RemoveStateMachine();
                SoundServices.Play(LibraryServices.GetUiSoundDatabase().DialogueSounds.End);
                yield return Wait.Stop;
                yield break;
            }

            yield return Wait.NextFrame;
        }
    }

    private bool InitializeMenu()
    {
        var npc = Entity.TryFetchParent();
        if (npc?.TryGetResources() is not { } resources)
        {
            GameLogger.Error($"Unable to fetch resources for the sheep?");
            return false;
        }

        var options = new List<MenuOption>();
        var icons = new List<Portrait>();
        var optionActions = new List<OptionAction>();
        var skin = LibraryServices.GetUiSkin();
        var uiFxSounds = LibraryServices.GetUiSoundDatabase();

        // The menu always has three rows in this order: Pet, the wool row and Step away. Each row
        // gets one icon, so icons line up with options.
        options.Add(new MenuOption("Pet", true));
        optionActions.Add(OptionAction.Pet);
        icons.Add(skin.Icons.PetIcon);

        if (resources.HasResources)
        {
            options.Add(new MenuOption("Shear", true));
            optionActions.Add(OptionAction.Harvest);
        }
        else
        {
            // Still mapped to Harvest, with the flag false, so the action indices stay aligned
            // with the options.
            options.Add(new MenuOption("Growing wool...", false));
            optionActions.Add(OptionAction.Harvest);

        }
        icons.Add(skin.Icons.WoolIcon);

        options.Add(new MenuOption("Step away", true));
        optionActions.Add(OptionAction.Exit);
        icons.Add(skin.Icons.ExitIcon);

        _menuInfo = new(options.ToArray()) { Sounds = uiFxSounds.BaseMenu };
        _menuInfo.Icons = icons.ToArray();
        _optionActions = optionActions.ToArray();
        return true;
    }
}
