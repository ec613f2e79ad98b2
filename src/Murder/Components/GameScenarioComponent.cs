/*
 * Tags an entity with the game scenario it represents, Interior unless set; any entity carrying it
 * must also have a ColliderComponent.
 */
using Bang.Components;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Serialization;
using Road.Core;
using System.Runtime.CompilerServices;

namespace Murder.Components;

[Requires(typeof(ColliderComponent))]
public readonly struct GameScenarioComponent : IComponent
{
    public readonly GameScenario Scenario = GameScenario.Interior;

    public GameScenarioComponent() { }
}
