using Bang.Components;

namespace Road.Components.Blueprints;

/// <summary>
/// Properties of the area of a blueprint.
/// </summary>
public readonly struct BlueprintAreaPropertiesComponent : IComponent
{
    public readonly BlueprintAreaFlags Flags;

    public BlueprintAreaPropertiesComponent(BlueprintAreaFlags flags)
    {
        Flags = flags;
    }
}
