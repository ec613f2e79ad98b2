using Bang;
using Murder.Attributes;
using Murder.Core;
using Road.Core;
using Road.Services;
using Road.Assets;

namespace Road.Conditions;

public readonly struct MetNpcCondition : ICondition
{
    /// <summary>
    /// Which Npc this Condition is about
    /// </summary>
    public readonly NpcId Id = NpcId.None;

    /// <summary>
    /// Whether the Npc must have been met before or not to be true
    /// </summary>
    public readonly bool MustHaveMet = true;

    public MetNpcCondition() { }

    public bool IsSatisfiedBy(World world)
    {
        var save = SaveServices.GetOrCreateSave();

        // An NPC counts as met once its name has been unlocked in the save.
        bool hasMet = save.HasUnlockedNpcName(Id);
        // MustHaveMet set to false inverts the result, so it checks that the NPC has not been met
        // yet.
        if (!MustHaveMet)
        {
            return !hasMet;
        }
        return hasMet;
    }
}
