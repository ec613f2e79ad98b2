/*
 * Tells a press input from a release; Press is 0, the default value.
 */
namespace Road.Messages;

public enum InputStyle
{
    Press,
    Release,
}
