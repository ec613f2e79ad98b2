using Bang.Components;
using Murder.Assets;

namespace Road.Components;

/// <summary>
/// A boss, whose health bar is shown with its name.
/// </summary>
public readonly struct BossComponent : IComponent
{
    public readonly LocalizedString Name;

    public BossComponent(LocalizedString name)
    {
        Name = name;
    }
}
