// Stand-in for the engine's collision grid and spatial index (Murder.Core.Map, Murder.Core.Physics),
// written from this game's calls.
using Bang;
using Bang.Entities;
using Murder.Components;
using Murder.Core.Geometry;
using System.Numerics;

namespace Murder.Core
{
    /// <summary>One cell of the map: its collision layers and its floor.</summary>
    public struct MapTile
    {
        public int CollisionType;
        public int Floor;
    }

    /// <summary>A tile grid over a rectangle of the map (grid units): each cell holds one bit per tileset.</summary>
    public class TileGrid
    {
        private readonly int[] _cells;

        public readonly Point Origin;
        public readonly int Width;
        public readonly int Height;

        /// <param name="cells">The cells row by row (what a world's data gives), else none set.</param>
        public TileGrid(Point origin, int width, int height, int[]? cells = null)
        {
            (Origin, Width, Height) = (origin, width, height);
            _cells = new int[width * height];
            cells?.AsSpan(0, Math.Min(cells.Length, _cells.Length)).CopyTo(_cells);
        }

        /// <summary>The cells row by row.</summary>
        public int[] Cells => _cells;

        /// <summary>The bits of the cell at a map grid position; 0 outside.</summary>
        public int AtGridPosition(Point p)
        {
            int x = p.X - Origin.X, y = p.Y - Origin.Y;
            return x < 0 || y < 0 || x >= Width || y >= Height ? 0 : _cells[y * Width + x];
        }

        /// <summary>Sets a cell (map grid position) to <paramref name="value"/>, or adds its bits unless <paramref name="override"/>; cells outside are left.</summary>
        public void SetGridPosition(Point p, int value, bool @override)
        {
            int x = p.X - Origin.X, y = p.Y - Origin.Y;
            if (x < 0 || y < 0 || x >= Width || y >= Height) return;
            _cells[y * Width + x] = @override ? value : _cells[y * Width + x] | value;
        }
    }

    /// <summary>Grid of cells (in grid units) with collision layers and floor kinds.</summary>
    public class Map
    {
        private readonly MapTile[] _tiles;

        public readonly int Width;
        public readonly int Height;

        public Map(int width, int height)
        {
            Width = width;
            Height = height;
            _tiles = new MapTile[width * height];
        }

        public bool IsInsideGrid(int x, int y) => x >= 0 && y >= 0 && x < Width && y < Height;

        /// <summary>The cell at (x, y); outside the grid, an empty cell.</summary>
        public MapTile GetGridMap(int x, int y) => IsInsideGrid(x, y) ? _tiles[y * Width + x] : default;

        /// <summary>Collision layers of the cell at (x, y).</summary>
        public int At(int x, int y) => GetGridMap(x, y).CollisionType;
        public int At(Point p) => At(p.X, p.Y);

        public bool HasCollision(int x, int y, int mask) => (At(x, y) & mask) != 0;

        public int FloorAt(int x, int y) => GetGridMap(x, y).Floor;
        public int FloorAt(Point p) => FloorAt(p.X, p.Y);

        public void SetFloorAt(int x, int y, int floor)
        {
            if (IsInsideGrid(x, y)) _tiles[y * Width + x].Floor = floor;
        }

        /// <summary>Sets the floor of every cell of <paramref name="area"/> (grid units).</summary>
        public void SetFloorAt(IntRectangle area, int floor)
        {
            for (int x = area.X; x < area.X + area.Width; x++)
                for (int y = area.Y; y < area.Y + area.Height; y++)
                    SetFloorAt(x, y, floor);
        }

        /// <summary>Marks the cell as holding <paramref name="layer"/>: replacing its layers when <paramref name="override"/>, else adding to them.</summary>
        public void SetOccupiedAsStatic(int x, int y, int layer, bool @override = false)
        {
            if (!IsInsideGrid(x, y)) return;
            ref MapTile tile = ref _tiles[y * Width + x];
            tile.CollisionType = @override ? layer : tile.CollisionType | layer;
        }

        public void SetUnoccupied(int x, int y, int layer)
        {
            if (IsInsideGrid(x, y)) _tiles[y * Width + x].CollisionType &= ~layer;
        }
    }
}

namespace Murder.Core.Physics
{
    /// <summary>An item of the spatial index: an entity, what is kept about it and its bounds.</summary>
    public readonly struct NodeInfo<T>
    {
        public readonly int EntityId;
        public readonly T EntityInfo;
        public readonly Rectangle BoundingBox;

        public NodeInfo(int entityId, T entityInfo, Rectangle boundingBox)
        {
            EntityId = entityId;
            EntityInfo = entityInfo;
            BoundingBox = boundingBox;
        }
    }

    /// <summary>Items found by the area they cover.</summary>
    public class QTNode<T>
    {
        private readonly Dictionary<int, NodeInfo<T>> _items = new();

        public int Count => _items.Count;

        /// <summary>Adds the entity, or moves it when it is already there.</summary>
        public void Insert(int entityId, T info, Rectangle boundingBox) => _items[entityId] = new(entityId, info, boundingBox);

        public bool Remove(int entityId) => _items.Remove(entityId);

        public void Clear() => _items.Clear();

        /// <summary>Adds to <paramref name="result"/> every item whose bounds touch <paramref name="area"/>.</summary>
        public void Retrieve(Rectangle area, List<NodeInfo<T>> result)
        {
            foreach (NodeInfo<T> item in _items.Values)
            {
                if (item.BoundingBox.Touches(area)) result.Add(item);
            }
        }
    }

    /// <summary>The world's spatial index of colliders and push-away areas.</summary>
    public class Quadtree
    {
        public readonly QTNode<Entity> Collision = new();
        public readonly QTNode<(Entity entity, Vector2 position, PushAwayComponent pushAway, Vector2 velocity)> PushAway = new();

        /// <summary>The world's quadtree, made the first time it is asked for.</summary>
        public static Quadtree GetOrCreateUnique(World world)
        {
            if (world.TryGetUnique<QuadtreeComponent>() is QuadtreeComponent component)
            {
                return component.Quadtree;
            }

            Quadtree quadtree = new();
            world.AddEntity(new QuadtreeComponent(quadtree));
            return quadtree;
        }

        public void GetCollisionEntitiesAt(Rectangle area, List<NodeInfo<Entity>> result) => Collision.Retrieve(area, result);
    }
}
