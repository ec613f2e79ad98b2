namespace Road.Barduc;

/// <summary>
/// None is 0; a card can combine effects, e.g. Move | Attack = 3.
/// </summary>
[Flags]
public enum MoveType
{
    None,

    /// <summary>
    /// The card will move a piece.
    /// </summary>
    Move = 1 << 0,

    /// <summary>
    /// The card will knock out an enemy.
    /// </summary>
    Attack = 1 << 1,

    /// <summary>
    /// The card will spawn new pieces.
    /// </summary>
    Spawn = 1 << 2,
}
