using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Components;
using Murder.Core;
using Murder.Core.Dialogs;
using Murder.Services;
using Murder.Utilities;
using System.Collections.Immutable;

namespace Road.Interactions;

/// <summary>
/// Starts the given situation only when requirements, conditions and available dialogue all pass.
/// </summary>
public readonly struct TalkToOnlyWhenInteraction : IInteraction
{
    /// <inheritdoc cref="Murder.Core.Dialogs.CriterionNode"/>
    public readonly ImmutableArray<CriterionNode> Requirements = ImmutableArray<CriterionNode>.Empty;

    /// <inheritdoc cref="Murder.Core.ICondition"/>
    public ImmutableArray<ICondition> Conditions
    {
        get => _conditions;
        init => _conditions = value;
    }
    private readonly ImmutableArray<ICondition> _conditions = ImmutableArray<ICondition>.Empty;

    public readonly SituationComponent Situation = new();

    public readonly bool Pause = true;

    public TalkToOnlyWhenInteraction()
    {
    }

    public void Interact(Bang.World world, Entity interactor, Entity interacted)
    {
        if (interacted is null)
        {
            return;
        }

        // Blackboard criteria are checked first; any mismatch silently skips the talk.
        if (!BlackboardHelpers.Match(world, Requirements))
        {
            // Did not match this.
            return;
        }

        // Conditions are checked after Requirements, and both must pass before dialogue is looked
        // up.
        if (!BlackboardHelpers.IsSatisfied(world, Conditions))
        {
            // Failed to meet the criteria of this dialog
            return;
        }

        // Checked here because otherwise the paused path would still create a dialogue child.
        if (!DialogueServices.HasDialogue(world, interacted, Situation))
        {
            // Pointless to talk when we don't have a dialog
            return;
        }

        // We are only talking to this dialogue
        if (Pause)
        {
            // We should pause the game when we talk.
            RoadTalkToInteraction.Talk(world, interactor, interacted, Situation);
        }
        else
        {
            var interaction = new NoPauseDialogueInteraction(Situation, 0, false);
            interaction.Interact(world, interactor, interacted);
        }
    }
}
