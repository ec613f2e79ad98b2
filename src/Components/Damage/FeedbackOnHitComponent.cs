using Bang.Components;

namespace Road.Components.Damage;

public readonly struct FeedbackOnHitComponent : IComponent
{
    /// <summary>
    /// How much it'll squish.
    /// </summary>
    public readonly float SquishAmount = 0.1f;

    /// <summary>
    /// How long the squish will last.
    /// </summary>
    public readonly float SquishDuration = 0.15f;

    /// <summary>
    /// Applied to AgentVelocity.Z. 0 means won't change from current Z.
    /// </summary>
    public readonly float ZVelocity = 0f;
    public FeedbackOnHitComponent()
    {        
    }
}
