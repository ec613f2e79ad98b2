/*
 * Immutable pairing of a parameter label string with a float value, both set only by the
 * constructor.
 */
using Murder.Core.Sounds;

namespace Road.Core.Sounds.Fmod;

public readonly struct ParameterLabel
{
    public readonly string Label;
    public readonly float Value;

    public ParameterLabel(string label, float value)
    {
        Label = label;
        Value = value;
    }
}
