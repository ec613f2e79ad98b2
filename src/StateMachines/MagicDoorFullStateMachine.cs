/*
 * Runs a full cutscene that starts in its Start state and keeps a flag that turns true once a
 * NextMessage arrives, so that the running state can poll for it.
 */
using System.Numerics;
using Bang.StateMachines;
using Microsoft.Xna.Framework.Input;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Murder.Core.Sounds;
using Bang.Entities;
using Bang.Components;
using Murder.Messages;
using Road.Messages;
using Murder.Diagnostics;
using Bang.Interactions;
using Road.Services;
using Road.Interactions;

namespace Road.StateMachines;

[DoNotPersistEntityOnSave]
public partial class MagicDoorFullStateMachine : FullCutsceneStateMachine
{
    /// <summary>
    /// Set to true by OnMessage when a NextMessage arrives. Nothing in OnMessage sets it back to
    /// false.
    /// </summary>
    private bool _nextMessageFired = false;
    private Vector2 _offsetAxis = Vector2.Zero;
    public MagicDoorFullStateMachine() => State(Start);

    protected override void OnMessage(IMessage message)
    {
        // The base handler runs before the check, so the cutscene base still gets every message,
        // NextMessage included.
        base.OnMessage(message);

        if (message is NextMessage)
        {
            _nextMessageFired = true;
            return;
        }
    }
}
