/*
 * Immutable description of how an interaction is shown and what it costs. The constructors each
 * fill a different subset of the values, and the rest keep their initializers. WithName returns a
 * copy in which only the name is changed.
 */
using Murder.Assets;
using Murder.Attributes;
using Murder.Core.Smart;
using Road.Assets.Inventory;

namespace Road.Core;

public readonly struct InteractionInfo
{
    public LocalizedString LocalizedName { get; init; } = new();

    public Murder.Core.Portrait ? InteractionIcon { get; init; } = null;

    [Tooltip("How long does it take to harvest this resource")]
    public readonly float ProcessingTime = 0;

    public readonly bool AutomaticProcessing = false;

    public readonly SmartFloat TotalStaminaCost = new();

    public readonly AnimationOverloadInfo ? AnimationOverload;
    public ExperienceInfo? Experience { get; init; } = null;

    public readonly bool DoNotVibrate = false;

    public InteractionInfo()
    {
    }

    /// <summary>
    /// The full constructor is private. The public overload with four arguments routes through it
    /// with automatic processing forced to false. Chaining to this() applies the field initializers
    /// first.
    /// </summary>
    private InteractionInfo(LocalizedString interactionName, float processingTime, bool automaticProcessing, float staminaCost, ExperienceInfo? experience) : this()
    {
        LocalizedName = interactionName;
        ProcessingTime = processingTime;
        AutomaticProcessing = automaticProcessing;
        // The plain float cost is wrapped in a smart float.
        TotalStaminaCost = new(staminaCost);
        Experience = experience;
    }

    public InteractionInfo(LocalizedString interactionName, float processingTime, float staminaCost, ExperienceInfo? experience) : this(interactionName, processingTime, false, staminaCost, experience)
    {
    }

    public InteractionInfo(LocalizedString interactionName) : this()
    {
        LocalizedName = interactionName;
    }

    /// <summary>
    /// This is the only constructor that sets an icon. The processing time, cost and experience
    /// keep their defaults.
    /// </summary>
    public InteractionInfo(LocalizedString interactionName, Murder.Core.Portrait? interactionIcon)
    {
        LocalizedName = interactionName;
        InteractionIcon = interactionIcon;
    }

    /// <summary>
    /// The with expression copies every other value, including the readonly fields, so the original
    /// is left unchanged.
    /// </summary>
    public InteractionInfo WithName(LocalizedString name)
    {
        InteractionInfo copy = this with { LocalizedName = name };
        return copy;
    }
}
