using Bang.Components;
using Murder.Attributes;

namespace Road.Components;

/// <summary>
/// Entrance is unique ID. By this ID you can identify where the player should start.
/// </summary>
public readonly struct EntranceIdComponent : IComponent
{
    /// <summary>
    /// Must be unique among entrances, since a matching id picks the player's start point.
    /// </summary>
    public readonly string Id = string.Empty;

    /// <summary>
    /// When true the entrance waits for an interaction to run its cutscene.
    /// </summary>
    [Tooltip("Whether this has a custom cutscene that must be triggered with an interaction")]
    public readonly bool UseCustomCutscene = false;
    public EntranceIdComponent()
    { }
}
