/*
 * Records a dream piece's grid point and timestamps; State builds a new DreamState on each read,
 * marked consumed once DestroyedAt is zero or above.
 */
using Murder;
using Murder.Core.Geometry;

public class BarducDreamPiece
{
    public Point Position;
    public DreamState State =>
        new()
        {
            Position = Position,
            Consumed = DestroyedAt >= 0
        };
    public bool Consumed => State.Consumed;
    public float CreatedAt = -1;
    public float DestroyedAt = -1;

    public BarducDreamPiece(Point point, float createdAt)
    {
        Position = point;
        CreatedAt = createdAt;
    }
}
