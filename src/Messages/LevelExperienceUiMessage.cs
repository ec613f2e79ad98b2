using Bang.Components;
using Murder.Attributes;
using Road.Assets;

namespace Road.Messages;

[DoNotPersistOnSave]
public readonly struct LevelExperienceUiMessage : IMessage
{
    /// <summary>
    /// Empty guid until a constructor runs.
    /// </summary>
    [GameAssetId(typeof(TraceAsset))]
    public readonly Guid Attribute = Guid.Empty;

    /// <summary>
    /// Filled from the totalExperience argument.
    /// </summary>
    public readonly int XpEarned = 0;
    public readonly bool LeveledUp = false;

    /// <summary>
    /// The locals only forward the arguments unchanged.
    /// </summary>
    public LevelExperienceUiMessage(Guid guid, int totalExperience, bool leveledUp)
    {
        var attribute = guid;
        var xpEarned = totalExperience;
        var raiseLevel = leveledUp;

        Attribute = attribute;
        XpEarned = xpEarned;
        LeveledUp = raiseLevel;
    }
}
