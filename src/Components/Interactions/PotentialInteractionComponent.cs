/*
 * Empty marker component that is never persisted on save; its presence on an entity is the only
 * information it carries.
 */
using Murder.Core.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Bang.Interactions;
using Bang.Components;
using Murder.Attributes;

namespace Road.Components.Interactions;

[DoNotPersistOnSave]
public readonly struct PotentialInteractionComponent : IComponent
{
    public PotentialInteractionComponent(){}
}
