/*
 * Unique, runtime-only marker with no data; its entity is not saved.
 */
using Bang.Components;
using Murder.Attributes;
using Murder.Utilities.Attributes;

namespace Road.Components
{
    [Unique, RuntimeOnly, DoNotPersistEntityOnSave]
    public readonly struct NoRainAllowedComponent : IComponent
    {
        public NoRainAllowedComponent()
        {
        }
    }
}
