/*
 * Carries an optional tag, which stays null unless the string constructor sets one.
 */
using Bang.Components;

namespace Road.Components;

public readonly struct AfterMisplaceComponent : IComponent
{
    public readonly string? Tag = null;

    public AfterMisplaceComponent() { }

    public AfterMisplaceComponent(string tag)
    {
        Tag = tag;
    }
}
