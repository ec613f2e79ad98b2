/*
 * Polls the save every frame until the NPC's quest progress equals the configured value exactly.
 * It then runs every configured interaction with this entity as both interactor and target, and
 * destroys the entity so it fires once. Only an exact match triggers it.
 */
using Bang.Components;
using Bang.Interactions;
using Bang.StateMachines;

using Murder;
using Murder.Assets;
using Murder.Assets.Localization;
using Murder.Core.Dialogs;
using Murder.Diagnostics;


using Road.Assets;

using Road.Core;
using Road.Services;

using System.Collections.Immutable;



namespace Road.StateMachines;

public class WaitForQuestToTriggerStateMachine : StateMachine
{
    public readonly NpcId Id;
    public readonly int Progress;
    /// <summary>
    /// With the default empty array, Trigger does nothing and the entity is simply destroyed.
    /// </summary>
    public readonly ImmutableArray<IInteractiveComponent> Triggers = [];

    public WaitForQuestToTriggerStateMachine()
    {
        State(WaitForQuest);
    }

    protected IEnumerator<Wait> WaitForQuest()
    {
        var save = SaveServices.GetOrCreateSave();
        while(true)
        {
            if(save.GetNpcIdQuestProgress(Id) == Progress)
            {
                break;
            }

            yield return Wait.NextFrame;
        }

        Trigger();

        Entity.Destroy();
    }

    protected void Trigger()
    {
        foreach (var trigger in Triggers)
        {
            trigger.Interact(World, Entity, Entity);
        }
    }
}
