/*
 * Pauses an NPC for the object's lifetime: the constructor saves its animation overload and
 * pathfind, stops it and sends a pause message. Dispose puts back whatever was saved and sends a
 * continue message.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Murder.Core.Dialogs;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities.Attributes;
using System;
using Murder.Components;
using Road.Systems;
using Murder.Core;
using Murder.Utilities;
using Road.Core;

namespace Road.Services;
public class SuspendNpcState : IDisposable
{
    private readonly Entity _target;
    private readonly AnimationOverloadComponent? _previousAnimationOverload;
    private readonly PathfindComponent? _previousPathfind;
    private bool _exited;

    public SuspendNpcState(Entity npc)
    {
        _target = npc;
        _previousAnimationOverload = npc.TryGetAnimationOverload();

        _previousPathfind = npc.TryGetPathfind();

        npc.StopMoving();
        npc.SendNpcPauseMessage();
    }

    public void Dispose()
    {
        // Restoring is skipped for a missing or inactive entity and after the first Dispose, which
        // sets _exited, so the continue message is sent at most once.
        if (_target == null || !_target.IsActive || _exited)
        {
            return;
        }

        if (_previousPathfind != null)
        {
            _target.StopMoving();
            _target.SetPathfind(_previousPathfind.Value);
        }
        
        if (_previousAnimationOverload != null)
        {
            _target.SetAnimationOverload(_previousAnimationOverload.Value);
        }

        _target.SendNpcContinueMessage();
        _exited = true;
    }
}
