/*
 * Independent bit options for a break activity: None sets no bit, and each of the seven others
 * takes its own bit.
 */
namespace Road.Assets;

[Flags]
public enum BreakActivityFlags
{
    None = 0,
    SkipAdvanceTime = 1 << 0,
    SkipShowTimeAdvanced = 1 << 1,
    AlwaysSaveImmediately = 1 << 2,
    SkipApplyingNonInstantEffects = 1 << 3,
    AdvanceToNextDay = 1 << 4,
    MustBeUnlocked = 1 << 5,
    ShowOnlyWhenRequirementsAreMet = 1 << 6,
}
