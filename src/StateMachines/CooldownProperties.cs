/*
 * Holds two serialized lists of interactive components, one for going on cooldown and one for
 * coming back from it. Both start empty.
 */
using System.Collections.Immutable;
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Murder.Attributes;
using Murder.Core;
using Murder.Save;
using Murder.Serialization;

using Murder.Utilities;
using Murder.Messages;

using System.Runtime.CompilerServices;

using Murder.Diagnostics;

namespace Road.StateMachines;

public readonly struct CooldownProperties
{
    [Serialize]
    public readonly ImmutableArray<IInteractiveComponent> OnCooldown = ImmutableArray<IInteractiveComponent>.Empty;
    
    [Serialize]
    public readonly ImmutableArray<IInteractiveComponent> BackFromCooldown = ImmutableArray<IInteractiveComponent>.Empty;

    /// <summary>
    /// This empty constructor is what runs the field initializers; default(CooldownProperties)
    /// skips it and leaves both arrays default.
    /// </summary>
    public CooldownProperties()
    {
    }
}
