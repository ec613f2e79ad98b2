/*
 * Runtime-only counter value, set only through its constructor and left out of saves by its
 * attributes.
 */
using Bang.Components;
using Murder.Assets;
using Murder.Attributes;
using Murder.Utilities.Attributes;

namespace Road.Components;

[RuntimeOnly, DoNotPersistOnSave]
public readonly struct BattleAreaRuntimeComponent : IComponent
{
    public readonly int Counter;

    public BattleAreaRuntimeComponent(int counter)
    {
        Counter = counter;
    }
}
