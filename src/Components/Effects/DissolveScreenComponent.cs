/*
 * Readonly component that holds one Texture and is marked DoNotPersistEntityOnSave.
 */
using Bang.Components;
using Microsoft.Xna.Framework.Graphics;
using Murder.Attributes;
using Murder.Core.Graphics;

namespace Road.Components.Effects;

[DoNotPersistEntityOnSave]
public readonly struct DissolveScreenComponent(Texture texture) : IComponent
{
    public readonly Texture Texture = texture;
}
