/*
 * Describes loading with an animation: a list of progress strings, an optional list of batch and
 * Y-offset properties, and a flag for applying the load to child animators. The four-argument
 * constructor chains to the two-argument one for the progress and the flag, then sets Properties.
 */
using Bang.Components;
using Murder.Utilities.Attributes;
using System.Collections.Immutable;

namespace Road.Components;

public readonly struct LoadWithAnimationProperties
{

    /// <summary>
    /// Marked as a sprite batch reference and zero by default, as is YOffset.
    /// </summary>
    [SpriteBatchReference]
    public readonly int Batch = 0;

    public readonly int YOffset = 0;

    public LoadWithAnimationProperties() { }

    public LoadWithAnimationProperties(int gameplayBatch, int yOffset)
    {
        Batch = gameplayBatch;
        YOffset = yOffset;
    }
}

public readonly struct LoadWithAnimationComponent : IComponent
{
    public readonly ImmutableArray<string> Progress = [];
    /// <summary>
    /// Being nullable, this stays null when the component is built with the two-argument or the
    /// parameterless constructor, unlike Progress, which defaults to empty.
    /// </summary>
    public readonly ImmutableArray<LoadWithAnimationProperties>? Properties { get; init; }

    /// <summary>
    /// Whether this style of animation should search for children animator to load the
    /// progress from animations - for example, of a house.
    /// </summary>
    public readonly bool ApplyOnChildren = false;

    public LoadWithAnimationComponent() { }

    public LoadWithAnimationComponent(ImmutableArray<string> progress, ImmutableArray<LoadWithAnimationProperties> properties, bool applyOnChildren) : this(progress, applyOnChildren)
    {
        Properties = properties;
    }

    public LoadWithAnimationComponent(ImmutableArray<string> progress, bool applyOnChildren)
    {
        Progress = progress;
        ApplyOnChildren = applyOnChildren;
    }
}
