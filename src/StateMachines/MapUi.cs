/*
 * Drives the map screen's place menu: Update reads vertical or horizontal menu input over the
 * known places and, when the selection changes, computes a scroll goal that centers the selected
 * place's waypoint on the map mask. Each Update then eases the current offset toward that goal.
 * Place animations are chosen from render availability and the selection. Dispose releases the map
 * mask.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Ai;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using System;
using System.Collections.Immutable;
using System.Numerics;
using static Murder.Core.Input.PlayerInput;
using Murder.Core.Geometry;
using Microsoft.Xna.Framework.Media;
using System.Diagnostics.CodeAnalysis;
using Road.Services;
using Road.Core;
using Microsoft.Xna.Framework.Graphics;

namespace Road.StateMachines;

public partial class MapUi : IDisposable
{
    /// <summary>
    /// Out-of-range selections fall back to World_Village, so this never indexes past the menu.
    /// </summary>
    public Road.Core.MapPlaces SelectedPlace => MenuInfo.Selection < KnownPlacesMenu.Length ? KnownPlacesMenu[MenuInfo.Selection] : Road.Core.MapPlaces.World_Village;

    public MenuInfo MenuInfo;
    public readonly Road.Core.MapPlaces[] KnownPlacesMenu;
    /// <summary>
    /// Places with render info; any place missing here gets the "off" animation.
    /// </summary>
    public readonly ImmutableDictionary<Road.Core.MapPlaces, Road.Services.MapServices.MapRenderInfo> KnownPlacesRender;

    /// <summary>
    /// Place the player is currently standing in.
    /// </summary>
    public Road.Core.MapPlaces PlayerPosition = Road.Core.MapPlaces.World_Village;

    public Road.Core.MapAreas TargetArea;
    /// <summary>
    /// Every place animation uses this as its start time.
    /// </summary>
    public readonly float OpenedAt;

    private Mask2D _map;

    private Vector2 _offset = Vector2.Zero;
    private Vector2 _offsetGoal = Vector2.Zero;

    public MapUi(MenuInfo menuInfo, Road.Core.MapPlaces[] info, ImmutableDictionary<Road.Core.MapPlaces, Road.Services.MapServices.MapRenderInfo> knownPlacesRender)
    {
        MenuInfo = menuInfo;
        KnownPlacesMenu = info;
        KnownPlacesRender = knownPlacesRender;

        OpenedAt = Game.NowUnscaled;
    }
    public bool Update()
    {

        if (KnownPlacesMenu.Length == 0)
        {
            // An empty menu skips both input and scrolling.
            return false;
        }

        int previous = MenuInfo.Selection;
        // A true result from either menu call returns at once, skipping this frame's offset
        // easing.
        if (Game.Input.VerticalMenu(ref MenuInfo) || Game.Input.HorizontalMenu(ref MenuInfo))
        {
            return true;
        }

        // The goal is only recomputed when the selection moved this frame and a mask exists,
        // because the goal uses the mask size.
        if (previous != MenuInfo.Selection && _map is not null)
        {
            Road.Core.MapAreas targetArea = MapServices.GetMapAreaForPlace(KnownPlacesMenu[previous]);

            TargetArea = MapServices.GetMapAreaForPlace(SelectedPlace);

            // Subtracting half the mask size puts the waypoint at the center: waypoint (400,300)
            // on a 320x180 mask gives goal (240,210).
            Vector2 goal = MapServices.ToWaypointPosition(SelectedPlace) - (Vector2)(_map.Size / 2f);



            if (TargetArea != targetArea)
            {
                // Switching areas jumps the goal straight to the new place.
                _offsetGoal = goal;
            }
            else
            {
                // Within the same area the goal moves one eighth of the way: offset (0,0), goal
                // (80,0) gives (10,0).
                _offsetGoal = _offset - (_offset - goal) / 8f;

            }
        }
        // Moves 5% of the remaining distance on each call, whether or not the selection changed.
        _offset = Vector2.Lerp(_offset, _offsetGoal, 0.05f);

        return false;
    }

    private AnimationInfo GetAnimationForPlace(Road.Core.MapPlaces place)
    {
        string state = "on";
        // Unrendered places are "off", the selected place is "active", the rest are "on".
        if (!(KnownPlacesRender.ContainsKey(place)))
        {
            state = "off";
        }
        else if (SelectedPlace == place)
        {
            state = "active";
        }
        return new AnimationInfo(state, OpenedAt);
    }

    public void Dispose()
    {
        _map?.Dispose();
    }
}
