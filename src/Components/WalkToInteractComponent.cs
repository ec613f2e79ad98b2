/*
 * Holds the range for walking to an interaction, which defaults to 32.
 */
using Bang.Components;

namespace Road.Components;
public readonly struct WalkToInteractComponent : IComponent
{
    public readonly int WalkToRange = 32;
    public WalkToInteractComponent()
    { }
}
