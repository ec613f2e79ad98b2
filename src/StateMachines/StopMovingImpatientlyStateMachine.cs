/*
 * Holds a parent NPC's saved movement components and restores them when stopped. Both states end
 * at once with Wait.Stop, so the work happens in Stop, reached from an InterruptMessage or from
 * OnDestroyed. Stop uses Reset to put the saved pathfind, route and agent components back on the
 * parent and to remove FreeMovement when a collider layer was saved. Stop also clears IsNpcWaiting
 * and unpauses the agent if _isStopped is set.
 */
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Attributes;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities.Attributes;
using Road.Messages;
using System.Collections.Generic;

namespace Road.StateMachines;

/// <summary>
/// Stops the parent entity from moving, and after a while it becomes impatient, 
/// and keeps double checking if they should pause, until stomping they should get on their way.
/// </summary>
[RuntimeOnly]
public class StopMovingImpatientlyStateMachine : StateMachine
{
    // Waits before double checking if we need to stop or not.
    private const float _waitBeforeConfused = 2f;
    // After a while of double checking, it resumes the path.
    private const float _waitBeforeRunning = 5f;
    
    private PathfindComponent? _pathfindComponent;

    private RouteComponent? _routeComponent;

    private AgentComponent? _agentComponent;

    /// <summary>
    /// Only whether this holds a value is read: if it does and a parent exists, Reset removes
    /// FreeMovement from the parent and clears this field.
    /// </summary>
    private int? _colliderLayer;

    private bool _isStopped;

    public StopMovingImpatientlyStateMachine()
    {
        State(StartToWait);
    }

    public IEnumerator<Wait> StartToWait()
    {
        yield return Wait.Stop;
    }

    public IEnumerator<Wait> Finish()
    {
        yield return Wait.Stop;
    }

    public override void OnDestroyed()
    {
        base.OnDestroyed();
        Stop();
    }

    public Wait Stop()
    {
        var parent = Entity.TryFetchParent();

        // Each saved component is cleared after use, so calling Stop again does not reapply it.
        // With a null parent the saved values are dropped, except _colliderLayer.
        Reset(parent, false);

        if (parent != null)
        {
            parent.RemoveIsNpcWaiting();

            if (_isStopped)
            {
                EntityServices.UnpauseAgent(parent);
                _isStopped = false;
            }
        }

        // A second call still restores and unpauses; it only skips setting _stopped and clearing
        // _waitingToFinishForce.
        if (_stopped)
        {
            return Wait.Stop;
        }

        _stopped = true;

        _waitingToFinishForce = false;

        return Wait.Stop;
    }

    public void Reset(Entity? parent, bool ignoreAgent)
    {
        if (_pathfindComponent is not null)
        {
            parent?.SetPathfind(_pathfindComponent.Value);
            _pathfindComponent = default;
        }

        if (_routeComponent is not null)
        {
            parent?.SetRoute(_routeComponent.Value);
            _routeComponent = default;
        }

        // With ignoreAgent true, the saved agent stays stored for a later Reset.
        if (!ignoreAgent && _agentComponent is not null)
        {
            parent?.SetAgent(_agentComponent.Value);
            _agentComponent = default;
        }
        
        if (parent is not null && _colliderLayer is not null)
        {
            parent.RemoveFreeMovement();
            _colliderLayer = default;
        }
    }

    private bool _waitingToFinishForce = false;
    private bool _stopped = false;

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        // While _waitingToFinishForce is true, interrupts are ignored.
        if (_waitingToFinishForce)
        {
            return;
        }

        if (message is InterruptMessage)
        {
            Stop();
            SwitchState(Finish);
        }
    }
}
