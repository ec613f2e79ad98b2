/*
 * Holds how a door toggles. The default is Toggle, and the style constructor leaves the given
 * style in place.
 */
using Bang.Components;

namespace Road.Components;

public readonly struct ToggleDoorComponent : IComponent
{
    public ToggleDoorComponent()
    {
    }

    public ToggleDoorComponent(ToggleDoorStyle style)
    {
        Style = ToggleDoorStyle.Toggle;
        Style = style;
    }

    public readonly ToggleDoorStyle Style = ToggleDoorStyle.Toggle;
}
