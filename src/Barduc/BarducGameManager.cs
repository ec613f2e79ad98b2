/*
 * Holds the manager's enemy turn and AI, its menus, its rendering and its board-state simulation.
 * An enemy turn snapshots the board and builds three caches in order: enemy legal moves, player
 * threats and per-attacker danger scores. It then runs the heuristic ScoredAi or the negamax
 * LookaheadAi on a background task while the coroutine waits at least half a second, and a null
 * result means restock. The menu coroutines pick a difficulty before booting a match. Rendering
 * bakes every distinct card face into two 512x512 masks, normal and mirrored, and animates cards
 * and pieces from timestamps that the game logic stamps. GetBoardState converts live state into
 * BoardState snapshots used both by the search and to check simulated moves against what really
 * happened.
 */
using Bang;
using Bang.StateMachines;
using Bang.Entities;
using Murder;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Core;
using Road.Services;
using System;
using System.Linq;
using System.Numerics;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace Road.Barduc
{
    public partial class BarducGameManager
    {
        #region RENDER FIELDS

        /// <summary>
        /// Card atlases: faces in normal and mirrored movement layout. They are built by
        /// CacheCardsSprites and disposed before each rebuild and in OnDestroyed.
        /// </summary>
        private Mask2D? _cardsSprites;
        private Mask2D? _cardsSpritesFlipped;

        /// <summary>
        /// Game.Now of the last rejected mode choice. Starting at MinValue means any effect based
        /// on elapsed time reads as long finished.
        /// </summary>
        private float _fail = float.MinValue;
        /// <summary>
        /// Reused set of legal target cells that RenderMovementGrid checks each marker against.
        /// </summary>
        private HashSet<Point> _legalTargetsCache = new HashSet<Point>();

        [ShowInEditor]
        [Serialize] private readonly Portrait _cardBg = new();
        [ShowInEditor]
        [Serialize] private readonly Portrait _cardBgSpawn = new();
        [ShowInEditor]
        [Serialize] private readonly Portrait _cardBack = new();
        [ShowInEditor]
        [Serialize] private readonly Portrait _card_movement = new();
        [ShowInEditor]
        [Serialize] private readonly Portrait _card_movementCenter = new();
        [ShowInEditor]
        [Serialize] private readonly Portrait _cardCancel = new();
        [ShowInEditor]
        [Serialize] private readonly Portrait _cardIconMove = new();
        [ShowInEditor]
        [Serialize] private readonly Portrait _cardIconAttack = new();

        // Simulation caches
        private List<BoardMove> _enemyMovesCache = new List<BoardMove>();
        /// <summary>
        /// EvaluateBoard refills both lists by reference. Negamax copies its list with ToList
        /// before recursing, because deeper calls overwrite them.
        /// </summary>
        private List<BoardMove> _playerMovesCache = new List<BoardMove>();

        #endregion

        #region ENEMY TURN

        /// <summary>
        /// Restocks first if the enemy has no cards, lets the AI play or restock, and checks for
        /// game over. Otherwise it counts the turn and hands control to the player.
        /// </summary>
        private IEnumerator<Wait> EnemyTurnState()
        {
            _currentState = BarducState.EnemyTurn;
            yield return Wait.ForSeconds(0.5f);

            if (_hands[BarducTeam.Enemy].Count == 0)
            {
                yield return Wait.ForRoutine(RestockHand(BarducTeam.Enemy));
            }

            yield return Wait.ForRoutine(EnemyAiMove());

            if (EvaluateState())
            {
                yield return GoTo(EndState);
            }

            _totalMoves++;
            yield return GoTo(PlayerTurnState);
        }

        /// <summary>
        /// Shows the choice (piece highlighted 0.8s, then card 0.8s), carries out the move and
        /// spends the card. It then compares a simulated replay against the real outcome;
        /// mismatches are only logged.
        /// </summary>
        private IEnumerator<Wait> ExecuteAiMove(BoardMove selectedMove)
        {
            BoardState beforeState = GetBoardState(BarducTeam.Enemy);
            BarducPiece piece = _pieces[selectedMove.PieceId];
            BarducCard card = _cards[selectedMove.CardId];

            piece.Highlight(true);
            Entity.SendAnimationEventMessage("piece_choose");
            yield return Wait.ForSeconds(0.8f);

            card.Highlight(true);
            Entity.SendAnimationEventMessage("card_choose");
            yield return Wait.ForSeconds(0.8f);

            piece.Highlight(false);
            card.Highlight(false);

            yield return Wait.ForRoutine(ExecuteAction(selectedMove));
            SpendCard(card.CardId);

            ValidateSimMatchesReality(beforeState, selectedMove, "AiMove");
        }

        /// <summary>
        /// Creates a herald at the cell and, if a dream sits there, consumes it without a lunge,
        /// then waits 0.5s.
        /// </summary>
        private IEnumerator<Wait> SpawnPiece(Point targetPosition, BarducTeam faction, BarducDreamPiece? dream)
        {
            Entity.SendAnimationEventMessage("piece_generate");
            BarducPiece piece = CreatePieceEntity(targetPosition, BarducPieceType.Herald, faction);

            if (dream != null)
            {
                yield return Wait.ForRoutine(ConsumeDream(piece, dream, false));
            }

            yield return Wait.ForSeconds(0.5f);
        }

        /// <summary>
        /// Builds the caches on the main thread, then computes the AI's choice on a thread-pool
        /// task so the game keeps drawing. A null choice becomes a restock.
        /// </summary>
        private IEnumerator<Wait> EnemyAiMove()
        {
            BoardState boardState = GetBoardState(BarducTeam.Enemy);
            // Order matters: BuildTargetsScore reads the threats that BuildThreatsCache produces.
            BuildValidMovesCache(boardState);
            BuildThreatsCache(boardState);
            BuildTargetsScore();

            BoardMove? selectedMove = null;
            _aiThinking = Game.Now;

            // Any exception thrown while choosing, including ScoredAi finding no enemy prince,
            // falls back to a random legal move.
            Task task = Task.Run(() =>
            {
                try
                {
                    if (_enemyPersonality!.Value.MaxLookaheadDepth > 0)
                    {
                        selectedMove = LookaheadAi(_enemyPersonality.Value, _validMovesCache);
                    }
                    else
                    {
                        selectedMove = ScoredAi(_enemyPersonality.Value);
                    }
                }
                catch (Exception e)
                {
                    GameLogger.Error($"Error during AI move calculation: {e}");
                    selectedMove = RandomAi();
                }
            });

            // Keeps the thinking state for at least 0.5s of game time even when the task finishes
            // at once.
            float minimumWait = 0.5f;
            while (!task.IsCompleted || minimumWait > 0f)
            {
                minimumWait -= Game.DeltaTime;
                yield return Wait.NextFrame;
            }

            _aiThinking = null;

            // A null choice means no legal move, a panic restock or a best score under the discard
            // threshold; restocking also costs a ruin step.
            if (selectedMove is null)
            {
                GameLogger.Log("Ai decided to restock instead. Current hand: " +
                    string.Join(", ", _hands[BarducTeam.Enemy].Select(c => TryGetCardAsset(c)?.Name ?? "???")));

                yield return Wait.ForRoutine(RestockHand(BarducTeam.Enemy));
                yield break;
            }

            yield return Wait.ForRoutine(ExecuteAiMove(selectedMove.Value));
        }

        /// <summary>
        /// Gives each player piece that can attack a danger score. Its first threat gives 1 when a
        /// piece is hit and 0.5 for an empty cell. Later threats add 5 for the prince, 1 for any
        /// other piece and 0.5 for an empty cell. For example, a herald threatening another herald
        /// and then the prince scores 1 + 5 = 6.
        /// </summary>
        private void BuildTargetsScore()
        {
            _targetsCache.Clear();
            foreach (Threat threat in _threatsCache)
            {
                if (_targetsCache.TryGetValue(threat.Attacker, out TargetScore score))
                {
                    if (threat.ThreatedPiece != null)
                    {
                        if (threat.ThreatedPiece.PieceType == BarducPieceType.Prince)
                        {
                            score.Score += 5f;
                        }
                        else
                        {
                            score.Score++;
                        }
                    }
                    else
                    {
                        score.Score += 0.5f;
                    }

                    _targetsCache[threat.Attacker] = score;
                }
                else
                {
                    TargetScore newScore = new TargetScore()
                    {
                        Target = threat.Attacker,
                        TargetPosition = threat.Attacker.Position,
                        Score = 0f
                    };

                    newScore.Score += threat.ThreatedPiece != null ? 1f : 0.5f;
                    _targetsCache[threat.Attacker] = newScore;
                }
            }
        }

        /// <summary>
        /// Collects every attack-flagged move that each player piece could make with each card in
        /// the player's hand, measured on the given snapshot. This includes attack pickups of
        /// dreams, which have no threatened piece.
        /// </summary>
        private void BuildThreatsCache(BoardState boardState)
        {
            _threatsCache.Clear();
            foreach (BarducPiece piece in _pieces.Values)
            {
                if (piece.Faction != BarducTeam.Player)
                {
                    continue;
                }

                foreach (int cardId in _hands[BarducTeam.Player])
                {
                    BarducCardAsset? cardAsset = TryGetCardAsset(cardId);
                    if (cardAsset == null)
                    {
                        GameLogger.Error($"Missing card asset {cardId}");
                        continue;
                    }

                    GetValidMoves(boardState, piece.State, piece.EntityId, cardAsset, cardId, BarducTeam.Player, _boardMovesCache);
                    foreach (BoardMove move in _boardMovesCache)
                    {
                        if (move.MoveType.HasFlag(MoveType.Attack))
                        {
                            BarducCard card = _cards[move.CardId];
                            // The threatened piece is read from the live board map at the target
                            // cell, and only when the move names a target.
                            BarducPiece? threatened = move.TargetPieceIndex.HasValue ? TryGetPieceAt(move.TargetPosition) : null;

                            _threatsCache.Add(new Threat()
                            {
                                Attacker = piece,
                                ThreatCard = card,
                                ThreatedPiece = threatened,
                                ThreatenedSpot = move.TargetPosition
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gathers every legal enemy move over every enemy piece and hand card. Returns true when
        /// there is at least one.
        /// </summary>
        private bool BuildValidMovesCache(BoardState boardState)
        {
            _validMovesCache.Clear();
            foreach (BarducPiece piece in _pieces.Values)
            {
                if (piece.Faction != BarducTeam.Enemy)
                {
                    continue;
                }

                foreach (int cardId in _hands[BarducTeam.Enemy])
                {
                    BarducCardAsset? cardAsset = TryGetCardAsset(cardId);
                    if (cardAsset == null)
                    {
                        GameLogger.Error($"Missing card asset {cardId}");
                        continue;
                    }

                    GetValidMoves(boardState, piece.State, piece.EntityId, cardAsset, cardId, BarducTeam.Enemy, _boardMovesCache);
                    _validMovesCache.AddRange(_boardMovesCache);
                }
            }

            return _validMovesCache.Count > 0;
        }

        /// <summary>
        /// Uniform pick among the cached enemy moves, or null when there are none.
        /// </summary>
        private BoardMove? RandomAi()
        {
            if (_validMovesCache.Count == 0)
            {
                return null;
            }

            return _validMovesCache[Game.Random.Next(_validMovesCache.Count)];
        }

        /// <summary>
        /// Heuristic choice. With two or more threats on the enemy prince and no single move that
        /// clears them all, it gives up and restocks. Otherwise it scores every move with
        /// ScoreMove, adds personality-scaled noise and keeps the highest. It returns null when
        /// that best score does not beat DiscardThreshold.
        /// </summary>
        private BoardMove? ScoredAi(BarducAiPersonality personality)
        {
            if (_validMovesCache.Count == 0)
            {
                return null;
            }

            int princeThreats = 0;
            foreach (Threat threat in _threatsCache)
            {
                if (threat.ThreatedPiece?.PieceType == BarducPieceType.Prince)
                {
                    princeThreats++;
                }
            }

            if (princeThreats >= 2)
            {
                bool canResolve = false;
                foreach (BoardMove move in _validMovesCache)
                {
                    if (CountRemainingThreatsAfterMove(move) == 0)
                    {
                        canResolve = true;
                        break;
                    }
                }

                if (!canResolve)
                {
                    GameLogger.Log($"Prince is under {princeThreats} threats and no move resolves all of them. Panic restock!");
                    return null;
                }
            }

            int princeRuinArea = 10;
            // First throws when the enemy has no prince; inside the AI task that exception is
            // caught and RandomAi is used.
            BarducPiece? prince = TryGetPieceAt(_pieces.Values.First(p => p.Faction == BarducTeam.Enemy && p.PieceType == BarducPieceType.Prince).Position);
            if (prince != null)
            {
                princeRuinArea = IsRuinVulnerable(prince.Position, BarducTeam.Enemy);
            }

            BoardMove? bestMove = null;
            float bestScore = float.MinValue;
            string bestReason = "";

            foreach (BoardMove move in _validMovesCache)
            {
                (float score, string reason) = ScoreMove(move, personality, princeThreats, princeRuinArea);
                // This noise comes on top of the noise ScoreMove already added; for example, Easy
                // (0.3) adds up to 0.3 more per move.
                score += Game.Random.NextFloat() * personality.Randomness;

                if (score > bestScore)
                {
                    bestScore = score;
                    bestMove = move;
                    bestReason = reason;
                }
            }

            GameLogger.Log($"AI selected move with score {bestScore}: {bestReason}");

            if (bestScore > personality.DiscardThreshold)
            {
                return bestMove;
            }

            GameLogger.Log($"AI decided to discard instead of playing a move, best move score {bestScore} is below threshold {personality.DiscardThreshold}");
            return null;
        }

        /// <summary>
        /// Rates how close a cell is to being ruined; lower is closer and 4 means no edge.
        /// Examples: with _playerRuin 0, (0,4) gives 0 and (2,4) gives 2; with _playerRuin 1, (0,2)
        /// gives 2; (2,2) always gives 4. Player-side cells are checked before enemy-side ones.
        /// </summary>
        private int IsRuinVulnerable(Point position, BarducTeam faction)
        {
            if (_playerRuin == 0)
            {
                if (position == new Point(0, 4) || position == new Point(4, 4))
                {
                    return 0;
                }
            }

            if (position.Y == 4)
            {
                return 2 - _playerRuin;
            }

            if (_enemyRuin == 0)
            {
                if (position == new Point(0, 0) || position == new Point(4, 0))
                {
                    return 0;
                }
            }

            if (position.Y == 0)
            {
                return 2 - _enemyRuin;
            }

            if (position.X == 0)
            {
                return 3 - _playerRuin;
            }

            if (position.X == 4)
            {
                return 3 - _enemyRuin;
            }

            return 4;
        }

        /// <summary>
        /// Adds weighted terms for one enemy move and returns the score with a readable reason. An
        /// immediate prince kill, a fatal prince step and running out of move cards return early.
        /// Otherwise the score sums prince protection, edge avoidance, dodging threats, column
        /// pressure from player pieces, setting up next-turn attacks, attack value, spawning and
        /// dream pickups, plus random noise.
        /// </summary>
        private (float, string) ScoreMove(BoardMove move, BarducAiPersonality personality, int princeInDanger, int princeInRuinArea)
        {
            float score = 0f;
            string reason = "";

            BarducPiece? piece = TryGetPiece(move.PieceId);
            if (piece == null)
            {
                GameLogger.Error($"Piece at {move.PieceId} was destroyed while trying to score a move?");
                return (-1000f, "ERROR");
            }

            BarducPiece? target = move.TargetPieceIndex.HasValue ? TryGetPiece(move.TargetPieceIndex.Value) : null;
            BarducCard card = _cards[move.CardId];

            // A lethal hit on the player's prince returns ten times KillPrinceWeight and skips
            // every other term.
            if (target?.PieceType == BarducPieceType.Prince && target.Health == 1)
            {
                return (personality.KillPrinceWeight * 10f, "I can win with one hit!");
            }

            BarducCardAsset? cardAsset = Game.Data.TryGetAsset<BarducCardAsset>(card.CardAssetGuid);
            if (cardAsset == null)
            {
                GameLogger.Error($"Missing card asset {card.CardAssetGuid}");
                return (-1000f, "ERROR");
            }

            // While the prince is threatened, a prince step onto a cell free of threats earns 3 ×
            // ProtectPrinceWeight. A step onto a cell that is still threatened costs 2.
            if (princeInDanger > 0)
            {
                if (piece.PieceType == BarducPieceType.Prince && cardAsset.MoveType.HasFlag(MoveType.Move))
                {
                    if (target?.PieceType != BarducPieceType.Prince)
                    {
                        bool stillThreatened = WouldBeThreatenedAt(piece, move.TargetPosition);
                        float escape = stillThreatened ? -2f : personality.ProtectPrinceWeight * 3f;
                        reason += stillThreatened ?
                            $"I want to move out, but I'm still in danger({escape})." :
                            $"This move gets the prince out of danger({escape})!";
                        score += escape;
                    }
                }

                // Removing an attacker that threatens the prince is worth 4 × ProtectPrinceWeight
                // against a single threat and 1 × against several, added once per such threat.
                float threatMultiplier = princeInDanger > 1 ? 1f : 4f;
                foreach (Threat threat in _threatsCache)
                {
                    if (threat.ThreatedPiece != null && threat.ThreatedPiece.PieceType == BarducPieceType.Prince &&
                        target != null && target == threat.Attacker)
                    {
                        float protect = personality.ProtectPrinceWeight * threatMultiplier;
                        score += protect;
                        reason += $"This move eliminates a threat to the prince({protect}).";
                    }
                }
            }

            if (cardAsset.MoveType.HasFlag(MoveType.Move))
            {
                if (target?.PieceType != BarducPieceType.Prince)
                {
                    score += personality.MoveWeight;

                    // When the prince sits near a ruin (rating below 2), a prince move must reach
                    // a strictly safer cell or it returns -1. For example, leaving a rating-0 cell
                    // earns 2 × AvoidEdges × 2. With the prince on a rating-0 cell, other pieces
                    // return -10 when at most one Move card is in hand; that count includes the
                    // card being played.
                    if (princeInRuinArea < 2)
                    {
                        if (piece.PieceType == BarducPieceType.Prince)
                        {
                            if (IsRuinVulnerable(move.TargetPosition, BarducTeam.Enemy) <= princeInRuinArea)
                            {
                                return (-1f, "This moves the prince to a imminent ruin area.");
                            }

                            float escapeRuin = 2f * personality.AvoidEdges * (2 - princeInRuinArea);
                            score += escapeRuin;
                            reason += $"This move gets the prince outside of the ruin area (+{escapeRuin}).";
                        }
                        else if (princeInRuinArea == 0)
                        {
                            int moveCards = 0;
                            foreach (int handCard in _hands[BarducTeam.Enemy])
                            {
                                BarducCardAsset? handAsset = Game.Data.TryGetAsset<BarducCardAsset>(_cards[handCard].CardAssetGuid);
                                if (handAsset == null)
                                {
                                    GameLogger.Error($"Missing card asset {handCard}");
                                }
                                else if (handAsset.MoveType.HasFlag(MoveType.Move))
                                {
                                    moveCards++;
                                }
                            }

                            if (moveCards <= 1)
                            {
                                return (-10f, "I need to keep move cards for the prince!");
                            }
                        }
                    }
                    else
                    {
                        // Otherwise any piece moving to a safer cell earns AvoidEdges per level
                        // gained; for example, from 2 to 4 earns 2 × AvoidEdges.
                        int currentVulnerability = IsRuinVulnerable(piece.Position, BarducTeam.Enemy);
                        int nextVulnerability = IsRuinVulnerable(move.TargetPosition, BarducTeam.Enemy);
                        if (nextVulnerability > currentVulnerability)
                        {
                            float away = personality.AvoidEdges * (nextVulnerability - currentVulnerability);
                            score += away;
                            reason += $"This move gets me away from the edges(+{away}).";
                        }
                    }

                    // Ending on a cell rated below 2 is penalised, twice as much for the prince. A
                    // prince stepping onto a rating-0 cell returns -100 outright.
                    int targetVulnerability = IsRuinVulnerable(move.TargetPosition, BarducTeam.Enemy);
                    if (targetVulnerability < 2)
                    {
                        if (piece.PieceType == BarducPieceType.Prince)
                        {
                            if (targetVulnerability == 0)
                            {
                                return (-100f, "This moves the prince to an immediately vulnerable position, I would lose on the next turn!");
                            }

                            float closer = personality.AvoidEdges * (2 - targetVulnerability) * 2f;
                            score -= closer;
                            reason += $"This move gets the prince closer to a ruin area (-{closer}).";
                        }
                        else
                        {
                            float closer = personality.AvoidEdges * (2 - targetVulnerability);
                            score -= closer;
                            reason += $"This move gets us closer to a ruin area (-{closer}).";
                        }
                    }

                    // Each threat on the starting cell adds 2 × DefendWeight, and each threat on
                    // the destination subtracts the same amount.
                    Point origin = piece.Position;
                    foreach (Threat threat in _threatsCache)
                    {
                        if (threat.ThreatenedSpot == origin)
                        {
                            float dodge = personality.DefendWeight * 2f;
                            score += dodge;
                            reason += $"This move gets me out of an attack (+{dodge}).";
                        }

                        if (threat.ThreatenedSpot == move.TargetPosition)
                        {
                            float exposure = personality.DefendWeight * 2f;
                            score -= exposure;
                            reason += $"This move would put me in the line of an attack (-{exposure}).";
                        }
                    }

                    // Standing in the same column as a player piece on a higher row is penalised:
                    // 2 × DefendWeight × weight at distance 1 and DefendWeight × weight / 2 at
                    // distance 2. The weight is 1 + ProtectPrinceWeight when that piece is the
                    // player's prince.
                    foreach (BarducPiece other in _pieces.Values)
                    {
                        if (other.Faction == BarducTeam.Enemy)
                        {
                            continue;
                        }

                        float weight = other.PieceType == BarducPieceType.Prince ? 1f + personality.ProtectPrinceWeight : 1f;
                        if (other.Position.X == move.TargetPosition.X && other.Position.Y > move.TargetPosition.Y)
                        {
                            int distance = other.Position.Y - move.TargetPosition.Y;
                            if (distance <= 2)
                            {
                                if (distance == 1)
                                {
                                    float penalty = personality.DefendWeight * 2f * weight;
                                    score -= penalty;
                                    reason += $"This move puts us directly in front of an enemy piece, that's bad (-{penalty}).";
                                }
                                else
                                {
                                    float penalty = personality.DefendWeight * weight / distance;
                                    score -= penalty;
                                    reason += $"This move puts us in front of an enemy piece, that's not great (-{penalty}).";
                                }
                            }
                        }
                    }

                    // For each other attack card in hand, the card's mirrored offsets are applied
                    // from the destination. A player prince in reach adds KillPrinceWeight × 4 at
                    // 1 health or × 2 otherwise, and any other player piece in reach adds
                    // KillHeraldWeight.
                    float setupScore = 0f;
                    foreach (int handCard in _hands[BarducTeam.Enemy])
                    {
                        if (handCard == card.CardId)
                        {
                            continue;
                        }

                        BarducCardAsset? nextAsset = TryGetCardAsset(handCard);
                        if (nextAsset == null || !nextAsset.MoveType.HasFlag(MoveType.Attack))
                        {
                            continue;
                        }

                        ImmutableArray<Point> movements = nextAsset.Movements(_cards[handCard].FlippedHorizontally);
                        for (int i = 0; i < movements.Length; i++)
                        {
                            Point attackPosition = move.TargetPosition + movements[i] * new Point(-1, -1);
                            BarducPiece? victim = TryGetPieceAt(attackPosition);
                            if (victim != null && victim.Faction != BarducTeam.Enemy)
                            {
                                if (victim.PieceType == BarducPieceType.Prince)
                                {
                                    float bonus = personality.KillPrinceWeight * (victim.Health == 1 ? 4f : 2f);
                                    setupScore += bonus;
                                    reason += $"This sets up a prince attack next turn(+{bonus}).";
                                }
                                else
                                {
                                    float bonus = personality.KillHeraldWeight;
                                    setupScore += bonus;
                                    reason += $"This sets up a herald attack next turn(+{bonus}).";
                                }
                            }
                        }
                    }

                    score += setupScore;
                }
            }

            // Attack cards earn AttackWeight, plus the target's danger score times AttackWeight. A
            // prince target adds 4 × KillPrinceWeight and a herald target adds 2 ×
            // KillHeraldWeight.
            if (cardAsset.MoveType.HasFlag(MoveType.Attack))
            {
                score += personality.AttackWeight;

                if (target != null)
                {
                    if (_targetsCache.TryGetValue(target, out TargetScore targetScore))
                    {
                        float value = targetScore.Score * personality.AttackWeight;
                        score += value;
                        reason += $"This move attacks a valuable target (+{value} points).";
                    }

                    if (target.PieceType == BarducPieceType.Prince)
                    {
                        float value = personality.KillPrinceWeight * 4f;
                        score += value;
                        reason += $"Attacking the prince is always good (+{value}).";
                    }
                    else if (target.PieceType == BarducPieceType.Herald)
                    {
                        float value = personality.KillHeraldWeight * 2f;
                        score += value;
                        reason += $"Attacking a herald is good (+{value}).";
                    }
                }
            }

            // Spawning earns SpawnWeight minus 2 × DefendWeight for each threat on the spawn cell.
            if (move.MoveType.HasFlag(MoveType.Spawn))
            {
                score += personality.SpawnWeight;
                reason += $"Spawning a new piece is good, it gives me more options in the future({personality.SpawnWeight}).";

                foreach (Threat threat in _threatsCache)
                {
                    if (threat.ThreatenedSpot == move.TargetPosition)
                    {
                        score -= personality.DefendWeight * 2f;
                    }
                }
            }

            // A herald that is not yet dreaming earns DreamWeight for ending on a live dream.
            if (piece.PieceType == BarducPieceType.Herald)
            {
                if (move.MoveType.HasFlag(MoveType.Move) || move.MoveType.HasFlag(MoveType.Attack))
                {
                    if (!piece.IsDreaming && TryGetDreamAt(move.TargetPosition) != null)
                    {
                        score += personality.DreamWeight;
                        reason += $"This move picks up a dream, giving me more options in the future (+{personality.DreamWeight}).";
                    }
                }
            }

            score += Game.Random.NextFloat() * personality.Randomness;

            if (string.IsNullOrWhiteSpace(reason))
            {
                reason = "This move has no particular strategic value. I just didn't find anything better to do.";
            }

            return (score, reason);
        }

        /// <summary>
        /// Counts threats on the enemy prince that this move leaves in place. A threat counts as
        /// handled when the move targets its attacker, or when the prince moves away from the
        /// threatened cell, whatever the destination. A lethal hit on the player's prince counts as
        /// clearing everything.
        /// </summary>
        private int CountRemainingThreatsAfterMove(BoardMove move)
        {
            BarducPiece? target = move.TargetPieceIndex.HasValue ? TryGetPiece(move.TargetPieceIndex.Value) : null;
            BarducPiece? piece = TryGetPiece(move.PieceId);
            if (piece == null)
            {
                GameLogger.Error($"Piece at {move.PieceId} was destroyed while trying to count remaining threats?");
                return 0;
            }

            if (target != null && target.PieceType == BarducPieceType.Prince && target.Health == 1)
            {
                return 0;
            }

            int remaining = 0;
            foreach (Threat threat in _threatsCache)
            {
                if (threat.ThreatedPiece?.PieceType != BarducPieceType.Prince)
                {
                    continue;
                }

                bool resolved = (target != null && target == threat.Attacker) ||
                    (piece.PieceType == BarducPieceType.Prince && threat.ThreatenedSpot == piece.Position);

                if (!resolved)
                {
                    remaining++;
                }
            }

            return remaining;
        }

        /// <summary>
        /// True when any cached player threat lands on the cell.
        /// </summary>
        private bool WouldBeThreatenedAt(BarducPiece piece, Point targetPosition)
        {
            foreach (Threat threat in _threatsCache)
            {
                if (threat.ThreatenedSpot == targetPosition)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region MAIN MENU

        private BarducAiDificulty MenuSelectedDifficulty => DifficultyForIndex(_modeMenu.Selection);

        /// <summary>
        /// Shows the title menu until the player starts a match or quits. Starting opens
        /// ChooseGameMode and boots only when a difficulty was chosen; otherwise it returns to the
        /// title view.
        /// </summary>
        private IEnumerator<Wait> MainMenuState()
        {
            _mainMenuState = BarducMainMenuState.Main;
            _gameStartTime = Game.Now;
            _bootStartTime = 0f;
            _playerGaveUp = false;

            RoadSoundServices.Music(LibraryServices.GetSoundDatabase().Music.BarducTitle);
            Entity.SetCustomDraw(RenderMainMenu);

            // The deck editor entry is shown but disabled; the Selection checks below rely on this
            // order.
            _mainMenu = new([
                new MenuOption(RoadGame.Resources.Barduc.NewGame, true),
                new MenuOption(RoadGame.Resources.Barduc.DeckEditor, false),
                new MenuOption(RoadGame.Resources.Menu.Exit, true),
            ])
            {
                Sounds = LibraryServices.GetUiSoundDatabase().ComputerSounds.BarducMenu
            };

            yield return Wait.NextFrame;

            while (true)
            {
                bool quit = false;
                if (Game.Input.VerticalMenu(ref _mainMenu))
                {
                    if (_mainMenu.Selection == 0)
                    {
                        Entity.SendAnimationEventMessage("choose");
                        yield return Wait.NextFrame;

                        yield return Wait.ForRoutine(ChooseGameMode());
                        if (_currentDifficulty.HasValue)
                        {
                            yield return Wait.ForSeconds(0.3f);
                            yield return GoTo(BootState);
                        }

                        _mainMenuState = BarducMainMenuState.Main;
                    }
                    else if (_mainMenu.Selection == 2)
                    {
                        quit = true;
                    }
                }

                // Cancel on the title menu also quits.
                if (Game.Input.Pressed(CancelButton, false))
                {
                    quit = true;
                }

                if (quit)
                {
                    // Stamps _gameEndTime for the closing animation, then QuitGame destroys this
                    // entity after 0.9s.
                    Entity.SendAnimationEventMessage("quit");
                    _gameEndTime = Game.Now;
                    yield return Wait.ForSeconds(0.9f);

                    QuitGame();
                }

                yield return Wait.NextFrame;
            }
        }

        /// <summary>
        /// Shows the difficulty row with the cursor on Easy (index 2). Index 0 goes back with no
        /// difficulty and index 1 (Local) is always rejected. Any other index sets
        /// _currentDifficulty unless that difficulty is locked, plays the transition and returns.
        /// </summary>
        private IEnumerator<Wait> ChooseGameMode()
        {
            _chooseMoodeStartTime = float.MaxValue;
            _mainMenuState = BarducMainMenuState.ChooseMode;

            _modeMenu = new([
                new MenuOption(RoadGame.Resources.Menu.GoBack, true),
                new MenuOption(RoadGame.Resources.Barduc.Local, true),
                new MenuOption(RoadGame.Resources.Barduc.Easy, true),
                new MenuOption(RoadGame.Resources.Barduc.Medium, true),
                new MenuOption(RoadGame.Resources.Barduc.Hard, true),
                new MenuOption(RoadGame.Resources.Barduc.Grandmaster, true),
            ])
            {
                Sounds = LibraryServices.GetUiSoundDatabase().ComputerSounds.BarducMenu
            };

            _modeMenu.Select(2);

            while (true)
            {
                bool goBack = false;
                if (Game.Input.HorizontalMenu(ref _modeMenu))
                {
                    bool valid = true;
                    switch (_modeMenu.Selection)
                    {
                        case 0:
                            _currentDifficulty = null;
                            goBack = true;
                            break;

                        case 1:
                            valid = false;
                            break;

                        default:
                            BarducAiDificulty difficulty = MenuSelectedDifficulty;
                            if (SaveServices.IsBarducLocked(difficulty))
                            {
                                valid = false;
                            }
                            else
                            {
                                Entity.SendAnimationEventMessage("choose_opponent");
                                _currentDifficulty = difficulty;
                                _chooseMoodeStartTime = Game.NowUnscaled;

                                yield return Wait.ForSeconds(0.5f);

                                Entity.SendAnimationEventMessage("transition_to_board");
                                yield break;
                            }
                            break;
                    }

                    if (!valid)
                    {
                        _fail = Game.Now;
                        Entity.SendAnimationEventMessage("invalid");
                    }
                }

                if (Game.Input.Pressed(CancelButton, false))
                {
                    goBack = true;
                }

                if (goBack)
                {
                    Entity.SendAnimationEventMessage("back");
                    yield return Wait.NextFrame;
                    yield break;
                }

                yield return Wait.NextFrame;
            }
        }

        /// <summary>
        /// Maps a mode menu index to a difficulty; for example, 4 gives Hard, and any unlisted
        /// index gives Medium.
        /// </summary>
        private BarducAiDificulty DifficultyForIndex(int i)
        {
            return i switch
            {
                1 => BarducAiDificulty.Local,
                2 => BarducAiDificulty.Easy,
                3 => BarducAiDificulty.Medium,
                4 => BarducAiDificulty.Hard,
                5 => BarducAiDificulty.Grandmaster,
                _ => BarducAiDificulty.Medium
            };
        }

        #endregion

        #region RENDER

        /// <summary>
        /// Opening wipe: a bar widens across the screen over 1s, then grows in height over 0.6s,
        /// never thinner than 10 pixels.
        /// </summary>
        public static void RenderBoot(RenderContext render, float gameStartTime)
        {
            float width = Calculator.ClampTime(Game.Now - gameStartTime, 1f, (EaseKind)10);
            float height = Calculator.ClampTime(Game.Now - gameStartTime - 1f, 0.6f, (EaseKind)10);

            render.UiBatch.DrawRectangle(
                Rectangle.CenterRectangle(render.Camera.Size / 2f, render.Camera.Width * width, Math.Max(10f, render.Camera.Height * height)),
                Palette.Colors[1], 0f);
        }

        /// <summary>
        /// Closing wipe, the reverse of RenderBoot: height shrinks first, then width after a 1s
        /// delay.
        /// </summary>
        public static void RenderQuit(RenderContext render, float gameStartTime)
        {
            float width = Calculator.ClampTime(Game.Now - gameStartTime - 1f, 1f, (EaseKind)10);
            float height = Calculator.ClampTime(Game.Now - gameStartTime, 0.6f, (EaseKind)10);

            render.UiBatch.DrawRectangle(
                Rectangle.CenterRectangle(render.Camera.Size / 2f, render.Camera.Width * (1f - width), Math.Max(10f, render.Camera.Height * (1f - height))),
                Palette.Colors[1], 0f);
        }

        /// <summary>
        /// Lays out one team's deck on the left, hand in the centre and discard pile on the right.
        /// It eases each card toward its slot every frame and sets its draw order. Then it draws
        /// every card of that team that is not Removed: face down for deck and discard, face up
        /// from the atlas for the hand.
        /// </summary>
        private void RenderCards(Point center, Batch2D batch, int selection, BarducTeam showingTeam)
        {
            bool selectingDeck = _selectingDeck.HasValue;
            List<int> deck = _decks[showingTeam];
            List<int> hand = _hands[showingTeam];
            List<int> discard = _discards[showingTeam];

            Point cardSize = new Point(54, 80);
            Vector2 deckPosition = center + new Point(-120, 0);
            // While the restock prompt is open, the player's deck slides to the centre.
            if (_selectingDeck.HasValue && showingTeam == BarducTeam.Player)
            {
                deckPosition = center;
            }

            Point handPosition = center;
            Point discardPosition = center + new Point(120, 0);
            float offscreenOffset = showingTeam == BarducTeam.Player ? 100 : -150;

            float bottomSort = 0.35f;
            float middleSort = 0.6f;
            float topSort = 0.8f;

            if (showingTeam == BarducTeam.Player)
            {
                // During card choice the hand rises up to 20 pixels over 0.3s; afterwards it eases
                // back down. Setting hide to 10 gives -20 × (1 - 10) = +180 pixels, pushing the
                // hand down out of view during the restock prompt.
                if (_currentState == BarducState.PlayerTurn_SelectCard)
                {
                    float appear = 1f - Calculator.ClampTime(Game.Now - _playerTurn_SelectAction_StartTime, 0.3f, (EaseKind)31);
                    handPosition += new Point(0f, -20f * (1f - appear));
                }
                else
                {
                    float hide = Calculator.ClampTime(Game.Now - _playerTurn_SelectAction_EndTime, 0.3f, (EaseKind)31);
                    if (_selectingDeck.HasValue)
                    {
                        hide = 10f;
                    }

                    handPosition += new Point(0f, -20f * (1f - hide));
                }

                // An empty deck shows the cancel card in its place.
                if (_decks[showingTeam].Count == 0)
                {
                    batch.DrawPortrait(_cardCancel, deckPosition, new DrawInfo(bottomSort)
                    {
                        Origin = new Vector2(0.5f),
                        Outline = selectingDeck ? Palette.Colors[6] : null,
                        Rotation = showingTeam == BarducTeam.Player ? 0f : MathF.PI
                    });
                }
            }

            for (int i = 0; i < deck.Count; i++)
            {
                BarducCard card = _cards[deck[i]];
                card.Hidden = true;
                // Draw order runs from bottom to middle across the deck. Math.Max(1, ...) avoids
                // dividing by zero when only one card is present.
                card.Sort = Calculator.Lerp(bottomSort, middleSort, (float)i / Math.Max(1, deck.Count - 1));

                Vector2 target = deckPosition + new Vector2(0, i * 2);
                // A card without a position yet starts off-screen, below for the player and above
                // for the enemy, and slides in.
                if (!card.CurrentPosition.HasValue())
                {
                    card.CurrentPosition = target + new Vector2(0f, offscreenOffset);
                }

                card.CurrentPosition = Calculator.LerpSmooth(card.CurrentPosition, target, Game.DeltaTime, 0.12f);
            }

            for (int i = 0; i < discard.Count; i++)
            {
                BarducCard card = _cards[discard[i]];
                card.Hidden = true;
                card.Sort = Calculator.Lerp(middleSort, bottomSort, (float)i / Math.Max(1, discard.Count - 1));

                Vector2 target = discardPosition + new Point(0, -i * 3);
                if (!card.CurrentPosition.HasValue())
                {
                    card.CurrentPosition = target + new Vector2(0f, offscreenOffset);
                }

                card.CurrentPosition = Calculator.LerpSmooth(card.CurrentPosition, target, Game.DeltaTime, 0.12f);
            }

            for (int i = 0; i < hand.Count; i++)
            {
                BarducCard card = _cards[hand[i]];
                card.Hidden = false;
                card.Sort = Calculator.Lerp(middleSort, topSort, (float)i / Math.Max(1, hand.Count - 1));

                // Hand cards sit 44 pixels apart around the centre; for example, three cards land
                // at -44, 0 and +44.
                Vector2 target = handPosition + new Point((i - (hand.Count - 1) / 2f) * (cardSize.X - 10), 0f);
                if (!card.CurrentPosition.HasValue())
                {
                    card.CurrentPosition = target + new Vector2(0f, offscreenOffset);
                }

                card.CurrentPosition = Calculator.LerpSmooth(card.CurrentPosition, target, Game.DeltaTime, 0.12f);
            }

            int selectedCardId = selection >= 0 && selection < hand.Count ? hand[selection] : -1;

            for (int i = 0; i < _cards.Count; i++)
            {
                BarducCard card = _cards[i];
                if (card.CurrentLocation == BoardLocation.Removed || card.Owner != showingTeam)
                {
                    continue;
                }

                Point position = card.CurrentPosition.Point();
                float selected = 0f;
                float deselect = 0f;
                bool isSelected = i == selectedCardId;

                // The player's hovered card lifts and gets a highlight that eases in over 0.5s.
                // After a choice, deselect fades that lift out, except the chosen card keeps its
                // hover while moving the piece.
                if (card.CurrentLocation == BoardLocation.Hand && showingTeam == BarducTeam.Player)
                {
                    float hover = Calculator.ClampTime(Game.Now - _playerHandMenuInfo.LastMoved, 0.5f, (EaseKind)31);
                    if (_playerTurn_SelectAction_EndTime > _playerTurn_SelectAction_StartTime)
                    {
                        deselect = 1f - Calculator.ClampTime(Game.Now - _playerTurn_SelectAction_EndTime, 0.5f);
                        if (_currentState != BarducState.PlayerTurn_MovePiece)
                        {
                            hover *= deselect;
                        }

                        position.Y -= (int)(10f * Calculator.ClampTime(Game.Now - _playerHandMenuInfo.LastMoved + 0.4f, 0.5f, (EaseKind)10) * deselect);
                    }
                    else if (isSelected)
                    {
                        position.Y -= (int)(10f * Calculator.ClampTime(Game.Now - _playerHandMenuInfo.LastMoved + 0.4f, 0.5f, (EaseKind)10));
                    }

                    selected = isSelected ? hover : 0f;
                }

                if (card.Hidden || card.CurrentLocation != BoardLocation.Hand)
                {
                    bool highlightDeck = false;
                    bool isDeckCard = card.CurrentLocation == BoardLocation.Deck &&
                        _currentState == BarducState.PlayerTurn_ChoosePiece &&
                        showingTeam == BarducTeam.Player;

                    // With no legal moves during piece choice, the top deck card blinks an outline
                    // to suggest restocking.
                    if (_validMovesCount == 0 && isDeckCard && _decks[showingTeam][0] == card.CardId && !selectingDeck)
                    {
                        batch.DrawPortrait(_cardBack, position, new DrawInfo(card.Sort)
                        {
                            Origin = new Vector2(0.5f),
                            Outline = Calculator.Blink(4f, false) ? Palette.Colors[3] : null,
                            Rotation = showingTeam == BarducTeam.Player ? 0f : MathF.PI
                        });
                    }
                    else if (isDeckCard && selectingDeck && _decks[showingTeam][0] == card.CardId)
                    {
                        highlightDeck = true;
                    }

                    batch.DrawPortrait(_cardBack, position, new DrawInfo(card.Sort)
                    {
                        Origin = new Vector2(0.5f),
                        Outline = highlightDeck ? Palette.Colors[6] : null,
                        Rotation = showingTeam == BarducTeam.Player ? 0f : MathF.PI
                    });
                }
                else
                {
                    // Enemy hand cards are drawn rotated; the chosen card draws at sort 0.3 so it
                    // sits above the rest.
                    RenderCardFromMask(batch, position, card, card.FlippedHorizontally, showingTeam == BarducTeam.Enemy, selected, isSelected ? 0.3f : card.Sort);
                }
            }
        }

        /// <summary>
        /// Positions a piece entity for this frame. Over 0.3s it drops 20 pixels into place and
        /// over 0.5s it fades in. A move slides from the previous cell with a 5-pixel hop over
        /// 0.6s, and a lunge moves half way toward the attacked cell and back. A highlighted piece
        /// bobs and gets its faction's outline. Returns the screen point of the piece's cell.
        /// </summary>
        private Vector2 RenderPiece(RenderContext render, Point boardPosition, Point boardSize, BarducPiece piece)
        {
            float drop = 1f - Calculator.ClampTime(Game.Now - piece.CreatedAt, 0.3f, (EaseKind)32);
            float fadeIn = Calculator.ClampTime(Game.Now - piece.CreatedAt, 0.5f, (EaseKind)1);
            float movement = Calculator.ClampTime(Game.Now - piece.MovementTime, 0.6f, (EaseKind)32);

            Point previous = GetScreenPoint(piece.PreviousPosition, boardPosition, boardSize);
            Point current = GetScreenPoint(piece.Position, boardPosition, boardSize);
            Point position;

            if (piece.Attacking is Point attacking)
            {
                Point attackPoint = GetScreenPoint(attacking, boardPosition, boardSize);
                if (movement < 0.5f)
                {
                    // At movement 0.5 the inner lerp reaches the attacked cell, so the piece sits
                    // at the midpoint between its cell and the target.
                    position = Vector2.Lerp(current, Vector2.Lerp(current, attackPoint, movement * 2f), 0.5f).Point();
                }
                else
                {
                    position = Vector2.Lerp(current, Vector2.Lerp(attackPoint, current, (movement - 0.5f) * 2f), 0.5f).Point();
                }
            }
            else
            {
                position = Vector2.Lerp(previous, current, movement).Point();
                float jump = MathF.Sin(Calculator.ClampTime(Game.Now - piece.MovementTime, 0.6f, (EaseKind)32) * MathF.PI) * 5f;
                position.Y -= (int)jump;
            }

            if (World.TryGetEntity(piece.EntityId) is Entity entity)
            {
                if (fadeIn < 1f)
                {
                    entity.SetTint(Color.White * fadeIn);
                }
                else
                {
                    entity.RemoveTint();
                }

                float bob = 0f;
                if (piece.HighlightedAt > 0f)
                {
                    float highlight = Calculator.ClampTime(Game.Now - piece.HighlightedAt, 0.7f, (EaseKind)31);
                    bob = (float)(Math.Sin(Game.Now * 3f + piece.Position.X * 0.5f) + 1d) * highlight;
                    entity.SetHighlightSprite(Palette.Colors[piece.Faction == BarducTeam.Player ? 7 : 8]);
                }
                else
                {
                    entity.RemoveHighlightSprite();
                }

                entity.SetPosition((Vector2)position + new Vector2(0f, -drop * 20f - bob * 2f) + new Vector2(13, 4));
            }

            return current;
        }

        /// <summary>
        /// Draws a marker on every cell the selected card's pattern reaches from the selected
        /// piece, styled by whether GetValidMoves allows that cell. Player offsets are (1,1), so
        /// adding the movement directly matches GetValidMoves.
        /// </summary>
        private void RenderMovementGrid(BoardState boardState, RenderContext render, Point boardPosition, Point boardSize)
        {
            if (!TryGetSelectedContext(out BarducPiece? selectedPiece, out BarducCard? selectedCard, out BarducCardAsset? cardAsset))
            {
                return;
            }

            GetValidMoves(boardState, selectedPiece.State, selectedPiece.EntityId, cardAsset, selectedCard.CardId, BarducTeam.Player, _boardMovesCache);

            _legalTargetsCache.Clear();
            foreach (BoardMove move in _boardMovesCache)
            {
                _legalTargetsCache.Add(move.TargetPosition);
            }

            foreach (Point movement in cardAsset.Movements(selectedCard.FlippedHorizontally))
            {
                Point movePosition = selectedPiece.Position + movement;
                Portrait sprite = GetMoveSelectorSprite(movePosition, _legalTargetsCache, cardAsset);
                RenderMoveSelector(render, sprite, boardPosition, boardSize, movePosition);
            }
        }

        /// <summary>
        /// Finds the piece, card and asset to preview. The confirmed card is used when there is
        /// one; otherwise it is the card under the hand menu cursor, so markers follow the cursor
        /// while choosing. Returns false when any of them is missing.
        /// </summary>
        private bool TryGetSelectedContext(
            [NotNullWhen(true)] out BarducPiece? selectedPiece,
            [NotNullWhen(true)] out BarducCard? selectedCard,
            [NotNullWhen(true)] out BarducCardAsset? cardAsset)
        {
            selectedPiece = null;
            selectedCard = null;
            cardAsset = null;

            if (!IsValidPiece(_selectedPiece))
            {
                return false;
            }

            if (_selectedCardId >= 0)
            {
                BarducCardAsset? asset = TryGetCardAsset(_selectedCardId);
                if (asset == null)
                {
                    return false;
                }

                cardAsset = asset;
                selectedCard = _cards[_selectedCardId];
            }
            else
            {
                List<int> hand = _hands[BarducTeam.Player];
                int selection = _playerHandMenuInfo.Selection;
                if (selection < 0 || selection >= hand.Count)
                {
                    return false;
                }

                int cardId = hand[selection];
                BarducCardAsset? asset = TryGetCardAsset(cardId);
                if (asset == null)
                {
                    return false;
                }

                cardAsset = asset;
                selectedCard = _cards[cardId];
            }

            return _pieces.TryGetValue(_selectedPiece, out selectedPiece);
        }

        /// <summary>
        /// Chooses a marker sprite. Out-of-bounds or ruined cells get the out-of-bounds marker.
        /// Legal cells get the spawn marker for Spawn cards, otherwise the full marker while moving
        /// and the faded one before that. Illegal cells use the attack-faded marker only for cards
        /// that attack without moving.
        /// </summary>
        private Portrait GetMoveSelectorSprite(Point movePosition, HashSet<Point>? legalTargets, BarducCardAsset cardAsset)
        {
            if (!IsInBounds(movePosition, _playerRuin, _enemyRuin))
            {
                return _boardSelectorOutOfBounds;
            }

            bool isLegal = legalTargets?.Contains(movePosition) ?? false;
            bool isMoving = _currentState == BarducState.PlayerTurn_MovePiece;

            if (isLegal)
            {
                if (cardAsset.MoveType.HasFlag(MoveType.Spawn))
                {
                    return _boardSelectorSpawn;
                }

                if (!isMoving)
                {
                    return _boardSelectorMoveFaded;
                }

                return _boardSelectorMove;
            }

            if (!cardAsset.MoveType.HasFlag(MoveType.Attack) || cardAsset.MoveType.HasFlag(MoveType.Move))
            {
                return _boardSelectorMoveExtraFaded;
            }

            return _boardSelectorMoveAttackFaded;
        }

        /// <summary>
        /// Draws one marker on the floor layer, sorted by board height, with the pop scale tied to
        /// _lastSelectTime.
        /// </summary>
        private void RenderMoveSelector(RenderContext render, Portrait sprite, Point boardPosition, Point boardSize, Point movePosition)
        {
            Point screenPosition = GetScreenPoint(movePosition, boardPosition, boardSize);
            float appear = Calculator.ClampTime(Game.Now - _lastSelectTime, 0.5f, (EaseKind)31);

            render.FloorBatch.DrawPortrait(sprite, screenPosition + new Point(12),
                new DrawInfo(RenderServices.YSort(boardPosition.Y))
                {
                    Scale = Vector2.One * (0.7f + 0.3f * appear),
                    Origin = new Vector2(0.5f)
                });
        }

        /// <summary>
        /// Converts a board cell to screen space: 24 pixels per column and row heights taken from
        /// _rows, extending 25 pixels per row beyond the board. For example, row -1 gives -12 - 25
        /// = -37 and row 5 gives 89 + 25 = 114.
        /// </summary>
        private Point GetScreenPoint(Point coordinate, Point boardPosition, Point boardSize)
        {
            int rowHeight = 25;
            int y;
            if (coordinate.Y < 0)
            {
                y = _rows[0] + coordinate.Y * rowHeight;
            }
            else if (coordinate.Y >= HEIGHT)
            {
                y = _rows[4] + (coordinate.Y - 4) * rowHeight;
            }
            else
            {
                y = _rows[coordinate.Y];
            }

            return boardPosition + new Point(coordinate.X * 24 - 11, y) - boardSize / 2f + new Point(3, 3);
        }

        /// <summary>
        /// Frees both card atlases when the state machine is torn down.
        /// </summary>
        public override void OnDestroyed()
        {
            base.OnDestroyed();

            _cardsSprites?.Dispose();
            _cardsSpritesFlipped?.Dispose();
        }

        /// <summary>
        /// Draws one board strip. It slides up 100 pixels over 1.2s after its start delay, shakes
        /// sideways when shouldShake is set and twitches now and then when a ruin is near. When
        /// ruinLevel reaches ruinThreshold it fades out over 0.5s while sliding by yOffset, and
        /// beyond the threshold it is hidden.
        /// </summary>
        private void RenderBoardStrip(RenderContext render, Point boardPosition, Point origin, Portrait portrait, float startDelay,
            int ruinLevel, float ruinTime, int ruinThreshold, float sortOffset, bool shouldShake, bool ruinImminent, float yOffset)
        {
            float appear = Calculator.ClampTime(Game.Now - _gameStartTime - startDelay, 1.2f, (EaseKind)31);
            float alpha = 1f;
            float shakeX = 0f;
            float shakeY = 0f;

            if (shouldShake)
            {
                shakeX = MathF.Sin(Game.Now * 40f);
            }
            else if (ruinImminent && MathF.Sin(Game.Now * 1f) > 0.9f)
            {
                shakeY = MathF.Sin(Game.Now * 20f) * 0.55f + 0.4f;
            }

            Point center = (render.Camera.Center + new Vector2(shakeX, shakeY + 100f * (1f - appear))).Point();

            if (ruinLevel == ruinThreshold)
            {
                alpha = 1f - Calculator.ClampTime(Game.Now - ruinTime, 0.5f, EaseKind.SineIn);
            }
            else if (ruinLevel > ruinThreshold)
            {
                alpha = 0f;
            }

            render.FloorBatch.DrawPortrait(portrait, center - origin + new Point(0, (int)(yOffset * (1f - alpha))),
                new DrawInfo(RenderServices.YSort(boardPosition.Y + sortOffset))
                {
                    Color = Color.White * appear * alpha
                });
        }

        /// <summary>
        /// Gives each distinct card asset an atlas slot in order of first appearance in _cards,
        /// then renders all faces into new normal and mirrored masks. Cards are 54x80, so nine fit
        /// per row of the 512-pixel texture and six full rows fit in its height.
        /// </summary>
        private void CacheCardsSprites()
        {
            HashSet<Guid> uniqueCards = new HashSet<Guid>();
            for (int i = 0; i < _cards.Count; i++)
            {
                Guid guid = TryGetCardAssetGuid(i);
                if (uniqueCards.Add(guid))
                {
                    _cardToIndex[guid] = uniqueCards.Count - 1;
                }
            }

            // The herald gets the last slot only when no card in play already uses it; otherwise
            // it keeps the index it was given above.
            if (uniqueCards.Add(_heraldCardGuid))
            {
                _cardToIndex[_heraldCardGuid] = uniqueCards.Count - 1;
            }

            GameLogger.Log($"Caching {uniqueCards.Count} unique cards.");

            int cardWidth = 54;
            int cardHeight = 80;
            int textureSize = 512;
            int cardsPerRow = textureSize / cardWidth;

            _cardsSprites?.Dispose();
            _cardsSpritesFlipped?.Dispose();

            _cardsSprites = new Mask2D(textureSize, textureSize);
            RenderAllCards(uniqueCards, cardWidth, cardHeight, cardsPerRow, _cardsSprites, false);

            _cardsSpritesFlipped = new Mask2D(textureSize, textureSize);
            RenderAllCards(uniqueCards, cardWidth, cardHeight, cardsPerRow, _cardsSpritesFlipped, true);
        }

        /// <summary>
        /// Renders each card asset into its slot on the mask, followed by the herald card. An asset
        /// that cannot be loaded is logged and does not use up a slot index.
        /// </summary>
        private void RenderAllCards(HashSet<Guid> uniqueCards, int cardWidth, int cardHeight, int cardsPerRow, Mask2D mask, bool flipped)
        {
            Batch2D batch = mask.Begin(false);
            int index = 0;

            foreach (Guid guid in uniqueCards)
            {
                BarducCardAsset? cardAsset = Game.Data.TryGetAsset<BarducCardAsset>(guid);
                if (cardAsset == null)
                {
                    GameLogger.Error($"Card {guid} not found.");
                    continue;
                }

                RenderCard(cardWidth, cardHeight, cardsPerRow, flipped, batch, index, cardAsset);
                index++;
            }

            BarducCardAsset? heraldCard = Game.Data.TryGetAsset<BarducCardAsset>(_heraldCardGuid);
            if (heraldCard != null)
            {
                RenderCard(cardWidth, cardHeight, cardsPerRow, flipped, batch, index, heraldCard);
                index++;
            }
            else
            {
                GameLogger.Error($"Card {_heraldCardGuid} not found.");
            }

            batch.End();
        }

        /// <summary>
        /// Draws one card face at its atlas slot: background, name, attack and move icons, and a
        /// grid showing the movement pattern. Spawn cards use their own background and a lower
        /// layout.
        /// </summary>
        private void RenderCard(int cardWidth, int cardHeight, int cardsPerRow, bool flipped, Batch2D batch, int index, BarducCardAsset cardAsset)
        {
            Point position = new Point(index % cardsPerRow * cardWidth, index / cardsPerRow * cardHeight);
            bool isSpawn = cardAsset.MoveType == MoveType.Spawn;

            batch.DrawPortrait(isSpawn ? _cardBgSpawn : _cardBg, position, new DrawInfo(1f));

            int textOffset = RoadFontServices.GetFontHeight(RoadFonts.PixelFont, false) > 8 ? 3 : 0;
            batch.DrawText(11, cardAsset.LocalizedCardName,
                position + new Point(cardWidth / 2, isSpawn ? 33 - textOffset : 18 - textOffset),
                new DrawInfo(0.9f) { Origin = new Vector2(0.5f, 0f), Color = Palette.Colors[4] });

            if (cardAsset.MoveType.HasFlag(MoveType.Attack))
            {
                batch.DrawPortrait(_cardIconAttack, position + new Point(28, 28), new DrawInfo(0.7f));
            }

            if (cardAsset.MoveType.HasFlag(MoveType.Move))
            {
                batch.DrawPortrait(_cardIconMove, position + new Point(38, 28), new DrawInfo(0.7f));
            }

            Point gridOrigin = new Point(13, isSpawn ? 47 : 41);
            Point cellSize = new Point(10, 9);
            Point shift = Point.Zero;

            // The grid holds offsets -1 to 1 around its centre; any offset beyond that shifts the
            // grid one cell the other way so the pattern fits. For example, an offset of (0,2)
            // shifts the grid up one cell.
            foreach (Point movement in cardAsset.Movements(flipped))
            {
                if (movement.X > 1)
                {
                    shift.X = -1;
                }

                if (movement.X < -1)
                {
                    shift.X = 1;
                }

                if (movement.Y > 1)
                {
                    shift.Y = -1;
                }

                if (movement.Y < -1)
                {
                    shift.Y = 1;
                }
            }

            gridOrigin += shift * cellSize;

            batch.DrawPortrait(_card_movementCenter, position + gridOrigin + cellSize, new DrawInfo(0.8f));

            foreach (Point movement in cardAsset.Movements(flipped))
            {
                // Offset (-1,-1) lands on the grid origin and (0,0) on the centre cell.
                Point cell = gridOrigin + (movement + Point.One) * cellSize;
                batch.DrawPortrait(_card_movement, position + cell, new DrawInfo(0.8f));
            }
        }

        /// <summary>
        /// Draws a face-up card from the atlas, building the atlas first if it is missing. Selected
        /// or highlighted cards draw at full colour with an outline, and others are tinted half
        /// way. Enemy cards are rotated by π, with the anchor at position + size/2 instead of
        /// position − size/2. Spawn cards get a small herald figure on top.
        /// </summary>
        private void RenderCardFromMask(Batch2D batch, Point position, BarducCard card, bool flippedHorizontally, bool rotated, float selected, float sort)
        {
            if (_cardsSprites == null)
            {
                CacheCardsSprites();
            }

            if (!_cardToIndex.TryGetValue(card.CardAssetGuid, out int index))
            {
                GameLogger.Warning($"Card {card.CardAssetGuid} not found in cache.");
                return;
            }

            int cardWidth = 54;
            int cardHeight = 80;
            int cardsPerRow = 512 / cardWidth;

            Point source = new Point(index % cardsPerRow * cardWidth, index / cardsPerRow * cardHeight);
            Point size = new Point(cardWidth, cardHeight);

            if (card.HighlightedAt > 0f)
            {
                float highlight = Calculator.ClampTime(Game.Now - card.HighlightedAt, 0.5f, (EaseKind)31);
                selected = MathF.Max(selected, highlight);
                sort = MathF.Min(sort, 0.5f);
            }

            Mask2D mask = flippedHorizontally ? _cardsSpritesFlipped! : _cardsSprites!;

            if (rotated)
            {
                batch.DrawTexture(mask.RenderTarget, position + size / 2f, new DrawInfo(sort)
                {
                    Clip = new Rectangle(source, size),
                    Color = Color.Lerp(Color.White, Palette.Colors[rotated ? 9 : 3], selected > 0f ? 0f : 0.5f),
                    Outline = selected > 0f ? Palette.Colors[8] : null,
                    Rotation = MathF.PI
                });
            }
            else
            {
                batch.DrawTexture(mask.RenderTarget, position - size / 2f, new DrawInfo(sort)
                {
                    Clip = new Rectangle(source, size),
                    Color = Color.Lerp(Color.White, Palette.Colors[3], selected > 0f ? 0f : 0.5f),
                    Outline = selected > 0f ? Palette.Colors[5] : null,
                    Rotation = 0f
                });
            }

            BarducCardAsset? cardAsset = Game.Data.TryGetAsset<BarducCardAsset>(card.CardAssetGuid);
            if (cardAsset != null && cardAsset.MoveType == MoveType.Spawn)
            {
                batch.DrawPortrait(_heraldPeon,
                    position + new Point(0f, (rotated ? 34 : -4) - (selected > 0f ? 1 : 0) * MathF.Sin(Game.Now * 3f)),
                    new DrawInfo(sort - 0.01f)
                    {
                        Color = Color.Lerp(Color.White, Palette.Colors[3], selected > 0f ? 0f : 0.5f),
                        Outline = selected > 0f ? Palette.Colors[5] : null
                    });
            }
        }

        #endregion

        #region SIMULATION

        /// <summary>
        /// Copies the live match into a BoardState for the given side to move: piece states by
        /// entity id, dreams, hands, decks, discards, ruin levels, and the indices of disposable
        /// and mirrored cards. The synthetic id counters start negative (-2 and -1000) so simulated
        /// pieces and cards stay apart from _cards indices; ValidateSimMatchesReality treats
        /// negative piece ids as simulated-only.
        /// </summary>
        private BoardState GetBoardState(BarducTeam activeTeam)
        {
            BoardState boardState = new BoardState()
            {
                Pieces = new Dictionary<int, PieceState>(),
                Dreams = new DreamState[_dreams.Count],
                Enemy = new BarducPlayerState()
                {
                    Team = BarducTeam.Enemy,
                    Hand = _hands[BarducTeam.Enemy].ToArray(),
                    HandCount = _hands[BarducTeam.Enemy].Count,
                    Deck = _decks[BarducTeam.Enemy].ToArray(),
                    DeckCount = _decks[BarducTeam.Enemy].Count,
                    Discard = _discards[BarducTeam.Enemy].ToArray(),
                    DiscardCount = _discards[BarducTeam.Enemy].Count,
                    Ruin = _enemyRuin
                },
                Player = new BarducPlayerState()
                {
                    Team = BarducTeam.Player,
                    Hand = _hands[BarducTeam.Player].ToArray(),
                    HandCount = _hands[BarducTeam.Player].Count,
                    Deck = _decks[BarducTeam.Player].ToArray(),
                    DeckCount = _decks[BarducTeam.Player].Count,
                    Discard = _discards[BarducTeam.Player].ToArray(),
                    DiscardCount = _discards[BarducTeam.Player].Count,
                    Ruin = _playerRuin
                },
                NextSyntheticPieceId = -2,
                NextSyntheticCardId = -1000
            };

            foreach (var (entityId, piece) in _pieces)
            {
                boardState.Pieces[entityId] = piece.State;
            }

            for (int i = 0; i < _dreams.Count; i++)
            {
                boardState.Dreams[i] = _dreams[i].State;
            }

            boardState.DisposableCards = new HashSet<int>();
            boardState.FlippedCards = new HashSet<int>();
            for (int i = 0; i < _cards.Count; i++)
            {
                if (_cards[i].Disposable)
                {
                    boardState.DisposableCards.Add(i);
                }

                if (_cards[i].FlippedHorizontally)
                {
                    boardState.FlippedCards.Add(i);
                }
            }

            boardState.DreamCount = _dreams.Count;
            boardState.ActiveTeam = activeTeam;

            return boardState;
        }

        /// <summary>
        /// Replays the move on a copy of the earlier snapshot and compares it with a fresh snapshot
        /// of the live board. Pieces are compared by position, health and dream state, along with
        /// hand counts and consumed dreams. Spawned pieces carry synthetic ids in the simulation,
        /// so real pieces missing there are matched by cell, faction and type instead. Differences
        /// are only logged as warnings.
        /// </summary>
        private void ValidateSimMatchesReality(BoardState beforeState, BoardMove move, string context)
        {
            BoardState simulated = beforeState.Clone();
            simulated.ApplyMove(move);

            BoardState reality = GetBoardState(beforeState.ActiveTeam);

            foreach (var (entityId, realPiece) in reality.Pieces)
            {
                if (!simulated.Pieces.TryGetValue(entityId, out PieceState simPiece))
                {
                    if (simulated.FindPieceAt(realPiece.Position) < 0 && realPiece.Health > 0)
                    {
                        bool found = false;
                        foreach (var (_, candidate) in simulated.Pieces)
                        {
                            if (candidate.Health > 0 && candidate.Position == realPiece.Position &&
                                candidate.Faction == realPiece.Faction && candidate.PieceType == realPiece.PieceType)
                            {
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            GameLogger.Warning($"[{context}] Reality has piece {entityId} at {realPiece.Position} ({realPiece.PieceType}/{realPiece.Faction}) " +
                                "not found in sim!");
                        }
                    }
                }
                else
                {
                    if (simPiece.Position != realPiece.Position)
                    {
                        GameLogger.Warning($"[{context}] Piece {entityId} position mismatch: " +
                            $"sim={simPiece.Position} real={realPiece.Position}");
                    }

                    if (simPiece.Health != realPiece.Health)
                    {
                        GameLogger.Warning($"[{context}] Piece {entityId} health mismatch: " +
                            $"sim={simPiece.Health} real={realPiece.Health}");
                    }

                    if (simPiece.IsDreaming != realPiece.IsDreaming)
                    {
                        GameLogger.Warning($"[{context}] Piece {entityId} dreaming mismatch: " +
                            $"sim={simPiece.IsDreaming} real={realPiece.IsDreaming}");
                    }
                }
            }

            foreach (var (entityId, simPiece) in simulated.Pieces)
            {
                if (simPiece.Health > 0 && entityId >= 0 && !reality.Pieces.ContainsKey(entityId))
                {
                    GameLogger.Warning($"[{context}] Sim has piece {entityId} at {simPiece.Position} ({simPiece.PieceType}/{simPiece.Faction}) " +
                        "not in reality!");
                }
            }

            if (simulated.Enemy.HandCount != reality.Enemy.HandCount)
            {
                GameLogger.Warning($"[{context}] Enemy hand count mismatch: " +
                    $"sim={simulated.Enemy.HandCount} real={reality.Enemy.HandCount}");
            }

            if (simulated.Player.HandCount != reality.Player.HandCount)
            {
                GameLogger.Warning($"[{context}] Player hand count mismatch: " +
                    $"sim={simulated.Player.HandCount} real={reality.Player.HandCount}");
            }

            for (int i = 0; i < Math.Min(simulated.DreamCount, reality.DreamCount); i++)
            {
                if (simulated.Dreams[i].Consumed != reality.Dreams[i].Consumed)
                {
                    GameLogger.Warning($"[{context}] Dream {i} consumed mismatch: " +
                        $"sim={simulated.Dreams[i].Consumed} real={reality.Dreams[i].Consumed}");
                }
            }
        }

        /// <summary>
        /// Negamax with alpha-beta pruning. The board evaluation is from the enemy's view and its
        /// sign is flipped for the player. Search stops at depth 0 or beyond ±900. A side with no
        /// cards can only restock, at the same depth. Otherwise discarding is scored first, as a
        /// move that costs one depth level, and it sets the starting best value. Then each move is
        /// tried on a cloned state.
        /// </summary>
        private float Negamax(BarducAiPersonality personality, BoardState boardState, ref int? shuffleSeed, int availableDepth, float alpha, float beta)
        {
            if (availableDepth > _negamaxDeepestLeaf)
            {
                _negamaxDeepestLeaf = availableDepth;
            }

            BarducPlayerState activePlayer = boardState.ActiveTeam == BarducTeam.Enemy ? boardState.Enemy : boardState.Player;
            float best = float.NegativeInfinity;

            float evaluation = boardState.EvaluateBoard(availableDepth, _cards, ref _enemyMovesCache, ref _playerMovesCache) *
                (boardState.ActiveTeam == BarducTeam.Enemy ? 1 : -1);

            if (availableDepth == 0 || evaluation >= TERMINAL_THRESHOLD || evaluation <= -TERMINAL_THRESHOLD)
            {
                return evaluation;
            }

            // Copied because deeper calls overwrite both shared move lists.
            List<BoardMove> moves = (boardState.ActiveTeam == BarducTeam.Enemy ? _enemyMovesCache : _playerMovesCache).ToList();

            if (activePlayer.HandCount == 0)
            {
                BoardState restockState = boardState.Clone();
                return SampleRestocks(personality, restockState, ref shuffleSeed, availableDepth, activePlayer.Team, alpha, beta, false);
            }

            BoardState discardState = boardState.Clone();
            best = -SampleRestocks(personality, discardState, ref shuffleSeed, availableDepth - 1, activePlayer.Team, -beta, -alpha, true);

            if (best > alpha)
            {
                alpha = best;
            }

            if (alpha >= beta)
            {
                return best;
            }

            // At depth above 2, moves are pre-sorted by a one-ply evaluation, best for the side to
            // move first, so cutoffs come sooner. The player sorts ascending because scores are
            // from the enemy's view.
            if (moves.Count > 1 && availableDepth > 2)
            {
                moves.Sort((a, b) =>
                {
                    BoardState stateA = boardState.Clone();
                    stateA.ApplyMove(a);

                    BoardState stateB = boardState.Clone();
                    stateB.ApplyMove(b);

                    float scoreA = stateA.EvaluateBoard(0, _cards, ref _enemyMovesCache, ref _playerMovesCache);
                    float scoreB = stateB.EvaluateBoard(0, _cards, ref _enemyMovesCache, ref _playerMovesCache);

                    if (boardState.ActiveTeam == BarducTeam.Player)
                    {
                        return scoreA.CompareTo(scoreB);
                    }

                    return scoreB.CompareTo(scoreA);
                });
            }

            for (int i = 0; i < moves.Count; i++)
            {
                BoardState next = boardState.Clone();
                next.ApplyMove(moves[i]);
                next.FlipTurn();

                float score = -Negamax(personality, next, ref shuffleSeed, availableDepth - 1, -beta, -alpha);
                if (score > best)
                {
                    best = score;
                }

                if (best > alpha)
                {
                    alpha = best;
                }

                if (alpha >= beta)
                {
                    return best;
                }
            }

            return best;
        }

        /// <summary>
        /// Averages the search value over RestockSamples random restocks, passing the shuffle seed
        /// by reference so each sample draws differently. The first sample checks whether the
        /// restock itself ended the game: 0 for a draw and ±1000 by winner. A sample that leaves
        /// the restocking side with an empty deck is returned as it is.
        /// </summary>
        private float SampleRestocks(BarducAiPersonality personality, BoardState boardState, ref int? shuffleSeed, int currentDepth,
            BarducTeam playerRestocking, float alpha, float beta, bool flipAfterRestock)
        {
            float total = 0f;
            for (int i = 0; i < personality.RestockSamples; i++)
            {
                BoardState sample = boardState.Clone();
                sample.Restock(playerRestocking, ref shuffleSeed);

                if (flipAfterRestock)
                {
                    sample.FlipTurn();
                }

                BarducPlayerState restockingPlayer = playerRestocking == BarducTeam.Enemy ? sample.Enemy : sample.Player;

                if (i == 0 && sample.GameEnded() is BarducTeam winner)
                {
                    if (winner == BarducTeam.None)
                    {
                        return 0f;
                    }

                    if (winner == sample.ActiveTeam)
                    {
                        return 1000f;
                    }

                    return -1000f;
                }

                float score = Negamax(personality, sample, ref shuffleSeed, currentDepth, alpha, beta);
                if (restockingPlayer.DeckCount == 0)
                {
                    return score;
                }

                total += score;
            }

            return total / personality.RestockSamples;
        }

        /// <summary>
        /// Scores each cached enemy move by searching the opponent's replies with a full window and
        /// returns the highest-scoring move, or null when there are no moves.
        /// </summary>
        private BoardMove? LookaheadAi(BarducAiPersonality personality, List<BoardMove> validMoves)
        {
            if (_validMovesCache.Count == 0)
            {
                return null;
            }

            BoardState boardState = GetBoardState(BarducTeam.Enemy);
            float bestScore = float.NegativeInfinity;
            int? shuffleSeed = _shuffleSeed;
            int bestIndex = -1;
            int depth = personality.MaxLookaheadDepth;

            for (int i = 0; i < validMoves.Count; i++)
            {
                BoardMove move = validMoves[i];
                BoardState next = boardState.Clone();
                next.ApplyMove(move);
                next.FlipTurn();

                float score = -Negamax(personality, next, ref shuffleSeed, depth - 1, float.NegativeInfinity, float.PositiveInfinity);
                if (score > bestScore)
                {
                    bestScore = score;
                    bestIndex = i;
                }
            }

            BoardState restockState = boardState.Clone();
            if (validMoves.Count > 10)
            {
                depth = Math.Min(personality.MaxLookaheadDepth, 4);
            }

            bestScore = -SampleRestocks(personality, restockState, ref shuffleSeed, depth - 1, BarducTeam.Enemy,
                float.NegativeInfinity, float.PositiveInfinity, true);

            if (bestIndex < 0)
            {
                return null;
            }

            return validMoves[bestIndex];
        }

        /// <summary>
        /// Rewards cells near the centre: 2 minus the Manhattan distance to (2,2), floored at 0;
        /// for example, (2,2) gives 2, (2,1) gives 1 and (1,1) gives 0.
        /// </summary>
        private static float PrinceCentrality(Point pos, int ruin)
        {
            float distanceX = Math.Abs(pos.X - 2);
            float distanceY = Math.Abs(pos.Y - 2);
            return Math.Max(0f, 2f - distanceX - distanceY);
        }

        /// <summary>
        /// Advances a shuffle seed by 7; for example, 10 becomes 17.
        /// </summary>
        internal static int IncreaseSeed(int seed)
        {
            return seed + 7;
        }

        #endregion
    }
}
