/*
 * Copies engine sound ids, parameter ids and spatial attributes field by field into FMOD
 * structures, and FMOD GUIDs back into sound ids. The sound player uses these to pass its values
 * to FMOD Studio calls.
 */
using Murder.Core.Sounds;
using System.Numerics;

namespace Road.Core.Sounds.Fmod;

/// <summary>
/// Conversions between the sound bank's FMOD values and the engine's sound values.
/// </summary>
public static class FmodExtensions
{
    public static SoundEventId ToSoundId(this FMOD.GUID guid) =>
        new() { Data1 = guid.Data1, Data2 = guid.Data2, Data3 = guid.Data3, Data4 = guid.Data4 };

    public static FMOD.GUID ToFmodGuid(this SoundEventId id) =>
        new() { Data1 = id.Data1, Data2 = id.Data2, Data3 = id.Data3, Data4 = id.Data4 };

    /// <summary>
    /// A parameter id has only two fields, copied into FMOD's data1 and data2.
    /// </summary>
    public static FMOD.Studio.PARAMETER_ID ToFmodId(this ParameterId id) =>
        new() { data1 = id.Data1, data2 = id.Data2 };

    public static FMOD.ATTRIBUTES_3D ToFmodAttributes(this SoundSpatialAttributes attributes) => new()
    {
        position = ToVector(attributes.Position),
        velocity = ToVector(attributes.Velocity),
        forward = ToVector(attributes.Forward),
        up = ToVector(attributes.Up)
    };

    /// <summary>
    /// Each component is copied unchanged, with no axis flipped or scaled.
    /// </summary>
    private static FMOD.VECTOR ToVector(Vector3 v) => new() { x = v.X, y = v.Y, z = v.Z };
}
