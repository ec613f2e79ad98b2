/*
 * Fishing options; None is 0 and DoNotRemoveOnFailure is 1.
 */
namespace Road.StateMachines.Skills;

public enum FishingProperties
{
    None = 0,

    DoNotRemoveOnFailure = 1,
}
