/*
 * Lists the item stacks tied to disassembling an entity, kept when the entity is replaced; the
 * parameterless constructor leaves an empty array rather than a default one.
 */
using System.Collections.Immutable;
using Bang.Components;
using Murder.Attributes;
using Road.Core.Inventory;

namespace Road.Components;

[KeepOnReplace]
public readonly struct DisassemblableComponent : IComponent
{
    public readonly ImmutableArray<ItemStack> Items = ImmutableArray<ItemStack>.Empty;

    public DisassemblableComponent() { }

    public DisassemblableComponent(ImmutableArray<ItemStack> items) => Items = items;
}
