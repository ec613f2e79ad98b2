/*
 * Dialogue moods; Happy is zero, so it is the default.
 */
namespace Road.Core.Sounds;
public enum DialogueMood
{
    Happy,
    Romantic,
    Sad,
}
