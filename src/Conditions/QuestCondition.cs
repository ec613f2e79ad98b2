/*
 * Holds only when the save's quest progress recorded for Id equals Progress exactly; a higher or
 * lower value fails.
 */
using Bang;
using Murder.Core;
using Road.Core;
using Road.Services;

namespace Road.Conditions;

public readonly struct QuestCondition : ICondition
{
    public QuestCondition() { }

    public bool IsSatisfiedBy(World world)
    {
        var save = SaveServices.GetOrCreateSave();
        return save.GetNpcIdQuestProgress(Id) == Progress;
    }
    
    public readonly NpcId Id = NpcId.None;
    public readonly int Progress = 0;
}
