namespace Road.Barduc;

/// <summary>
/// Setup is 0, so a new match state starts in Setup.
/// </summary>
public enum BarducState
{
    /// <summary>
    /// The match is setting up the board.
    /// </summary>
    Setup,
    /// <summary>
    /// The three player-turn steps are in order: select a card, choose a piece, then move it.
    /// </summary>
    PlayerTurn_SelectCard,
    PlayerTurn_ChoosePiece,
    PlayerTurn_MovePiece,
    Animating,
    EnemyTurn,
    Victory, Defeat,
}
