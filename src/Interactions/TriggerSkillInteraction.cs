/*
 * Creates the first level of the configured skill for the interactor with no equipment slot, and
 * aims it at the parent of the interacted entity. Nothing happens when the interacted entity has
 * no parent, when the save does not allow changing equipment or items, or when the skill asset is
 * missing or has no levels.
 */
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Attributes;
using Road.Assets;
using Road.Core.Inventory;
using Road.Services;
using Road.Systems;
using System;
using Bang;

namespace Road.Interactions;

public readonly struct TriggerSkillInteraction : IInteraction
{
    [GameAssetId(typeof(SkillAsset))]
    public readonly Guid SkillAsset = Guid.Empty;

    public TriggerSkillInteraction() { }

    public void Interact(Bang.World world, Entity interactor, Entity interacted)
    {
        var parent = interacted?.TryFetchParent();
        if (parent is null)
        {
            return;
        }

        if (!SaveServices.GetOrCreateSave().CanChangeEquipmentOrItems)
        {
            return;
        }

        var skillAsset = Game.Data.TryGetAsset(SkillAsset) as SkillAsset;

        if (skillAsset is null || skillAsset.Levels.Length == 0)
        {
            return;
        }

        var characterSkill = skillAsset.Levels[0];

        var skill = CharacterSkillSystem.CreateSkill(world, interactor, characterSkill, EquipmentSlot.None);
        // CreateSkill can return null, and in that case no target is set.
        skill?.SetIdTarget(parent.EntityId);
    }
}
