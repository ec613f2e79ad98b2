using Bang.Interactions;
using Murder.Core.Dialogs;
using Murder.Assets;
using System.Collections.Immutable;

namespace Road.Interactions;

/// <summary>
/// Carries only data; this type defines no Interact of its own.
/// </summary>
public readonly struct UnlockNameInteraction : IInteraction
{

    /// <summary>
    /// Each entry pairs a fact with the localized name it unlocks; empty by default.
    /// </summary>
    public readonly ImmutableArray<UnlockName> Names = ImmutableArray<UnlockName>.Empty;

    public UnlockNameInteraction() { }
}

public readonly struct UnlockName
{
    public readonly Fact Fact = new();
    public readonly LocalizedString Value = new();

    public UnlockName() { }
}
