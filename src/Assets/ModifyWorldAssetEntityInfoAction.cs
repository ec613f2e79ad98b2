/*
 * Seven ways to change an entity in a world asset; Delete is zero, the default.
 */
namespace Road.Assets;

public enum ModifyWorldAssetEntityInfoAction {
    Delete,
    RemoveComponent,
    Replace,
    ActivateChild,
    AddOrModifyComponent,
    DeactivateChild,
    AddEntityAtAnchor,
}
