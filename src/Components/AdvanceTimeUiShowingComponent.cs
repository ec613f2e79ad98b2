/*
 * Unique component holding a count; the parameterless constructor leaves it at one, and the other
 * constructor sets it.
 */
using Bang.Components;
using Murder.Attributes;

namespace Road.Components;

[Unique, DoNotPersistEntityOnSave]
public readonly struct AdvanceTimeUiShowingComponent : IComponent
{
    public readonly int Count = 1;
    public AdvanceTimeUiShowingComponent(){}

    public AdvanceTimeUiShowingComponent(int count)
    {
        Count = count;
    }
}
