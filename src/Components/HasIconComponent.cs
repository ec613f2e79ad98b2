using Murder.Core;
using Bang.Components;

namespace Road.Components;

/// <summary>
/// Indicates that the entity or sibling has an icon that should be represented in the gameplay ui.
/// </summary>
public readonly struct HasIconComponent : IComponent
{
    /// <summary>
    /// Icon
    /// </summary>
    public readonly Portrait Icon = new Portrait();

    /// <summary>
    /// Which kind/location of icon to render
    /// </summary>
    public readonly HasIconKind Kind = HasIconKind.None;
    /// <summary>
    /// Icon is a new Portrait and Kind is None unless a constructor sets them.
    /// </summary>
    public HasIconComponent() { }

    public HasIconComponent(Portrait icon)
    {
        Icon = icon;
    }

    /// <summary>
    /// Chains to the icon constructor, then sets Kind.
    /// </summary>
    public HasIconComponent(Portrait icon, HasIconKind kind) : this(icon)
    {
        Kind = kind;
    }
}
