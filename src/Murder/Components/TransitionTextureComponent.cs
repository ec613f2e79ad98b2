/*
 * Runtime-only component carrying a transition texture and the time it started; the constructor
 * always sets AutoDispose to true. Dispose releases the texture itself, so nothing else may draw
 * with it afterwards.
 */
using Bang.Components;
using Microsoft.Xna.Framework.Graphics;
using Murder.Attributes;
using Murder.Utilities.Attributes;
using System.Runtime.CompilerServices;

namespace Murder.Components;

[RuntimeOnly]
public readonly struct TransitionTextureComponent : IComponent
{
    public readonly Texture2D Texture;

    public readonly bool AutoDispose;

    public readonly float Start;

    public TransitionTextureComponent(Texture2D texture, float now)
    {
        AutoDispose = true;
        Texture = texture;
        Start = now;
    }

    internal void Dispose()
    {
        Texture.Dispose();
    }
}
