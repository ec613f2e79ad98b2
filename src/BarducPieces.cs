/// <summary>
/// Value types for board state: two piece kinds, dream markers with a consumed flag, and per-piece
/// position, team, health and dreaming status.
/// </summary>
public enum BarducPieceType
{
    Herald,
    Prince
}

public struct DreamState
{
    public Murder.Core.Geometry.Point Position;
    public bool Consumed;
}

public struct PieceState
{
    public Murder.Core.Geometry.Point Position;
    public Road.Barduc.BarducTeam Faction;
    public BarducPieceType PieceType;
    public int Health;
    public bool IsDreaming;
}
