/*
 * Workbench ids from Workbench, zero, to Press, 14; Unused1 holds ordinal 12.
 */
namespace Road.Core;

public enum WorkbenchId
{
    Workbench,
    Study,
    TinkererDesk,
    Tailor,
    Sawmill,
    Oven,
    Forge,
    Compost,
    IndoorPlanner,
    Carpenter,
    Chemical,
    Bioreactor,
    Unused1,
    PressureCooker,
    Press
}
