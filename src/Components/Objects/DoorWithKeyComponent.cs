/*
 * Component storing the KeyKind a door needs; the requiredLock argument fills the Lock field.
 */
using Bang.Components;
using Road.Core;

namespace Road.Components.Objects;

public readonly struct DoorWithKeyComponent(KeyKind requiredLock) : IComponent
{
    public readonly KeyKind Lock = requiredLock;
}
