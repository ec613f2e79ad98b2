/*
 * Condition read from the save on each check, true when PaidLastMortgage is false; the world
 * argument is not consulted.
 */
using Bang;
using Murder.Core;
using Road.Services;


namespace Road.Conditions;

public readonly struct FailedToPayMortgageCondition : ICondition
{
    public FailedToPayMortgageCondition() { }

    /// <summary>
    /// Returns the negation of PaidLastMortgage.
    /// </summary>
    public bool IsSatisfiedBy(World world)
    {
        var save = SaveServices.GetOrCreateSave();
        return !save.PaidLastMortgage;
    }
}
