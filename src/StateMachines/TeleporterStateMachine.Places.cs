using System.Numerics;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Services;
using Road.Assets;
using Road.Core;
using Road.Services;
using SaveServices = Road.Services.SaveServices;

namespace Road.StateMachines;

public partial class TeleporterStateMachine
{
    /// <summary>
    /// Lists the unlocked pads in the left plaque, one per line, with the place the map has
    /// selected highlighted.
    /// </summary>
    private void DrawPlacesList(RenderContext render, Rectangle rectangle)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();

        const int lineHeight = 12;
        int line = 0;
        foreach (MapPlaces place in save.UnlockedTeleporters.OrderBy(p => p))
        {
            bool selected = _map is not null && _map.SelectedPlace == place;
            render.UiBatch.DrawText(11, place.ToWaypointName(), rectangle.TopLeft + new Vector2(8, 8 + line * lineHeight), new DrawInfo(0.6f)
            {
                Color = Palette.Colors[selected ? 4 : 2],
                Outline = Palette.Colors[1]
            });
            line++;
        }
    }
}
