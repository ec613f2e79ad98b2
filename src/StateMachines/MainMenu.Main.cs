/*
 * Main menu states: each one sets the menu mode, clears the submenu and sets the camera target,
 * then reads a vertical menu every frame and leaves through GoTo when an option is confirmed. The
 * bindings list keeps its menu object in _bindingsMenuInfo, so coming back to it leaves the cursor
 * where it was.
 */
using System.Numerics;
using Bang.StateMachines;
using Murder;
using Murder.Core.Input;
using Murder.Services;
using Road.Core.Input;
using Road.Services;

namespace Road.StateMachines;

public partial class MainMenu
{
    /// <summary>
    /// The title's vertical menu: play (the slots, or the demo cards in the demo build), options,
    /// or exit.
    /// </summary>
    private IEnumerator<Wait> Main()
    {
        _currentMode = MenuMode.VerticalMenu;
        _subMenuInfo = null;
        _cameraTarget = Vector2.Zero;
        _menuInfo = GetMainMenuOptions();

        while (true)
        {
            // True only on the frame an option is confirmed; on other frames the loop just waits.
            if (Game.Input.VerticalMenu(ref _menuInfo))
            {
                // Index 0 plays and index 1 opens the options; any other index exits the game.
                switch (_menuInfo.Selection)
                {
                    case 0:
                        _startHideTitleForMenu = Game.NowUnscaled;
                        // In the demo build the slot menu is skipped and the demo is loaded
                        // directly.
                        if (RoadGame.DEMO)
                        {
                            yield return GoTo(LoadDemoGame);
                        }
                        else
                        {
                            yield return GoTo(OpenSlotsMenu);
                        }
                        break;

                    case 1:
                        _startHideTitleForMenu = Game.NowUnscaled;
                        yield return GoTo(GoToOptions);
                        break;

                    default:
                        Game.Instance.Exit();
                        break;
                }
            }

            yield return Wait.NextFrame;
        }
    }

    /// <summary>
    /// The list of actions that can be rebound, then the keyboard layouts and the way back to the
    /// options. Choosing an action opens the bind menu for it.
    /// </summary>
    private IEnumerator<Wait> CustomizeControls()
    {
        _currentMode = MenuMode.ChooseBindings;
        _subMenuInfo = null;
        // Moves the camera target down, away from the zero target used by the main list.
        _cameraTarget = new Vector2(0, 50);

        // Reuses the stored menu when there is one, so returning from the bind or layout states
        // keeps the selection.
        GenericMenuInfo<InputMenuOption> menu = _bindingsMenuInfo ?? new GenericMenuInfo<InputMenuOption>(
        [
            new InputMenuOption("Interact", InputButtons.Interact, InputMenuOption.InputStyle.ButtonPositive),
            new InputMenuOption("Pick", InputButtons.Pick, InputMenuOption.InputStyle.ButtonPositive),
            new InputMenuOption("Use item", InputButtons.UseItem, InputMenuOption.InputStyle.ButtonPositive),
            new InputMenuOption("Equip item", InputButtons.EquipItem, InputMenuOption.InputStyle.ButtonPositive),
            new InputMenuOption("Dash", InputButtons.Dash, InputMenuOption.InputStyle.ButtonPositive),
            new InputMenuOption("Attack", InputButtons.Attack, InputMenuOption.InputStyle.ButtonPositive),
            new InputMenuOption("Sit", InputButtons.Sit, InputMenuOption.InputStyle.ButtonPositive),
            new InputMenuOption("Skip", InputButtons.Skip, InputMenuOption.InputStyle.ButtonPositive),
            new InputMenuOption("Keyboard layout...", null, InputMenuOption.InputStyle.None),
            new InputMenuOption(RoadGame.Resources.Menu.GoBack, null, InputMenuOption.InputStyle.None),
        ]);

        while (true)
        {
            // Stored every frame, so the cursor's position survives leaving this state.
            _bindingsMenuInfo = menu;
            if (Game.Input.VerticalMenu(ref menu))
            {
                _bindingsMenuInfo = menu;
                InputMenuOption option = menu.Options[menu.Selection];
                // Only the rebindable actions carry an Id; the chosen one is kept in
                // _editingBinding for the bind state.
                if (option.Id is not null)
                {
                    _editingBinding = option;
                    yield return GoTo(BindButtonMenu);
                }
                else if (menu.Selection < menu.Length - 1)
                {
                    yield return GoTo(ChooseKeyboardTemplate);
                }
                else
                {
                    SoundServices.Play(LibraryServices.GetUiSoundDatabase().Back);
                    yield return GoTo(GoToOptions);
                }
            }

            // Cancel leaves with the same back sound, and consuming it keeps the press from being
            // read again.
            if (Game.Input.PressedAndConsume(InputButtons.Cancel))
            {
                SoundServices.Play(LibraryServices.GetUiSoundDatabase().Back);
                yield return GoTo(GoToOptions);
            }

            yield return Wait.NextFrame;
        }
    }
}
