using Bang.Components;
using Murder.Attributes;
using System.Collections.Immutable;

namespace Road.Components.Damage;

public readonly struct ForceCorpseOnKillComponent : IComponent
{
    [Tooltip("Play animation sequence before spawning corpse")]
    public readonly ImmutableArray<string> PlayAnimations = ImmutableArray<string>.Empty;

    
    /// <summary>
    /// Waits this long after the animations end before the corpse; 0 by default.
    /// </summary>
    [Tooltip("Extra time to wait after all animations are complete")]
    public readonly float ExtraWait = 0;

    /// <summary>
    /// When killed, this will ignore any death animations and enforce a corpse.
    /// </summary>
    public ForceCorpseOnKillComponent()
    {        
    }
    
    /// <summary>
    /// When killed, this will ignore any death animations and enforce a corpse.
    /// </summary>
    public ForceCorpseOnKillComponent(ImmutableArray<string> playAnimations)
    {
        // ExtraWait stays 0 with this constructor.
        PlayAnimations = playAnimations;
    }
}
