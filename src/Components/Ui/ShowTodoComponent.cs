/*
 * Unique, runtime-only state of the to-do display: whether it is folded or unfolded, plus a time
 * value passed in with that state. The entity is not saved.
 */
using Bang.Components;
using Murder.Attributes;
using Murder.Utilities.Attributes;

namespace Road.Components.Ui;

[Unique]
[RuntimeOnly]
[DoNotPersistEntityOnSave]
public readonly struct ShowTodoComponent : IComponent
{
    public enum FoldStyle
    {
        Folded,
        Unfolded
    }

    public readonly FoldStyle Style;

    public readonly float Time;

    public ShowTodoComponent(FoldStyle style, float time)
    {
        Style = style;
        Time = time;
    }
}
