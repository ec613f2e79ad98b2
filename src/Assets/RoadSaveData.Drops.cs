using Bang;

namespace Road.Assets;

public partial class RoadSaveData
{
    /// <summary>
    /// Items found in chests, with how many times each was recorded.
    /// </summary>
    [Serialize] private readonly Dictionary<Guid, int> _firstTimeItemDrops = new();

    /// <summary>
    /// Chests that dropped something at least once.
    /// </summary>
    [Serialize] private readonly HashSet<Guid> _viewedChests = new();

    /// <summary>
    /// How many times the item's drop was recorded, or -1 if it never dropped.
    /// </summary>
    public int TryGetFirstTimeItemDrop(Guid item) => _firstTimeItemDrops.TryGetValue(item, out int count) ? count : -1;

    /// <summary>
    /// Records the item's first drop. Later drops are counted only with
    /// <paramref name="addMultipleTimes"/>.
    /// </summary>
    public void RecordFirstTimeItemDropIfNecessary(Guid item, bool addMultipleTimes)
    {
        if (!_firstTimeItemDrops.TryGetValue(item, out int count))
        {
            _firstTimeItemDrops[item] = 1;
        }
        else if (addMultipleTimes)
        {
            _firstTimeItemDrops[item] = count + 1;
        }
    }

    public void SetViewedChestFirstTime(Guid chest) => _viewedChests.Add(chest);
}
