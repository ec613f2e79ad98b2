using Bang.Components;
using Bang.Interactions;
using Murder.Attributes;
using System.Collections.Immutable;

namespace Road.Components;

/// <summary>
/// Triggers a cutscene when a certain number of days have passed.
/// </summary>
[PersistOnSave]
[HideInEditor]
public readonly struct TriggerAfterDaysComponent : IComponent
{
    /// <summary>
    /// The day when the component will be "ready".
    /// </summary>
    public readonly int TargetDay = 1;

    /// <summary>
    /// A list of actions sent once the trigger is ready.
    /// </summary>
    public readonly ImmutableArray<IInteractiveComponent> Actions = [];

    /// <summary>
    /// Defaults to day 1 with no actions, which triggers from day 1 onward and sends nothing.
    /// </summary>
    public TriggerAfterDaysComponent()
    { }

    public TriggerAfterDaysComponent(int targetDay, ImmutableArray<IInteractiveComponent> actions)
    {
        TargetDay = targetDay;
        Actions = actions;
    }

    /// <summary>
    /// Uses &gt;= so a day skipped past the target still triggers, for example target 5 on day 7.
    /// </summary>
    public bool ShouldTrigger(int currentDay) => currentDay >= TargetDay;
}
