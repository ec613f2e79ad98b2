using Bang.Components;
using Murder.Attributes;
using Murder.Utilities.Attributes;

namespace Road.Components.Pinball;

/// <summary>
/// PinballRotation class that represents the rotation of a flipper.
/// This is used to calculate the speed and bounce of the ball when it hits the flipper.
/// Used by CalculateBounceOnPinballField system.
/// </summary>
[DoNotPersistOnSave, RuntimeOnly]
public readonly struct PinballRotationComponent : IComponent
{
    /// <summary>
    /// Both angles are set together, so the change between frames comes from Angle minus
    /// PreviousAngle.
    /// </summary>
    public readonly float Angle;
    public readonly float PreviousAngle;

    public PinballRotationComponent(float angle, float angularVelocity)
    {
        Angle = angle;
        // The parameter named angularVelocity is stored as the previous angle; callers must pass
        // an angle here.
        PreviousAngle = angularVelocity;
    }
}
