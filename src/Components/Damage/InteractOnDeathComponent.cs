/*
 * Carries one optional interactive component for an entity's death. The parameterless constructor
 * leaves it null, and the other constructor sets it from its argument.
 */
using Bang;
using Bang.Components;
using Bang.Systems;
using Bang.Entities;
using Bang.Contexts;
using Murder;
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Components.Graphics;
using Murder.Diagnostics;
using Road.Components;
using Road.Components.Graphics;
using Road.Components.Interactions;
using Road.Components.Objects;
using Road.Services;
using Bang.Interactions;

namespace Road.Components.Damage;

public readonly struct InteractOnDeathComponent : IComponent
{
    // Interaction
    public readonly IInteractiveComponent? SimpleInteraction = null;
    
    public InteractOnDeathComponent()
    {        
    }

    /// <summary>
    /// SimpleInteraction is nullable, so code reading it must handle the null left by the
    /// parameterless constructor.
    /// </summary>
    public InteractOnDeathComponent(IInteractiveComponent simpleInteraction)
    {
        SimpleInteraction = simpleInteraction;
    }
}
