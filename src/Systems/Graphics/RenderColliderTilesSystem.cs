using Bang.Contexts;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Physics;
using Murder.Diagnostics;
using Murder.Services;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;
using System.Numerics;
using Bang.Components;

namespace Road.Systems.Graphics
{
    /// <summary>
    /// This is a debug system for determining what tiles will have colliders rendered when using the Simple Cached Collision Grid system.
    /// Add the RenderCollidersAtTilesComponent to an entity to make the grid visible.
    /// </summary>
    [Filter(typeof(RenderCollidersAtTilesComponent))]
    class RenderColliderTilesSystem : IMurderRenderSystem
    {
        /// <summary>
        /// Bounding boxes that CheckForCollision tests against, refilled by Draw each frame.
        /// </summary>
        private readonly List<IntRectangle> _boundingBoxesCache = new();

        private readonly List<NodeInfo<Bang.Entities.Entity>> _nodesCache = new();

        public void Draw(RenderContext render, Context context)
        {
            // Colliders in view on the tileset's layer (any layer without a tileset) fill the cache;
            // then every tile in view is probed at its center.
            Murder.Assets.Graphics.TilesetAsset? tileset = context.Entity.GetComponent<RenderCollidersAtTilesComponent>().Tileset.TryAsset;
            Rectangle bounds = render.Camera.Bounds;

            _nodesCache.Clear();
            _boundingBoxesCache.Clear();
            Quadtree.GetOrCreateUnique(context.World).GetCollisionEntitiesAt(bounds, _nodesCache);
            foreach (NodeInfo<Bang.Entities.Entity> node in _nodesCache)
            {
                if (tileset is null || (node.EntityInfo.TryGetComponent(out ColliderComponent collider) && collider.HasLayer(tileset.CollisionLayer)))
                {
                    _boundingBoxesCache.Add(new IntRectangle(node.BoundingBox.X, node.BoundingBox.Y, node.BoundingBox.Width, node.BoundingBox.Height));
                }
            }

            Point tile = tileset?.Size ?? new Point(Murder.Core.Grid.CellSize, Murder.Core.Grid.CellSize);
            for (int y = (int)MathF.Floor(bounds.Y / tile.Y); y * tile.Y < bounds.Bottom; y++)
            {
                for (int x = (int)MathF.Floor(bounds.X / tile.X); x * tile.X < bounds.Right; x++)
                {
                    if (CheckForCollision(x * tile.X + tile.X / 2f, y * tile.Y + tile.Y / 2f))
                    {
                        render.DebugBatch.DrawRectangle(new Rectangle(x * tile.X, y * tile.Y, tile.X, tile.Y), Color.Red * 0.4f);
                    }
                }
            }
        }

        private bool CheckForCollision(float x, float y)
        {
            foreach (var b in _boundingBoxesCache)
            {
                // A 0.5 by 0.5 probe at (x, y) counts as a hit if it touches any cached box.
                if (b.Touches(new Rectangle(x, y, 0.5f, 0.5f)))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
