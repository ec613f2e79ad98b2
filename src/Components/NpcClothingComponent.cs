/*
 * Holds the kind of clothing an NPC wears, which is None unless a kind is passed to the
 * constructor.
 */
using Bang.Components;
using Murder;
using Murder.Attributes;
using Murder.Diagnostics;
using Murder.Utilities;
using Road.Assets;

namespace Road.Components;

public readonly struct NpcClothingComponent : IComponent
{
    public readonly ClothesKind Kind = ClothesKind.None;

    public NpcClothingComponent() { }

    public NpcClothingComponent(ClothesKind kind) => Kind = kind;
}
