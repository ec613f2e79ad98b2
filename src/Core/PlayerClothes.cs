namespace Road.Core;

/// <summary>
/// Values 0 to 4 here line up with the bit positions in PlayerClothesFlags, e.g. PlayerCity = 2
/// maps to 1 &lt;&lt; 2 = 4.
/// </summary>
public enum PlayerClothes
{
    PlayerPajamas,
    PlayerHoodieWithBackpack,
    PlayerCity,
    PlayerVirtual,
    PlayerBloodied,

    /// <summary>
    /// Wearing none of the outfits above; it has no bit in PlayerClothesFlags.
    /// </summary>
    None,
}
