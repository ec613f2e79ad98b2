/*
 * Selects a style for random rotation, which is All8 unless set in data.
 */
using Bang.Components;
using Murder.Utilities.Attributes;

namespace Road.Components;

[CustomName("\uF021 Random Rotation")]
public readonly struct RandomRotationComponent : IComponent
{
    public readonly RotateStyle Style = RotateStyle.All8;

    public RandomRotationComponent()
    {
    }
}
