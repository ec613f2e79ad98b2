/*
 * Holds which WorkbenchId this entity has, Workbench by default.
 */
using Bang.Components;
using Road.Core;

namespace Road.Components;

public readonly struct WorkbenchIdComponent : IComponent
{
    public readonly WorkbenchId Id = WorkbenchId.Workbench;

    public WorkbenchIdComponent() { }
}
