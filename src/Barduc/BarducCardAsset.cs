using Murder.Assets;
using Murder.Core.Geometry;
using System.Collections.Immutable;

namespace Road.Barduc;

/// <summary>
/// A Barduc card: what it does and the cells it reaches from a piece.
/// </summary>
public class BarducCardAsset : GameAsset
{
    public readonly LocalizedString LocalizedCardName = new();

    public readonly MoveType MoveType;

    /// <summary>
    /// Offsets from the piece as the player sees them (forward is -Y); enemy pieces mirror them.
    /// </summary>
    public readonly ImmutableArray<Point> Movement = ImmutableArray<Point>.Empty;

    private ImmutableArray<Point>? _flippedMovement;

    /// <summary>
    /// The card's offsets; a flipped card mirrors them left to right.
    /// </summary>
    public ImmutableArray<Point> Movements(bool flipped)
    {
        if (!flipped)
        {
            return Movement;
        }

        return _flippedMovement ??= Movement.Select(p => new Point(-p.X, p.Y)).ToImmutableArray();
    }
}
