/*
 * Bit flags for NPC sprites; beside None, zero, only IgnoreFacing is defined.
 */
namespace Road.Assets;

[Flags]
public enum NpcSpriteInformation {
    None = 0,
    IgnoreFacing = 1 << 0,
}
