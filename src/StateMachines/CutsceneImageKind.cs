/*
 * Playback mode for a cutscene image: AutomaticallyGoToNext, the 0 default, or Loop.
 */
namespace Road.StateMachines;

public enum CutsceneImageKind
{
    AutomaticallyGoToNext,
    Loop,
}
