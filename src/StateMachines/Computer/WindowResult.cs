/*
 * Returned by the windows' UpdateImpl to tell the caller what to do next: an action plus,
 * depending on the constructor, a target world id or a situation. The parameterless constructor
 * keeps the defaults, WindowAction.None with no world or situation, and the other constructors
 * chain to the action one.
 */
namespace Road.StateMachines.Computer;
using Murder.Diagnostics;
using Murder.Core.Graphics;
using Murder.Core.Geometry;
using Murder.Services;
using Murder.Utilities;
using Murder.Assets;
using System.Numerics;
using Murder.Core.Sounds;
using Murder.Components;
using System.Text.Json.Serialization;


public struct WindowResult
{
    public WindowAction Action = WindowAction.None;

    public Guid? GoToWorld = null;

    public SituationComponent? Situation = null;

    /// <summary>
    /// Init-only, so it can only be set in an object initializer; it defaults to false.
    /// </summary>
    public bool UseGlitch { get; init; } = false;

    public WindowResult() { }
    public WindowResult(WindowAction action) 
        => Action = action;

    public WindowResult(WindowAction action, Guid world) : this(action) 
        => GoToWorld = world;

    public WindowResult(WindowAction action, SituationComponent situation) : this(action) 
        => Situation = situation;
}
