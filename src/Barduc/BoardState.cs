using Murder;
using Murder.Core.Geometry;
using System.Diagnostics.CodeAnalysis;

namespace Road.Barduc;

/// <summary>
/// A copy of a match that the AI plays on without touching the live board. Moves, restocks and
/// losses follow the manager's ExecuteAction, SpendCard, DestroyPiece and RestockHand. Destroyed
/// pieces stay in Pieces with zero health. Copies share their collections: use Clone before changing
/// one.
/// </summary>
public struct BoardState
{
    public Dictionary<int, PieceState> Pieces;
    public DreamState[] Dreams;
    public int DreamCount;
    public BarducPlayerState Enemy;
    public BarducPlayerState Player;
    public HashSet<int> DisposableCards;
    public HashSet<int> FlippedCards;
    public BarducTeam ActiveTeam;

    /// <summary>
    /// Ids handed to pieces and cards created in the simulation; both count down.
    /// </summary>
    public int NextSyntheticPieceId;
    public int NextSyntheticCardId;

    public readonly BoardState Clone() => new()
    {
        Pieces = new Dictionary<int, PieceState>(Pieces),
        Dreams = (DreamState[])Dreams.Clone(),
        DreamCount = DreamCount,
        Enemy = Enemy.Clone(),
        Player = Player.Clone(),
        DisposableCards = new HashSet<int>(DisposableCards),
        // Never changed by the simulation.
        FlippedCards = FlippedCards,
        ActiveTeam = ActiveTeam,
        NextSyntheticPieceId = NextSyntheticPieceId,
        NextSyntheticCardId = NextSyntheticCardId,
    };

    public void FlipTurn()
    {
        ActiveTeam = ActiveTeam == BarducTeam.Enemy ? BarducTeam.Player : BarducTeam.Enemy;
    }

    /// <summary>
    /// Id of the live piece at the cell, or -1.
    /// </summary>
    public readonly int FindPieceAt(Point position)
    {
        foreach (var (id, piece) in Pieces)
        {
            if (piece.Health > 0 && piece.Position == position)
            {
                return id;
            }
        }

        return -1;
    }

    /// <summary>
    /// Index of the unconsumed dream at the cell, or -1.
    /// </summary>
    public readonly int FindDreamAt(Point position)
    {
        for (int i = 0; i < DreamCount; i++)
        {
            if (!Dreams[i].Consumed && Dreams[i].Position == position)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Null while both princes stand; otherwise the winner, or None when both are gone.
    /// </summary>
    public readonly BarducTeam? GameEnded()
    {
        bool enemyPrince = false;
        bool playerPrince = false;
        foreach (PieceState piece in Pieces.Values)
        {
            if (piece.Health > 0 && piece.PieceType == BarducPieceType.Prince)
            {
                enemyPrince |= piece.Faction == BarducTeam.Enemy;
                playerPrince |= piece.Faction == BarducTeam.Player;
            }
        }

        if (enemyPrince && playerPrince)
        {
            return null;
        }

        return enemyPrince ? BarducTeam.Enemy : playerPrince ? BarducTeam.Player : BarducTeam.None;
    }

    /// <summary>
    /// Plays a move and spends its card: a spawn puts a herald on the target; otherwise the target
    /// is attacked, a herald takes a dream on the target cell, and a move card moves the piece when
    /// the cell is free or its piece died.
    /// </summary>
    public void ApplyMove(BoardMove move)
    {
        if (!Pieces.TryGetValue(move.PieceId, out PieceState piece))
        {
            return;
        }

        if (move.MoveType == MoveType.Spawn)
        {
            int spawnDream = FindDreamAt(move.TargetPosition);
            if (spawnDream >= 0)
            {
                Dreams[spawnDream].Consumed = true;
            }

            Pieces[NextSyntheticPieceId--] = new PieceState()
            {
                Position = move.TargetPosition,
                PieceType = BarducPieceType.Herald,
                Faction = piece.Faction,
                Health = 1,
                IsDreaming = spawnDream >= 0
            };

            RemoveFromHand(ref PlayerOf(piece.Faction), move.CardId);
            return;
        }

        int? targetId = null;
        if (move.TargetPieceIndex is int id && Pieces.TryGetValue(id, out PieceState target) && target.Health > 0)
        {
            targetId = id;
            Attack(ref piece, id, target, moveOnSuccess: move.MoveType.HasFlag(MoveType.Move));
        }

        int dream = FindDreamAt(move.TargetPosition);
        if (piece.PieceType == BarducPieceType.Herald && dream >= 0)
        {
            Dreams[dream].Consumed = true;
            piece.IsDreaming = true;
        }

        if (move.MoveType.HasFlag(MoveType.Move) && (targetId is null || Pieces[targetId.Value].Health == 0))
        {
            piece.Position = move.TargetPosition;
        }

        Pieces[move.PieceId] = piece;

        ref BarducPlayerState owner = ref PlayerOf(piece.Faction);
        if (DisposableCards.Contains(move.CardId))
        {
            RemoveFromHand(ref owner, move.CardId);
        }
        else
        {
            owner.DiscardCard(move.CardId);
        }
    }

    /// <summary>
    /// Crumbles the next ruin stage of the team's side, then, if both princes stand, discards the
    /// hand (disposable cards stay) and draws three random cards, shuffling the discards back in
    /// when the deck runs out.
    /// </summary>
    public void Restock(BarducTeam team, ref int? shuffleSeed)
    {
        ref BarducPlayerState player = ref PlayerOf(team);

        List<int>? lost = null;
        foreach (var (id, piece) in Pieces)
        {
            if (piece.Health > 0 && IsLostToRuin(piece.Position, team, player.Ruin))
            {
                (lost ??= new()).Add(id);
            }
        }

        if (lost is not null)
        {
            foreach (int id in lost)
            {
                Destroy(id, steal: false);
            }
        }

        player.Ruin++;

        if (GameEnded() is not null)
        {
            return;
        }

        player.DiscardHand(DisposableCards);
        for (int drawn = 0; drawn < 3;)
        {
            if (player.DrawRandomCard())
            {
                drawn++;
                continue;
            }

            if (player.DiscardCount == 0)
            {
                break;
            }

            player.ShuffleDiscardIntoDeck();
            player.ShuffleDiscard(shuffleSeed ?? Game.Random.Next());
            if (shuffleSeed is int seed)
            {
                shuffleSeed = BarducGameManager.IncreaseSeed(seed);
            }
        }
    }

    /// <summary>
    /// Scores the board for the enemy (positive is good for it), ±1000 once a prince is gone, and,
    /// when depth is above zero, fills the lists with each side's valid moves.
    /// </summary>
    public readonly float EvaluateBoard(int depth, List<BarducCard> cards, ref List<BoardMove> enemyMoves, ref List<BoardMove> playerMoves)
    {
        enemyMoves.Clear();
        playerMoves.Clear();

        if (GameEnded() is BarducTeam winner)
        {
            return winner == BarducTeam.Enemy ? 1000f : winner == BarducTeam.Player ? -1000f : 0f;
        }

        if (depth > 0)
        {
            AddTeamMoves(Enemy, cards, enemyMoves);
            AddTeamMoves(Player, cards, playerMoves);
        }

        float score = 0.2f * (Enemy.HandCount - Player.HandCount);
        foreach (PieceState piece in Pieces.Values)
        {
            if (piece.Health <= 0)
            {
                continue;
            }

            bool prince = piece.PieceType == BarducPieceType.Prince;
            float value = prince ? 3f * piece.Health : piece.IsDreaming ? 1.5f : 1f;

            // The piece's own side loses it on its next restock.
            int ruin = piece.Faction == BarducTeam.Enemy ? Enemy.Ruin : Player.Ruin;
            if (IsLostToRuin(piece.Position, piece.Faction, ruin))
            {
                value -= prince ? 4f : 0.5f;
            }

            score += piece.Faction == BarducTeam.Enemy ? value : -value;
        }

        return score;
    }

    private readonly void AddTeamMoves(BarducPlayerState team, List<BarducCard> cards, List<BoardMove> results)
    {
        foreach (var (id, piece) in Pieces)
        {
            if (piece.Health <= 0 || piece.Faction != team.Team)
            {
                continue;
            }

            for (int i = 0; i < team.HandCount; i++)
            {
                int cardId = team.Hand[i];

                // Cards taken inside the simulation have no card to look up, so they give no moves.
                if (cardId < 0 || cardId >= cards.Count ||
                    Game.Data.TryGetAsset<BarducCardAsset>(cards[cardId].CardAssetGuid) is not BarducCardAsset asset)
                {
                    continue;
                }

                AddValidMoves(piece, id, asset, cardId, FlippedCards.Contains(cardId), results);
            }
        }
    }

    /// <summary>
    /// The same rules as the manager's GetValidMoves, reading dreams from this state.
    /// </summary>
    private readonly void AddValidMoves(PieceState piece, int pieceId, BarducCardAsset card, int cardId, bool flipped, List<BoardMove> results)
    {
        Point offsets = piece.Faction == BarducTeam.Enemy ? new Point(-1, -1) : new Point(1, 1);
        foreach (Point movement in card.Movements(flipped))
        {
            Point target = piece.Position + movement * offsets;
            if (!BarducGameManager.IsInBounds(target, Player.Ruin, Enemy.Ruin))
            {
                continue;
            }

            int targetId = FindPieceAt(target);
            if (targetId != -1)
            {
                PieceState other = Pieces[targetId];
                if (other.Faction != piece.Faction && card.MoveType.HasFlag(MoveType.Attack) &&
                    (piece.PieceType != BarducPieceType.Prince || other.PieceType != BarducPieceType.Herald ||
                    !other.IsDreaming || card.MoveType == MoveType.Spawn))
                {
                    results.Add(new BoardMove(pieceId, cardId, targetId, target, card.MoveType));
                }

                continue;
            }

            bool dream = FindDreamAt(target) >= 0;
            if (dream)
            {
                if (piece.PieceType == BarducPieceType.Prince)
                {
                    continue;
                }

                if (card.MoveType.HasFlag(MoveType.Move) || card.MoveType.HasFlag(MoveType.Attack))
                {
                    results.Add(new BoardMove(pieceId, cardId, null, target, card.MoveType, isDreamPickup: true));
                    continue;
                }
            }

            if (card.MoveType.HasFlag(MoveType.Move))
            {
                results.Add(new BoardMove(pieceId, cardId, null, target, card.MoveType));
            }

            if (card.MoveType.HasFlag(MoveType.Spawn))
            {
                results.Add(new BoardMove(pieceId, cardId, null, target, card.MoveType, isDreamPickup: dream));
            }
        }
    }

    /// <summary>
    /// Two dreamers: the defender dies and leaves a dream. A herald on a dreamer: the defender dies
    /// and the herald dreams. Otherwise the defender loses one health, and the attacker takes its
    /// cell when it dies and the card moves.
    /// </summary>
    private void Attack(ref PieceState attacker, int targetId, PieceState target, bool moveOnSuccess)
    {
        if (attacker.IsDreaming && target.IsDreaming)
        {
            AddDream(target.Position);
            Destroy(targetId, steal: true);
            return;
        }

        if (attacker.PieceType == BarducPieceType.Herald && target.IsDreaming)
        {
            Destroy(targetId, steal: true);
            attacker.IsDreaming = true;
            return;
        }

        target.Health--;
        Pieces[targetId] = target;
        if (target.Health <= 0)
        {
            Destroy(targetId, steal: true);
            if (moveOnSuccess)
            {
                attacker.Position = target.Position;
            }
        }
    }

    /// <summary>
    /// A herald killed in a fight gives the other side a disposable card in hand.
    /// </summary>
    private void Destroy(int id, bool steal)
    {
        PieceState piece = Pieces[id];
        piece.Health = 0;
        Pieces[id] = piece;

        if (steal && piece.PieceType == BarducPieceType.Herald)
        {
            BarducTeam thief = piece.Faction == BarducTeam.Player ? BarducTeam.Enemy : BarducTeam.Player;
            PlayerOf(thief).AddCardToHand(NextSyntheticCardId);
            DisposableCards.Add(NextSyntheticCardId);
            NextSyntheticCardId--;
        }
    }

    private void AddDream(Point position)
    {
        if (DreamCount >= Dreams.Length)
        {
            Array.Resize(ref Dreams, DreamCount + 2);
        }

        Dreams[DreamCount++] = new DreamState() { Position = position };
    }

    [UnscopedRef]
    private ref BarducPlayerState PlayerOf(BarducTeam team)
    {
        if (team == BarducTeam.Enemy)
        {
            return ref Enemy;
        }

        return ref Player;
    }

    /// <summary>
    /// Removes a card from the hand, keeping the order of the rest.
    /// </summary>
    private static void RemoveFromHand(ref BarducPlayerState player, int cardId)
    {
        for (int i = 0; i < player.HandCount; i++)
        {
            if (player.Hand[i] == cardId)
            {
                Array.Copy(player.Hand, i + 1, player.Hand, i, player.HandCount - i - 1);
                player.HandCount--;
                return;
            }
        }
    }

    /// <summary>
    /// Whether the team's next restock (ruin stage) takes the cell: first its home row corners,
    /// then the rest of that row, then its side column.
    /// </summary>
    private static bool IsLostToRuin(Point position, BarducTeam team, int stage)
    {
        int last = BarducGameManager.WIDTH - 1;
        int home = team == BarducTeam.Player ? BarducGameManager.HEIGHT - 1 : 0;
        int side = team == BarducTeam.Player ? 0 : last;

        return stage switch
        {
            0 => position.Y == home && (position.X == 0 || position.X == last),
            1 => position.Y == home && position.X > 0 && position.X < last,
            2 => position.X == side,
            _ => false
        };
    }
}
