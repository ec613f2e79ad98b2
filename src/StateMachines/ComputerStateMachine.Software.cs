using Murder.Core.Geometry;
using Murder.Utilities;
using Road.Assets;
using Road.Services;
using Road.StateMachines.Computer;

namespace Road.StateMachines;

public partial class ComputerStateMachine
{
    /// <summary>
    /// Rebuilds the desktop icons, top to bottom: the starting software whose schedule holds (or,
    /// when flagged ShowAsLocked, disabled while it doesn't), then the software downloaded at home.
    /// Software never opened shows a notification badge; email shows the number of unread emails.
    /// </summary>
    private void PopulateSoftwareList()
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        _software.Clear();
        _softwareSetCache.Clear();

        foreach (ComputerSoftwareInfo info in StartingSoftware)
        {
            if (info.Asset.TryAsset is not SoftwareAsset asset)
            {
                continue;
            }

            bool available = info.Schedule is not { } schedule || StoryServices.IsValidSchedule(World, schedule);
            bool showLocked = info.Flags is { } flags && flags.HasFlag(ComputerSoftwareFlags.ShowAsLocked);
            if (available || showLocked)
            {
                AddSoftware(save, asset, enabled: available);
            }
        }

        foreach (Guid downloaded in save.DownloadedSoftwareAtHome)
        {
            if (Murder.Game.Data.TryGetAsset<SoftwareAsset>(downloaded) is SoftwareAsset asset)
            {
                AddSoftware(save, asset, enabled: true);
            }
        }

        _selectedSoftware = _software.Count == 0 ? 0 : Math.Clamp(_selectedSoftware, 0, _software.Count - 1);
    }

    private void AddSoftware(RoadSaveData save, SoftwareAsset asset, bool enabled)
    {
        if (!_softwareSetCache.Add(asset.Guid))
        {
            return;
        }

        const int iconSpacing = 40;
        Point position = new(12, 12 + _software.Count * iconSpacing);
        (bool notification, int? number) = DoesSoftwareHaveNotification(asset.Software);
        _software.Add(new RuntimeSoftware(asset, position, notification) { Enabled = enabled, NotificationNumber = number });
    }
}
