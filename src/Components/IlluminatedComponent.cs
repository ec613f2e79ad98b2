/*
 * Tracks which entities currently illuminate this one as an immutable set of entity ids. It exists
 * only at runtime and is not saved. With and Without return updated copies rather than changing
 * the set in place.
 */
using Bang.Components;
using Murder.Attributes;
using Murder.Utilities.Attributes;
using System.Collections.Immutable;

namespace Road.Components;

/// <summary>
/// Entities that "wake up" when in touch of a ignite light
/// </summary>
[RuntimeOnly, DoNotPersistOnSave]
readonly struct IlluminatedComponent : IComponent
{
    public readonly ImmutableHashSet<int> Owners = ImmutableHashSet<int>.Empty;
    public IlluminatedComponent()
    { }
    public IlluminatedComponent(ImmutableHashSet<int> owners) => Owners = owners;
    public IlluminatedComponent(int owner) : this(ImmutableHashSet.Create(owner)) { }

    /// <summary>
    /// Adding an id that is already present returns this same value, so repeated calls add no
    /// duplicates.
    /// </summary>
    public IlluminatedComponent With(int entityId)
    {
        if (Owners.Contains(entityId))
        {
            return this;
        }

        return new(Owners.Add(entityId));
    }

    /// <summary>
    /// Removing an unknown id returns the component unchanged. Removing the last owner returns
    /// null, for example owners {4} without 4.
    /// </summary>
    public IlluminatedComponent? Without(int entityId)
    {
        if (!Owners.Contains(entityId))
        {
            return this;
        }

        var newOwners = Owners.Remove(entityId);

        if (newOwners.Count == 0)
        {
            return null;
        }

        return new(newOwners);
    }
}
