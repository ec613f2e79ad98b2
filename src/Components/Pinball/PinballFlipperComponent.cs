using Bang.Components;

namespace Road.Components.Pinball;

/// <summary>
/// PinballFlipper class that represents a flipper.
/// This flipper has a radius that scales and a speed that changes in both directions.
/// The rotation of the visual is done with PixelStretchComponent.
/// </summary>
public readonly struct PinballFlipperComponent : IComponent
{
    /// <summary>
    /// Radius tapers from RadiusStart at the pivot to RadiusEnd at the tip, 4 down to 2 across a
    /// length of 10.
    /// </summary>
    public readonly float RadiusStart = 4;
    public readonly float RadiusEnd = 2;
    public readonly float Length = 10;
    
    // Angle between the flipper and the floor when it's at rest.
    public readonly float RestAngle = 15; 
    
    // How far the flipper will rotate when hit.
    public readonly float MaxRotation = -45;
    
    // How fast the flipper will return to its rest position.
    public readonly float FlipInDuration = 0.05f;
    
    // How fast the flipper will rotate to its max rotation.
    public readonly float FlipOutDuration = 0.15f;
    
    /// <summary>
    /// Side of the field; false means a right flipper unless changed in data.
    /// </summary>
    public readonly bool IsLeft = false;

    public PinballFlipperComponent() { }
}
