using System.Globalization;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Road.Services;
using static Road.StateMachines.OptionsStateMachine;

namespace Road.StateMachines;

public partial class OptionsStateMachine
{
    /// <summary>
    /// Which sound the next PlaySfx of a row gives: Submit for toggles and choices, XMark for a volume step.
    /// </summary>
    public enum OptionSound
    {
        Submit,
        XMark
    }
}

/// <summary>
/// Row edits of the options menu. Rows are copied, so the main loop sees the change when it compares.
/// </summary>
public static class MurderMenuHelpers
{
    /// <summary>
    /// Shows <paramref name="visibleLabel"/> as the chosen value of the cycling row <paramref name="index"/>.
    /// </summary>
    public static OptionsData[] SetActive(OptionsData[] options, int index, string visibleLabel)
    {
        OptionsData[] result = [.. options];
        result[index].Setting = visibleLabel;
        return result;
    }

    /// <summary>
    /// Sets the volume row <paramref name="index"/> to the percentage shown in <paramref name="visibleLabel"/>.
    /// </summary>
    public static OptionsData[] SetValue(OptionsData[] options, int index, string visibleLabel)
    {
        OptionsData[] result = [.. options];
        result[index].Float = float.Parse(visibleLabel, CultureInfo.InvariantCulture) / 100f;
        return result;
    }

    /// <summary>
    /// Moves the focus one row down when <paramref name="isFloat"/> says the option at the focused
    /// index is a volume row. The index is passed as it is, so it names the row below the focus.
    /// </summary>
    public static void IncreaseIndexOnFloatOption(ref GenericMenuInfo<OptionsData> menu, Func<int, bool> isFloat)
    {
        if (menu.Index >= 0 && menu.Index < menu.Length - 2 && isFloat(menu.Index))
        {
            menu.Index++;
        }
    }

    public static OptionsData[] SetChecked(this OptionsData[] options, int row, bool value)
    {
        OptionsData[] result = [.. options];
        result[row].Check = value;
        return result;
    }

    public static void SetChecked(this ref GenericMenuInfo<OptionsData> menu, int row, bool value) =>
        menu.Options[row].Check = value;

    /// <summary>
    /// Picks the sound that PlaySfx gives for the change made on <paramref name="row"/>.
    /// </summary>
    public static void SetEntrySound(this ref GenericMenuInfo<OptionsData> menu, OptionSound sound, int row)
    {
        if (row < 0 || row >= menu.Length)
        {
            return;
        }

        MenuSounds sounds = LibraryServices.GetUiSoundDatabase().BaseMenu;
        menu.Sounds.MenuSubmit = sound == OptionSound.Submit ? sounds.MenuSubmit : sounds.SelectionChange;
    }

    /// <summary>
    /// The gap between options that spreads them over <paramref name="width"/> less the margins, and
    /// never less than <paramref name="startPadding"/>.
    /// </summary>
    public static int GetFitPaddingForMenuWidth(MenuOption[] options, float textScale, int startPadding, int width, int horizontalMargin)
    {
        if (options.Length < 2)
        {
            return startPadding;
        }

        float text = options.Sum(o => RoadFonts.PixelFont.GetLineWidth(o.Text)) * textScale;
        int fit = (int)((width - 2 * horizontalMargin - text) / (options.Length - 1));
        return Math.Max(startPadding, fit);
    }
}
