using Bang.Components;

namespace Road.Components.Damage;

/// <summary>
/// Enemies with this on death will not play the destroy sprite animation and delete automatically. 
/// </summary>
public readonly struct DontDestroyOnDeathComponent : IComponent
{
    /// <summary>
    /// Marker with no data.
    /// </summary>
    public DontDestroyOnDeathComponent()
    {
    }
}
