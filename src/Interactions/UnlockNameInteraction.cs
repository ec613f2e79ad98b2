/*
 * Stores each configured name as a string on the save's blackboard tracker. The fact's blackboard
 * and name form the key, and its localized string is the value. An empty Names array changes
 * nothing.
 */
using Bang.Interactions;
using Murder.Core.Dialogs;
using Murder.Assets;
using System.Collections.Immutable;

namespace Road.Interactions;

/// <summary>
/// Writes each localized name into its fact.
/// </summary>
public readonly struct UnlockNameInteraction : IInteraction
{

    public readonly ImmutableArray<UnlockName> Names = ImmutableArray<UnlockName>.Empty;

    public UnlockNameInteraction() { }

    public void Interact(Bang.World world, Bang.Entities.Entity interactor, Bang.Entities.Entity? interacted)
    {
        var save = Road.Services.SaveServices.GetOrCreateSave();
        foreach (UnlockName name in Names)
        {
            // Entries are written in array order, so a later entry for the same fact overwrites an
            // earlier one.
            save.BlackboardTracker.SetString(name.Fact.Blackboard, name.Fact.Name, name.Value);
        }
    }
}

/// <summary>
/// Pairs one blackboard fact with the localized string that gets written into it.
/// </summary>
public readonly struct UnlockName
{
    public readonly Fact Fact = new();
    public readonly LocalizedString Value = new();

    public UnlockName() { }
}
