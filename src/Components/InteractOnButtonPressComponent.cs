/*
 * Defines an interaction triggered by a button press: its priority, interaction info, highlight
 * and importance flags, range properties and optional requirements. The range-highlight interface
 * reads these values through explicit members. The With helpers return altered copies through
 * with-expressions. A second component records which process kind the interaction uses and is kept
 * when components are replaced.
 */
using Bang.Components;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core;
using Murder.Utilities.Attributes;
using Road.Components.Interactions;
using Road.Core;
using Road.Core.Sounds;

namespace Road.Components;

/// <summary>
/// Registers the four event names declared below as messages this component can send, with
/// IgnoreSingleState combined with a raw numeric flag value.
/// </summary>
[EventMessages(
    EventMessageAttributeFlags.IgnoreSingleState | (EventMessageAttributeFlags)3,
    [INTERACT_PRESSED, INTERACT_PRESSED_LOW_STAMINA, INTERACT_LOOP, INTERACT_READY])]
public readonly struct InteractOnButtonPressComponent : IHighlightOnRangeComponent
{
    public const string INTERACT_PRESSED_LOW_STAMINA = "pressed-start-low-stamina";
    public const string INTERACT_PRESSED = "pressed-start";
    public const string INTERACT_LOOP = "pressed-loop";
    public const string INTERACT_READY = "pressed-ready";

    public int Priority { get; init; } = 0;
    public InteractionInfo Info { get; init; } = new();

    public bool HighlightOnRange { get; init; } = true;
    [Tooltip("Show textbox when near")]
    public bool Important { get; init; } = false;

    public bool IsImportant => Important;

    public InteractOnRangeProperties Properties { get; init; } = InteractOnRangeProperties.None;

    [Default("Only...")]
    public Requirements? Requirements { get; init; } = null;

    /// <summary>
    /// Leaves every property at its default: priority 0, a default InteractionInfo, highlight on
    /// range enabled, not important, Properties set to None and no requirements.
    /// </summary>
    public InteractOnButtonPressComponent()
    { }

    /// <summary>
    /// Builds Info from the name alone, so Priority stays 0, Important stays false and Requirements
    /// stays null.
    /// </summary>
    public InteractOnButtonPressComponent(bool highlightOnRange, LocalizedString interactionName, InteractOnRangeProperties properties)
    {
        Info = new(interactionName);
        HighlightOnRange = highlightOnRange;
        Properties = properties;
    }
    public InteractOnButtonPressComponent(int priority, InteractionInfo info, bool highlightOnRange, bool important, Requirements? requirements, InteractOnRangeProperties properties)
    {
        Priority = priority;
        Info = info;
        HighlightOnRange = highlightOnRange;
        Important = important;
        Requirements = requirements;
        Properties = properties;
    }

    /// <summary>
    /// Same as the previous overload, except Requirements keeps its null default.
    /// </summary>
    public InteractOnButtonPressComponent(int priority, InteractionInfo info, bool highlightOnRange, bool important, InteractOnRangeProperties properties)
    {
        Priority = priority;
        HighlightOnRange = highlightOnRange;
        Important = important;
        Info = info;
        Properties = properties;
    }

    /// <summary>
    /// Wraps the display in Requirements, which fills only DisableWithDisplay. Important stays
    /// false and Properties stays None.
    /// </summary>
    public InteractOnButtonPressComponent(int priority, LocalizedString interactionName, bool highlightOnRange, UiWarningDisplay display)
    {
        Priority = priority;
        HighlightOnRange = highlightOnRange;
        Requirements = new(display);
        Info = new(interactionName);
    }

    /// <summary>
    /// Sets both flags to one value in a single copy. Passing false turns off the highlight and the
    /// importance together.
    /// </summary>
    public InteractOnButtonPressComponent WithHighlightAndImportance(bool value) => this with { HighlightOnRange = value, Important = value };
    public InteractOnButtonPressComponent WithHighlight(bool value) => this with { HighlightOnRange = value };
    public InteractOnButtonPressComponent WithImportance(bool value) => this with { Important = value };
    public InteractOnButtonPressComponent WithName(LocalizedString name) => this with { Info = Info.WithName(name) };
    public InteractOnButtonPressComponent WithRequirements(Requirements? requirements) => this with { Requirements = requirements };

    /// <summary>
    /// The explicit interface members forward to the public properties, except InteractionName,
    /// which is taken from Info.LocalizedName.
    /// </summary>
    int IHighlightOnRangeComponent.Priority => Priority;
    LocalizedString IHighlightOnRangeComponent.InteractionName => Info.LocalizedName;
    bool IHighlightOnRangeComponent.HighlightOnRange => HighlightOnRange;
    InteractOnRangeProperties IHighlightOnRangeComponent.Properties => Properties;

    /// <summary>
    /// Returns true only when the total stamina cost in Info is above zero, so a cost of 0 gives
    /// false.
    /// </summary>
    private bool VerifyEventMessages() => Info.TotalStaminaCost.Float > 0;
}

/// <summary>
/// Defaults to the Generic process kind.
/// </summary>
[KeepOnReplace]
public readonly struct InteractOnButtonPressingKindComponent : IComponent
{
    public readonly InteractionProcessKind ProcessKind = InteractionProcessKind.Generic;
    public InteractOnButtonPressingKindComponent()
    { }
}
