/*
 * Death actions; DoNothing is zero, so it is the default value.
 */
namespace Road.Components;

public enum OnDeathAction
{
    DoNothing,
    DestroySelf,
    DestroyParent,
    MessageParent,
    MessageSelf,
    InteractSelf,
}
