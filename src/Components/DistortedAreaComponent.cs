/*
 * Holds an outer and an inner radius for a distorted area, both zero when built with new().
 */
using Bang.Components;

namespace Road.Components
{
    public readonly struct DistortedAreaComponent : IComponent
    {
        public readonly float AreaRadius = 0;

        public readonly float InnerAreaRadius = 0;

        public DistortedAreaComponent()
        {
        }
    }
}
