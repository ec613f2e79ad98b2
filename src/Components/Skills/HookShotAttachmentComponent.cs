/*
 * Chooses how a hook shot attachment pulls: the owner, the target, or neither, and pulls the owner
 * by default.
 */
using Bang.Components;

namespace Road.Components.Skills;

public readonly struct HookShotAttachmentComponent : IComponent
{
    /// <summary>
    /// Values are explicit, from 0 to 2.
    /// </summary>
    public enum PullStyle
    {
        PullOwner = 0,
        PullTarget = 1,
        DoNotPull = 2
    };

    public readonly PullStyle Pull = PullStyle.PullOwner;

    public HookShotAttachmentComponent()
    {        
    }
    
    public HookShotAttachmentComponent(PullStyle pull)
    {
        Pull = pull;
    }
}
