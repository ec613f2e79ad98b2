/*
 * Two flags, both true by default, that turn off rain drops and rain for the entity.
 */
using Bang.Components;

namespace Road.Components
{
    public readonly struct BlockRainComponent : IComponent
    {
        public readonly bool NoRainDrops = true;

        public readonly bool NoRain = true;

        public BlockRainComponent()
        {
        }
    }
}
