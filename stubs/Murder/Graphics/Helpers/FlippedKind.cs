// Stand-in for the engine's flip of an animation (Murder.Helpers.FlippedKind), written from this game's calls.
namespace Murder.Helpers;

/// <summary>How an animation is mirrored when it is drawn.</summary>
public enum FlippedKind
{
    None,
    FlipH
}
