namespace Road.Barduc;

/// <summary>
/// Hand is 0 and so the default location of a new card.
/// </summary>
public enum BoardLocation
{
    /// <summary>
    /// The card is in the player's hand.
    /// </summary>
    Hand,


    /// <summary>
    /// The card is in the deck.
    /// </summary>
    Deck,

    /// <summary>
    /// The card is discarded, it might be brought back into the deck.
    /// </summary>
    DiscardPile,

    /// <summary>
    /// The card is removed from the game.
    /// </summary>
    Removed,
}
