/*
 * Describes a robot spider with a size, a time from which it can merge, and a broken flag; the one
 * constructor sets all three.
 */
using Bang.Components;

namespace Road.Components;

public readonly struct RobotSpiderComponent : IComponent
{
    public readonly int Size = 0;

    public float CanMergeTime { get; init; } = 0;

    public bool Broken { get; init; } = false;

    public RobotSpiderComponent(int size, float canMergeTime, bool broken)
    {
        Size = size;
        CanMergeTime = canMergeTime;
        Broken = broken;
    }
}
