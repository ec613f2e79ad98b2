namespace Road.Interactions;

/// <summary>
/// All is 0, so every item drops by default.
/// </summary>
public enum DropFromChestProperties
{
    All,
    OneRandom,
}
