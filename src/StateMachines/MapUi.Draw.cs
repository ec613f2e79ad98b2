using System.Numerics;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Services;
using Road.Core;
using Road.Core.Ui;
using Road.Services;

namespace Road.StateMachines;

public partial class MapUi
{
    /// <summary>
    /// Draws the world map into <paramref name="area"/>: the map scrolled by the eased offset, each
    /// known place's icon at its waypoint (animated by <see cref="GetAnimationForPlace"/>) and the
    /// cursor on the selected place. The mask is made on the first draw, which also centres the view
    /// on the selected place.
    /// </summary>
    public void Draw(RenderContext render, Rectangle area)
    {
        if (_map is null)
        {
            _map = new Mask2D(area.Size);
            TargetArea = MapServices.GetMapAreaForPlace(SelectedPlace);
            _offset = _offsetGoal = MapServices.ToWaypointPosition(SelectedPlace) - (Vector2)(_map.Size / 2f);
        }

        MapUiSkin skin = LibraryServices.GetUiSkin().MapUi;
        Batch2D batch = _map.Begin();

        batch.DrawPortrait(skin.WorldMap, -_offset, new DrawInfo(0.9f));
        foreach (MapPlaces place in KnownPlacesMenu)
        {
            Vector2 position = MapServices.ToWaypointPosition(place) - _offset;
            Portrait icon = KnownPlacesRender.TryGetValue(place, out MapServices.MapRenderInfo info) ? info.Icon : skin.BuildingIcon;
            RenderServices.DrawSprite(batch, icon.Sprite, position, new DrawInfo(0.5f) { Origin = new Vector2(0.5f, 0.5f) }, GetAnimationForPlace(place));
        }

        batch.DrawPortrait(skin.Cursor, MapServices.ToWaypointPosition(SelectedPlace) - _offset, new DrawInfo(0.2f) { Origin = new Vector2(0.5f, 1f) });

        _map.End(render.UiBatch, area.TopLeft, new DrawInfo(0.5f));
    }
}
