/*
 * Records when a drop shadow was disabled and whether it is being restored. Both fields are left
 * out of JSON.
 */
using System.Text.Json.Serialization;
using Bang.Components;
using Murder;
using Murder.Components;
using Murder.Serialization;

namespace Road.Components;

public readonly struct DisableDropShadowComponent : IComponent
{
    [JsonIgnore]
    public readonly float StartTime = 0;

    [JsonIgnore]
    public readonly bool Restoring = false;

    /// <summary>
    /// Constructors without a time argument stamp Game.Now at creation, so new() marks the current
    /// game time.
    /// </summary>
    public DisableDropShadowComponent()
    {
        StartTime = Game.Now;
        Restoring = false;
    }

    public DisableDropShadowComponent(bool restoring)
    {
        StartTime = Game.Now;
        Restoring = restoring;
    }

    public DisableDropShadowComponent(float time, bool restoring)
    {
        StartTime = time;
        Restoring = restoring;
    }

    public DisableDropShadowComponent(float time)
    {
        StartTime = time;
        Restoring = false;
    }
    
}
