using Murder;
using System.Numerics;

namespace Road.Barduc;

/// <summary>
/// One card of a match. Its id is its index in the manager's card list.
/// </summary>
public class BarducCard
{
    public readonly int CardId;
    public readonly Guid CardAssetGuid;
    public readonly BarducTeam Owner;

    /// <summary>
    /// Spawn cards (the herald card) leave the game once played and stay in hand on a restock.
    /// </summary>
    public bool Disposable => _disposable ??= Game.Data.TryGetAsset<BarducCardAsset>(CardAssetGuid)?.MoveType == MoveType.Spawn;
    private bool? _disposable;

    public BoardLocation CurrentLocation;
    public bool FlippedHorizontally;
    public bool Hidden;
    public float Sort;

    /// <summary>
    /// Screen position, zero until the card is first drawn.
    /// </summary>
    public Vector2 CurrentPosition;

    /// <summary>
    /// Game.Now timestamps, -1 when the event has not happened.
    /// </summary>
    public float MovedAt = -1;
    public float HighlightedAt = -1;

    public BarducCard(int cardId, Guid cardAssetGuid, BoardLocation location, BarducTeam owner)
    {
        CardId = cardId;
        CardAssetGuid = cardAssetGuid;
        CurrentLocation = location;
        Owner = owner;
    }

    internal void Highlight(bool highlighted)
    {
        HighlightedAt = highlighted ? Game.Now : -1;
    }
}
