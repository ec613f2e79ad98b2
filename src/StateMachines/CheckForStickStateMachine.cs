/*
 * Restores or empties the entity targeted as "Stick" when the state machine starts, depending on
 * the save's sword quest progress and on whether the stick item is equipped.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Services;
using Road.Services;

namespace Road.StateMachines;

public class CheckForStickStateMachine : StateMachine
{
    [GameAssetId<Assets.ItemAsset>]
    public readonly Guid StickEquipment;
    
    [GameAssetId<PrefabAsset>]
    public readonly Guid Stick;
    
    protected override bool PersistStateOnSave => false;

    public CheckForStickStateMachine()
    {
        State(CheckOnStart);
    }

    public IEnumerator<Wait> CheckOnStart()
    {
        var save = SaveServices.GetOrCreateSave();
        var stick = EntityServices.FetchTarget(Entity, World, "Stick");

        // Once the sword quest has progressed, the stick is shown empty and the machine stops
        // here, so the restore step below is skipped.
        if ((save.QuestBlackboard.SwordQuestProgress > 0) && stick != null)
        {
            EmptyStick(stick);
            yield return Wait.Stop;
        }
        
        // If the item isn't equipped and the stick has no interactive component, the stick is
        // swapped for a fresh copy of the Stick prefab.
        if (!save.IsItemEquipped(StickEquipment) && stick != null && !stick.HasInteractive())
        {
            AssetServices.ReplaceEntity(World, stick, Stick);
        }
        
        yield return GoTo(WaitUntilReload);
    }

    public IEnumerator<Wait> WaitUntilReload()
    {
        yield return Wait.ForMessage<Murder.Messages.InteractMessage>();
    }

    private void EmptyStick(Entity stick)
    {
        AssetServices.ReplaceEntity(World, stick, Stick);
        EntityServices.PlaySpriteAnimation(stick, "empty");
        stick.RemoveInteractOnButtonPress();
        stick.TryFetchChild("solid")?.Deactivate();
    }
}
