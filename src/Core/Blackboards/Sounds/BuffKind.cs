/*
 * Buff kinds; Positive is zero, so it is the default value.
 */
namespace Road.Core.Blackboards.Sounds;
public enum BuffKind
{
    Positive,
    Neutral,
    Negative,
}
