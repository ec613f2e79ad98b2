// Stand-in for the engine's dialogue state machine (Murder.StateMachines) and interaction helpers (Murder.Interactions), written from this game's calls.
using System.Collections.Immutable;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder.Components;
using Murder.Core.Dialogs;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;

namespace Murder.StateMachines
{
    /// <summary>
    /// Says the dialogue of the entity's <see cref="SituationComponent"/>: each line is put on the entity as a
    /// <see cref="LineComponent"/> until a <see cref="NextDialogMessage"/> arrives, each choice as a
    /// <see cref="ChoiceComponent"/> until a <see cref="PickChoiceMessage"/> arrives.
    /// </summary>
    public class DialogStateMachine : StateMachine
    {
        protected readonly bool _destroyAfterDone;
        protected readonly bool _doNotFreeze;
        protected CharacterRuntime? _character;
        private int _pickedChoice = -1;

        public DialogStateMachine() : this(true) { }

        public DialogStateMachine(bool destroyAfterDone = true, bool doNotFreeze = false)
        {
            _destroyAfterDone = destroyAfterDone;
            _doNotFreeze = doNotFreeze;
            State(Talk);
        }

        protected override void OnMessage(IMessage message)
        {
            if (message is PickChoiceMessage pick) _pickedChoice = pick.Choice;
        }

        protected IEnumerator<Wait> Talk()
        {
            if (Entity.TryGetSituation() is SituationComponent situation)
            {
                _character = DialogueServices.CreateCharacterFrom(situation.Character, situation.Situation);
            }

            while (_character?.NextLine(World, Entity) is DialogLine dialog)
            {
                if (dialog.Line is Line line)
                {
                    Entity.SetLine(new LineComponent(line, Game.Now));
                    yield return Wait.ForMessage<NextDialogMessage>();
                    Entity.RemoveLine();
                }
                else if (dialog.Choice is ChoiceLine choice)
                {
                    _pickedChoice = -1;
                    Entity.SetChoice(new ChoiceComponent(choice));
                    yield return Wait.ForMessage<PickChoiceMessage>();
                    Entity.RemoveChoice();
                    if (_pickedChoice < 0) break;
                    _character.DoChoice(_pickedChoice, World, Entity);
                }
            }

            if (_destroyAfterDone) Entity.Destroy();
        }
    }
}

namespace Murder.Interactions
{
    /// <summary>Several interactions run one after the other.</summary>
    public readonly struct InteractionCollection : IInteraction
    {
        public readonly ImmutableArray<IInteractiveComponent> Interactives = ImmutableArray<IInteractiveComponent>.Empty;

        public InteractionCollection() { }
        public InteractionCollection(ImmutableArray<IInteractiveComponent> interactives) => Interactives = interactives;

        public void Interact(World world, Entity interactor, Entity? interacted = null)
        {
            if (Interactives.IsDefault) return;
            foreach (IInteractiveComponent interactive in Interactives) interactive.Interact(world, interactor, interacted);
        }
    }

    /// <summary>Sends <see cref="Message"/> to the entity that <see cref="Target"/> names, seen from the interacted one.</summary>
    public readonly struct SendMessageInteraction : IInteraction
    {
        public readonly IMessage Message;
        public readonly TargetEntity Target;

        public SendMessageInteraction(IMessage message, TargetEntity target = TargetEntity.Self) { Message = message; Target = target; }

        public void Interact(World world, Entity interactor, Entity? interacted)
        {
            Entity? target = Target switch
            {
                TargetEntity.Interactor => interactor,
                TargetEntity.Parent => interacted?.TryFetchParent(),
                TargetEntity.FirstChild => interacted is { Children: { IsDefaultOrEmpty: false } children } ? world.TryGetEntity(children[0]) : null,
                TargetEntity.Target => interacted?.TryGetIdTarget() is IdTargetComponent id ? world.TryGetEntity(id.Target) : null,
                TargetEntity.CreateNewEntity => world.AddEntity(),
                TargetEntity.Self or TargetEntity.Interacted => interacted ?? interactor,
                _ => null
            };
            if (Message is not null) target?.SendMessage(Message);
        }
    }

    /// <summary>Starts the interacted entity's dialogue on a child entity that runs a <see cref="Murder.StateMachines.DialogStateMachine"/>.</summary>
    public readonly struct TalkToInteraction : IInteraction
    {
        public const string DIALOGUE_CHILD = "Dialogue";

        public void Interact(World world, Entity interactor, Entity? interacted)
        {
            if (interacted is not null) CreateDialogueChild(world, interacted)?.SetStateMachine(new StateMachineComponent<Murder.StateMachines.DialogStateMachine>());
        }

        public static Entity? TryFetchDialogueChild(Entity? e) => e?.TryFetchChild(DIALOGUE_CHILD);

        /// <summary>A child of <paramref name="interacted"/> holding its situation (its caller starts the dialogue), or null when it has none.</summary>
        public static Entity? CreateDialogueChild(World world, Entity interacted)
        {
            if (interacted.TryGetSituation() is not SituationComponent situation) return null;
            TryFetchDialogueChild(interacted)?.Destroy();

            Entity dialogue = world.AddEntity(situation);
            interacted.AddChild(dialogue.EntityId, DIALOGUE_CHILD);
            return dialogue;
        }
    }
}
