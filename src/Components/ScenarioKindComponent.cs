/*
 * Unique component naming the current game scenario, which is Overworld unless set.
 */
using Bang.Components;
using Road.Core;

namespace Road.Components;

[Unique]
public readonly struct ScenarioKindComponent : IComponent
{
    public readonly GameScenario Scenario = GameScenario.Overworld;

    public ScenarioKindComponent()
    {
    }
}
