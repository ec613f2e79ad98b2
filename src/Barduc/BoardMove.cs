using Murder.Core.Geometry;

namespace Road.Barduc;

/// <summary>
/// One move a piece can make with one card: the piece and card ids, the target cell, the piece
/// there (null for an empty cell) and what the card does.
/// </summary>
public readonly struct BoardMove
{
    public readonly int PieceId;
    public readonly int CardId;
    public readonly int? TargetPieceIndex;
    public readonly Point TargetPosition;
    public readonly MoveType MoveType;

    /// <summary>
    /// The target cell holds a dream that a herald takes with this move.
    /// </summary>
    public readonly bool IsDreamPickup;

    public BoardMove(int pieceId, int cardId, int? targetPieceIndex, Point targetPosition, MoveType moveType, bool isDreamPickup = false)
    {
        PieceId = pieceId;
        CardId = cardId;
        TargetPieceIndex = targetPieceIndex;
        TargetPosition = targetPosition;
        MoveType = moveType;
        IsDreamPickup = isDreamPickup;
    }
}
