/*
 * Runtime-only component that blocks button-press interactions, optionally except for a set of
 * integer ids.
 */
using System.Collections.Immutable;
using Bang.Components;
using Murder.Utilities.Attributes;
using System.Collections.Generic; using Murder.Attributes;

namespace Road.Components;

[RuntimeOnly]
public readonly struct BlockAllInteractOnButtonPressComponent : IComponent
{
    public readonly HashSet<int>? ExceptFor = null;

    public BlockAllInteractOnButtonPressComponent()
    {
    }

    public BlockAllInteractOnButtonPressComponent(HashSet<int> exceptFor)
    {
        // Stores a reference to the caller's set, not a copy.
        ExceptFor = exceptFor;
    }
}
