/*
 * Contract for types that react to a Bang World and return a string.
 */
namespace Road.Components;

public interface IReactWithEvent
{
    string React(Bang.World world);
}
