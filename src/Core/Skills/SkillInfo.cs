/*
 * Wraps a single float setting for a skill with value equality, and turns known settings into
 * short display strings.
 */
using System.Numerics;

namespace Road.Core.Skills;

public readonly struct SkillInfo(float value)
{
    public readonly float Value = value;

    public static bool operator ==(SkillInfo a, SkillInfo b)
    {
        return a.Value == b.Value;
    }

    public static bool operator !=(SkillInfo a, SkillInfo b)
    {
        return a.Value != b.Value;
    }

    /// <summary>
    /// Lets float values be used wherever a SkillInfo is expected, such as dictionary values.
    /// </summary>
    public static implicit operator SkillInfo(float value)
    {
        return new SkillInfo(value);
    }

    public bool Equals(SkillInfo other)
    {
        return other.Value == Value;
    }

    public override bool Equals(object? obj)
    {
        if (obj is SkillInfo o)
        {
            return Equals(o);
        }

        return false;
    }

    public override int GetHashCode()
    {
        return Value.GetHashCode();
    }

    public override string ToString()
    {
        return Value.ToString();
    }
}

public static class SkillInfoHelper
{
    /// <summary>
    /// Returns an empty string for keys without a format. Values use the current culture: Cooldown
    /// 2.5 gives "2.5s cooldown", and Count 3.6 rounds to "4 hits".
    /// </summary>
    internal static string GetDescription(SkillInfoId key, SkillInfo info)
    {
        return key switch
        {
            SkillInfoId.Cooldown => $"{info.Value:0.0}s cooldown",
            SkillInfoId.CooldownFast => $"{info.Value:0.0}s interval",
            SkillInfoId.Count => $"{info.Value:0} hits",
            SkillInfoId.Damage => $"{info.Value:0} damage",
            _ => string.Empty
        };
    }
}
