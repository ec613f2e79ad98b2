/*
 * Condition that asks the save whether the configured quest is up to date.
 */
using Bang;
using Murder.Attributes;
using Murder.Core;
using Road.Components;
using Road.Services;
using Road.Assets;

namespace Road.Conditions;

/// <summary>
/// Checks whether a quest is up to date.
/// </summary>
public readonly struct IsQuestUpToDateCondition : ICondition
{
    [GameAssetId<QuestAsset>]
    public readonly Guid Quest = new();

    public IsQuestUpToDateCondition() { }

    public bool IsSatisfiedBy(World world)
    {
        var save = SaveServices.TryGetSave();
        // With no save the quest cannot be looked up, so the condition reports false.
        if (save is null)
        {
            return false;
        }

        return save.IsQuestUpToDate(Quest);
    }
}
