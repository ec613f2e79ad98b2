using Bang.Components;
using Murder.Attributes;
using Murder.Serialization;
using Road.Core.Inventory;
using Road.Core;

namespace Road.Components;

/// <summary>
/// Used when equipping to-be-held items. Effects with reset after death or leaving area (aka <see cref="ItemEffectFlags.CarriedItem"/>) will be kept.
/// </summary>
[DoNotPersistOnSave]
public readonly struct PendingItemEffectComponent : IComponent
{
    /// <summary>
    /// Effect waiting to be applied when the held item is equipped; never written to saves.
    /// </summary>
    public readonly PlayerEffect Effect;
    public PendingItemEffectComponent(PlayerEffect effect) => Effect = effect;
}
