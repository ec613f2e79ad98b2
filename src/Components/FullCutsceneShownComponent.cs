/*
 * Unique, runtime-only marker with an integer offset, 0 by default, which the constructor sets.
 */
using Bang.Components;
using Murder.Utilities.Attributes;

namespace Road.Components
{
    [Unique, RuntimeOnly]
    public readonly struct FullCutsceneShownComponent : IComponent
    {
        public readonly int Offset = 0;
        public FullCutsceneShownComponent(int offset)
        {
            Offset = offset;
        }
    }
}
