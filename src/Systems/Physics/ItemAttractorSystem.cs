/*
 * Pulls magnetic items toward every entity with an ItemMagnetComponent and handles items that
 * reach pickup range. For each magnet, an item is moved only if it has no IgnoreUntil, is
 * magnetic, and is either force-acquired or has a non-empty inventory id with room in the save's
 * inventory. It gets a velocity toward the magnet while inside the radius. Within pickup range,
 * auto-pickup items send an interact message to the magnet, and the others stop being magnetic and
 * slow down. Runs during pause but skips while a freeze-world entity exists.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Components.Objects;
using Road.Messages;
using Road.Services;
using System.Numerics;

namespace Road.Systems.Physics;

[IncludeOnPause]
[Filter(typeof(ItemComponent), typeof(Bang.Components.PositionComponent))]
internal class ItemAttractorSystem : IFixedUpdateSystem
{
    public void FixedUpdate(Context context)
    {
        var magnets = context.World.GetEntitiesWith(typeof(ItemMagnetComponent));

        if (context.Entities.Length == 0 || magnets.Length == 0)
        {
            return;
        }
        // If there is a pause menu...
        if (context.World.TryGetUniqueEntityFreezeWorld() is not null)
        {
            return;
        }

        var save = SaveServices.GetOrCreateSave();

        foreach (var e in magnets)
        {
            var magnet = e.GetItemMagnet();
            var pos = e.GetGlobalPosition();

            // Reach is three times the magnet range, scaled per item by RadiusMultiplier at the
            // radius check: Range 10 with multiplier 1 gives a radius of 30.
            var maxRange = magnet.Range * 3;
            var force = magnet.Strength;
            var minForceRange = 0.025f * maxRange;
            var minForceValue = 250;

            foreach (var o in context.Entities)
            {
                if (o.HasIgnoreUntil())
                {
                    continue;
                }

                var item = o.GetItem();
                // Stamps the item with Game.Now when it has no CreatedAt; the resulting value is
                // discarded.
                _ = o.TryGetCreatedAt()?.When ?? o.SetCreatedAt(Game.Now).GetCreatedAt().When;

                if (item.Magnectic)
                {
                    // Free movement is set for every magnetic item reached here, even one outside
                    // the attraction radius.
                    o.SetFreeMovement();
                    var itemid = o.TryGetInventoryItem()?.Item ?? Guid.Empty;
                    if ((o.TryGetInventoryItem()?.ForceAcquired ?? false) || !save.IsInventoryFull(itemid) && itemid != Guid.Empty)
                    {
                        var objPos = o.GetGlobalPosition();
                        var distance = (objPos - pos).Length();
                        var radius = maxRange * item.RadiusMultiplier;
                        if (distance < radius)
                        {
                            var direction = (pos - objPos).Normalized();

                            // Force grows as radius/distance and is capped at 50 times Strength:
                            // Strength 2, radius 30 and distance 15 give min(100, 20 / 0.5) = 40.
                            var forceToApply = MathF.Min(force * 50, (force * 10) / (distance / radius));
                            var velocity = direction * forceToApply * Game.FixedDeltaTime;
                            var interval = MathF.Max(0, 1 - distance / minForceRange);
                            var l = MathF.Max(0, 1 - minForceValue / velocity.Length());
                            var l2 = velocity * 10;
                            // Velocity is replaced, not added, so when several magnets reach one
                            // item the last one processed decides; each axis is clamped to ±200.
                            o.SetVelocity(Vector2.Clamp(l2, Vector2.One * -200, Vector2.One * 200));
                            o.SetFriction(0.2f);
                        }
                        // The pickup check does not depend on the attraction radius, and its range
                        // is never below 8.
                        if (distance < Math.Max(8, item.PickUpRange))
                        {
                            if (item.AutoPickup)
                            {
                                if (!o.HasIgnoreUntil())
                                {
                                    o.SendInteractMessage(e);
                                }
                            }
                            else
                            {
                                // Clearing Magnectic drops the item from later passes, since only
                                // magnetic items are moved.
                                item = item with { Magnectic = false };
                                o.SetItem(item);
                                o.RemoveFreeMovement();
                                o.SetVelocity(o.TryGetVelocity()?.Velocity * 0.1f ?? Vector2.Zero);
                                o.SetFriction(0.1f);
                            }
                        }
                    }
                }
            }


        }
    }
}
