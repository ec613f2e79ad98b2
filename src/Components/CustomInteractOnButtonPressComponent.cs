/*
 * Wraps one interaction for a button press. The null! initializer leaves it null until data
 * assigns one.
 */
using Bang.Components;
using Bang.Interactions;
using Murder.Attributes;

namespace Road.Components;

public readonly struct CustomInteractOnButtonPressComponent : IComponent
{
    [Tooltip("Make sure that it returns a InteractionCompleteMessage to this entity when it's over")]
    public readonly IInteractiveComponent Interaction = null!;

    public CustomInteractOnButtonPressComponent() { }
}
