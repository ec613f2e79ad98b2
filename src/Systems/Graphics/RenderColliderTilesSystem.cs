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
        /// Bounding boxes that CheckForCollision tests against. Nothing shown here fills the list,
        /// so until it is filled every check returns false.
        /// </summary>
        private readonly List<IntRectangle> _boundingBoxesCache = new();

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
