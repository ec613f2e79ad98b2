/*
 * FMOD id kinds start at 1, so the default zero matches no member.
 */
namespace Road.Attributes
{
    public enum FmodIdKind
    {
        Event = 1,
        Bus = 2,
        Vca = 3
    }
}
