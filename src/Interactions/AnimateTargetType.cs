/*
 * Animation targets; None is zero, the default, and Player is one.
 */
namespace Road.Interactions;

public enum AnimateTargetType { None, Player }
