using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Assets;
using Murder.Components;
using Murder.Utilities;

namespace Road.StateMachines.Cutscenes;

public partial class LettersStateMachine
{
    /// <summary>
    /// Puts the letter picked by StartDay in the world, at this entity, carrying its dialogue;
    /// then goes back to waiting for the next day.
    /// </summary>
    public IEnumerator<Wait> DispatchLetter()
    {
        if (_letterAsset.TryAsset is PrefabAsset prefab)
        {
            Entity letter = prefab.CreateAndFetch(World);
            letter.SetPosition(Entity.GetPosition());
            letter.SetSituation(_pendingLetter);
        }

        _pendingLetter = new();
        yield return GoTo(StartDay);
    }
}
