/*
 * Repeat intervals; Day comes last at 4, so ordinals don't follow interval length.
 */
namespace Road.Assets;

public enum RepeatEvery {
    Never,
    Week,
    Month,
    Year,
    Day,
}
