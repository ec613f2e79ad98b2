/*
 * Wraps a PieceState so that position, faction, type, health and the dreaming flag all read and
 * write through it. Timing fields for movement, creation, destruction and highlighting sit beside
 * it.
 */
using Bang;
using Murder;
using Murder.Core.Geometry;
using Road.Barduc;
using Road.Services;

public partial class BarducPiece
{
    public PieceState State = default;

    public Point Position
    {
        get => State.Position;
        set => State.Position = value;
    }
    
    public BarducTeam Faction
    {
    	get => State.Faction;
    	set => State.Faction = value;
    }
    
    public BarducPieceType PieceType => State.PieceType;
    
    public int Health
    {
        get => State.Health;
        set => State.Health = value;
    }
    
    public bool IsDreaming
    {
    	get => State.IsDreaming;
    	set => State.IsDreaming = value;
    }
    
    public Point PreviousPosition = Point.Zero;
    /// <summary>
    /// A value of -1 marks a time that has not been set.
    /// </summary>
    public float CreatedAt = -1;
    public float DestroyedAt = -1;
    public float HighlightedAt = -1;
    
    public Point? Attacking = null;
    public float MovementTime = 0;

    public int EntityId = -1;

    public BarducPiece() { }

    public BarducPiece(Point position, BarducPieceType pieceType, BarducTeam faction, int entityId)
    {
        State = new PieceState()
        {
        	Position = position,
        	PieceType = pieceType,
        	Faction = faction,
	        Health = pieceType == BarducPieceType.Prince ? 2 : 1,
	        IsDreaming = false,
        };
        CreatedAt = Game.Now;
        PreviousPosition = position;
        MovementTime = 0;
        EntityId = entityId;
    }

    internal void Highlight(bool highlighted)
    {
        // Highlighting stamps the current game time, and clearing resets HighlightedAt to -1, the
        // same value an unhighlighted piece starts with.
        if (highlighted)
        {
            HighlightedAt = Game.Now;
        }
        else
        {
            HighlightedAt = -1;
        }
    }
}
