using System.Collections.Generic;
using Bang.Entities;
using Bang.StateMachines;
using Bang;

namespace Road.StateMachines.AiStates;

/// <summary>
/// Base interface for states.
/// </summary>
public interface IAiStateBase
{
    /// <summary>
    /// Function called when this state is exited.
    /// </summary>
    void ExitState(World world, Entity entity);

    /// <summary>
    /// Function called when this state is entered.
    /// </summary>
    void EnterState(World world, Entity entity);
}

/// <summary>
/// A state that executes alone.
/// </summary>
public interface IAiSimpleState : IAiStateBase
{
    /// <summary>
    /// Executed when entering this state.
    /// </summary>
    IEnumerator<Wait> State(World world, Entity entity);
}

/// <summary>
/// A state that requires a target to run.
/// </summary>
public interface IAiTargetedState : IAiStateBase
{
    /// <summary>
    /// Executed when entering this state.
    /// </summary>
    IEnumerator<Wait> State(World world, Entity entity, int targetId);
}
