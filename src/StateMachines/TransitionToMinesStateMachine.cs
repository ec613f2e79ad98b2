/*
 * Sends the player to an unlocked mine. WaitUntilTriggered waits for an interaction while no
 * freeze-world entity exists. ChooseOrGo reads the save's unlocked mines: none returns to waiting,
 * more than two open the Choose menu, and otherwise the first mine that is not the current world
 * becomes the target. GoToPlace triggers a map transition to that world's "tunnel" entrance.
 * Choose builds the menu once, draws it and freezes the player until a pick or a cancel. Picking
 * another world goes there. Picking the current world or cancelling walks the player to a "MoveTo"
 * anchor and goes back to waiting. _places, _placeIds and _target carry the choice between states.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Core.Input;
using Road.Messages;
using Road.Services;
using System.Numerics;

namespace Road.StateMachines
{
    public class TransitionToMinesStateMachine : CutsceneStateMachine
    {
        protected override bool PersistStateOnSave => false;

        MenuInfo _places = new();
        /// <summary>
        /// Parallel to the menu options: menu index i selects _placeIds[i].
        /// </summary>
        private readonly List<Guid> _placeIds = new();
        /// <summary>
        /// Guid.Empty means no destination; GoToPlace refuses to travel with it.
        /// </summary>
        private Guid _target = Guid.Empty;

        public TransitionToMinesStateMachine()
        {
            State(WaitUntilTriggered);
        }

        public IEnumerator<Wait> WaitUntilTriggered()
        {
            do
            {
                yield return Wait.ForMessage<InteractMessage>();
                // The freeze check runs a frame after the interaction. While a freeze-world entity
                // exists, the interaction is ignored and another is awaited.
                yield return Wait.NextFrame;
            }
            while (World.TryGetUniqueEntityFreezeWorld() is not null);

            yield return GoTo(ChooseOrGo);
        }

        public IEnumerator<Wait> ChooseOrGo()
        {
            // Pick a choice.
            var save = SaveServices.GetOrCreateSave();
            if (save.UnlockedMines.Count == 0)
            {
                yield return GoTo(WaitUntilTriggered);
            }

            // One or two unlocked mines skip the menu. Example: unlocked {A, B} while in A targets
            // B.
            if (save.UnlockedMines.Count > 2)
            {
                yield return GoTo(Choose);
            }


            // Takes the first mine in the save's order that differs from the current world.
            foreach (var mine in save.UnlockedMines)
            {
                if (mine != World.Guid())
                {
                    _target = mine;
                    break;
                }
            }

            yield return GoTo(GoToPlace);
        }

        private IEnumerator<Wait> GoToPlace()
        {
            var player = World.TryGetUniqueEntityPlayer();
            // With no player or no target, nothing happens and the machine returns to waiting.
            if (player is null || _target == Guid.Empty)
            {
                yield return GoTo(WaitUntilTriggered);
                yield break;
            }

            // Now transition.
            var info = new MapServices.TransitionInfo()
            {
                NextWorld = _target,
                NextEntrance = "tunnel"
            };

            MapServices.TriggerTransition(World, player, Entity, info);

            // Idles while the transition takes over.
            while (true)
            {
                yield return Wait.NextFrame;
            }
        }

        public IEnumerator<Wait> Choose()
        {
            InitializeEligibleWorlds();
            Entity.SetCustomDraw(Draw);

            // Held for as long as the menu runs, freezing the player and showing the border.
            using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
            using var border = new CinematicBorder(World);

            while (true)
            {
                // Now that we ensured the world works. Allow the player to go somewhere.
                if (Game.Input.VerticalMenu(ref _places))
                {
                    // Selection indexes _placeIds because both lists were filled in the same
                    // sorted order.
                    _target = _placeIds[_places.Selection];
                    if (_target != World.Guid())
                    {
                        yield return GoTo(GoToPlace);
                    }

                    // Picking the current world only closes the menu.
                    break;
                }

                // Cancelling, or pressing the world or map button, also closes the menu.
                if (_places.Canceled || Game.Input.Pressed(InputButtons.UI_World) || Game.Input.Pressed(InputButtons.UI_Map))
                {
                    break;
                }

                yield return Wait.NextFrame;
            }

            Entity.RemoveCustomDraw();

            // After the menu closes, the player walks to the target entity's "MoveTo" anchor. The
            // routine waits until the player stops before returning to waiting.
            var go = EntityServices.TryFindTarget(Entity, World);
            var player = World.TryGetUniqueEntityPlayer();
            if (go is not null && player is not null)
            {
                player.SetMoveTo(FetchRequiredAnchor(go, "MoveTo", nameof(Choose)));
                while (RoadEntityServices.IsMoving(player))
                {
                    yield return Wait.NextFrame;
                }
            }

            yield return GoTo(WaitUntilTriggered);
        }

        private void InitializeEligibleWorlds()
        {
            // The list is built once; later openings only reset the selection to the first entry.
            if (_placeIds.Count > 0)
            {
                _places.Select(0);
                return;
            }

            List<WorldAsset> availableWorlds = new();

            var save = SaveServices.GetOrCreateSave();
            foreach (var guid in save.UnlockedMines)
            {
                // Guids without a matching WorldAsset are skipped and do not appear in the menu.
                if (Game.Data.TryGetAsset<WorldAsset>(guid) is WorldAsset asset)
                {
                    availableWorlds.Add(asset);
                }
            }

            // Sort the worlds by their order.
            List<string> options = new();

            // Sorted by the asset's Order, so menu position does not depend on unlock order.
            foreach (var dreamAsset in availableWorlds.OrderBy((w) => w.Order))
            {
                options.Add(dreamAsset.LocalizedWorldName);
                _placeIds.Add(dreamAsset.Guid);
            }

            _places = MenuServices.CreateMenuInfo(options);
        }

        private void Draw(RenderContext render)
        {
            var skin = LibraryServices.GetUiSkin();

            // Get the center point of the window
            var windowCenter = render.Camera.Size / 2f;

            // Then the point to print all the elements
            var newPoint = new Point(windowCenter.X, windowCenter.Y - 100);

            // Message at the top
            render.UiBatch.DrawText(
                12,
                $"Where will you go?",
                newPoint,
                new(0.5f)
                {
                    Color = Palette.Colors[5],
                    Origin = new(0.5f, 0),
                    Shadow = Palette.Colors[1],
                });

            // Draw the menu of places
            var offsetVoteMenu = newPoint + new Point(0, 2);
            // Origin (0.5, 0) centers the menu horizontally under the title, matching the title's
            // own origin.
            var menuStyleCentered = skin.BasicMenuStyle with { Origin = new(0.5f, 0) };

            // The menu starts 2 units below the title point, and _places is passed by ref.
            render.UiBatch.DrawVerticalMenu(ref offsetVoteMenu, ref menuStyleCentered, ref _places);
        }
    }
}
