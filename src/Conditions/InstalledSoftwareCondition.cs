/*
 * Condition that holds when the configured software id appears in the save's
 * DownloadedSoftwareAtHome list, found by a linear scan for an equal Guid.
 */
using Bang;
using Murder.Core;
using Murder.Attributes;
using Road.Assets;
using Road.Services;

namespace Road.Conditions;

public readonly struct InstalledSoftwareCondition : ICondition
{
    [GameAssetId<SoftwareAsset>]
    public readonly Guid Software = Guid.Empty;

    public InstalledSoftwareCondition() { }

    public bool IsSatisfiedBy(World world)
    {
        var save = SaveServices.GetOrCreateSave();

        foreach (var software in save.DownloadedSoftwareAtHome)
        {
            if (software == Software)
            {
                return true;
            }
        }

        return false;
    }
}
