/*
 * Starts a screen zoom from From to To over Duration through RoadEffectServices. With the
 * defaults, both ends are 1 and Duration is 0.
 */
using Bang.Entities;
using Bang.Interactions;

using Road.Services;

namespace Road.Interactions
{
    /// <summary>
    /// Triggers set screen zoom.
    /// </summary>
    public readonly struct SetZoomInteraction : IInteraction
    {
        public readonly float Duration;
        public readonly float From = 1;
        public readonly float To = 1;

        public SetZoomInteraction() { }

        public void Interact(Bang.World world, Entity interactor, Entity? interacted)
        {
            RoadEffectServices.StartZoom(world, From, To, Duration);
        }
    }
}
