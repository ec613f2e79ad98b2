namespace Road.Assets;

[Flags]
public enum BuffStackFlags
{
    None = 0,

    /// <summary>
    /// Adding a stack replaces the buff instead of adding to it.
    /// </summary>
    ReplaceBuffOnStackAdd = 1 << 0,
}
