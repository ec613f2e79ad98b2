/*
 * Dialogue reaction kinds; Balloon is zero, the default, and Sword is one.
 */
namespace Road.Components.Dialogues;

public enum ReactWithDialogueKind
{
    Balloon,
    Sword,
}
