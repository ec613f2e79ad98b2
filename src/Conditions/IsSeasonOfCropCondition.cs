/*
 * Condition that holds when the save's current month is one of the months in which the configured
 * crop is available, looked up through FarmServices.
 */
using Bang;
using Murder.Attributes;
using Murder.Core;
using Road.Core;
using Road.Services;
using Road.Assets;
using Road.Assets.Inventory;

namespace Road.Conditions;

public readonly struct IsSeasonOfCropCondition : ICondition
{
    [GameAssetId<CraftingRecipeAsset>]
    public readonly Guid Crop = Guid.Empty;

    public IsSeasonOfCropCondition() { }

    public bool IsSatisfiedBy(World world)
    {
        // An id with no crop data is treated as out of season.
        if (!FarmServices.TryGetCropData(Crop, out CropData crop))
        {
            return false;
        }

        var save = SaveServices.GetOrCreateSave();
        var month = save.Time.MonthOfYear;
        // HasFlag tests the month as a flag within the crop's month set, so AvailableDuringMonths
        // can hold several months at once.
        return crop.AvailableDuringMonths.HasFlag(month);
    }
}
