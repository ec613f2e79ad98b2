/*
 * Two values, with Female as zero and so the default.
 */
namespace Road.Assets;

public enum Gender
{
    Female,
    Male,
}
