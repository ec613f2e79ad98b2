/*
 * UI message marked not to persist on save, carrying an attribute asset guid, the XP earned and
 * whether a level-up happened.
 */
using Bang.Components;
using Murder.Attributes;
using Road.Assets;

namespace Road.Messages;

[DoNotPersistOnSave]
public readonly struct LevelExperienceUiMessage : IMessage
{
    [GameAssetId(typeof(TraceAsset))]
    public readonly Guid Attribute = Guid.Empty;

    public readonly int XpEarned = 0;
    public readonly bool LeveledUp = false;

    /// <summary>
    /// The totalExperience argument is what ends up in XpEarned.
    /// </summary>
    public LevelExperienceUiMessage(Guid guid, int totalExperience, bool leveledUp)
    {
        Attribute = guid;
        XpEarned = totalExperience;
        LeveledUp = leveledUp;
    }
}
