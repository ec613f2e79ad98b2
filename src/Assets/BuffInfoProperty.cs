/*
 * Neutral, the only value, is zero and so the default.
 */
namespace Road.Assets;

public enum BuffInfoProperty
{
    Neutral,
}
