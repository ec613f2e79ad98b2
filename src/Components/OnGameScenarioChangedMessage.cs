using Bang.Components;
using Road.Core;

namespace Road.Components;

/// <summary>
/// Called when the game scenario has changed.
/// </summary>
public readonly struct OnGameScenarioChangedMessage(GameScenario scenario) : IMessage
{
    /// <summary>
    /// Carries the new scenario.
    /// </summary>
    public readonly GameScenario Scenario = scenario;
}
