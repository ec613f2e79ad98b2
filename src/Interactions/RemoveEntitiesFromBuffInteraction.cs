/*
 * Destroys entities created from the configured buff. It stops after Quantity of them, or handles
 * all of them when Quantity is null, and detaches any particle child first.
 */
using Bang.Entities;
using Bang.Interactions;
using Murder.Attributes;
using Murder.Components;
using Road.Assets;
using Road.Components;

namespace Road.Interactions;

public readonly struct RemoveEntitiesFromBuffInteraction : IInteraction
{
    [GameAssetId<BuffAsset>]
    public readonly Guid Buff = Guid.Empty;

    [Default("Only some...")]
    [Tooltip("Only remove an amount of entities")]
    public readonly int? Quantity = null;

    public RemoveEntitiesFromBuffInteraction()
    {
    }

    public void Interact(Bang.World world, Entity interactor, Entity interacted)
    {
        int amount = 0;
        foreach (var e in world.GetEntitiesWith(typeof(CreatedFromBuffComponent)))
        {
            // Entities from other buffs do not count toward Quantity.
            if (e.GetCreatedFromBuff().FromBuff != Buff)
            {
                continue;
            }

            var particles = e.TryFetchChild("particles");
            if (particles is not null)
            {
                if (particles.TryGetParticleSystem() is ParticleSystemComponent ps)
                {
                    // Disabling and unparenting keeps the particle child alive after its owner is
                    // destroyed.
                    particles.SetDisableParticleSystem();
                    particles.Unparent();
                    // Alive particles will not be updated, but they will not destroy themselves after their lifetime
                    particles.SetParticleSystem(ps with { DestroyWhenEmpty = true });
                }
            }

            e.Destroy();
            amount++;
            // The count is checked after each destroy: Quantity 2 with five matches destroys two,
            // and Quantity 0 still destroys one.
            if (Quantity is int quantity && amount >= quantity)
            {
                break;
            }
        }
    }
}
