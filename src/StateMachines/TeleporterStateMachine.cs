/*
 * Runs a teleporter that waits in On for an InteractMessage, walks the player to an activation
 * point and opens a custom-drawn map of unlocked destinations. A yes/no popup follows the pick; a
 * yes plays the exit animation, fades the screen, records the target and the next world in the
 * save, and queues the world transition. In the destination world an ArrivedMessage switches any
 * state to Arrive, which places the hidden player on the pad and shows them once the animation
 * completes. _map is built lazily by the draw callback that OnPause installs and is disposed by
 * OnResume, so Choosing waits frame by frame until it exists. _target, the popup flags and
 * _timeSincePressed are written by the coroutines and read by DrawChooseDestination each frame.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using Road.Core;
using Road.Assets;
using Road.Components;
using Road.Messages;
using Road.Services;
using LibraryServices = Road.Services.LibraryServices;
using SaveServices = Road.Services.SaveServices;
using MenuServices = Road.Services.MenuServices;

namespace Road.StateMachines;
public partial class TeleporterStateMachine : StateMachine
{
    /// <summary>
    /// Input button ids: either one leaves the map in Choosing, but only CancelButton backs out of
    /// the confirm popup.
    /// </summary>
    private const int CancelButton = 106;
    private const int MenuButton = 107;

    /// <summary>
    /// Yes/No menu where selection 0 means Yes; it is rebuilt in OnStart and OnPause and reset to
    /// Yes after each popup closes.
    /// </summary>
    private MenuInfo _confirmChoices = new();

    /// <summary>
    /// Destination picked in Choosing, cleared by OnPause and read by Teleport and the popup text.
    /// </summary>
    [Serialize, HideInEditor]
    private MapPlaces? _target;

    /// <summary>
    /// Holds the interact component that Arrive removes so the pad cannot be triggered mid-arrival;
    /// On puts it back and clears this field.
    /// </summary>
    [Serialize, HideInEditor]
    private InteractOnButtonPressComponent? _interactOnButtonPress;

    /// <summary>
    /// Built on the first draw after OnPause; disposed and nulled by OnResume, so each opening
    /// rebuilds it from the current save.
    /// </summary>
    private MapUi? _map;

    /// <summary>
    /// While true, DrawChooseDestination draws the confirm popup; _dismissPopup reverses its fade
    /// and _timeSincePressed marks when the current fade began.
    /// </summary>
    private bool _displayPopup = false;
    private bool _dismissPopup = false;
    private float _timeSincePressed;

    /// <summary>
    /// Sprite asset drawn to the left of the places list in the overlay.
    /// </summary>
    [Serialize, ShowInEditor, GameAssetId<SpriteAsset>]
    private readonly Guid _fullBodyPortrait = Guid.Empty;

    /// <summary>
    /// When this state machine is persisted, should the saved state remember the current state?
    /// </summary>
    protected override bool PersistStateOnSave => false;

    public TeleporterStateMachine()
    {
        // On is the first registered state, so the teleporter starts idle.
        State(On);
    }

    protected override void OnStart()
    {
        // Creates the menu once the entity exists; OnPause recreates it for every new session.
        _confirmChoices = MenuServices.CreateMenuInfo("Yes", "No");
    }

    private IEnumerator<Wait> On()
    {
        // Idle state: resets body and floor sprites to "off", restores any stashed interaction,
        // then waits for an interaction.
        Entity.PlaySpriteAnimation("off");
        Entity.TryFetchChild("FloorSprite")?.PlaySpriteAnimation("off");
        if (_interactOnButtonPress.HasValue)
        {
            Entity.SetInteractOnButtonPress(_interactOnButtonPress.Value);
            _interactOnButtonPress = null;
        }
        yield return Wait.ForMessage<InteractMessage>();

        yield return GoTo(ChooseDestination);
    }
    /// <summary>
    /// Performs the departure; the freeze and cinematic border stay in effect for the whole
    /// routine.
    /// </summary>
    private IEnumerator<Wait> Teleport()
    {
        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        using var border = new CinematicBorder(World);

        Entity? teleportPosition = Entity.TryFetchChild("teleport_pos");
        Entity? player = World.TryGetUniqueEntityPlayer();

        MapPlaces? target = _target;
        // Without a target, a live player or the pad child, the sequence cannot run, so it logs
        // and goes back to idle.
        if (!target.HasValue || player == null || player.IsDeactivated || teleportPosition == null)
        {
            GameLogger.Error("Invalid teleporter target?");
            yield return GoTo(On);
            yield break;
        }

        Entity.RemoveHighlightSprite();
        Entity.PlaySpriteAnimation("turn_on", "on");
        Entity? activateChild = Entity.TryFetchChild("FloorSprite");
        activateChild?.PlaySpriteAnimation("turn_on", "on");
        yield return Wait.ForSeconds(0.5f);

        Vector2 position = teleportPosition.GetGlobalPosition();
        player.SetMoveTo(position);
        // One frame passes before IsMoving is polled, so the move order has had a frame to apply.
        yield return Wait.NextFrame;

        while (player.IsMoving())
        {
            yield return Wait.NextFrame;
        }

        // A second, precise move corrects whatever offset the first walk left before the player is
        // turned to face down.
        player.SetMoveToPerfect(position, 0.1f); // Wiggle into position
        while (player.IsMoving())
        {
            yield return Wait.NextFrame;
        }
        player.SetFacing(Direction.Down);
        yield return Wait.ForSeconds(1);

        // The player is hidden while the pad plays its teleport_out animation.
        player.SetAlpha(0);
        Entity.PlaySpriteAnimation("teleport_out", "on");
        activateChild?.PlaySpriteAnimation("teleport_out", "on");
        yield return Wait.ForSeconds(2);


        const float wait = 1;
        // Fades over `wait` seconds and waits exactly that long, so the screen is covered before
        // the save and world queueing run.
        World.AddEntity(new FadeScreenComponent(FadeType.In, Game.NowUnscaled, wait, Palette.Colors[1], "", 0, 0));
        yield return Wait.ForSeconds(wait);

        // Track teleporter
        SaveServices.GetOrCreateSave().TrackNextTeleporter(_target!.Value);

        // Queue world
        Guid nextGuid = LibraryServices.GetRoadLibrary().WorldMapInfo.Asset.WorldMap[_target!.Value].WorldGuid;
        // The current world is persisted before the next world is tracked and saved, and only then
        // is the transition queued.
        SaveServices.PersistWorld(World);
        SaveServices.TrackNextWorldAndSave(nextGuid);
        Game.Instance.QueueWorldTransition(nextGuid);

        activateChild = null;
        yield return GoTo(On);
    }
    private IEnumerator<Wait> Arrive()
    {
        // Waits one frame before looking up the player and the pad position.
        yield return Wait.NextFrame;

        Entity? teleportPosition = Entity.TryFetchChild("teleport_pos");
        Entity? player = World.TryGetUniqueEntityPlayer();
        if (player == null || player.IsDeactivated || teleportPosition == null)
        {
            GameLogger.Error("Invalid teleporter target?");
            yield return GoTo(On);
            yield break;
        }

        using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        using (var border = new CinematicBorder(World))
        {
            Entity.RemoveHighlightSprite();
            // Stashes and removes the interact component so the player cannot start the teleporter
            // during arrival; On restores it.
            _interactOnButtonPress = Entity.TryGetInteractOnButtonPress();
            Entity.RemoveInteractOnButtonPress();

            // The player is placed on the pad invisible and becomes visible again after the
            // arrival animation finishes.
            player.SetAlpha(0);
            player.SetPosition(teleportPosition.GetGlobalPosition());

            yield return Wait.ForSeconds(1.5f);
            Entity.PlaySpriteAnimation("teleport_in", "on");
            Entity? child = Entity.TryFetchChild("FloorSprite");
            if (child != null)
            {
                child.PlaySpriteAnimation("teleport_out", "on");
            }
            // Waits for the animation to finish before showing the player; leaving the block ends
            // the freeze and border before the final two-second pause.
            yield return Wait.ForMessage<AnimationCompleteMessage>();
            player.SetAlpha(1);
        }

        // Wait a bit
        yield return Wait.ForSeconds(2);

        yield return GoTo(On);
    }
    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        // An ArrivedMessage preempts whatever state is running and starts the arrival sequence.
        if (message is ArrivedMessage)
        {
            SwitchState(Arrive);
        }
    }

    /// <summary>
    /// Unlocks this pad's own place in the save, walks the player to the activation point, faces
    /// them up, then opens the overlay.
    /// </summary>
    private IEnumerator<Wait> ChooseDestination()
    {
        // Create the cinematic border
        using var border = new CinematicBorder(World);

        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);

        Entity.RemoveHighlightSprite();

        Entity? activatePosition = Entity.TryFetchChild("activate_pos");
        Entity? player = World.TryGetUniqueEntityPlayer();
        if (activatePosition == null || player == null)
        {
            yield return GoTo(On);
            yield break;
        }

        // Recording this teleporter as unlocked before Initialize runs puts it in the destination
        // list.
        MapPlaces? place = Entity.TryGetTeleporterId()?.Place;
        if (place.HasValue)
        {
            SaveServices.GetOrCreateSave().UnlockedTeleporters.Add(place.Value);
        }

        Vector2 position = activatePosition.GetGlobalPosition();
        player.SetMoveTo(position);
        while (player.IsMoving())
        {
            yield return Wait.NextFrame;
        }
        player.SetFacing(Direction.Up);
        yield return Wait.ForSeconds(0.2f);

        // Join the cinematic
        OnPause();
        // OnPause has already installed the custom draw that creates _map, which Choosing waits
        // for.
        yield return GoTo(Choosing);
    }

    /// <summary>
    /// Handles the logic for choosing a teleport destination.
    /// Processes player input to cycle through destinations and confirm the selection.
    /// </summary>
    private IEnumerator<Wait> Choosing()
    {
        // Create the cinematic border
        using var border = new CinematicBorder(World);

        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);

        while (true)
        {
            yield return Wait.NextFrame;

            // The map is built during the draw pass, so the first frames after opening may find it
            // null.
            if (_map == null)
            {
                continue;
            }

            MapPlaces lastSelected = _map.SelectedPlace;
            // A true result from Update takes the highlighted place as the target and hands over
            // to ConfirmInteraction.
            if (_map.Update())
            {
                _target = _map.SelectedPlace;
                yield return GoTo(ConfirmInteraction);
            }

            // When the highlight moves, the map view switches to the area containing the new
            // place.
            if (lastSelected != _map!.SelectedPlace)
            {
                _map.TargetArea = MapServices.GetMapAreaForPlace(_map.SelectedPlace);
            }

            // Cancel or Menu closes the overlay through OnResume and returns to idle without
            // teleporting.
            if (Game.Input.Pressed(CancelButton) || Game.Input.Pressed(MenuButton))
            {
                Game.Input.Consume(CancelButton);
                OnResume();

                yield return GoTo(On);
                yield break;
            }
        }
    }

    /// <summary>
    /// Shows the yes/no popup over the map and either starts the teleport or fades the popup out
    /// and returns to Choosing.
    /// </summary>
    private IEnumerator<Wait> ConfirmInteraction()
    {
        using var border = new CinematicBorder(World);

        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);

        // Starts the fade-in clock; ConsumeAll keeps the press that confirmed the map from also
        // answering the popup.
        _timeSincePressed = Game.NowUnscaled;
        _displayPopup = true;
        _dismissPopup = false;
        Game.Input.ConsumeAll();

        while (true)
        {
            // Yes (selection 0) closes the overlay and goes to Teleport; No breaks out to dismiss
            // the popup.
            if (Game.Input.HorizontalMenu(ref _confirmChoices))
            {
                if (_confirmChoices.Selection == 0)
                {
                    OnResume();
                    yield return GoTo(Teleport);
                }
                break;
            }

            if (Game.Input.PressedAndConsume(CancelButton))
            {
                break;
            }

            yield return Wait.NextFrame;
        }

        // Restarts the clock for the fade-out. The draw fades over 0.25 s but the popup is hidden
        // after 0.2 s: transition is 0.2/0.25 = 0.8, reversed to 0.2 alpha, when _displayPopup
        // turns false.
        _timeSincePressed = Game.NowUnscaled;

        const float dismissTimeSeconds = 0.2f;
        _dismissPopup = true;
        yield return Wait.ForSeconds(dismissTimeSeconds);

        // Resets the highlight to Yes for the next time the popup opens.
        _confirmChoices.Select(0);

        _displayPopup = false;

        yield return GoTo(Choosing);
    }

    /// <summary>
    /// Opens the overlay: plays the pause sound and persistent snapshot, marks the entity
    /// do-not-pause, installs the custom draw, clears the target and rebuilds the yes/no menu.
    /// </summary>
    private void OnPause()
    {
        // Sound assets
        var intervention = LibraryServices.GetUiSoundDatabase();
        SoundServices.Play(intervention.Pause);
        SoundServices.Play(intervention.PauseSnapshot, SoundLayer.Snapshot, SoundProperties.Persist);

        Entity.SetDoNotPause();
        Entity.SetCustomDraw(DrawChooseDestination);

        _target = null;

        _confirmChoices = MenuServices.CreateMenuInfo("Yes", "No");
    }

    /// <summary>
    /// Closes the overlay: plays the unpause sound, removes the flags and the draw callback, and
    /// disposes the map so the next opening rebuilds it.
    /// </summary>
    private void OnResume()
    {
        // Sound assets
        var intervention = LibraryServices.GetUiSoundDatabase();
        SoundServices.Play(intervention.Unpause);

        Entity.RemoveDoNotPause();
        Entity.RemoveCustomDraw();

        _map?.Dispose();
        _map = null;
        _displayPopup = false;

        Entity.SendStopMessage();
    }

    /// <summary>
    /// Draws the overlay each frame and, through Initialize, creates the map the first time it is
    /// needed.
    /// </summary>
    private void DrawChooseDestination(RenderContext render)
    {
        var skin = LibraryServices.GetUiSkin();
        UiServices.DrawUiBackgroundFade(render, 1, true);

        var size = new Point(400, 260);
        // A 400x260 box centered on the camera, nudged 36 px right and clamped to a 20 px margin.
        // With a 640x360 camera: outside = (156, 50), width = min(400, 464) = 400 and height =
        // min(260, 290) = 260.
        var outside = new Vector2(render.Camera.Width / 2f - size.X / 2 + 36, render.Camera.Height / 2f - size.Y / 2);
        var rec = new IntRectangle(outside.X, outside.Y, Math.Min(size.X, render.Camera.Width - outside.X - 20), Math.Min(size.Y, render.Camera.Height - outside.Y - 20));

        // Draw left plaque
        const int titleHeight = 40;
        // The places list sits below a 40 px header strip, 110 px wide; portraitBox height is
        // rec.Height - (rec.Height - 40) - 5 = 35 px.
        var title = new Rectangle(rec.X, rec.Y + titleHeight, 110, rec.Height - titleHeight);

        var portraitBox = new Rectangle(rec.X, rec.Y, 110, rec.Height - title.Height - 5);

        // Draw right plaque
        var map = new Rectangle(rec.X + title.Width + 2, rec.Y, rec.Width - title.Width, rec.Height);

        // Draw left plaque
        render.UiBatch.Draw9Slice(skin.Box.Plaque, title, new(0.9f));
        
        // The map panel is filled slightly inset, then framed by the hollow plaque.
        render.UiBatch.DrawRectangle(map.Expand(-2), Palette.Colors[1], 0.9f);
        render.UiBatch.Draw9Slice(skin.Box.PlaqueHollow, map, new(0.19f));
        // The portrait is drawn 130 px left of and 10 px above the header's top-left corner.
        render.UiBatch.DrawSprite(_fullBodyPortrait, portraitBox.TopLeft - new Point(130, 10), new DrawInfo(0.91f) { Outline = Palette.Colors[3]} );

        
        Rectangle mapRec = map;

        // The first draw after OnPause builds the map; MemberNotNull on Initialize lets _map be
        // used unchecked below.
        if (_map == null)
        {
            Initialize();
        }
        _map.Draw(render, mapRec);

        DrawPlacesList(render, title);
        
        DrawTitle(render, portraitBox);

        if (_displayPopup)
        {
            // Float 4 transition
            float transition = Calculator.Clamp01((Game.NowUnscaled - _timeSincePressed)/0.25f);
            // The popup fades in from 0 to 1 over 0.25 s after _timeSincePressed and runs the same
            // curve backwards while dismissing.
            if (_dismissPopup)
            {
                transition = 1 - transition;
            }

            // Draw background
            var nineBox = new CachedNineSlice(skin.Box.Simple);

            // A 130x50 box drawn with a centered origin at the screen center shifted 10 px right
            // and 10 px up.
            Rectangle bgBox = new Rectangle(new Vector2(render.Camera.Width / 2f, render.Camera.Height / 2f) + new Vector2(10, -10), new Vector2(130, 50));
            nineBox.Draw(render.UiBatch, bgBox, new(0.1f) { Origin = new(0.5f, 0.5f), Color = Color.White * transition });

            string to  = _target == null ? "???" : _target.Value.ToWaypointName();
            render.UiBatch.DrawText(11, "Choose \"" + to + "\"?" , bgBox.TopLeft - new Vector2(0, 15), new(0.05f) { Origin = new(0.5f, 0), Color = Palette.Colors[4] * transition, Outline = Palette.Colors[1] * transition });

            // The Yes button ends 5 px left of bgBox.X through its right-aligned origin; No starts
            // 5 px to the right, and whichever is selected plays "on".
            Rectangle y = new(bgBox.X - 5, bgBox.Y, 50, 20);
            render.UiBatch.Draw9Slice(skin.Button, y, new(0.04f) { Origin = new(1f, 0f), Color = Color.White * transition }, new AnimationInfo(_confirmChoices.Selection == 0 ? "on" : "off"));
            
            Rectangle n = new(bgBox.X + 5, bgBox.Y, 50, 20);
            render.UiBatch.Draw9Slice(skin.Button, n, new(0.04f) { Color = Color.White * transition }, new AnimationInfo(_confirmChoices.Selection == 1 ? "on" : "off"));


            // Confirm
            render.UiBatch.DrawText(11, _confirmChoices.Options[0].Text, y.Center - new Vector2(y.Width, 0), new(0.03f) { Origin = new(0.5f, 0.5f), Color = Palette.Colors[4] * transition, Outline = Palette.Colors[1] *transition});
            // Deny
            render.UiBatch.DrawText(11, _confirmChoices.Options[1].Text, n.Center, new(0.03f) { Origin = new(0.5f, 0.5f), Color = Palette.Colors[4] * transition, Outline = Palette.Colors[1] * transition});
        }
    }

    /// <summary>
    /// Draws the header plaque with a fixed label centered in it.
    /// </summary>
    private void DrawTitle(RenderContext render, Rectangle rectangle)
    {
        var skin = LibraryServices.GetUiSkin();
        render.UiBatch.Draw9Slice(skin.Box.Plaque, rectangle, new(0.9f));
        
        render.UiBatch.DrawText(12, "MSH. 57-2", rectangle.Center, new(0.6f) { Origin = new(0.5f, 0.5f), Color = Palette.Colors[4], Outline = Palette.Colors[1]});
    }

    /// <summary>
    /// Builds the map from the save: unlocked places become menu entries, and the player's current
    /// place picks the initial highlight.
    /// </summary>
    [MemberNotNull(nameof(_map))]
    private void Initialize()
    {
        if (_map != null)
        {
            return;
        }

        RoadSaveData saveData = SaveServices.GetOrCreateSave();
        var library = LibraryServices.GetRoadLibrary();
        WorldMapAsset asset = library.WorldMapInfo.Asset;

        MapAreas mapArea = asset.GetMapAreaForWorld(World.Guid());
        MapPlaces startPlace = MapPlaces.World_Village;
        var teleportPlaces = new List<MapPlaces>();
        var eventList = new List<string>();
        var builder = ImmutableDictionary.CreateBuilder<MapPlaces, MapServices.MapRenderInfo>();
        int startIndex = 0;
        MapPlaces[] places = Enum.GetValues<MapPlaces>();
        // The loop visits every enum value except the last.
        for (int i = 0; i < places.Length - 1; i++)
        {
            MapPlaces place = places[i];
            // Places without an entry in the world map asset are skipped.
            if (!asset.WorldMap.TryGetValue(place, out MapInfo mapInfo))
            {
                continue; // Undefined?
            }
            
            // Figure out start position
            bool isStartArea = (World.Guid() == mapInfo.WorldGuid || saveData.SavedWorlds.ContainsKey(mapInfo.WorldGuid)) && MapServices.IsPlayerAt(World, place, mapInfo.WorldGuid);
            // The start place is one whose world is current or saved and where the player is; a
            // later match overrides an earlier one, and World_Village is the fallback.
            if (isStartArea)
            {
                startPlace = place;
            }

            // Figure out available teleports
            if (!saveData.UnlockedTeleporters.Contains(place))
            {
                continue;
            }

            // startIndex is the start place's position in the unlocked list: with unlocked [A, B,
            // C] and the player at B, it is 1. If the start place is locked, it stays 0.
            if (isStartArea)
            {
                startIndex = teleportPlaces.Count;
            }

            // Three collections stay aligned: the place array, the menu names in the same order,
            // and the icon and description keyed by place.
            teleportPlaces.Add(place);
            eventList.Add(place.ToWaypointName());
            builder[place] = new MapServices.MapRenderInfo(mapInfo.Icon, DialogueServices.FetchFirstLine(World, null, mapInfo.Description));
        }

        // The menu starts on startIndex, the player marker on startPlace, and the view on the area
        // of the current world.
        _map = new MapUi(MenuServices.CreateMenuInfo(eventList), teleportPlaces.ToArray(), builder.ToImmutable());
        _map.MenuInfo.Select(startIndex);
        _map.PlayerPosition = startPlace;
        _map.TargetArea = mapArea;
    }

}
