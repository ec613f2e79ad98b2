using Bang.Components;

namespace Road.Components;

/// <summary>
/// Asks for this blueprint to be disassembled.
/// </summary>
public readonly struct DisassembleBlueprintComponent : IComponent { }
