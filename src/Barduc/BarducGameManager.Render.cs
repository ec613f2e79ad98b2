using Bang.StateMachines;
using Murder;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Road.Core;
using Road.Services;
using System.Numerics;

namespace Road.Barduc
{
    public partial class BarducGameManager
    {
        /// <summary>
        /// Draws the match: the board strips (each fades once its side's ruin reaches it), dreams,
        /// pieces, the cursor and move grid on the player's turn, both hands, the AI hourglass and
        /// the pause menu.
        /// </summary>
        private void Render(RenderContext render)
        {
            Point boardPosition = render.Camera.Center.Point();
            Point boardSize = new(WIDTH * 24, HEIGHT * 25);
            Point origin = new(boardSize.X / 2, boardSize.Y / 2);

            render.FloorBatch.DrawPortrait(_bg, boardPosition, new DrawInfo(1f) { Origin = new Vector2(0.5f) });
            RenderBoardStrip(render, boardPosition, origin, _board, 0f, 0, 0f, int.MaxValue, 0.05f, false, false, 0f);
            RenderSide(render, boardPosition, origin, _boardBottomEdges, _boardBottom, _boardLeft, _playerRuin, _playerRuinTime, BarducTeam.Player);
            RenderSide(render, boardPosition, origin, _boardTopEdges, _boardTop, _boardRight, _enemyRuin, _enemyRuinTime, BarducTeam.Enemy);

            foreach (BarducDreamPiece dream in _dreams)
            {
                if (!dream.Consumed)
                {
                    render.GameplayBatch.DrawPortrait(_dreamPiece, GetScreenPoint(dream.Position, boardPosition, boardSize) + new Point(12),
                        new DrawInfo(RenderServices.YSort(boardPosition.Y)) { Origin = new Vector2(0.5f) });
                }
            }

            foreach (BarducPiece piece in _pieces.Values)
            {
                RenderPiece(render, boardPosition, boardSize, piece);
            }

            bool playerTurn = _currentState is BarducState.PlayerTurn_ChoosePiece or BarducState.PlayerTurn_SelectCard or BarducState.PlayerTurn_MovePiece;
            if (playerTurn)
            {
                if (_currentState != BarducState.PlayerTurn_ChoosePiece && _currentBoardState.Pieces is not null)
                {
                    RenderMovementGrid(_currentBoardState, render, boardPosition, boardSize);
                }

                Portrait cursor = Game.Now - _fail < 0.3f ? _boardSelectorFail :
                    _hoveredPiece >= 0 ? _boardSelectorUnit : _boardSelector;
                RenderMoveSelector(render, cursor, boardPosition, boardSize, _boardCursorPosition);
            }

            RenderCards(boardPosition + new Point(0, boardSize.Y), render.UiBatch, _playerHandMenuInfo.Selection, BarducTeam.Player);
            RenderCards(boardPosition - new Point(0, boardSize.Y), render.UiBatch, -1, BarducTeam.Enemy);

            if (_aiThinking is float thinking)
            {
                render.UiBatch.DrawPortrait(_hourglass, boardPosition + new Point(boardSize.X, 0),
                    new DrawInfo(0.1f) { Origin = new Vector2(0.5f), Color = Color.White * Calculator.ClampTime(Game.Now - thinking, 0.3f) });
            }

            if (_showingPauseMenu >= 0f)
            {
                render.UiBatch.DrawVerticalMenu(boardPosition, _playerActionsMenuStyle, _playerActionMenuInfo, 0.05f);
            }
        }

        /// <summary>
        /// One side's crumbling strips: corners go at ruin 1, the home row at 2, the side column at 3.
        /// A strip shakes right after a restock and trembles while it is the next to fall.
        /// </summary>
        private void RenderSide(RenderContext render, Point boardPosition, Point origin, Portrait corners, Portrait row, Portrait column,
            int ruin, float ruinTime, BarducTeam team)
        {
            bool shaking = Game.Now - ruinTime < 0.75f;
            float direction = team == BarducTeam.Player ? 1f : -1f;
            RenderBoardStrip(render, boardPosition, origin, corners, 0.1f, ruin, ruinTime, 1, 0.04f, shaking && ruin == 1, ruin == 0, 20f * direction);
            RenderBoardStrip(render, boardPosition, origin, row, 0.2f, ruin, ruinTime, 2, 0.03f, shaking && ruin == 2, ruin == 1, 20f * direction);
            RenderBoardStrip(render, boardPosition, origin, column, 0.3f, ruin, ruinTime, 3, 0.02f, shaking && ruin == 3, ruin == 2, 20f * direction);
        }

        /// <summary>
        /// The title screen: the boot box, the title and its menu, in mode selection one icon per
        /// mode (the locked icon for locked modes), and the closing box on quit.
        /// </summary>
        private void RenderMainMenu(RenderContext render)
        {
            Point center = render.Camera.Center.Point();
            if (_bootStartTime > 0f)
            {
                RenderBoot(render, _bootStartTime);
                return;
            }

            float appear = Calculator.ClampTime(Game.Now - _gameStartTime, 1f, EaseKind.SineIn);
            render.UiBatch.DrawPortrait(_bg, center, new DrawInfo(0.9f) { Origin = new Vector2(0.5f) });
            render.UiBatch.DrawPortrait(_title, center - new Point(0, 40), new DrawInfo(0.5f) { Origin = new Vector2(0.5f), Color = Color.White * appear });
            render.UiBatch.DrawPortrait(_titleSide, center, new DrawInfo(0.6f) { Origin = new Vector2(0.5f), Color = Color.White * appear });

            if (_mainMenuState == BarducMainMenuState.Main)
            {
                render.UiBatch.DrawVerticalMenu(center + new Point(0, 30), _playerActionsMenuStyle, _mainMenu, 0.4f);
            }
            else
            {
                // Option 0 is Go back; each other option has its own icon, one slot to the left.
                for (int i = 1; i < _modeMenu.Length && i - 1 < _gameModes.Length; i++)
                {
                    bool locked = i > 1 && SaveServices.IsBarducLocked(DifficultyForIndex(i));
                    Point position = center + new Point((i - (_modeMenu.Length + 1) / 2) * 48, 30);
                    render.UiBatch.DrawPortrait(locked ? _lockedGameModes : _gameModes[i - 1], position, new DrawInfo(0.4f)
                    {
                        Origin = new Vector2(0.5f),
                        Outline = _modeMenu.Selection == i ? Palette.Colors[6] : null
                    });
                }
            }

            if (_gameEndTime > 0f && _gameEndTime < float.MaxValue)
            {
                RenderQuit(render, _gameEndTime);
            }
        }
    }
}
