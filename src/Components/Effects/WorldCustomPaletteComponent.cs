/*
 * Palette override marked Unique: it holds a priority, palette and cozy palette names, an optional
 * filter with its amount, and an optional cutscene border colour.
 */
using Murder;
using Murder.Data;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Murder.Core.Graphics;
using Murder.Assets;
using Bang.Components;

namespace Road.Components.Effects;

[Unique]
public readonly struct WorldCustomPaletteComponent : IComponent
{
    public int Priority { get; init; } = 0;

    public string Palette { get; init; } = string.Empty;

    public string CozyPalette { get; init; } = string.Empty;
    /// <summary>
    /// A readonly field rather than an init property, so object initializers cannot set it.
    /// </summary>
    public readonly bool CozyUiPalette = false;
    public string? Filter { get; init; } = null;
    public float? FilterAmount { get; init; } = null;

    public Color? CustomCutsceneBorderColor { get; init; } = null;

    public WorldCustomPaletteComponent()
    {
    }

    /// <summary>
    /// Chains to the parameterless constructor so the other defaults apply, then replaces Palette.
    /// </summary>
    public WorldCustomPaletteComponent(string palette) : this()
    {
        Palette = palette;
    }
}
