/*
 * Runtime-only and never saved with its entity; pairs a transition duration with the render target
 * texture it uses.
 */
using Murder.Diagnostics;
using Bang.Components;
using Murder.Attributes;
using Murder.Utilities.Attributes;
using Microsoft.Xna.Framework.Graphics;

namespace Road.Components.Effects;

[DoNotPersistEntityOnSave, RuntimeOnly]
public readonly struct SlowTransitionComponent : IComponent
{
    public readonly float Duration;
    /// <summary>
    /// Held by reference as a graphics resource.
    /// </summary>
    public readonly RenderTarget2D Texture;

    public SlowTransitionComponent(float duration, RenderTarget2D texture)
    {
        Duration = duration;
        Texture = texture;
    }
}
