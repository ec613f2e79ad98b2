using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Road.Services;

namespace Road.StateMachines;

public partial class DigitalTrainingPickFakeSoulbondStateMachine
{
    /// <summary>
    /// Once the door is open, the player gets the training soulbond and Fang waits to react to its
    /// first use.
    /// </summary>
    public IEnumerator<Wait> Trigger()
    {
        Entity? player = World.TryGetUniqueEntityPlayer();
        if (player is not null && Soulbond != Guid.Empty)
        {
            SaveServices.GetOrCreateSave().AddBuff(World, player, Soulbond);
        }

        yield return GoTo(ReactToSoulbond);
    }
}
