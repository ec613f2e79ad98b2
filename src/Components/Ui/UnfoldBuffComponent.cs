/*
 * Unique, runtime-only state of the buff display that is not saved with the entity. It records
 * whether the display is folded, unfolded or hidden, a time value, and a retract time that can be
 * set through an initializer.
 */
using Bang.Components;
using Murder.Attributes;
using Murder.Utilities.Attributes;

namespace Road.Components.Ui;

[Unique]
[RuntimeOnly]
[DoNotPersistEntityOnSave]
public readonly struct UnfoldBuffComponent : IComponent
{
    public enum FoldStyle
    {
        Folded,
        Unfolded,
        Hide
    }

    public readonly FoldStyle Style;

    public readonly float Time;

    /// <summary>
    /// Stays at -1 unless RetractTime is given in an object initializer.
    /// </summary>
    private readonly float _retractTime = -1;

    public float RetractTime { get => _retractTime; init => _retractTime = value; }

    public UnfoldBuffComponent(FoldStyle style, float time)
    {
        Style = style;
        Time = time;
    }
}
