using System.Collections.Immutable;

namespace Road.Core;

/// <summary>
/// A step of an NPC's quest tree: while the NPC's quest progress is <see cref="If"/>, the routines
/// in <see cref="Enable"/> may play and those in <see cref="Disable"/> may not.
/// </summary>
public readonly struct QuestTreeRule
{
    public readonly NpcId NpcId = NpcId.None;

    /// <summary>
    /// The quest progress of the NPC at which this rule holds.
    /// </summary>
    public readonly int If = 0;

    public readonly ImmutableArray<string> Enable = ImmutableArray<string>.Empty;

    public readonly ImmutableArray<string> Disable = ImmutableArray<string>.Empty;

    public QuestTreeRule() { }
}
