using Bang.Components;
using Murder.Assets;
using Murder.Core;
using System.Collections.Immutable;

namespace Road.Components;

/// <summary>
/// Extra choices shown in the npc menu; each sends its message to this entity.
/// </summary>
public readonly struct NpcOptionsComponent : IComponent
{
    public readonly ImmutableArray<NpcOption> Choices = ImmutableArray<NpcOption>.Empty;

    public NpcOptionsComponent() { }

    public NpcOptionsComponent(ImmutableArray<NpcOption> choices)
    {
        Choices = choices;
    }

    /// <summary>
    /// One choice: its label, its icon and the message it sends (none for no action).
    /// </summary>
    public readonly record struct NpcOption(LocalizedString Label, Portrait Icon, IMessage? Message);
}
