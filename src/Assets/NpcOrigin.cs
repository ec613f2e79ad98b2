/*
 * Six NPC origins as sequential ordinals; Island is zero, the default.
 */
namespace Road.Assets;

public enum NpcOrigin {
    Island,
    City,
    Neverway,
    Thaumerian,
    Ykros,
    Cross,
}
