// Stand-in for the engine's clearing of its "ignore until" marks (Murder.Systems), written from this game's calls.
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;

namespace Murder.Systems
{
    /// <summary>
    /// Removes <see cref="IgnoreUntilComponent"/> and <see cref="IgnoreTriggersUntilComponent"/> once the game time they
    /// name has come, so the entity is picked up, interacted with and triggered again.
    /// </summary>
    [Filter(ContextAccessorFilter.AnyOf, typeof(IgnoreUntilComponent), typeof(IgnoreTriggersUntilComponent))]
    public class IgnoreUntilSystem : IFixedUpdateSystem
    {
        public void FixedUpdate(Context context)
        {
            foreach (Entity e in context.Entities)
            {
                if (e.TryGetComponent(out IgnoreUntilComponent ignore) && Game.Now >= ignore.Until) e.RemoveComponent<IgnoreUntilComponent>();
                if (e.TryGetComponent(out IgnoreTriggersUntilComponent triggers) && Game.Now >= triggers.Until) e.RemoveComponent<IgnoreTriggersUntilComponent>();
            }
        }
    }
}
