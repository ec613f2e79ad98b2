/*
 * Keeps an entity hidden at a "start" anchor until its "Interaction" child is used. It then plays
 * an appear animation there and walks the entity back to where it was placed, facing _endFacing on
 * arrival. _startPosition is captured before the entity is moved and links the two states.
 */
using Road.Core;
using Murder.Messages;
using Bang.StateMachines;
using System.Numerics;
using Bang.Entities;
using Murder.Services;
using Murder.Utilities;
using Helpers = Murder.Helpers;

namespace Road.StateMachines.Effects;


public class ShowUpThenMove : CutsceneStateMachine
{
    private Vector2 _startPosition = Vector2.Zero;
    [Bang.Serialize, Murder.Attributes.ShowInEditor]
    private readonly Helpers.Direction _endFacing = Helpers.Direction.Left;
    public ShowUpThenMove() 
    {
        State(WaitForInteraction);
    }

    private IEnumerator<Wait> WaitForInteraction()
    {
        // Hide him
        Entity.SetInvisible();
        
        _startPosition = Entity.GetGlobalPosition();

        var interaction = Entity.TryFetchChild("Interaction");

        if (interaction is null)
        {
            yield break;
        }

        Vector2 startRelPosition = FetchRequiredAnchor("start");
        Vector2 relStartOffset = startRelPosition - _startPosition;

        // Shifts the child by the negated offset so that, relative to the moved entity, it still
        // sits at the original spot. For example, placed at (100,50) with the anchor at (160,50),
        // the child goes to (-60,0) under the entity at (160,50).
        interaction.SetPosition(-relStartOffset);
        Entity.SetPosition(startRelPosition);

        yield return Wait.ForMessage<InteractMessage>();

        interaction.Destroy();

        yield return GoTo(MoveIn);
    }

    private IEnumerator<Wait> MoveIn()
    {
        EntityServices.PlayAnimationOverload(Entity, ["appear"]);
        // Show at the anchor
        Entity.RemoveInvisible();

        yield return Wait.NextFrame;
        yield return Wait.ForMessage<AnimationCompleteMessage>(2);

        // Move the entity to the main "node"
        Entity.SetMoveTo(_startPosition);
        while(Entity.HasMoveTo())
        {
            yield return Wait.NextFrame;
        }
        Entity.SetFacing(_endFacing);
    }
}
