/*
 * Waits for interactions, and each time checks the save's blackboard against Requirements; a match
 * moves the machine to the Spawn state, otherwise it waits for the next interaction.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Murder.Attributes;
using Murder.Messages;
using Bang.StateMachines;
using Murder.Save;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities.Attributes;
using Murder.Utilities;
using Murder;
using Murder.Core.Dialogs;
using System.Numerics;
using Murder.Core.Sounds;
using System.Collections.Immutable;

namespace Road.StateMachines;

public partial class ShadowMonsterSpawner : StateMachine
{
    [Serialize]
    private readonly AssetRef<Murder.Assets.PrefabAsset> _shadow;

    [Serialize, Default("Add limit")]
    private readonly int? _spawnLimit = null;

    /// <summary>
    /// Criteria checked against the blackboard on each interaction; all of them go to
    /// BlackboardHelpers.Match together.
    /// </summary>
    public readonly ImmutableArray<CriterionNode> Requirements = ImmutableArray<CriterionNode>.Empty;

    private int _spawned = 0;

    public ShadowMonsterSpawner()
    {
        State(WaitForRule);
    }

    private IEnumerator<Wait> WaitForRule()
    {
        while (true)
        {
            yield return Wait.ForMessage<InteractMessage>();

            var save = MurderSaveServices.CreateOrGetSave();

            var blackboard = save.BlackboardTracker;
            // The save is fetched or created on every interaction, so the check always sees the
            // current blackboard.
            if (BlackboardHelpers.Match(World, blackboard, Requirements))
            {
                yield return GoTo(Spawn);
            }
            
            yield return Wait.NextFrame;
        }
    }
}
