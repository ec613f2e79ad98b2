using Bang.Components;

namespace Road.Components;

/// <summary>
/// Adjusts its position in a wave, along with any other adjustments
/// to the transform position.
/// </summary>
public readonly struct WavyMovementComponent(float amplitude, float frequency, float phaseShift, float rotation, float horizontalMovement, float verticalMovement) : IComponent
{
    /// <summary>
    /// Rotation is the fourth constructor argument but is declared last; match arguments by name.
    /// </summary>
    public readonly float Amplitude = amplitude;
    public readonly float Frequency = frequency;
    public readonly float PhaseShift = phaseShift;
    public readonly float HorizontalMovement = horizontalMovement;
    public readonly float VerticalMovement = verticalMovement;
    public readonly float Rotation = rotation;
}
