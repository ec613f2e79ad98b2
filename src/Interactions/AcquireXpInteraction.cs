/*
 * Grants experience to the interactor in one trace and then destroys the interacted entity, with
 * an ExperienceInfoComponent on that entity replacing both serialized values.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Road.Assets;
using Road.Components;
using Road.Services;
using System.Numerics;
using Murder.Attributes;

namespace Road.Interactions;

public readonly struct AcquireXpInteraction : IInteraction
{
    [Tooltip("Ignored if entity has ExperienceInfoComponent")]
    public readonly int Amount = 0;

    [GameAssetId<TraceAsset>]
    [Tooltip("Ignored if entity has ExperienceInfoComponent")]
    public readonly System.Guid TargetAttribute = System.Guid.Empty;

    public AcquireXpInteraction() { }

    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        int amount = Amount;
        System.Guid attribute = TargetAttribute;
        
        if (interacted is not null) // try to look in the entity
        {
            // Amount and trace are taken together from the component, so both serialized fields
            // are ignored whenever it is present.
            if (interacted.TryGetExperienceInfo()?.Info is { } info)
            {
                amount = info.Amount;
                attribute = info.Trace;
            }
        }

        // With no trace from either source nothing happens, not even destruction.
        if (attribute == System.Guid.Empty)
        {
            return;
        }

        SaveServices.GainExperience(world, interactor, attribute, amount);
        interacted?.Destroy();
    }
}
