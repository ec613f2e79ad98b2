/*
 * Holds a tileset asset reference for rendering colliders at tiles; it stays default until the
 * second constructor sets it.
 */
using Bang.Components;
using Murder.Assets.Graphics;
using Murder.Utilities;

namespace Road.Components;

public readonly struct RenderCollidersAtTilesComponent : IComponent
{
    public readonly AssetRef<TilesetAsset> Tileset = default;

    public RenderCollidersAtTilesComponent() { }

    public RenderCollidersAtTilesComponent(AssetRef<TilesetAsset> tileset)
    {
        Tileset = tileset;
    }
}
