/*
 * Consumes an item for the unique player entity, whichever entities actually triggered the
 * interaction. The effect coroutine runs on a child entity named item-effect. On first use that
 * child is created with only a PositionComponent, and later calls reuse it, so every consumption
 * shares the same host. Nothing happens when there is no player.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Attributes;
using Murder.Diagnostics;
using Road.Assets;
using Road.Services;
using Murder;
using Murder.Services;
using Murder.Components;
using Bang.Components;

namespace Road.Interactions;

public readonly struct ConsumeItemInteraction : IInteraction
{
    [GameAssetId<ItemAsset>]
    public readonly Guid Item = Guid.Empty;

    public ConsumeItemInteraction() { }

    public ConsumeItemInteraction(Guid item)
    {
        Item = item;
    }

    public void Interact(World world, Entity interactor, Entity interacted)
    {
        if (world.TryGetUniqueEntityPlayer() is not Entity receiver)
        {
            return;
        }

        var child = receiver.TryFetchChild("item-effect");

        if (child is null)
        {
            child = world.AddEntity(new IComponent[]
            {
                new PositionComponent(),
            });
            receiver.AddChild(child.EntityId, "item-effect");
        }

        CoroutineServices.RunCoroutine(
           child,
           ItemServices.DoConsumeItem(world, receiver, Item));
    }
}
