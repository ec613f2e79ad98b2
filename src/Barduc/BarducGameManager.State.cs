/*
 * Runs a card-driven tactics game on a 5x5 board as a coroutine state machine that moves from the
 * main menu through boot and setup into alternating player and enemy turns, then to an end screen.
 * Setup doubles and shuffles both decks, deals the opening hands, places three pieces per side and
 * two dreams, then flips a coin for who starts. A player turn chains three input coroutines (pick
 * a piece, pick a card, pick a cell) that read input once per frame. They communicate through
 * shared fields such as _selectedPiece, _selectedCardId, _boardCursorPosition and _currentState,
 * which the renderer also reads. The chosen move is rebuilt from GetValidMoves, animated by
 * ExecuteAction and paid for with SpendCard. Running out of cards calls RestockHand, which ruins
 * board edges step by step before redrawing, and EvaluateState ends the game as soon as a prince
 * is missing.
 */
using Bang.Components;
using Bang.StateMachines;
using Bang.Entities;
using Murder.Attributes;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Murder;
using Murder.Core;
using System;
using System.Linq;
using System.Numerics;
using System.Collections.Generic;
using System.Collections.Immutable;

using Bang;
using Road.Components;
using Road.Core;
using Road.Assets;
using Road.Messages;
using Road.Services;

using Murder.Messages;
using Murder.Core.Sounds;


namespace Road.Barduc
{
    [EventMessages("piece_move", "piece_die",
                    "prince_move", "prince_hit",
                    "prince_die", "piece_attack",
                    "pieces_place", "cards_appear",
                    "cards_discard", "card_selection_change",
                    "card_choose", "card_shuffledeck", "card_restock_hover",
                    "card_restock_unhover","piece_selection_change", "piece_choose", 
                    "tile_selection_change", "tile_choose", "enter", "hover", "back",
                    "invalid", "pause", "resume", "quit", "give-up",
                    "piece_generate", "orb_pickup", "board_rumble", "board_loosepiece",
                    "board_appear", "choose_opponent", "transition_to_board",
                    "victory_screen", "loser_screen", "draw_screen", "fiona_lose",
                    "fiona_cocky", "fiona_upset"
                    )]
    public partial class BarducGameManager : StateMachine
    {
        #region PUBLIC FIELDS

        /// <summary>
        /// Rows and columns 0 and 4 are also written as literals in IsInBounds, RestockHand and
        /// IsRuinVulnerable, so changing these sizes means changing those literals as well.
        /// </summary>
        public const int WIDTH = 5;
        public const int HEIGHT = 5;

        #endregion

        #region SERIALIZABLE FIELDS

        /// <summary>
        /// CreatePieceEntity uses the queen sprite for a Prince and the pawn sprite for a Herald,
        /// choosing the player or enemy variant by faction.
        /// </summary>
        [ShowInEditor]
        [GameAssetId<Murder.Assets.Graphics.SpriteAsset>]
        [Serialize] private readonly System.Guid _pawnSpritePlayer;
        [ShowInEditor]
        [GameAssetId<Murder.Assets.Graphics.SpriteAsset>]
        [Serialize] private readonly System.Guid _queenSpritePlayer;

        [ShowInEditor]
        [GameAssetId<Murder.Assets.Graphics.SpriteAsset>]
        [Serialize] private readonly System.Guid _pawnSpriteEnemy;
        [ShowInEditor]
        [GameAssetId<Murder.Assets.Graphics.SpriteAsset>]
        [Serialize] private readonly System.Guid _queenSpriteEnemy;

        #endregion SERIALIZABLE FIELDS
        
        #region FIELDS

        // Input ids
        private const int MovementAxis = 100;
        /// <summary>
        /// Confirm selects pieces, cards and cells. Cancel backs out of card and cell selection,
        /// and during piece selection it opens the pause menu just like Pause does.
        /// </summary>
        private const int ConfirmButton = 105;
        private const int CancelButton = 106;
        private const int PauseButton = 107;

        // Game state
        private float _gameStartTime = 0f;
        /// <summary>
        /// Stays 0 during play. EndState and the main-menu quit set it, and PlayerTurn_SelectPiece
        /// checks for a nonzero value after the pause menu to learn that the game was given up.
        /// </summary>
        private float _gameEndTime = 0f;
        /// <summary>
        /// Stamped when BootState starts and cleared when the main menu opens again.
        /// </summary>
        private float _bootStartTime = 0f;

        // By index of row
        // 0, -1, 3, and last: -1
        // 1, -2, 2, and last - 1: -2
        private int _playerRuin = 0;
        /// <summary>
        /// Game.Now of the latest rise in _playerRuin, stamped by RestockHand so the ruined board
        /// strip can fade from that moment.
        /// </summary>
        private float _playerRuinTime = 0f;

        /// <summary>
        /// Mirrors the player's ruin on the far side: first the row 0 corners go, then the rest of
        /// row 0, then column 4.
        /// </summary>
        private int _enemyRuin = 0;
        private float _enemyRuinTime = 0f;

        // Card stuff
        private MenuInfo _playerHandMenuInfo;
        /// <summary>
        /// Non-null while ChooseRestock waits for the player to confirm a restock, and holds the
        /// time the prompt opened. RenderCards only checks HasValue, moving the player's deck to
        /// the centre and outlining it.
        /// </summary>
        private float? _selectingDeck = null;
        /// <summary>
        /// RenderCards compares the start and end stamps of card selection. When the end stamp is
        /// later than the start stamp, the card choice has finished, and the hand eases back down
        /// over 0.3s instead of rising.
        /// </summary>
        private float _playerTurn_SelectAction_StartTime = -1f;
        private float _playerTurn_SelectAction_EndTime = 0f;
        /// <summary>
        /// The phase the board is in. The input coroutines set it and RenderCards and
        /// GetMoveSelectorSprite read it. For example, PlayerTurn_MovePiece keeps the chosen card
        /// lifted and draws move selectors at full strength.
        /// </summary>
        private BarducState _currentState;
        /// <summary>
        /// Ends the outer loop of PlayerTurnState. It is set after a move is carried out or after
        /// the player chose to restock.
        /// </summary>
        private bool _playerTurnDone = false;
        /// <summary>
        /// Cursor position in board cells. ClampBoardCursor keeps it on a cell that is in bounds
        /// and not ruined, and BuildPlayerMove picks the move whose target equals it.
        /// </summary>
        private Point _boardCursorPosition = Point.Zero;
        /// <summary>
        /// PlayerTurn_SelectCell sets this only while the cursor rests on a legal target of the
        /// chosen piece and card. PlayerTurnState builds and runs a move only when it is true.
        /// </summary>
        private bool _validMoveToPosition = false;
        /// <summary>
        /// Total number of legal moves across every player piece and hand card, counted at the
        /// start of piece selection. When it is zero, RenderCards blinks the top deck card to point
        /// the player at restocking.
        /// </summary>
        private int _validMovesCount = 0;
        /// <summary>
        /// Set when the player gives up from the pause menu. It stops EndState from playing the
        /// losing reaction and is cleared when the main menu opens.
        /// </summary>
        private bool _playerGaveUp = false;
        /// <summary>
        /// Set when the player confirms the restock prompt in ChooseRestock. The turn then restocks
        /// instead of moving. PlayerTurnState clears it at the start of a turn and RestockHand
        /// clears it after recording the choice.
        /// </summary>
        private bool _discardDeck = false;
        /// <summary>
        /// OnMessage sets this when a RevertMessage arrives. The selection coroutines clear it
        /// every frame and check it one frame after SetBarducManager, so a revert that lands in
        /// that frame cancels the confirm.
        /// </summary>
        private bool _undoLastMove = false;

        // NPC data for the game state
        private Road.Core.NpcId _npc = NpcId.None;
        /// <summary>
        /// Null until ChooseGameMode picks a mode. It chooses the AI personality and the extra
        /// enemy cards, TrackBarducWin ignores games without it, and EndState clears it so the next
        /// game must choose again.
        /// </summary>
        private BarducAiDificulty? _currentDifficulty = null;
        /// <summary>
        /// Built by InitializeGameState from the difficulty. EnemyAiMove dereferences it with the
        /// null-forgiving operator, so it must be set before the first enemy turn.
        /// </summary>
        private BarducAiPersonality? _enemyPersonality = null;
        // Used when the game ends, this will be who won the game (null is no one).
        private BarducTeam _winner = BarducTeam.None;
        /// <summary>
        /// Game.Now when the AI task started, and null again once EnemyAiMove has a result.
        /// </summary>
        private float? _aiThinking = null;

        /// <summary>
        /// Decided by a coin flip in InitializeGameState. The side that moves second is dealt one
        /// extra opening card.
        /// </summary>
        private bool _playerMovesFirst = false;

        // Score predictions
        public const float TERMINAL_THRESHOLD = 900;
        /// <summary>
        /// Counts finished enemy turns. EnemyTurnState increments it, and it is reset to 0 just
        /// before the first turn.
        /// </summary>
        private int _totalMoves = 0;
        /// <summary>
        /// Random per game. LookaheadAi passes it by reference into the search as the starting seed
        /// for simulated restocks.
        /// </summary>
        private int _shuffleSeed = 0;
        /// <summary>
        /// Entity id of the chosen player piece, or -1 when none is chosen. It is a key into
        /// _pieces, not a board index.
        /// </summary>
        private int _selectedPiece = -1;
        /// <summary>
        /// Index into _cards of the chosen card, or -1. TryGetCardAsset and ClearSelections treat
        /// out-of-range values as "no card".
        /// </summary>
        private int _selectedCardId = -1;
        private int _hoveredPiece = -1;
        /// <summary>
        /// RenderMoveSelector scales the move markers from 0.7 to 1.0 over 0.5s after this stamp,
        /// so resetting it replays the pop.
        /// </summary>
        private float _lastSelectTime = -1f;
        /// <summary>
        /// Restored into _selectedPiece at the start of each player turn, so the last piece used
        /// can be picked up again.
        /// </summary>
        private int _lastPlayerSelectedPiece = -1;
        /// <summary>
        /// Cell-to-piece lookup indexed by x + y * WIDTH; for example, (3,4) maps to slot 23.
        /// SetBoardPiece, ClearBoardPiece and RebuildBoardMap keep it in step with _pieces, and
        /// TryGetPieceAt reads it.
        /// </summary>
        private readonly BarducPiece[] _boardPiecesMap = new BarducPiece[WIDTH * HEIGHT];

        /// <summary>
        /// Snapshot taken at the start of each player selection round. PlayerTurn_SelectCell
        /// computes moves against the same snapshot.
        /// </summary>
        private BoardState _currentBoardState;

        /// <summary>
        /// Shared scratch list. GetValidMoves clears it on every call, so its contents are only
        /// valid until the next call by any caller.
        /// </summary>
        private readonly List<BoardMove> _boardMovesCache = new List<BoardMove>();
        /// <summary>
        /// Every legal enemy move for the current turn, filled by BuildValidMovesCache. ScoredAi,
        /// RandomAi and LookaheadAi read it.
        /// </summary>
        private readonly List<BoardMove> _validMovesCache = new List<BoardMove>();

        /// <summary>
        /// One attack the player could make next turn with a card already in hand. ThreatedPiece is
        /// null when the attacked cell holds no piece, as with an attack onto a dream.
        /// </summary>
        public struct Threat
        {
            public BarducPiece Attacker;
            public BarducCard ThreatCard;
            public Point ThreatenedSpot;
            public BarducPiece? ThreatedPiece;
        }
        /// <summary>
        /// Highest availableDepth that Negamax has been entered with.
        /// </summary>
        private int _negamaxDeepestLeaf = 0;
        /// <summary>
        /// Filled by BuildThreatsCache before each AI decision and read by the scoring helpers.
        /// </summary>
        private readonly List<Threat> _threatsCache = new List<Threat>();

        /// <summary>
        /// Danger rating of one player piece. BuildTargetsScore adds to it for each threat that
        /// piece makes.
        /// </summary>
        public struct TargetScore
        {
            public Point TargetPosition;
            public BarducPiece? Target;
            public float Score;
        }
        /// <summary>
        /// Keyed by the attacking player piece, so ScoreMove can reward enemy attacks on the most
        /// dangerous pieces.
        /// </summary>
        private readonly Dictionary<BarducPiece, TargetScore> _targetsCache = new Dictionary<BarducPiece, TargetScore>();

        /// <summary>
        /// Game.Now when the pause menu opened, or -1 while it is closed.
        /// </summary>
        private float _showingPauseMenu = -1f;

        #endregion FIELDS


        #region SERIALIZABLE FIELDS

        [ShowInEditor]
        [Serialize] private readonly Portrait _title = new();
        [ShowInEditor]
        [Serialize] private readonly Portrait _titleSide = new();
        [ShowInEditor]
        [Serialize] private readonly ImmutableArray<Portrait> _gameModes = [];
        [ShowInEditor]
        [Serialize] private readonly Portrait _lockedGameModes = new();

        /// <summary>
        /// Main shows the title menu. ChooseMode shows the difficulty row that ChooseGameMode
        /// drives.
        /// </summary>
        private enum BarducMainMenuState
        {
            Main,
            ChooseMode,
        }

        /// <summary>
        /// The mode menu offers Local through Grandmaster, and Npc has no menu entry.
        /// InitializeGameState has no personality case for Local or Npc, so those fall back to the
        /// default personality.
        /// </summary>
        public enum BarducAiDificulty
        {
            Easy,
            Medium,
            Hard,
            Grandmaster,
            Local,
            Npc,
        }

        private BarducMainMenuState _mainMenuState = BarducMainMenuState.Main;

        /// <summary>
        /// Title menu; options are rebuilt each time MainMenuState starts.
        /// </summary>
        private MenuInfo _mainMenu = new MenuInfo();
        /// <summary>
        /// Difficulty menu, read through MenuSelectedDifficulty.
        /// </summary>
        private MenuInfo _modeMenu = new MenuInfo();

        // Prepare animations
        private float _chooseMoodeStartTime = float.MaxValue;


        // Mode selection
        [ShowInEditor]
        [Serialize] private readonly Portrait _bg = new();
        [ShowInEditor]
        [Serialize] private readonly Portrait _board = new();
        [ShowInEditor]
        [Serialize] private readonly Portrait _boardTop = new();
        [ShowInEditor]
        [Serialize] private readonly Portrait _boardTopEdges = new();
        [ShowInEditor]
        [Serialize] private readonly Portrait _boardBottomEdges = new();
        [ShowInEditor]
        [Serialize] private readonly Portrait _boardLeft = new();
        [ShowInEditor]
        [Serialize] private readonly Portrait _boardRight = new();
        [ShowInEditor]
        [Serialize] private readonly Portrait _boardBottom = new();

        /// <summary>
        /// GetMoveSelectorSprite chooses among these markers according to bounds, legality, card
        /// type and phase.
        /// </summary>
        [ShowInEditor]
        [Serialize] private readonly Portrait _boardSelector = new();
        [ShowInEditor]
        [Serialize] private readonly Portrait _boardSelectorFail = new();
        [ShowInEditor]
        [Serialize] private readonly Portrait _boardSelectorUnit = new();
        [ShowInEditor]
        [Serialize] private readonly Portrait _boardSelectorMove = new();
        [ShowInEditor]
        [Serialize] private readonly Portrait _boardSelectorMoveFaded = new();
        [ShowInEditor]
        [Serialize] private readonly Portrait _boardSelectorMoveExtraFaded = new();
        [ShowInEditor]
        [Serialize] private readonly Portrait _boardSelectorMoveAttackFaded = new();
        [ShowInEditor]
        [Serialize] private readonly Portrait _boardSelectorOutOfBounds = new();
        [ShowInEditor]
        [Serialize] private readonly Portrait _boardSelectorSpawn = new();

        [ShowInEditor]
        [Serialize] private readonly Portrait _heraldPeon = new();
        [ShowInEditor]
        [Serialize] private readonly Portrait _dreamPiece = new();

        [ShowInEditor]
        [Serialize] private readonly Portrait _hourglass = new();

        /// <summary>
        /// Background drawn behind the end-of-game text by VictoryScreen.
        /// </summary>
        [ShowInEditor]
        [Serialize][GameAssetId<Murder.Assets.Graphics.SpriteAsset>] private readonly Portrait _victoryBg = new();

        [ShowInEditor][Serialize] private readonly Murder.Services.DrawMenuStyle _playerActionsMenuStyle = new Murder.Services.DrawMenuStyle();

        /// <summary>
        /// Screen y offset of each of the five board rows. GetScreenPoint reads these, and beyond
        /// the board it steps 25 pixels per row.
        /// </summary>
        private readonly ImmutableArray<int> _rows = [-12, 15, 40, 64, 89];

        #endregion SERIALIZABLE FIELDS

        #region INTERNAL

        // Cards


        private readonly Dictionary<BarducTeam, List<int>> _decks = new Dictionary<BarducTeam, List<int>>();
        /// <summary>
        /// _decks, _hands and _discards hold indices into _cards for each team. The front of a deck
        /// list is its top, because DrawCardFromDeck takes index 0. Each move between these lists
        /// also updates the card's CurrentLocation. CleanupPieces replaces all six lists, and it
        /// must run before any team is indexed, because the Dictionary indexer throws for a missing
        /// key.
        /// </summary>
        private readonly Dictionary<BarducTeam, List<int>> _hands = new Dictionary<BarducTeam, List<int>>();
        private readonly Dictionary<BarducTeam, List<int>> _discards = new Dictionary<BarducTeam, List<int>>();

        /// <summary>
        /// Card asset ids for the enemy. InitializeGameState appends each array to itself, so every
        /// listed asset appears twice in play.
        /// </summary>
        [GameAssetId<BarducCardAsset>] public readonly ImmutableArray<Guid> EnemyDeck = ImmutableArray<Guid>.Empty;
        [GameAssetId<BarducCardAsset>] public readonly ImmutableArray<Guid> PlayerDeck = ImmutableArray<Guid>.Empty;

        /// <summary>
        /// Extra cards per difficulty. They are added to the enemy deck before it is doubled, so
        /// each extra card also appears twice.
        /// </summary>
        [ShowInEditor]
        [Serialize] private readonly ImmutableArray<AiExtraInfo> _extraEnemyCards = ImmutableArray<AiExtraInfo>.Empty;
        public readonly struct AiExtraInfo
        {
            public readonly BarducAiDificulty Difficulty = BarducAiDificulty.Local;
            
            [GameAssetId<BarducCardAsset>] 
            public readonly ImmutableArray<Guid> ExtraCards = ImmutableArray<Guid>.Empty;

            /// <summary>
            /// C# requires an explicit constructor on a struct that declares field initializers.
            /// </summary>
            public AiExtraInfo() { }
        }

        // Board state
        private readonly List<BarducDreamPiece> _dreams = new();
        /// <summary>
        /// Live pieces keyed by entity id; this is the record of what is on the board. DestroyPiece
        /// removes entries and CreatePieceEntity adds them.
        /// </summary>
        private readonly Dictionary<int, BarducPiece> _pieces = new();

        // Card stuff
        private MenuInfo _playerActionMenuInfo = new MenuInfo();
        private Vector2 _lastDeckPosition = Vector2.Zero;

        /// <summary>
        /// Every card in the match. A card's id is its position in this list, and only
        /// CleanupPieces clears it, so ids stay stable for the whole match. Cards stolen by
        /// DestroyPiece are appended at the end.
        /// </summary>
        private readonly List<BarducCard> _cards = new List<BarducCard>();
        /// <summary>
        /// Maps a card asset id to its slot in the prebuilt card atlas; filled by
        /// CacheCardsSprites.
        /// </summary>
        private readonly Dictionary<Guid, int> _cardToIndex = new Dictionary<Guid, int>();
        #endregion INTERNAL

        #region PUBLIC

        /// <summary>
        /// The state machine starts at the title menu.
        /// </summary>
        public BarducGameManager()
        {
            State(MainMenuState);
        }

        // "Boot" up the game by entering the board
        [ShowInEditor]
        [GameAssetId<BarducCardAsset>] 
        [Serialize] private readonly Guid _heraldCardGuid = Guid.Empty;

        /// <summary>
        /// Prefab that CreatePieceEntity instantiates for every piece.
        /// </summary>
        [ShowInEditor][GameAssetId<Murder.Assets.PrefabAsset>][Serialize] private readonly Guid _basePiece = Guid.Empty;

        /// <summary>
        /// Resets the camera and waits 2.5s unless the world holds a fast-transition recall entity,
        /// then hands over to setup.
        /// </summary>
        private IEnumerator<Wait> BootState()
        {
            _bootStartTime = Game.Now;
            ((MonoWorld)World).Camera.Position = Vector2.Zero;

            var transition = World.TryGetUniqueEntityFastTransitionRecall();
            if (transition is null)
            {
                yield return Wait.ForSeconds(2.5f);
            }

            yield return GoTo(InitializeGameState);
        }
        /// <summary>
        /// Sets up a match in order: AI personality, pause menu, blackboard reset, music, decks,
        /// opening hands, card atlas and renderer, then the animated placement of pieces and
        /// dreams. It ends by going to whichever side moves first. Card ids must exist before
        /// CacheCardsSprites runs, and pieces are placed only after a 1.5s pause.
        /// </summary>
        private IEnumerator<Wait> InitializeGameState()
        {
            Entity.SendAnimationEventMessage("board_appear");

            _shuffleSeed = Game.Random.Next();
            _enemyRuin = 0;
            _playerRuin = 0;

            // A higher MaxLookaheadDepth makes EnemyAiMove use the negamax search; Easy's depth of
            // 0 keeps it on the heuristic ScoredAi. Difficulties without a case get the default
            // personality.
            _enemyPersonality = _currentDifficulty switch
            {
                BarducAiDificulty.Easy => new BarducAiPersonality() { MaxLookaheadDepth = 0, Randomness = 0.3f },
                BarducAiDificulty.Medium => new BarducAiPersonality() { MaxLookaheadDepth = 2, RestockSamples = 2, HopeInRandom = 0.5f, Randomness = 1f },
                BarducAiDificulty.Hard => new BarducAiPersonality() { MaxLookaheadDepth = 3, RestockSamples = 3, HopeInRandom = 0.25f },
                BarducAiDificulty.Grandmaster => new BarducAiPersonality() { MaxLookaheadDepth = 6, RestockSamples = 3, HopeInRandom = 0.5f, Precog = true },
                _ => new BarducAiPersonality()
            };

            _currentState = BarducState.Setup;
            // An NPC id on this entity lets the enemy use that NPC's own deck below.
            _npc = Entity.TryGetNpcId()?.Id ?? NpcId.None;

            UiSoundDatabaseAsset ui = LibraryServices.GetUiSoundDatabase();

            // Option order matters: PauseMenu treats selection 0 as resume and 1 as give up.
            _playerActionMenuInfo = new([
                new MenuOption(RoadGame.Resources.Barduc.Continue, true) { SoundOnClick = false },
                new MenuOption(RoadGame.Resources.Barduc.GiveUp, true) { SoundOnClick = false },
            ])
            { 
                Sounds = ui.ComputerSounds.BarducMenu
            };

            // Clears every Barduc blackboard flag, including Won and Lost, so reactions from the
            // last match do not carry over.
            ResetAllBlackboardVariables();

            RoadSoundServices.Music(LibraryServices.GetSoundDatabase().Music.BarducGameplay);

            // Prepare the deck
            var playerDeck = PlayerDeck.AddRange(PlayerDeck).OrderBy(_ => Game.Random.Next());

            // An NPC profile replaces the default enemy deck only when it lists at least one card.
            var enemyDeck = EnemyDeck;
            if (_npc != NpcId.None && LibraryServices.TryGetNpcProfile(_npc) is { BarducDeck: { Length: > 0 } npcDeck })
            {
                enemyDeck = npcDeck;
            }

            foreach (var extra in _extraEnemyCards)
            {
                if (extra.Difficulty == _currentDifficulty)
                {
                    foreach (var card in extra.ExtraCards)
                    {
                        enemyDeck = enemyDeck.Add(card);
                    }
                }
            }

            // Doubled and shuffled; for example, 8 enemy assets plus 2 extras become a 20-card
            // deck.
            var deck = enemyDeck.AddRange(enemyDeck).OrderBy(_ => Game.Random.Next());

            // Initialize the deck
            CleanupPieces();
            // Player cards take ids 0..n-1 and enemy cards follow, so each id equals the card's
            // index in _cards.
            var index = 0;
            foreach (var cardGuid in playerDeck)
            {
                _cards.Add(new BarducCard(index, cardGuid, BoardLocation.Deck, BarducTeam.Player));
                _decks[BarducTeam.Player].Add(index);
                index++;
            }

            foreach (var cardGuid in deck)
            {
                _cards.Add(new BarducCard(index, cardGuid, BoardLocation.Deck, BarducTeam.Enemy));
                _decks[BarducTeam.Enemy].Add(index);
                index++;
            }

            // Each side is dealt two cards, alternating.
            for (int i = 0; i < 2; i++)
            {
                DrawCardFromDeck(BarducTeam.Player);
                DrawCardFromDeck(BarducTeam.Enemy);
            }

            // Player draws a card for second turn
            _playerMovesFirst = Game.Random.FlipACoin();
            // The side that moves second is dealt a third card.
            if (!_playerMovesFirst)
            {
                DrawCardFromDeck(BarducTeam.Player);
            }
            else
            {
                DrawCardFromDeck(BarducTeam.Enemy);
            }

            _gameStartTime = Game.Now;
            // Runs after every card exists, so the atlas covers each distinct asset in play.
            CacheCardsSprites();

            RecreateHandMenu(BarducTeam.Player);

            // Switches drawing from the menu to the board renderer.
            Entity.SetCustomDraw(Render);

            yield return Wait.ForSeconds(1.5f);

            // Initialize the pieces
            Entity.SendAnimationEventMessage("pieces_place");

            // Columns 1 to 3 get pieces: the prince in column 2 and heralds beside it. Player
            // pieces go on the bottom row and enemy pieces on row 0, with a 0.1s pause after each
            // one for the placement animation.
            for (int i = 1; i < 4; i++)
            {
                CreatePieceEntity(new Point(i, WIDTH - 1), i == 2 ? BarducPieceType.Prince : BarducPieceType.Herald, BarducTeam.Player);
                yield return Wait.ForSeconds(0.1f);
                CreatePieceEntity(new Point(i, 0), i == 2 ? BarducPieceType.Prince : BarducPieceType.Herald, BarducTeam.Enemy);
                yield return Wait.ForSeconds(0.1f);
            }

            // The cursor starts on the first player piece that _pieces yields.
            _selectedPiece = -1;
            foreach (var piece in _pieces.Values)
            {
                if (piece.Faction == BarducTeam.Player)
                {
                    _boardCursorPosition = piece.Position;
                    _selectedPiece = piece.EntityId;
                    break;
                }
            }

            // One dream on each side edge of the middle row.
            SpawnDream(new Point(0, 2));
            SpawnDream(new Point(4, 2));


            // Now play
            _totalMoves = 0;
            // _totalMoves is reset just before this, so it counts enemy turns from the first real
            // turn.
            if (_playerMovesFirst)
            {
                yield return GoTo(PlayerTurnState);
            }
            else
            {
                yield return GoTo(EnemyTurnState);
            }
        }

        /// <summary>
        /// The dream stores Game.Now for rendering.
        /// </summary>
        private void SpawnDream(Point point)
        {
            BarducDreamPiece dream = new BarducDreamPiece(point, Game.Now);
            _dreams.Add(dream);
        }

        // Draw a card from the deck and put it in the player's hand
        private bool DrawCardFromDeck(BarducTeam team)
        {
            // Takes the top card, moves it to the hand and decides at random whether it is
            // mirrored. GetValidMoves uses that mirror flag to pick the movement pattern. Returns
            // false with nothing changed when the deck is empty.
            if (_decks[team].Count > 0)
            {
                var index = _decks[team][0];
                _decks[team].RemoveAt(0);
                _hands[team].Add(index);
                var card = _cards[index];
                card.CurrentLocation = BoardLocation.Hand;
                card.MovedAt = Game.Now;
                card.FlippedHorizontally = Game.Random.FlipACoin();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Spawns a piece entity from the prefab. It gives the entity its sprite and binds the
        /// piece's move, hit and die sound events to animation events of the same short names. It
        /// starts fully transparent so RenderPiece can fade it in, and registers the piece in both
        /// _pieces and the board map.
        /// </summary>
        private BarducPiece CreatePieceEntity(Point position, BarducPieceType barducPieceType, BarducTeam faction)
        {
            // Throws, which ends the state machine routine, when the prefab cannot be created.
            Entity e = Murder.Services.AssetServices.TryCreate(World, _basePiece) ?? throw new InvalidStateMachineException("Unable to find barduc piece?");

            var eventListeners = ImmutableDictionary.CreateBuilder<string, SpriteEventInfo>();
            if (barducPieceType == BarducPieceType.Prince)
            {
                e.SetSprite(faction == BarducTeam.Player ? _queenSpritePlayer : _queenSpriteEnemy);
                var move = Murder.Services.SoundServices.TryGetSoundForEvent(Entity, "prince_move");
                if (move is not null) { SpriteEventInfo event_ = new("move", move.Value); eventListeners["move"] = event_; }

                var prince_hit = Murder.Services.SoundServices.TryGetSoundForEvent(Entity, "prince_hit");
                if (prince_hit is not null) { SpriteEventInfo event_ = new("hit", prince_hit.Value); eventListeners["hit"] = event_; }

                var prince_death = Murder.Services.SoundServices.TryGetSoundForEvent(Entity, "prince_die");
                if (prince_death is not null) { SpriteEventInfo event_ = new("die", prince_death.Value); eventListeners["die"] = event_; }
            }
            else
            {
                e.SetSprite(faction == BarducTeam.Player ? _pawnSpritePlayer : _pawnSpriteEnemy);
                var move = Murder.Services.SoundServices.TryGetSoundForEvent(Entity, "piece_move");
                if (move is not null) { SpriteEventInfo event_ = new("move", move.Value); eventListeners["move"] = event_; }

                var hit = Murder.Services.SoundServices.TryGetSoundForEvent(Entity, "piece_hit");
                if (hit is not null) { SpriteEventInfo event_ = new("hit", hit.Value); eventListeners["hit"] = event_; }

                var death = Murder.Services.SoundServices.TryGetSoundForEvent(Entity, "piece_die");
                if (death is not null) { SpriteEventInfo event_ = new("die", death.Value); eventListeners["die"] = event_; }
            }

            e.SetEventListener(eventListeners.ToImmutable());
            e.PlaySpriteAnimation("idle");
            e.SetTint(Color.Transparent);

            BarducPiece result = new BarducPiece(position, barducPieceType, faction, e.EntityId);
            _pieces[e.EntityId] = result;
            SetBoardPiece(position, result);

            return result;
        }

        /// <summary>
        /// Runs one player turn. An empty hand forces a restock first. Then piece and card
        /// selection repeat until a card is chosen or a restock is requested, and cell selection
        /// follows. Backing out of cell selection returns to card selection with the same piece.
        /// Afterwards the turn checks for a finished game and hands control to the enemy.
        /// </summary>
        private IEnumerator<Wait> PlayerTurnState()
        {
            GameLogger.LogDebug("Barduc: Player turn");

            HoverPieceUnderCursor();

            _playerTurnDone = false;
            
            _selectedPiece = _lastPlayerSelectedPiece;

            // Starting a turn with no cards forces a restock, which also costs a ruin step.
            if (_hands[BarducTeam.Player].Count == 0)
            {
                Entity.SendAnimationEventMessage("cards_shuffledeck");

                yield return Wait.ForRoutine(RestockHand(BarducTeam.Player));
                RecreateHandMenu(BarducTeam.Player);
            }

            _discardDeck = false;
            _selectingDeck = null;
            while (!_playerTurnDone)
            {
                _selectedCardId = -1;

                var boardState = GetBoardState(BarducTeam.Player);
                _currentBoardState = boardState;
                // Cancelling card selection leaves _selectedCardId at -1, so this loop goes back
                // to choosing a piece.
                while (!_discardDeck && (_selectedCardId == -1))
                {
                    // After cell selection, _currentState is still PlayerTurn_MovePiece, so a
                    // back-out from choosing a cell skips piece selection and reopens the hand
                    // with the same piece.
                    if (_currentState != BarducState.PlayerTurn_MovePiece)
                    {
                        yield return Wait.ForRoutine(PlayerTurn_SelectPiece());
                    }
                
                    if (_discardDeck)
                    {
                        break;
                    }

                    yield return Wait.ForRoutine(PlayerTurn_SelectCard());
                }

                // A requested restock uses up the whole turn.
                if (_discardDeck)
                {
                    _currentState = BarducState.Animating;
                    yield return Wait.ForRoutine(RestockHand(BarducTeam.Player));
                    RecreateHandMenu(BarducTeam.Player);
                    _playerTurnDone = true;
                    break;
                }

                _currentState = BarducState.Animating;
                yield return Wait.ForRoutine(PlayerTurn_SelectCell(boardState));

                // The move is rebuilt from the cursor rather than stored during selection. If the
                // piece or move cannot be found, the turn still ends without a move.
                if (_validMoveToPosition)
                {
                    if (BuildPlayerMove(boardState, _selectedCardId) is BoardMove move &&
                        TryGetPiece(_selectedPiece) is BarducPiece piece)
                    {
                        GameLogger.LogDebug($"PlayerMove: Piece {_selectedPiece} using card {_selectedCardId} to move to {move.TargetPosition} " +
                                            $"and attack piece {move.TargetPieceIndex} with move type {move.MoveType}");
                        piece.Highlight(false);
                        yield return Wait.ForRoutine(ExecuteAction(move));
                        // The card is spent only after the animation, so the hand menu is rebuilt
                        // once the move is finished.
                        SpendCard(_selectedCardId);
                    }

                    _playerTurnDone = true;
                }
            }

            ClearSelections();

            // EndState is reached through GoTo, so the enemy turn below never runs when the game
            // is over.
            if (EvaluateState())
            {
                yield return GoTo(EndState);
            }

            yield return GoTo(EnemyTurnState);
        }

        /// <summary>
        /// Removes highlight from the chosen card and piece; -1 ids fall outside the checks and are
        /// ignored.
        /// </summary>
        private void ClearSelections()
        {
            if (_selectedCardId >= 0 && _selectedCardId < _cards.Count)
            {
                _cards[_selectedCardId].Highlight(false);
            }

            if (TryGetPiece(_selectedPiece) is BarducPiece piece)
            {
                piece.Highlight(false);
            }
        }

        /// <summary>
        /// Ruins part of the team's side of the board, then rumbles and checks whether that ended
        /// the game. Next it discards every non-disposable hand card and draws three, reshuffling
        /// the discards when the deck runs dry. For the player it then records whether the restock
        /// was chosen or forced.
        /// </summary>
        private IEnumerator<Wait> RestockHand(BarducTeam team)
        {
            yield return Wait.ForSeconds(0.2f);

            // Destruction uses the ruin value from before the increment, and IsInBounds uses the
            // value after it, so each step removes exactly the cells it then blocks. After the
            // first restock (ruin 1) the bottom corners are gone, after the second the whole
            // bottom row, and after the third column 0. Later restocks destroy nothing new. The
            // destroyed pieces give no herald card to the other side.
            if (team == BarducTeam.Player)
            {
                if (_playerRuin == 0)
                {
                    DestroyPiece(TryGetPieceAt(new Point(0, 4)), false);
                    DestroyPiece(TryGetPieceAt(new Point(4, 4)), false);
                }

                if (_playerRuin == 1)
                {
                    for (int i = 1; i < 4; i++)
                    {
                        DestroyPiece(TryGetPieceAt(new Point(i, 4)), false);
                    }
                }

                if (_playerRuin == 2)
                {
                    for (int i = 0; i < 5; ++i)
                    {
                        DestroyPiece(TryGetPieceAt(new Point(0, i)), false);
                    }
                }

                _playerRuin++;
                _playerRuinTime = Game.Now;
            }
            else
            {
                if (_enemyRuin == 0)
                {
                    DestroyPiece(TryGetPieceAt(new Point(0, 0)), false);
                    DestroyPiece(TryGetPieceAt(new Point(4, 0)), false);
                }

                if (_enemyRuin == 1)
                {
                    for (int i = 1; i < 4; i++)
                    {
                        DestroyPiece(TryGetPieceAt(new Point(i, 0)), false);
                    }
                }

                if (_enemyRuin == 2)
                {
                    for (int i = 0; i < 5; ++i)
                    {
                        DestroyPiece(TryGetPieceAt(new Point(4, i)), false);
                    }
                }

                _enemyRuin++;
                _enemyRuinTime = Game.Now;
            }

            Entity.SendAnimationEventMessage("board_rumble");

            yield return Wait.ForSeconds(0.75f);

            // A ruin can remove a prince, so the end check runs before any cards move. SwitchState
            // is used here because this runs as a nested routine.
            if (EvaluateState())
            {
                SwitchState(EndState);
                yield break;
            }

            if (_hands[team].Count > 0)
            {
                Entity.SendAnimationEventMessage("cards_discard");
            }

            // Discard the player's hand and draw three new cards
            for (int i = _hands[team].Count - 1; i >= 0; i--)
            {
                var index = _hands[team][i];
                var card = _cards[index];

                // Disposable cards stay in hand. The loop walks backwards because RemoveAt shifts
                // later entries.
                if (!card.Disposable)
                {
                    card.CurrentLocation = BoardLocation.DiscardPile;
                    _hands[team].RemoveAt(i);
                    _discards[team].Add(index);

                    yield return Wait.ForSeconds(0.1f);
                }
            }

            Entity.SendAnimationEventMessage("cards_appear");

            // When the deck runs out the discards are shuffled in and the same draw is tried
            // again. With both deck and discards empty there is nothing left to draw.
            for (int i = 0; i < 3; i++)
            {
                if (!DrawCardFromDeck(team))
                {
                    if (_discards[team].Count == 0)
                    {
                        break;
                    }

                    yield return Wait.ForRoutine(ShuffleDiscardsIntoDeck(team));
                    // Repeating the same draw after the shuffle still deals three cards when the
                    // deck held fewer; for example, deck 1 and discards 4 gives one draw, a
                    // shuffle, then two more draws.
                    i--;
                }

                yield return Wait.ForSeconds(0.1f);
            }

            // The two flags tell a chosen restock apart from one forced by an empty hand; only the
            // player's restocks set them.
            if (team == BarducTeam.Player)
            {
                // On that turn, this is "true"
                if (_discardDeck)
                {
                    SaveServices.SetStateValue("Barduc_ChooseDiscard", true);
                    _discardDeck = false;
                }
                else
                {
                    SaveServices.SetStateValue("Barduc_OnAutoDiscard", true);
                }
            }
        }

        /// <summary>
        /// Moves discards into the deck one every 0.1s so the cards animate across, then replaces
        /// the deck list with a randomly ordered copy.
        /// </summary>
        private IEnumerator<Wait> ShuffleDiscardsIntoDeck(BarducTeam team)
        {
            // Shuffle the discarded cards back into the deck
            for (int i = _discards[team].Count - 1; i >= 0; i--)
            {
                var index = _discards[team][i];
                var card = _cards[index];
                card.CurrentLocation = BoardLocation.Deck;
                _discards[team].RemoveAt(i);
                _decks[team].Add(index);

                yield return Wait.ForSeconds(0.1f);
            }

            // Shuffle the deck
            _decks[team] = _decks[team].OrderBy(_ => Game.Random.Next()).ToList();
        }


        /// <summary>
        /// Publishes the phase on the entity and waits a frame. It then counts every legal move
        /// available across all player pieces and hand cards, and reads input each frame until a
        /// player piece is confirmed. It stops early when a restock is chosen or the pause menu
        /// ends the game.
        /// </summary>
        private IEnumerator<Wait> PlayerTurn_SelectPiece()
        {
            Entity.SetBarducManager(BarducState.PlayerTurn_ChoosePiece);
            yield return Wait.NextFrame;

            _currentState = BarducState.PlayerTurn_ChoosePiece;
            // After trying to move a piece but seeing there is no place to move we revert to the currently selected piece
            RevertToSelectedPiece();

            _selectedPiece = -1;

            // GetValidMoves clears the list on each call, so adding its Count after each call
            // gives a true total; for example, 2 cards × 3 pieces with 2 moves each gives 12.
            var validMoveAt = 0;
            List<BoardMove> validMoves = new();
            foreach (var handCard in _hands[BarducTeam.Player])
            {
                BarducCardAsset? cardData = TryGetCardAsset(handCard);
                if (cardData == null)
                {
                    continue;
                }

                foreach (var piece in _pieces.Values)
                {
                    if (piece.Faction == BarducTeam.Player)
                    {
                        GetValidMoves(GetBoardState(BarducTeam.Player), piece.State, piece.EntityId, cardData, handCard, BarducTeam.Player, validMoves);
                        validMoveAt += validMoves.Count;
                    }
                }
            }

            _validMovesCount = validMoveAt;

            var pieceSelected = false;
            while (!pieceSelected)
            {
                _undoLastMove = false;
                var axis = Game.Input.GetAxis(MovementAxis).Tick;
                if (axis.X != 0 || axis.Y != 0)
                {
                    // Each input tick moves the cursor one cell.
                    _boardCursorPosition += axis;

                    // If we moved out of bounds revert
                    if (ClampBoardCursor(_boardCursorPosition - axis))
                    {
                        // Pushing the cursor off the board or into a ruined cell is how the player
                        // reaches the deck. ChooseRestock then waits for a confirm (restock) or
                        // for any movement or exit (cancel).
                        Entity.SendAnimationEventMessage("card_restock_hover");
                        yield return Wait.ForRoutine(ChooseRestock());

                        if (_discardDeck)
                        {
                            yield break;
                        }
                    }

                    HoverPieceUnderCursor();
                    Entity.SendAnimationEventMessage("piece_selection_change");
                }

                if (Game.Input.PressedAndConsume(ConfirmButton))
                {
                    // Confirming an enemy piece or an empty cell does not select anything. It
                    // opens the restock prompt, and if that is cancelled it plays the invalid
                    // sound.
                    var piece = TryGetPiece(_hoveredPiece);
                    if (piece is not null)
                    {
                        if (piece.Faction == BarducTeam.Player)
                        {
                            Entity.SendAnimationEventMessage("piece_choose");

                            Entity.SetBarducManager(BarducState.PlayerTurn_SelectCard);
                            yield return Wait.NextFrame;

                            // If a RevertMessage arrived during the frame just waited, the confirm
                            // is dropped and selection continues.
                            if (!_undoLastMove)
                            {
                                _lastSelectTime = Game.Now;
                                _selectedPiece = _hoveredPiece;
                                _lastPlayerSelectedPiece = _selectedPiece;
                                TryGetPiece(_selectedPiece)?.Highlight(true);
                                pieceSelected = true;
                            }
                        }
                        else
                        {
                            yield return Wait.ForRoutine(ChooseRestock());
                            if (_discardDeck)
                            {
                                yield break;
                            }

                            // Invalid
                            Entity.SendAnimationEventMessage("invalid");
                        }
                    }
                    else
                    {
                        yield return Wait.ForRoutine(ChooseRestock());
                        if (_discardDeck)
                        {
                            yield break;
                        }

                        // Invalid
                        Entity.SendAnimationEventMessage("invalid");
                    }
                }

                // Entities marked DoNotPause ignore Cancel and Pause here.
                if (!Entity.HasDoNotPause())
                {
                    if (Game.Input.PressedAndConsume(CancelButton) || 
                        Game.Input.PressedAndConsume(PauseButton))
                    {
                        Entity.SendAnimationEventMessage("pause");
                        yield return Wait.ForRoutine(PauseMenu());
                        // A nonzero end time means the give-up path already switched to EndState,
                        // so this routine only waits and exits.
                        if (_gameEndTime != 0f)
                        {
                            yield return Wait.ForSeconds(1.5f);
                            yield break;
                        }
                    }
                }

                yield return Wait.NextFrame;
            }
        }

        /// <summary>
        /// Keeps _selectingDeck set while the prompt is open. Any cursor movement or exit input
        /// cancels it. A confirm marks the hand for discard, and PlayerTurnState turns that into a
        /// restock.
        /// </summary>
        private IEnumerator<Wait> ChooseRestock()
        {
            _selectingDeck = Game.Now;
            do
            {
                yield return Wait.NextFrame;

                var axis = Game.Input.GetAxis(MovementAxis).Tick;
                if (axis.X != 0 || axis.Y != 0 ||
                    RoadInputServices.PressedExit())
                {
                    Entity.SendAnimationEventMessage("card_restock_unhover");
                    _selectingDeck = null;
                    yield break;
                }
            }
            while (!Game.Input.Pressed(ConfirmButton, false));

            Entity.SendAnimationEventMessage("cards_discard");
            _discardDeck = true;
            _selectingDeck = null;
        }

        /// <summary>
        /// Shows the pause menu until the player resumes (option 0 or exit input) or gives up
        /// (option 1). Giving up records an enemy win and switches to EndState.
        /// </summary>
        private IEnumerator<Wait> PauseMenu()
        {
            _showingPauseMenu = Game.Now;

            _playerActionMenuInfo.Select(0);

            while (true)
            {
                if (Game.Input.VerticalMenu(ref _playerActionMenuInfo))
                {
                    switch (_playerActionMenuInfo.Selection)
                    {
                        case 0:
                        {
                            Entity.SendAnimationEventMessage("resume");
                            _showingPauseMenu = -1f;
                            yield break;
                        }

                        case 1:
                        {
                            Entity.SendAnimationEventMessage("give-up");
                            _showingPauseMenu = -1f;
                            _playerGaveUp = true;
                            // _winner is set before switching so EndState shows the loss.
                            _winner = BarducTeam.Enemy;
                            SwitchState(EndState);
                            yield break;
                        }
                    }
                }

                if (RoadInputServices.PressedExit())
                {
                    Entity.SendAnimationEventMessage("resume");
                    _showingPauseMenu = -1f;
                    yield break;
                }

                yield return Wait.NextFrame;
            }
        }


        /// <summary>
        /// Lets the player move the cursor over target cells for the chosen piece and card. It
        /// returns with _validMoveToPosition true after a confirmed legal cell, or false after
        /// backing out. Without a valid selected piece it returns at once with the flag unchanged.
        /// </summary>
        private IEnumerator<Wait> PlayerTurn_SelectCell(BoardState boardState)
        {
            if (TryGetPiece(_selectedPiece) is not BarducPiece selectedPiece)
            {
                yield break;
            }

            _currentState = BarducState.PlayerTurn_MovePiece;

            ClampBoardCursor(new(2, 2));
            HoverPieceUnderCursor();

            // The validity flag is only recomputed when the cursor moves, so confirming before the
            // first step counts as invalid.
            _boardCursorPosition = selectedPiece.Position;

            _validMoveToPosition = false;
            while (true)
            {
                _undoLastMove = false;
                var axis = Game.Input.GetAxis(MovementAxis).Tick;
                if (axis.X != 0 || axis.Y != 0)
                {
                    _boardCursorPosition += axis;
                    ClampBoardCursor(_boardCursorPosition - axis);
                    HoverPieceUnderCursor();

                    BarducCardAsset? cardData = TryGetCardAsset(_selectedCardId);
                    if (cardData == null)
                    {
                        GameLogger.Error("Trying to select a card with an invalid card id!");
                        yield break;
                    }


                    // Moves are recomputed on every step against the snapshot taken at the start
                    // of the round, not the live board.
                    GetValidMoves(boardState, selectedPiece.State, selectedPiece.EntityId, cardData, _selectedCardId, BarducTeam.Player, _boardMovesCache);
                    _validMoveToPosition = false;

                    foreach (var move in _boardMovesCache)
                    {
                        if (move.TargetPosition == _boardCursorPosition)
                        {
                            // Check if the move requires us to update the blackboard variables.
                            UpdateBlackboardVariablesOnMove(cardData.MoveType);

                            _validMoveToPosition = true;
                            break;
                        }
                    }
                    Entity.SendAnimationEventMessage("tile_selection_change");
                }

                if (Game.Input.PressedAndConsume(ConfirmButton))
                {
                    if (_validMoveToPosition)
                    {
                        Entity.SetBarducManager(BarducState.PlayerTurn_MovePiece);
                        yield return Wait.NextFrame;

                        // A revert received in the waited frame keeps the player in cell
                        // selection.
                        if (!_undoLastMove)
                        {
                            yield break; 
                        }
                    }
                    else
                    {
                        Entity.SendAnimationEventMessage("invalid");
                    }

                    // Any confirm that does not finish selection replays the marker pop animation.
                    _lastSelectTime = Game.Now;
                }

                // Back
                if (Game.Input.PressedAndConsume(CancelButton))
                {
                    _validMoveToPosition = false;
                    Entity.SendAnimationEventMessage("back");
                    yield break;
                }

                yield return Wait.NextFrame;
            }
        }

        /// <summary>
        /// Removes the highlight from the chosen piece and puts the cursor and hover back on it. It
        /// does nothing when no piece is chosen or the piece is gone.
        /// </summary>
        private void RevertToSelectedPiece()
        {
            if (_selectedPiece >= 0 && _pieces.TryGetValue(_selectedPiece, out BarducPiece? pieceData))
            {
                // Return the cursor to the current position
                pieceData.Highlight(false);
                _boardCursorPosition = pieceData.Position;
                _hoveredPiece = _selectedPiece;
            }
        }

        /// <summary>
        /// Opens the hand menu and waits for a choice. Cancel clears the card and returns the
        /// cursor to the piece. Seven seconds without a choice sets a blackboard flag once. The
        /// chosen hand entry becomes _selectedCardId, and both paths stamp the end time the hand
        /// animation uses.
        /// </summary>
        public IEnumerator<Wait> PlayerTurn_SelectCard()
        {
            _currentState = BarducState.PlayerTurn_SelectCard;
            var startTime = Game.Now;
            _playerTurn_SelectAction_StartTime = startTime;
            _selectedCardId = -1;
            var shownWaitCardNotice = false;
            var showWaitCardSfxAt = Game.Now;
            var returning = false;

            RecreateHandMenu(BarducTeam.Player);

            while (Game.Input.HorizontalMenu(ref _playerHandMenuInfo) == false)
            {
                if (Game.Input.PressedAndConsume(CancelButton))
                {
                    Entity.SendAnimationEventMessage("back");
                    returning = true;
                    break;
                }

                if (!shownWaitCardNotice && Game.Now - showWaitCardSfxAt > 7f)
                {
                    SaveServices.SetStateValue("Barduc_ChoosingCardsForALongTime", true);

                    shownWaitCardNotice = true;
                }

                yield return Wait.NextFrame;
            }

            if (returning)
            {
                _selectedCardId = -1;
                _playerTurn_SelectAction_EndTime = Game.Now;

                RevertToSelectedPiece();

                yield break;
            }

            Murder.Services.HapticsServices.Vibrate(0.3f, 0.5f, 0.1f);
            // Menu options are created in the same order as _hands[Player], so Selection indexes
            // the hand directly.
            _selectedCardId = _hands[BarducTeam.Player][_playerHandMenuInfo.Selection];
            _playerTurn_SelectAction_EndTime = Game.Now;
        }


        /// <summary>
        /// Rebuilds the hand menu, one option per card in the team's hand. It must run whenever the
        /// player's hand changes, or Selection would point at the wrong card. The result is always
        /// stored in the player's menu.
        /// </summary>
        private void RecreateHandMenu(BarducTeam team)
        {
            var cards = _hands[team];
            UiSoundDatabaseAsset ui = LibraryServices.GetUiSoundDatabase();

            _playerHandMenuInfo = new(cards.Count)
            {
                Sounds = ui.BaseMenu with 
                { 
                    SelectionChange = Murder.Services.SoundServices.TryGetSoundForEvent(Entity, "card_selection_change") ?? default, 
                    MenuSubmit = Murder.Services.SoundServices.TryGetSoundForEvent(Entity, "card_choose") ?? default
                },
            };

            for (int i = 0; i < cards.Count; ++i)
            {
                BarducCardAsset? cardData = TryGetCardAsset(cards[i]);
                if (cardData != null)
                {
                    _playerHandMenuInfo.Options[i] = new MenuOption(cardData.LocalizedCardName, true);
                }
                else
                {
                    _playerHandMenuInfo.Options[i] = new MenuOption("Unknown Card", true);
                }
            }
        }

        /// <summary>
        /// Out-of-range ids, including -1, give Guid.Empty instead of throwing.
        /// </summary>
        private Guid TryGetCardAssetGuid(int index)
        {
            if (index >= 0 && index < _cards.Count)
            {
                var card = _cards[index];
                return card.CardAssetGuid;
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Out-of-range ids give null; an in-range card whose asset cannot be loaded gives null as
        /// well.
        /// </summary>
        private BarducCardAsset? TryGetCardAsset(int index)
        {
            if (index >= 0 && index < _cards.Count)
            {
                var card = _cards[index];
                return Game.Data.TryGetAsset<BarducCardAsset>(card.CardAssetGuid);
            }

            return null;
        }

        /// <summary>
        /// Carries out a move on the live board. Spawn moves create a herald and end there.
        /// Otherwise an attack runs first, then a herald landing on a dream picks it up, and
        /// finally Move cards move the piece when its target cell is free. Moves that fail
        /// ValidateMoveBeforeExecution or lack a card or piece are dropped with an error.
        /// </summary>
        private IEnumerator<Wait> ExecuteAction(BoardMove move)
        {
            if (!ValidateMoveBeforeExecution(move, "ExecuteAction"))
            {
                yield break;
            }

            BarducCardAsset? card = TryGetCardAsset(move.CardId);
            if (card == null)
            {
                GameLogger.Error("Trying to execute a move with an invalid card id!");
                yield break;
            }

            BarducPiece? piece = TryGetPiece(move.PieceId);
            if (piece == null)
            {
                GameLogger.Error($"Unable to find piece to execute action at {move.PieceId}?");
                yield break;
            }

            var state = piece.State;
            BarducPiece? targetPiece = move.TargetPieceIndex is int targetIndex
                ? TryGetPiece(targetIndex)
                : null;

            BarducCard usedCard = _cards[move.CardId];

            // A spawn card leaves the hand and is marked Removed here, so it is not redrawn.
            if (move.MoveType == MoveType.Spawn)
            {
                yield return Wait.ForRoutine(SpawnPiece(move.TargetPosition, state.Faction, TryGetDreamAt(move.TargetPosition)));
                _hands[state.Faction].Remove(move.CardId);
                usedCard.CurrentLocation = BoardLocation.Removed;
                yield break;
            }

            if (move.TargetPieceIndex is int targetPieceIndex)
            {
                yield return Wait.ForRoutine(AttackPiece(piece, targetPiece, move.MoveType.HasFlag(MoveType.Move)));
            }

            // With a Move card the herald takes the dream without a lunge; with an attack-only
            // card it lunges at the dream first.
            if (piece.PieceType == BarducPieceType.Herald)
            {
                if (TryGetDreamAt(move.TargetPosition) is BarducDreamPiece dream)
                {
                    yield return Wait.ForRoutine(ConsumeDream(piece, dream, attack: !move.MoveType.HasFlag(MoveType.Move)));
                }
            }

            // The piece moves only when the target cell is now empty: there was no target, or the
            // target died. For example, a prince with 2 health survives a hit, so the attacker
            // stays in place.
            if (card.MoveType.HasFlag(MoveType.Move))
            {
                if (targetPiece == null || targetPiece.Health == 0)
                {
                    MovePieceTo(piece, move.TargetPosition);
                }
            }
        }

        /// <summary>
        /// Returns false and logs when the moving piece is unknown, the move type is None, or a
        /// target id does not name a live piece.
        /// </summary>
        private bool ValidateMoveBeforeExecution(BoardMove move, string context)
        {
            if (!_pieces.ContainsKey(move.PieceId))
            {
                GameLogger.Error($"[{context}] Moving piece {move.PieceId} doesn't exist!");
                return false;
            }

            if (move.MoveType == MoveType.None)
            {
                GameLogger.Error($"[{context}] Move has MoveType.None! BoardMove constructor bug?");
                return false;
            }

            if (move.TargetPieceIndex is int targetIndex)
            {
                // Check if it's a valid piece ID (not a synthetic cell ID)
                if (!IsValidPiece(targetIndex))
                {
                    GameLogger.Error($"[{context}] Target piece {targetIndex} doesn't exist!");
                    return false;
                }
            }

            if (move.MoveType == MoveType.Attack && !move.IsDreamPickup)
            {
                if (move.TargetPieceIndex is int t && !_pieces.ContainsKey(t))
                {
                    GameLogger.Error($"[{context}] Attack move with no valid target! " +
                        $"TargetPieceIndex={move.TargetPieceIndex}");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Regenerates the chosen piece's moves with the given card and returns the first one whose
        /// target equals the cursor. A card with both Move and Spawn yields two entries for the
        /// same cell, and the first wins. Returns null when the piece, card or a matching move is
        /// missing.
        /// </summary>
        private BoardMove? BuildPlayerMove(BoardState boardState, int cardId)
        {
            BarducPiece? targetPiece = TryGetPiece(_selectedPiece);
            if (targetPiece == null)
            {
                return null;
            }

            BarducCardAsset? cardData = TryGetCardAsset(cardId);
            if (cardData == null)
            {
                GameLogger.Error("Trying to build a move with an invalid card id!");
                return null;
            }

            GetValidMoves(boardState, targetPiece.State, targetPiece.EntityId, cardData, cardId, BarducTeam.Player, _boardMovesCache);

            foreach (var move in _boardMovesCache)
            {
                // Select the move that matches the cursor position
                if (move.TargetPosition == _boardCursorPosition)
                {
                    return move;
                }
            }

            return null;
        }

        /// <summary>
        /// Takes the card out of its owner's hand. Disposable cards leave the game and others go to
        /// the discard pile. The player's hand menu is rebuilt so its options still line up.
        /// </summary>
        private void SpendCard(int cardId)
        {
            var card = _cards[cardId];
            _hands[card.Owner].Remove(cardId);
            
            if (card.Disposable)
            {
                card.CurrentLocation = BoardLocation.Removed;
            }
            else
            {
                card.CurrentLocation = BoardLocation.DiscardPile;
                _discards[card.Owner].Add(cardId);
            }

            if (card.Owner == BarducTeam.Player)
            {
                RecreateHandMenu(BarducTeam.Player);
            }
        }
        #endregion

        #region PRIVATE

        /// <summary>
        /// Animates one attack and applies its result. A herald with no target may take a dream.
        /// Two dreaming pieces leave a new dream where the target stood. A herald striking a
        /// dreaming piece takes its dream. In every other case the target loses one health and
        /// either plays its injured animation or is destroyed, with the attacker moving in when
        /// moveOnSuccess is set.
        /// </summary>
        private IEnumerator<Wait> AttackPiece(BarducPiece attacker, BarducPiece? other, bool moveOnSuccess)
        {
            _currentState = BarducState.Animating;

            // Without a target, a herald only takes a dream at the cell it is lunging toward
            // (Attacking, or (0,0) when unset).
            if (other == null && attacker.PieceType == BarducPieceType.Herald)
            {
                // Action consume the dream piece!
                if (TryGetDreamAt(attacker.Attacking ?? Point.Zero) is BarducDreamPiece dream)
                {
                    yield return Wait.ForRoutine(ConsumeDream(attacker, dream, attack: true));
                }

                yield break;
            }

            if (other == null)
            {
                GameLogger.Error("Attacking an empty cell with no dream!");
                MovePieceTo(attacker, _boardCursorPosition);
                yield break;
            }

            var otherEntity = World.TryGetEntity(other.EntityId);
            if (otherEntity == null)
            {
                GameLogger.Error("Attacking an entity that doesn't exist!");
                yield break;
            }

            Entity.SendAnimationEventMessage("piece_attack");

            // Checked before the herald case, so a dreaming herald hitting a dreaming piece takes
            // this branch and does not become a dreamer again.
            if (attacker.IsDreaming && other.IsDreaming)
            {
                attacker.Attacking = other.Position;
                attacker.MovementTime = Game.Now;
                yield return Wait.ForSeconds(0.5f);
                attacker.Attacking = null;

                // Destroy both pieces and create a new dream
                SpawnDream(other.Position);
                DestroyPiece(other, true);

                yield return Wait.ForSeconds(0.5f);
                otherEntity.Destroy();

                yield break;
            }

            if (attacker.PieceType == BarducPieceType.Herald && other.IsDreaming)
            {
                attacker.Attacking = other.Position;
                attacker.MovementTime = Game.Now;
                yield return Wait.ForSeconds(0.5f);

                attacker.Attacking = null;
                DestroyPiece(other, true);

                yield return Wait.ForSeconds(0.5f);
                otherEntity.Destroy();

                MakeDreamer(attacker);

                yield break;
            }

            // Attacked the prince!
            if (other.PieceType == BarducPieceType.Prince)
            {
                // At 1 health this hit is lethal, so the win or loss flag is raised early for
                // blackboard reactions.
                if (other.Health == 1)
                {
                    Murder.Services.HapticsServices.Vibrate(0.4f, other.Faction == BarducTeam.Player ? 0.2f : 0.8f, 0.8f);
                    SaveServices.SetStateValue(attacker.Faction == BarducTeam.Player ? "Barduc_JustWon" : "Barduc_JustLost", true);
                }
                else
                {
                    Murder.Services.HapticsServices.Vibrate(0.8f, other.Faction == BarducTeam.Player ? 0.2f : 0.8f, 1f);
                }
            }

            if (attacker.Faction == BarducTeam.Player && Game.Random.TryWithChanceOf(0.1f))
            {
                Entity.SendAnimationEventMessage("fiona_cocky");
            }

            if (attacker.Faction == BarducTeam.Enemy && Game.Random.TryWithChanceOf(0.1f))
            {
                Entity.SendAnimationEventMessage("fiona_upset");
            }

            // Attacking and MovementTime drive RenderPiece's out-and-back lunge over 0.6s; the
            // 0.5s wait lands on the impact.
            attacker.Attacking = other.Position;
            attacker.MovementTime = Game.Now;
            yield return Wait.ForSeconds(0.5f);

            other.Health--;

            SaveServices.SetStateValue(attacker.Faction == BarducTeam.Player ? "Barduc_Attacked" : "Barduc_WasAttacked", true);

            // The surviving piece plays "hit" and then settles into its "injured" animation.
            if (other.Health > 0)
            {
                otherEntity.SendAnimationEventMessage("hit");

                // Barduc messages
                SaveServices.SetStateValue("Barduc_WasPiecePrince", true);

                // Play the attacked sprite
                EntityServices.PlaySpriteAnimation(otherEntity, "hit", "injured");

                yield return Wait.ForSeconds(0.5f);
                attacker.Attacking = null;
            }
            else
            {
                // steal=true hands the attacker's side a herald card when the victim was a herald.
                // The attacker moves in before the victim's entity is destroyed.
                DestroyPiece(other, true);

                yield return Wait.ForSeconds(0.5f);
                attacker.Attacking = null;

                if (moveOnSuccess)
                {
                    MovePieceTo(attacker, other.Position);
                }

                yield return Wait.ForSeconds(0.5f);
                otherEntity.Destroy();
            }
        }

        /// <summary>
        /// Optionally lunges at the dream for 0.5s, then marks the dream consumed by stamping
        /// DestroyedAt, which hides it from TryGetDreamAt, and turns the piece into a dreamer.
        /// </summary>
        private IEnumerator<Wait> ConsumeDream(BarducPiece attacker, BarducDreamPiece dream, bool attack)
        {
            // Play the attack animation

            if (attack)
            {
                attacker.Attacking = dream.Position;
                attacker.MovementTime = Game.Now;
                yield return Wait.ForSeconds(0.5f);
            }

            attacker.Attacking = null;
            dream.DestroyedAt = Game.Now;
            MakeDreamer(attacker);
        }

        /// <summary>
        /// Flags the piece as dreaming and switches its entity to the dream animation or sprite
        /// when the entity still exists.
        /// </summary>
        private void MakeDreamer(BarducPiece piece)
        {
            Entity.SendAnimationEventMessage("orb_pickup");

            piece.IsDreaming = true;
            if (World.TryGetEntity(piece.EntityId) is Entity estate)
            {
                estate.PlayAnimationOrSprite(["dream", "dreaming"]);                
            }
        }

        /// <summary>
        /// Looks for a prince of each faction in _pieces, which loses entries as pieces die. It
        /// sets _winner and returns true when either prince is missing: a draw when both are gone,
        /// otherwise a win for the side that still has one.
        /// </summary>
        private bool EvaluateState()
        {
            bool enemyPrince = false;
            bool playerPrince = false;
            foreach (var piece in _pieces.Values)
            {
                if (piece.PieceType == BarducPieceType.Prince)
                {
                    if (piece.Faction == BarducTeam.Player)
                    {
                        playerPrince = true;
                    }
                    else if (piece.Faction == BarducTeam.Enemy)
                    {
                        enemyPrince = true;
                    }
                }
            }

            // There is a draw
            if (!enemyPrince && !playerPrince)
            {
                GameLogger.LogDebug("Both players have no prince, draw!");
                _winner = BarducTeam.None;
                return true;
            }

            // Player defeat
            if (!playerPrince)
            {
                GameLogger.LogDebug("Player has no prince, defeat!");
                _winner = BarducTeam.Enemy;
                return true;
            }

            // Player victory
            if (!enemyPrince)
            {
                GameLogger.LogDebug("Enemy has no prince, victory!");
                _winner = BarducTeam.Player;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Plays the result screen, sound and music for _winner and records a win for the chosen
        /// difficulty. It then clears the board, shows VictoryScreen until a forward press, fades
        /// out over 1.5s and returns to the main menu.
        /// </summary>
        private IEnumerator<Wait> EndState()
        {
            _gameEndTime = Game.NowUnscaled;

            Murder.Services.SoundServices.Stop(LibraryServices.GetSoundDatabase().Music.BarducGameplay);

            var music = LibraryServices.GetSoundDatabase().Music;

            switch (_winner)
            {
                case BarducTeam.Player:
                    {
                        GameLogger.Log("Fiona won in Barduc!");
                        Entity.SendAnimationEventMessage("victory_screen");
                        RoadSoundServices.Music(music.BarducWin);
                        break;
                    }

                // The player no longer has a prince
                case BarducTeam.Enemy:
                    {
                        GameLogger.Log("Enemy won in Barduc!");
                        Entity.SendAnimationEventMessage("loser_screen");
                        RoadSoundServices.Music(music.BarducLose);
                        break;
                    }

                // Either there are not enough pieces (or could not be movable)
                default:
                    {
                        GameLogger.Log("Draw in Barduc!");
                        Entity.SendAnimationEventMessage("draw_screen");
                        RoadSoundServices.Music(music.BarducDraw);
                        break;
                    }
            }

            // Only player wins in a chosen difficulty are tracked.
            TrackBarducWin();
            yield return Wait.ForSeconds(1.25f);

            // Remove all the pieces of the game
            CleanupPieces();

            // _gameStartTime and _gameEndTime are reused as VictoryScreen's fade-in and fade-out
            // clocks. An end time of float.MaxValue makes the elapsed fade time negative, which
            // keeps the screen fully visible until the player confirms.
            _mainMenuState = BarducMainMenuState.Main;
            _gameStartTime = Game.NowUnscaled;
            _gameEndTime = float.MaxValue;
            Entity.SetCustomDraw(VictoryScreen);

            if (!_playerGaveUp && _winner == BarducTeam.Enemy && Game.Random.TryWithChanceOf(0.5f))
            {
                Entity.SendAnimationEventMessage("fiona_lose");
            }

            // Waits for a forward press that is not also an exit press.
            while (!RoadInputServices.PressedForward(true) ||
                RoadInputServices.PressedExit())
            {
                yield return Wait.NextFrame;
            }

            // Starts the 1.5s fade-out, then clears the difficulty so the next game must pick one.
            _gameEndTime = Game.NowUnscaled;
            yield return Wait.ForSeconds(1.5f);

            _gameStartTime = 0f;
            _gameEndTime = 0f;
            _currentDifficulty = null;
            yield return GoTo(MainMenuState);
        }

        /// <summary>
        /// Records a win only when the player won and a difficulty was chosen.
        /// </summary>
        private void TrackBarducWin()
        {
            if (_currentDifficulty is null || _winner != BarducTeam.Player)
            {
                return;
            }

            SaveServices.TrackBarducWin(_currentDifficulty.Value);
        }

        /// <summary>
        /// Draws the end screen. A cover rectangle shrinks away over the first second, the text and
        /// background fade out after _gameEndTime, and the message depends on _winner, with the
        /// loss text naming the difficulty.
        /// </summary>
        private void VictoryScreen(RenderContext render)
        {
            var victoryTime = Calculator.ClampTime(Game.NowUnscaled - _gameStartTime, 1f);
            var alpha = 1f- Calculator.ClampTime(Game.NowUnscaled - _gameEndTime, 1f);
            if (alpha <= 0)
            {
                return;
            }

            string currentDifficulty = _currentDifficulty switch
            {
                BarducAiDificulty.Easy => RoadGame.Resources.Barduc.Easy,
                BarducAiDificulty.Medium => RoadGame.Resources.Barduc.Medium,
                BarducAiDificulty.Hard => RoadGame.Resources.Barduc.Hard,
                BarducAiDificulty.Grandmaster => RoadGame.Resources.Barduc.Grandmaster,
                _ => RoadGame.Resources.Unknown,
            };

            string text = _winner switch
            {
                BarducTeam.Player => RoadGame.Resources.Barduc.VictoryText,
                BarducTeam.Enemy => ((string)RoadGame.Resources.Barduc.LostText).FormatSafe(currentDifficulty),
                _ => RoadGame.Resources.Barduc.DrawText,
            };

            // The whole panel bobs up to 3 pixels on a sine of unscaled time.
            var position = render.Camera.Size/2f + new Point(0, MathF.Sin(Game.NowUnscaled) * 3);
            
            if (victoryTime < 1f)
            {
                // victoryTime runs from 0 to 1, so the rectangle shrinks from the full camera size
                // to nothing; at 0.5 it covers half of each dimension.
                render.UiBatch.DrawRectangle(
                Rectangle.CenterRectangle(position, render.Camera.Size.X * (1f - victoryTime), render.Camera.Size.Y * (1f - victoryTime)), Palette.Colors[0], 0.95f);
            }

            render.UiBatch.DrawPortrait(_victoryBg, position,
                new DrawInfo(0.4f) { Color = Color.White * alpha }); 

            render.UiBatch.DrawText(12, text, position + new Point(0, -16),
                new DrawInfo(Palette.Colors[4] * alpha, 0.3f) { Outline = Palette.Colors[0], Origin = Vector2.One * 0.5f });
        }

        // Clamps the board cursor to the board rectangle. Returns whether the position was changed.
        private bool ClampBoardCursor(Point previousPosition)
        {
            // oldPosition already includes the step, so true means the step was trimmed or undone;
            // for example, moving down from (0,3) onto (0,4) with _playerRuin at 1 reverts to
            // (0,3).
            var oldPosition = _boardCursorPosition;
            _boardCursorPosition = new Point(Math.Clamp(_boardCursorPosition.X, 0, WIDTH - 1), Math.Clamp(_boardCursorPosition.Y, 0, HEIGHT - 1));
            if (!IsInBounds(_boardCursorPosition, _playerRuin, _enemyRuin))
            {
                _boardCursorPosition = previousPosition;
            }

            return _boardCursorPosition != oldPosition;
        }

        // Returns if we are currently hovering one of the player pieces
        private bool HoverPieceUnderCursor()
        {
            // Any piece under the cursor, enemy or not, becomes _hoveredPiece; only a player piece
            // makes the method return true.
            _hoveredPiece = -1;
            foreach (var piece in _pieces.Values)
            {
                if (piece.Position == _boardCursorPosition)
                {
                    _hoveredPiece = piece.EntityId;
                    if (piece.Faction != BarducTeam.Player)
                    {
                        break;
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only dreams whose DestroyedAt is still negative count as present.
        /// </summary>
        private BarducDreamPiece? TryGetDreamAt(Point gridPosition)
        {
            foreach (var dream in _dreams)
            {
                if (dream.Position == gridPosition && dream.DestroyedAt < 0f)
                {
                    return dream;
                }
            }

            return null;
        }

        /// <summary>
        /// Static so the simulation can test cells against its own ruin levels. Examples: (4,4) is
        /// out when playerRuin is 1, (2,4) stays in until playerRuin reaches 2, and (0,2) is out
        /// once playerRuin is 3.
        /// </summary>
        public static bool IsInBounds(Point position, int playerRuin, int enemyRuin)
        {
            if (position.X < 0 || position.X >= WIDTH ||
                position.Y < 0 || position.Y >= HEIGHT)
            {
                return false;
            }

            // See RestockHand, but gutted
            #region player
            if (position.Y == 4)
            {
                // Player ruin 2 blocks the entire row
                if (playerRuin >= 2)
                {
                    return false;
                }

                // Player ruin 1 blocks the corners of the row
                if (playerRuin >= 2 - 1)
                {
                    if (position.X == 0 || position.X == 4)
                    {
                        return false;
                    }
                }
            }

            // Player ruin 3 blocks the first column
            if (position.X == 0 && playerRuin >= 3)
            {
                return false;
            }

            #endregion

            #region enemy
            if (position.Y == 0)
            {
                // Enemy ruin 2 blocks the entire row
                if (enemyRuin >= 2)
                {
                    return false;
                }

                // Enemy ruin 1 blocks the corners of the row
                if (enemyRuin >= 2 - 1)
                {
                    if (position.X == 0 || position.X == 4)
                    {
                        return false;
                    }
                }
            }

            if (position.X == 4 && enemyRuin >= 3)
            {
                return false;
            }

            #endregion

            return true;
        }

        /// <summary>
        /// A RevertMessage only raises _undoLastMove for the selection coroutines to read. Lose,
        /// Win and Draw messages set _winner and jump straight to EndState.
        /// </summary>
        protected override void OnMessage(IMessage message)
        {
            base.OnMessage(message);

            switch (message)
            {
                case RevertMessage _:
                {
                    _undoLastMove = true;
                    break;
                }

                case LoseMessage _:
                {
                    _winner = BarducTeam.Enemy;
                    SwitchState(EndState);
                    break;
                }

                case WinMessage _:
                {
                    _winner = BarducTeam.Player;
                    SwitchState(EndState);
                    break;
                }

                case DrawMessage _:
                {
                    _winner = BarducTeam.None;
                    SwitchState(EndState);
                    break;
                }
            }


        }

        /// <summary>
        /// Destroys every piece entity and resets pieces, dreams, cards, the atlas index and all
        /// six card lists. It runs at setup and at game end, and must run before any team's list is
        /// read.
        /// </summary>
        private void CleanupPieces()
        {
            foreach (var piece in _pieces.Values)
            {
                var entity = World.TryGetEntity(piece.EntityId);
                entity?.Destroy();
            }

            _pieces.Clear();
            _dreams.Clear();
            _cards.Clear();
            _cardToIndex.Clear();
            _decks[BarducTeam.Player] = new();
            _decks[BarducTeam.Enemy] = new();
            _hands[BarducTeam.Player] = new();
            _hands[BarducTeam.Enemy] = new();
            _discards[BarducTeam.Player] = new();
            _discards[BarducTeam.Enemy] = new();
        }

        /// <summary>
        /// Tells the entity this manager targets that the interaction finished, stops every Barduc
        /// music track and destroys the manager entity.
        /// </summary>
        private void QuitGame()
        {
            Entity? parent = World.TryGetEntity(Entity.TryGetIdTarget()?.Target ?? -1);
            if (parent is not null)
            {
                parent.SendInteractMessage();
            }

            var sounds = LibraryServices.GetSoundDatabase();

            Murder.Services.SoundServices.Stop(sounds.Music.BarducGameplay);
            Murder.Services.SoundServices.Stop(sounds.Music.BarducTitle);
            Murder.Services.SoundServices.Stop(sounds.Music.BarducWin);
            Murder.Services.SoundServices.Stop(sounds.Music.BarducLose);
            Murder.Services.SoundServices.Stop(sounds.Music.BarducDraw);

            Entity.Destroy();
        }

        /// <summary>
        /// Keeps the CurrentCardCanOnlyMove flag in step with the card under consideration, writing
        /// only when the value changes.
        /// </summary>
        private void UpdateBlackboardVariablesOnMove(MoveType moveType)
        {
            RoadSaveData save = SaveServices.GetOrCreateSave();
            if (moveType.HasFlag(MoveType.Attack))
            {
                if (save.StateBlackboard.Barduc_CurrentCardCanOnlyMove)
                {
                    SaveServices.SetStateValue("Barduc_CurrentCardCanOnlyMove", false);
                }
            }
            else
            {
                if (!save.StateBlackboard.Barduc_CurrentCardCanOnlyMove)
                {
                    SaveServices.SetStateValue("Barduc_CurrentCardCanOnlyMove", true);
                }
            }
        }

        /// <summary>
        /// Full reset, including the match result flags.
        /// </summary>
        public static void ResetAllBlackboardVariables()
        {
            ResetBlackboardVariables();
            SaveServices.SetStateValue("Barduc_Lost", false);
            SaveServices.SetStateValue("Barduc_Won", false);
        }

        /// <summary>
        /// Clears the per-match reaction flags that the code sets during play.
        /// </summary>
        public static void ResetBlackboardVariables()
        {
            SaveServices.SetStateValue("Barduc_CurrentCardCanOnlyMove", false);
            SaveServices.SetStateValue("Barduc_Attacked", false);
            SaveServices.SetStateValue("Barduc_WasAttacked", false);
            SaveServices.SetStateValue("Barduc_WasPiecePrince", false);
            SaveServices.SetStateValue("Barduc_JustWon", false);
            SaveServices.SetStateValue("Barduc_JustLost", false);
            SaveServices.SetStateValue("Barduc_ChooseDiscard", false);
            SaveServices.SetStateValue("Barduc_OnAutoDiscard", false);
            SaveServices.SetStateValue("Barduc_ChoosingCardsForALongTime", false);
        }

        /// <summary>
        /// Clears the old map cell before filling the new one, so each cell holds at most the
        /// moving piece. PreviousPosition and MovementTime feed RenderPiece's sliding hop.
        /// </summary>
        private void MovePieceTo(BarducPiece piece, Point newPosition)
        {
            ClearBoardPiece(piece.Position);

            piece.PreviousPosition = piece.Position;
            piece.Position = newPosition;
            piece.MovementTime = Game.Now;

            SetBoardPiece(newPosition, piece);

            var entity = World.TryGetEntity(piece.EntityId);
            if (entity == null)
            {
                return;
            }

            entity.SendAnimationEventMessage("move");
        }

        /// <summary>
        /// Removes a piece from play. A null piece is ignored. It sets health to 0, empties its
        /// cell, shrinks and destroys the entity, drops it from _pieces and rebuilds the board map.
        /// A prince raises the won or lost flag. A herald destroyed with steal set gives a new
        /// herald card to the opposite side's hand.
        /// </summary>
        private void DestroyPiece(BarducPiece? piece, bool steal)
        {
            if (piece == null)
            {
                return;
            }

            piece.Health = 0;

            Entity.SendAnimationEventMessage("board_loosepiece");

            ClearBoardPiece(piece.Position);

            var entity = World.TryGetEntity(piece.EntityId);
            if (entity != null)
            {
                Murder.Services.HapticsServices.Vibrate(0.8f, piece.Faction == BarducTeam.Player ? 0.2f : 0.8f, 0.3f);
                entity.SendAnimationEventMessage("die");
                Murder.Services.CoroutineServices.RunCoroutine(World, ScaleDownPieceAndDestroy(entity));
            }

            // Remove the piece from play
            _pieces.Remove(piece.EntityId);
            RebuildBoardMap();

            if (piece.PieceType == BarducPieceType.Prince)
            {
                SaveServices.SetStateValue(piece.Faction == BarducTeam.Enemy ? "Barduc_Won" : "Barduc_Lost", true);
            }
            else
            {
                if (steal)
                {
                    // If card is taken steal it so it's placed in some deck.
                    var index = _cards.Count;
                    // steal is already true here, so the owner is always the side opposite the
                    // destroyed piece.
                    var owner = steal ? piece.Faction == BarducTeam.Player ? BarducTeam.Enemy : BarducTeam.Player : piece.Faction;
                    // CacheCardsSprites always reserves an atlas slot for the herald asset, so
                    // this card can be drawn even though it did not exist at setup.
                    _cards.Add(new BarducCard(index, _heraldCardGuid, BoardLocation.Hand, owner));
                    _hands[owner].Add(index);
                }
            }
        }

        /// <summary>
        /// Lists the moves one piece can make with one card. It reuses `results` after clearing it.
        /// Each movement offset is mirrored for the enemy and taken from the card's flipped or
        /// normal pattern. Targets out of bounds or on ruined cells are skipped. An occupied cell
        /// allows only an attack. A dream cell blocks princes and gives heralds a pickup. An empty
        /// cell gives a Move entry, a Spawn entry or both, depending on the card's flags.
        /// </summary>
        private void GetValidMoves(BoardState state, PieceState piece, int pieceId, BarducCardAsset cardAsset, int cardId, BarducTeam faction, List<BoardMove> results)
        {
            results.Clear();
            bool enemy = faction == BarducTeam.Enemy;
            // The enemy faces the other way; for example, offset (0,-1) takes a player piece at
            // (2,4) to (2,3) and an enemy piece at (2,0) to (2,1).
            Point offsets = new(enemy ? -1 : 1, enemy ? -1 : 1);

            // Ids outside _cards, such as the negative ones board states assign, pick the pattern
            // by parity; for example, -1000 is even and uses the flipped pattern.
            bool cardFlipped = cardId >= 0 && cardId < _cards.Count ? _cards[cardId].FlippedHorizontally : cardId % 2 == 0;
            var cardMovements = cardAsset.Movements(cardFlipped);

            foreach (var movement in cardMovements)
            {
                // This ends up being our move location! Let's analyse it
                Point target = piece.Position + movement * offsets;

                // Break early if out of bounds
                if (!IsInBounds(target, state.Player.Ruin, state.Enemy.Ruin))
                {
                    continue;
                }

                int targetPiece = -1;
                PieceState? targetState = null;
                foreach (var (entityId, pieceState) in state.Pieces)
                {
                    if (pieceState.Health > 0 && pieceState.Position == target)
                    {
                        targetPiece = entityId;
                        targetState = pieceState;
                        break;
                    }
                }

                // If a piece is in the target position, we can only move on that position if we can attack
                if (targetState != null)
                {
                    // An enemy piece can be attacked with an Attack card. The one exception: a
                    // prince cannot attack a dreaming herald unless the card type is exactly
                    // Spawn.
                    if (targetState.Value.Faction != faction &&
                        cardAsset.MoveType.HasFlag(MoveType.Attack) &&
                        (piece.PieceType != BarducPieceType.Prince || targetState.Value.PieceType != BarducPieceType.Herald ||
                        !targetState.Value.IsDreaming || cardAsset.MoveType == MoveType.Spawn))
                    {
                        results.Add(new BoardMove(pieceId, cardId, targetPiece, target, cardAsset.MoveType));
                    }
                    // An occupied cell never yields a plain move.
                    continue;
                }

                if (state.FindDreamAt(target) >= 0)
                {
                    // Only heralds can move to cells occupied by dreams
                    if (piece.PieceType == BarducPieceType.Prince)
                    {
                        continue;
                    }
                    
                    // A herald holding a card with both Move and Attack gets a single pickup
                    // entry, because Move is checked first.
                    if (piece.PieceType == BarducPieceType.Herald)
                    {
                        if (cardAsset.MoveType.HasFlag(MoveType.Move))
                        {
                            results.Add(new BoardMove(pieceId, cardId, null, target, cardAsset.MoveType, isDreamPickup: true));
                            continue;
                        }
                        
                        if (cardAsset.MoveType.HasFlag(MoveType.Attack))
                        {
                            results.Add(new BoardMove(pieceId, cardId, null, target, cardAsset.MoveType, isDreamPickup: true));
                            continue;
                        }
                    }
                }

                // If there is no piece in the target position, we can move if the card allows it,
                if (cardAsset.MoveType.HasFlag(MoveType.Move))
                {
                    results.Add(new BoardMove(pieceId, cardId, null, target, cardAsset.MoveType));
                }

                // The pickup flag for spawns comes from the live dream list rather than from the
                // snapshot.
                if (cardAsset.MoveType.HasFlag(MoveType.Spawn))
                {
                    results.Add(new BoardMove(pieceId, cardId, null, target, cardAsset.MoveType, isDreamPickup: TryGetDreamAt(target) is not null));
                }
            }
        }

        /// <summary>
        /// Shrinks the entity to zero over 0.4s with sine-in easing, then destroys it.
        /// </summary>
        private IEnumerator<Wait> ScaleDownPieceAndDestroy(Entity entity)
        {
            var duration = 0.4f;
            var startTime = Game.Now;
            while (Game.Now - startTime <= duration)
            {
                var percent = Calculator.ClampTime(Game.Now - startTime, duration, EaseKind.SineIn);

                entity.SetScale(new(1f-percent, 1f- percent));
                yield return Wait.NextFrame;
            }

            entity.Destroy();
        }



        /// <summary>
        /// Rebuilds the lookup from _pieces after removals, so cells freed by destroyed pieces read
        /// as empty.
        /// </summary>
        private void RebuildBoardMap()
        {
            Array.Fill(_boardPiecesMap, null);
            foreach (var pm in _pieces.Values)
            {
                SetBoardPiece(pm.Position, pm);
            }
        }

        private void ClearBoardPiece(Point position)
        {
            // Same x + y * WIDTH indexing as SetBoardPiece and TryGetPieceAt.
            _boardPiecesMap[position.X + position.Y * WIDTH] = null;
        }

        private void SetBoardPiece(Point position, BarducPiece piece)
        {
            _boardPiecesMap[position.X + position.Y * WIDTH] = piece;
        }

        private bool IsValidPiece(int entityId)
        {
            return _pieces.ContainsKey(entityId);
        }

        private BarducPiece? TryGetPiece(int entityId)
        {
            if (_pieces.TryGetValue(entityId, out var piece))
            {
                return piece;
            }

            return null;
        }

        /// <summary>
        /// Returns null for cells off the board or ruined at the current levels, even if the map
        /// still holds something there.
        /// </summary>
        private BarducPiece? TryGetPieceAt(Point position)
        {
            if (IsInBounds(position, _playerRuin, _enemyRuin))
            {
                return _boardPiecesMap[position.X + position.Y * WIDTH];
            }

            return null;
        }
        #endregion  
    }
}
