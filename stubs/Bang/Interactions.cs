// Stand-in for the ECS's interactions (Bang.Interactions), written from this game's calls.
using Bang.Components;
using Bang.Entities;

namespace Bang.Interactions
{
    /// <summary>What happens when an entity is interacted with.</summary>
    public interface IInteraction
    {
        void Interact(World world, Entity interactor, Entity? interacted);
    }

    /// <summary>The component that holds an interaction; every such component takes the same id.</summary>
    public interface IInteractiveComponent : IComponent
    {
        void Interact(World world, Entity interactor, Entity? interacted);
    }

    public readonly struct InteractiveComponent<T> : IInteractiveComponent where T : struct, IInteraction
    {
        private readonly T _interaction;

        public InteractiveComponent() => _interaction = new T();
        public InteractiveComponent(T interaction) => _interaction = interaction;

        public T FetchInteraction() => _interaction;

        /// <summary>Runs the interaction.</summary>
        public void Interact(World world, Entity interactor, Entity? interacted) => _interaction.Interact(world, interactor, interacted);
    }
}
