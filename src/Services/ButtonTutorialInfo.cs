/*
 * One row of ButtonTutorial's hints panel: the input whose icon is drawn, its text, and notify
 * flags that ChangeText keeps.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Save;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Systems;

namespace Road.Services;

public readonly struct ButtonTutorialInfo
{
    public readonly int Button = 0;
    /// <summary>
    /// default(ButtonTutorialInfo) skips these initializers and leaves Text null, which Draw reads
    /// as empty.
    /// </summary>
    public readonly string? Text = string.Empty;

    public readonly bool AlwaysNotify { get; init; } = false;
    public readonly bool SkipNotify { get; init; } = false;
    public readonly InputType InputType = InputType.Button;

    public ButtonTutorialInfo(int button, string text, InputType inputType = InputType.Button)
    {
        Button = button;
        Text = text;
        InputType = inputType;
    }
}
