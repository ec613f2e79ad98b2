/*
 * Unsaved record of an interaction: its scaled and unscaled game time, its position and the
 * interacting entity's id.
 */
using Bang.Components;
using Murder.Attributes;
using System.Numerics;
using Murder;

namespace Road.Components.Interactions;

[DoNotPersistOnSave]
public readonly struct InteractedAtComponent : IComponent
{
    public readonly float When;
    public readonly float WhenUnscaled;
    public readonly Vector2 Where;
    public readonly int WithWho;
    
    public InteractedAtComponent(Vector2 where, int withWho)
    {
        // Assigns defaults first and then overwrites every field; both times are read from
        // Game.Now and Game.NowUnscaled at construction.
        When = 0;
        WhenUnscaled = 0;
        Where = Vector2.Zero;
        WithWho = -1;

        Where = where;
        WithWho = withWho;
        When = Game.Now;
        WhenUnscaled = Game.NowUnscaled;
    }
}
