using Bang.Components;
using Murder.Components;
using System.Collections.Immutable;

namespace Road.Components;

/// <summary>
/// Dialogues from these origins do not override the dialogue of this npc.
/// </summary>
public readonly struct SkipOverridingDialogueComponent : IComponent
{
    public readonly ImmutableHashSet<SituationOrigin> Skip = ImmutableHashSet<SituationOrigin>.Empty;

    public SkipOverridingDialogueComponent() { }

    public SkipOverridingDialogueComponent(ImmutableHashSet<SituationOrigin> skip)
    {
        Skip = skip;
    }
}
