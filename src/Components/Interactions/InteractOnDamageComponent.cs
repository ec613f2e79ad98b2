/*
 * Holds an optional interaction and a set of property flags for damage, both empty by default.
 */
using Bang.Components;
using Bang.Interactions;

namespace Road.Components.Interactions;

/// <summary>
/// Interact on damage
/// </summary>
public readonly struct InteractOnDamageComponent : IComponent
{
    // Interaction
    public readonly IInteractiveComponent? SimpleInteraction = null;
    public readonly InteractOnDamageProperties Properties = InteractOnDamageProperties.None;
    
    public InteractOnDamageComponent()
    {        
    }

    /// <summary>
    /// Sets only the interaction, so Properties stays None.
    /// </summary>
    public InteractOnDamageComponent(IInteractiveComponent simpleInteraction)
    {
        SimpleInteraction = simpleInteraction;
    }
}
