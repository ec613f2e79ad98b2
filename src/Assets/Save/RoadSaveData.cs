using Bang;
using Murder.Assets.Save;
using Road.Core;

namespace Road.Assets.Save;

/// <summary>
/// Extension of Murder-s <see cref="SaveDataInfo"/>.
/// </summary>
public class RoadSaveDataInfo(float version, string name) : SaveDataInfo(version, name)
{
    public int LastDay = 0;

    public PlayerClothes Clothes = PlayerClothes.PlayerCity;
}

/// <summary>
/// Stores information on progression and extends <see cref="SaveDataTracker"/>. 
/// </summary>
public class RoadSaveDataTracker : SaveDataTracker
{
    [Serialize]
    public DemoBlackboardTracker DemoBlackboard;
    
    [Serialize]
    public bool UnlockedDemo { get; private set;} = false;

    public override void OnBeforeSave()
    {
        // Nothing to do here.
    }

    /// <summary>
    /// Unlocks the demo, returning whether it was locked before.
    /// </summary>
    public bool UnlockDemo()
    {
        // Returns false when already unlocked, so callers can react only to the first unlock.
        if (UnlockedDemo) return false;
        
        UnlockedDemo = true;
        return true;
    }
}

/// <summary>
/// Stores information tracked during the demo.
/// </summary>
public class DemoBlackboardTracker
{
    [Serialize]
    private string? _lastChosenVillageName = null;
    
    [Serialize]
    public bool SawHelena = false;
    
    [Serialize]
    public bool SawHenchman = false;
    
    [Serialize]
    public bool AcceptedMoneyFromHenchman = false;

    [Serialize]
    public int MaxTimesDiedOnSimulation = 0;

    [Serialize]
    public int Barduc_WonLearner = 0;
    [Serialize]
    public int Barduc_WonAdvanced = 0;
    [Serialize]
    public int Barduc_WonMaster = 0;
    [Serialize]
    public int Barduc_WonThaumerian = 0;

    /// <summary>
    /// Stores the name as given; the 12-letter cap is only applied when the name is read back.
    /// </summary>
    public void SetLastTrackedVillageName(string name) => _lastChosenVillageName = name;

    /// <summary>
    /// Gets the last chosen village name up to 12 letters maximum.
    /// </summary>
    public string? TryGetLastChosenVillageName()
    {
        if (_lastChosenVillageName is null) return null;
        // The cut is written back to the stored name, so it is permanent once read. Example: a
        // 15-letter name keeps only its first 12.
        if (_lastChosenVillageName.Length > 12) SetLastTrackedVillageName(_lastChosenVillageName[..12]);
        
        return _lastChosenVillageName;
    }
}
