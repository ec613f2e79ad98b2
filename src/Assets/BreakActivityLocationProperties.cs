namespace Road.Assets;

[Flags]
public enum BreakActivityLocationProperties
{
    None = 0,

    /// <summary>
    /// The activity's effects are not applied when it is chosen.
    /// </summary>
    DelayEffects = 1 << 0,
}
