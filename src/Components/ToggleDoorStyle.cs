/*
 * Door actions; Toggle is zero, so it is the default style.
 */
namespace Road.Components;

public enum ToggleDoorStyle
{
    Toggle,
    Open,
    Close,
    OpenForever,
}
