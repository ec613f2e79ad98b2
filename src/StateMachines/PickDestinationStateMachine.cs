/*
 * Shows a fast-travel destination menu while the world is paused, then switches scene to the
 * chosen world. OnStart reads the save's fast-travel worlds, sorts them by each asset's Order, and
 * builds a menu whose option indices line up with _world, plus a trailing cancel entry. StartPause
 * pauses the world while keeping this entity running and registers DrawDestinationChoice as the
 * custom draw. Main then polls input every frame. Cancelling destroys the entity and resumes the
 * world. Picking a world fades the screen, writes the entrance and next world to the save,
 * persists, and switches scene.
 */
using System.Collections.Immutable;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Services;

namespace Road.StateMachines
{
    public class PickDestinationStateMachine : StateMachine
    {
        /// <summary>
        /// Entrance id handed to SaveServices.TrackNextWorldEntrance for whichever world is picked;
        /// serialized so each instance can set its own.
        /// </summary>
        [Serialize, Tooltip("Destination target entrance id")]
        private readonly string _entranceTarget = "boatman_1";

        /// <summary>
        /// World guids in menu order, so option i picks _world[i] and any selection at or past its
        /// length is the cancel entry. Stays empty when there is no save.
        /// </summary>
        private ImmutableArray<Guid> _world = ImmutableArray<Guid>.Empty;
        private MenuInfo _menuInfo = new();
        /// <summary>
        /// Built lazily on the first draw from the UI skin's menu selector.
        /// </summary>
        private ThreeSlice? _selector3Slice;

        private float _startTime;
        public PickDestinationStateMachine()
        {
            State(StartPause);
        }

        protected override void OnStart()
        {
            // With no save, _menuInfo and _world keep their empty defaults.
            var save = SaveServices.TryGetSave();
            if (save != null)
            {
                var currentWorld = WorldServices.Guid(World);
                var destinations = ImmutableArray.CreateBuilder<Guid>();
                // Maps each saved guid to its WorldAsset and orders by asset Order, so worlds with
                // Order 2, 0, 1 are listed as 0, 1, 2. The query is lazy and is enumerated twice,
                // once by Count and once by the foreach.
                var worldOptions = save.FastTravelWorlds
                    .Select(w => Game.Data.GetAsset<WorldAsset>(w))
                    .Select(a => (a.Guid, a.LocalizedWorldName.ToString(), a.Order))
                    .OrderBy(w => w.Item3);

                // One slot per destination plus one for cancel: with 3 worlds the array holds 4
                // entries, indices 0 to 2 for worlds and 3 for cancel.
                var options = new MenuOption[worldOptions.Count() + 1];
                int i = 0;
                foreach (var (guid, option, _) in worldOptions)
                {
                    // The world the player is already in is still listed but built with the flag
                    // false, so indices stay aligned with destinations.
                    options[i++] = new MenuOption(option, currentWorld != guid);
                    destinations.Add(guid);
                }
                
                options[i] = new MenuOption("Never mind...", true);

                _menuInfo = new MenuInfo(options);
                _world = destinations.ToImmutable();
            }
        }

        private IEnumerator<Wait> StartPause()
        {
            // SetDoNotPause comes before World.Pause so this entity keeps updating and drawing
            // while everything else is paused.
            yield return Wait.NextFrame;

            Entity.SetDoNotPause();
            World.Pause();
            _startTime = Game.Now;
            Entity.SetCustomDraw(DrawDestinationChoice);

            yield return GoTo(Main);
        }

        private IEnumerator<Wait> Main()
        {
            Guid? selectedWorld = null;
            while (true)
            {
                // Input 106 cancels at any time and skips menu handling for that frame.
                bool cancel = Game.Input.Pressed(106);

                if (!cancel)
                {
                    if (Game.Input.VerticalMenu(ref _menuInfo))
                    {
                        if (_menuInfo.Selection < _world.Length)
                        {
                            selectedWorld = _world[_menuInfo.Selection];
                        }
                        else
                        {
                            // The last entry, "Never mind...", is handled like a cancel.
                            cancel = true;
                        }
                    }
                }

                if (cancel)
                {
                    Entity.Destroy();
                    // The world is resumed after the entity is destroyed, so no path leaves the
                    // world paused.
                    World.Resume();
                    yield break;
                }

                if (selectedWorld is { } world)
                {
                    // Fades for one second before tearing down. The save is then updated before
                    // SwitchScene loads the target world.
                    EffectsServices.FadeIn(World, 1, Palette.Colors[1]);
                    yield return Wait.ForSeconds(1);
                    Entity.Destroy();
                    World.Resume();
                    
                    // The entrance is tracked before the world is persisted and saved, so the save
                    // already knows where to arrive.
                    SaveServices.TrackNextWorldEntrance(world, _entranceTarget);
                    SaveServices.EnableFastTravel(World);
                    SaveServices.PersistWorld(World);
                    SaveServices.TrackNextWorldAndSave(world);
                    LevelServices.SwitchScene(world);
                    yield break;
                }

                yield return Wait.NextFrame;
            }
        }

        private void DrawDestinationChoice(RenderContext render)
        {
            var skin = LibraryServices.GetUiSkin();

            var frame = Game.Data.GetAsset<SpriteAsset>(skin.Box.Simple).GetFrame(0);

            // Half the camera size, used as the screen centre for the box, title and menu.
            var size = render.Camera.Size / 2;


            _selector3Slice ??= new(LibraryServices.GetUiSkin().MenuSelector);
            
            // Dims the whole view with translucent black, extended 12 px past the camera bounds so
            // no edge is left uncovered.
            render.GameUiBatch.DrawRectangle(render.Camera.Bounds.Expand(12), Color.Black * 0.25f, 1);

            // The box is 148 px wide and grows 11 px per option: with 4 options it is 58 + 44 =
            // 102 px tall.
            var bgsize = new Point(148, 58 + _menuInfo.Length * 11);

            render.UiBatch.Draw3Slice(frame, new Rectangle(0, 22, 148, 4), size, bgsize);

            // Title is centred horizontally and placed 19 px below the box's top edge.
            render.UiBatch.DrawText(12, "Destination", new(size.X, size.Y - bgsize.Y/2 + 19), new()
            {
                Origin = new(0.5f, 1),
                Color = Palette.Colors[4],
                Outline = Palette.Colors[1],
            });

            // Raises the menu 5 px per option plus 8 px to roughly centre it: with 4 options it
            // starts 28 px above the centre.
            Point menuPosition = size - new Point(0, _menuInfo.Length * 5 + 8);
            var drawInfo = render.UiBatch.DrawVerticalMenu(ref menuPosition, ref skin.BasicMenuStyle, ref _menuInfo, 0.1f);

            // Selector width follows the selected label: 55 px plus 4 per character, so a
            // 10-character label gets 95 px.
            _selector3Slice.Value.Draw(render.UiBatch, new(drawInfo.SelectorEasedPosition.Point(), new(55 + _menuInfo.GetSelectedOptionText().Length * 4, 15)), Vector2Helper.Center, Murder.Core.Orientation.Horizontal, 0.15f);
        }
    }
}
