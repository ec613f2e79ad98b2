using System.Collections.Immutable;
using System.Reflection;
using Bang;
using Bang.StateMachines;
using Murder;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Road.Barduc;
using Road.Assets;
using Road.Data;
using Xunit;

namespace Road.Tests;

/// <summary>
/// Plays Barduc moves through the manager's own turn steps (GetBoardState, BuildPlayerMove,
/// ExecuteAction, SpendCard, EvaluateState), on a manager attached to an entity of a live world.
/// </summary>
[Collection("Game")]
public class BarducTests : IDisposable
{
    private const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
    private readonly Game _game = new(new RoadGame());
    private readonly MonoWorld _world;
    private readonly BarducGameManager _m = new();

    public BarducTests()
    {
        _game.Begin();
        // The library the save and the hand menu's sounds are read through.
        UiSoundDatabaseAsset ui = new();
        RoadLibraryAsset library = new();
        typeof(RoadLibraryAsset).GetField("UiSoundDatabase")!.SetValue(library, ui.Guid);
        typeof(RoadGameProfile).GetField("Library")!.SetValue(RoadGame.Profile, library.Guid);
        Game.Data.AddAsset(ui);
        Game.Data.AddAsset(library);
        _world = new MonoWorld([], new Camera2D(320, 240), Guid.Empty);
        _world.AddEntity(new StateMachineComponent<BarducGameManager>(_m));
        Call("CleanupPieces");
    }

    public void Dispose()
    {
        _world.Dispose();
        _game.Close();
        _game.Dispose();
    }

    private object? Call(string name, params object?[] args) => typeof(BarducGameManager).GetMethod(name, Any)!.Invoke(_m, args);
    private T Get<T>(string name) => (T)typeof(BarducGameManager).GetField(name, Any)!.GetValue(_m)!;
    private void Set(string name, object? value) => typeof(BarducGameManager).GetField(name, Any)!.SetValue(_m, value);

    private static Guid Card(MoveType type, params Point[] movement)
    {
        BarducCardAsset asset = new();
        typeof(BarducCardAsset).GetField("MoveType")!.SetValue(asset, type);
        typeof(BarducCardAsset).GetField("Movement")!.SetValue(asset, movement.ToImmutableArray());
        Game.Data.AddAsset(asset);
        return asset.Guid;
    }

    /// <summary>Puts a card in the player's hand as InitializeGameState does; returns its id.</summary>
    private int Hand(Guid card)
    {
        List<BarducCard> cards = Get<List<BarducCard>>("_cards");
        cards.Add(new BarducCard(cards.Count, card, BoardLocation.Hand, BarducTeam.Player));
        Get<Dictionary<BarducTeam, List<int>>>("_hands")[BarducTeam.Player].Add(cards.Count - 1);
        return cards.Count - 1;
    }

    private BarducPiece Piece(int x, int y, BarducPieceType type, BarducTeam team)
    {
        BarducPiece piece = new(new Point(x, y), type, team, _world.AddEntity().EntityId);
        Get<Dictionary<int, BarducPiece>>("_pieces")[piece.EntityId] = piece;
        Call("RebuildBoardMap");
        return piece;
    }

    /// <summary>The player's confirm step: the move built from the selected piece, card and cursor cell.</summary>
    private BoardMove? Build(BarducPiece piece, int card, int x, int y)
    {
        Set("_selectedPiece", piece.EntityId);
        Set("_boardCursorPosition", new Point(x, y));
        return (BoardMove?)Call("BuildPlayerMove", Call("GetBoardState", BarducTeam.Player), card);
    }

    /// <summary>Plays the move as PlayerTurnState does, running the action's routines to their end.</summary>
    private void Play(BoardMove move)
    {
        Stack<IEnumerator<Wait>> routines = new([(IEnumerator<Wait>)Call("ExecuteAction", move)!]);
        while (routines.TryPeek(out IEnumerator<Wait>? top))
        {
            if (!top.MoveNext()) routines.Pop();
            else if (top.Current.Kind == WaitKind.Routine) routines.Push(top.Current.Routine!);
        }
        Call("SpendCard", move.CardId);
    }

    private BarducPiece? At(int x, int y) => (BarducPiece?)Call("TryGetPieceAt", new Point(x, y));

    [Fact]
    public void AMoveAttackCardTakesTheHeraldsCellStealsItsCardAndMatchesTheSimulation()
    {
        Set("_heraldCardGuid", Card(MoveType.Spawn, new Point(0, -1)));
        int card = Hand(Card(MoveType.Move | MoveType.Attack, new Point(0, -1)));
        BarducPiece herald = Piece(2, 3, BarducPieceType.Herald, BarducTeam.Player);
        BarducPiece enemy = Piece(2, 2, BarducPieceType.Herald, BarducTeam.Enemy);
        BoardState sim = (BoardState)Call("GetBoardState", BarducTeam.Player)!;

        BoardMove move = Build(herald, card, 2, 2)!.Value;
        Assert.Equal(enemy.EntityId, move.TargetPieceIndex);
        Play(move);

        // The defender dies, the attacker takes its cell, and the player steals a disposable herald card.
        Assert.Same(herald, At(2, 2));
        Assert.Null(At(2, 3));
        Assert.DoesNotContain(enemy.EntityId, Get<Dictionary<int, BarducPiece>>("_pieces").Keys);
        List<int> hand = Get<Dictionary<BarducTeam, List<int>>>("_hands")[BarducTeam.Player];
        BarducCard stolen = Assert.Single(hand.Select(i => Get<List<BarducCard>>("_cards")[i]));
        Assert.True(stolen.Disposable);
        Assert.Equal([card], Get<Dictionary<BarducTeam, List<int>>>("_discards")[BarducTeam.Player]);

        // The AI's simulation of the same move reaches the same board.
        sim.ApplyMove(move);
        Assert.Equal(new Point(2, 2), sim.Pieces[herald.EntityId].Position);
        Assert.Equal(0, sim.Pieces[enemy.EntityId].Health);
        Assert.Equal(1, sim.Player.HandCount);
        Assert.Equal(card, sim.Player.Discard[0]);
    }

    [Fact]
    public void IllegalTargetsAreRefused()
    {
        int step = Hand(Card(MoveType.Move, new Point(0, -1), new Point(-1, 0), new Point(0, 1)));
        int strike = Hand(Card(MoveType.Attack, new Point(0, -1), new Point(1, 0)));
        BarducPiece prince = Piece(1, 2, BarducPieceType.Prince, BarducTeam.Player);
        Piece(1, 1, BarducPieceType.Herald, BarducTeam.Enemy);
        Piece(2, 2, BarducPieceType.Herald, BarducTeam.Player);
        Call("SpawnDream", new Point(0, 2));

        Assert.NotNull(Build(prince, step, 1, 3));
        Assert.NotNull(Build(prince, strike, 1, 1));
        Assert.Null(Build(prince, step, 1, 1));   // a move-only card can't enter an enemy's cell
        Assert.Null(Build(prince, strike, 2, 2)); // an attack can't hit a friend
        Assert.Null(Build(prince, step, 0, 2));   // a prince can't step on a dream
        Assert.Null(Build(prince, step, 2, 1));   // nor reach a cell the card doesn't name

        // After the player's first two restocks its home row has crumbled away.
        BarducPiece herald = Piece(3, 3, BarducPieceType.Herald, BarducTeam.Player);
        Set("_playerRuin", 2);
        Assert.Null(Build(herald, step, 3, 4));
    }

    [Fact]
    public void ThePrinceSurvivesOneHitAndItsLossEndsTheGame()
    {
        int strike = Hand(Card(MoveType.Move | MoveType.Attack, new Point(0, -1)));
        int again = Hand(Card(MoveType.Move | MoveType.Attack, new Point(0, -1)));
        BarducPiece herald = Piece(2, 3, BarducPieceType.Herald, BarducTeam.Player);
        Piece(2, 4, BarducPieceType.Prince, BarducTeam.Player);
        BarducPiece prince = Piece(2, 2, BarducPieceType.Prince, BarducTeam.Enemy);

        Play(Build(herald, strike, 2, 2)!.Value);
        Assert.Equal(1, prince.Health);
        Assert.Same(herald, At(2, 3));            // a target that survives keeps the attacker in place
        Assert.False((bool)Call("EvaluateState")!);

        Play(Build(herald, again, 2, 2)!.Value);
        Assert.Same(herald, At(2, 2));
        Assert.True((bool)Call("EvaluateState")!);
        Assert.Equal(BarducTeam.Player, Get<BarducTeam>("_winner"));
    }
}
