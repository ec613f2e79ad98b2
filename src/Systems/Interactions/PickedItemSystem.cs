/*
 * On each fixed update, moves each held item entity to its holder's position, rounded to a point,
 * unless the holder is Dropping. If the item entity is missing, that holder is skipped without a
 * warning.
 */
using Murder.Diagnostics;
using Murder;
using Murder.Utilities;

using Bang;
using Bang.Entities;
using Bang.Systems;
using Bang.Contexts;
using Road.Components.Objects;
using Murder.Utilities.Attributes;
using Bang.Components;

namespace Road.Systems.Interactions;

[Filter(typeof(HoldingItemComponent))]
public class PickedItemSystem : IFixedUpdateSystem
{
    public void FixedUpdate(Context context)
    {
        foreach (var entity in context.Entities)
        {
            var item = entity.GetHoldingItem();
            if (!item.Dropping && context.World.TryGetEntity(item.Item) is Entity child)
            {
                var parentPosition = entity.GetPosition().ToPoint();
                var childPosition = child.GetPosition();
                child.SetPosition(childPosition.WithLocal(parentPosition));
            }
        }
    }
}
