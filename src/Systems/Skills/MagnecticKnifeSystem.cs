/*
 * On each fixed update, pulls every knife flagged as magnetic toward its owner. It plays the idle
 * animation, sets agent values and gives the knife a move target at the owner's current position.
 * The knife is destroyed once it is within 4 units of the owner. If the owner is missing or
 * destroyed, the knife loses its component and drops out of this system.
 */
using System.Collections.Immutable;
using System.Numerics;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Services;
using Murder.Utilities;
using Road.Components;

namespace Road.Systems.Skills
{
    [Filter(typeof(MagnecticKnifeComponent))]
    public class MagnecticKnifeSystem : IFixedUpdateSystem
    {
        public void FixedUpdate(Context context)
        {
            var entities = context.Entities;
            foreach (Entity e in entities)
            {
                var magnecticKnife = e.GetMagnecticKnife();
                if (magnecticKnife.IsMagnetic)
                {
                    Entity? owner = context.World.TryGetEntity(magnecticKnife.Owner);

                    if (owner is not null && !owner.IsDestroyed)
                    {
                        Vector2 knifePos = e.GetGlobalPosition();
                        Vector2 ownerPos = owner.GetGlobalPosition();

                        // A squared distance below 16 means closer than 4 units, with no square
                        // root needed.
                        if ((knifePos - ownerPos).LengthSquared() < 16)
                        {
                            e.Destroy();
                        }
                        else
                        {
                            EntityServices.PlaySpriteAnimation(e, "idle");
                            // The agent values and move target are set again every frame, so the
                            // target follows an owner that is moving.
                            e.SetAgent(600, 400, 0.5f);
                            e.SetMoveTo(ownerPos, 1, 2);
                        }
                    }
                    else
                    {
                        // With the component removed, the filter no longer matches this knife.
                        e.RemoveMagnecticKnife();
                    }
                }
            }
        }
    }
}
