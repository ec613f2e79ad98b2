/*
 * Unique component naming one PlayerClothes value, the hoodie with backpack by default.
 */
using Bang.Components;
using Road.Core;

namespace Road.Components;

[Unique]
public readonly struct ForceClothesComponent : IComponent
{
    public readonly PlayerClothes Clothes = PlayerClothes.PlayerHoodieWithBackpack;

    public ForceClothesComponent() { }
}
