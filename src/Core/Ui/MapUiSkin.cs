/*
 * Groups the portraits used to draw the map UI; the explicit constructor makes each one start as a
 * new Portrait rather than default.
 */
using Bang.Contexts;
using Murder.Core;
using Murder.Core.Graphics;

namespace Road.Core.Ui;

public readonly struct MapUiSkin
{
    public MapUiSkin() { }

    public readonly Portrait WorldMap = new();
    public readonly Portrait Cursor = new();
    public readonly Portrait BuildingIcon = new();
    public readonly Portrait NpcQuestMarker = new();
    public readonly Portrait NpcQuestImportant = new();
    public readonly Portrait Schedule = new();
}
