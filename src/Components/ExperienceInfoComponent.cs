/*
 * Wraps an ExperienceInfo, built either from a trace Guid and an amount or by its parameterless
 * constructor.
 */
using Bang.Components;
using Road.Core;

namespace Road.Components;

public readonly struct ExperienceInfoComponent : IComponent
{
    public readonly ExperienceInfo Info = new();

    public ExperienceInfoComponent(Guid trace, int amount)
    {
        Info = new(trace, amount);
    }

    public ExperienceInfoComponent()
    {
        Info = new();
    }
}
