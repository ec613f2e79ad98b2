/*
 * Condition that compares the save's current day with a day stored in an integer fact, and holds
 * once at least Delta days have passed.
 */
using Bang;
using Murder.Attributes;
using Murder.Core;
using Road.Services;
using Murder.Core.Dialogs;


namespace Road.Conditions;

public readonly struct DeltaDayCondition : ICondition
{
    [Tooltip("Integer value that is tracked")]
    public readonly Fact Fact = new();

    [Tooltip("Bigger or equals delta. Say, for example, the day is 5. If the delta is 2, this will trigger on day 7.")]
    public readonly int Delta = 0;

    public DeltaDayCondition() { }

    public bool IsSatisfiedBy(World world)
    {
        int lastDay = SaveServices.GetValue<int>(Fact);

        if (lastDay < 0)
        {
            // Never triggered.
            return false;
        }

        var save = SaveServices.GetOrCreateSave();
        // Example: stored day 3, current day 4 and Delta 2 give 1, which is below 2, so false;
        // Delta 0 holds on the stored day itself.
        return (save.Time.Day - lastDay) >= Delta;
    }
}
