/*
 * Pairs a dialogue situation with how the reaction is shown, defaulting to a balloon.
 */
using Murder.Components;
using Bang.Components;

namespace Road.Components.Dialogues;

public readonly struct ReactWithDialogueComponent : IComponent
{
    public readonly SituationComponent Situation = new();
    public readonly ReactWithDialogueKind Kind = ReactWithDialogueKind.Balloon;

    public ReactWithDialogueComponent()
    {        
    }
    
    public ReactWithDialogueComponent(SituationComponent situation)
    {
        Situation = situation;
    }
    
    /// <summary>
    /// Chains to the situation-only constructor, then replaces the balloon default with the given
    /// kind.
    /// </summary>
    public ReactWithDialogueComponent(SituationComponent situation, ReactWithDialogueKind kind) 
        : this(situation)
    {
        Kind = kind;
    }
}
