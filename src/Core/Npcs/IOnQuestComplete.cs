using Bang.Contexts;
using Bang;

namespace Road.Core.Npcs;

/// <summary>
/// IsComplete only checks; OnComplete does the hand-in and returns whether the quest can end.
/// </summary>
public interface IOnQuestComplete
{
    /// <summary>
    /// Check if this quest is complete and should that item be handed in.
    /// Might not be the quest only way to give the items, like a scaper.
    /// </summary>
    bool IsComplete(World world, NpcId target);

    /// <summary>
    /// Remove items from inventory, etc.
    /// </summary>
    /// <returns>If the script can proceed to end the quest.</returns>
    bool OnComplete(World world, NpcId target);
}
