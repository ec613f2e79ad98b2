/*
 * Recipe learning flags; Notify is bit 0, value one, and None is zero.
 */
namespace Road.Interactions;

[Flags]
public enum LearnRecipeFlags
{
    None = 0,
    Notify = 1 << 0,
}
