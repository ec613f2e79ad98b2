/*
 * Three NPC moods as sequential ordinals, with Neutral as the zero default.
 */
namespace Road.Assets;
public enum NpcMood {
    Neutral,
    Upset,
    Sad,
}
