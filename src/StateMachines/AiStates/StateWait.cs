/*
 * Holds the agent still while it waits for a set time, then an animation, optionally giving it
 * vertical velocity between the two. EnterState clears movement, and ExitState removes the
 * animation overload keyed by WaitForAnimation so it does not outlive the state.
 */
using System.Collections.Generic;
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Messages;
using Murder.Serialization;
using Murder.Utilities;
using Road.Services;

namespace Road.StateMachines.AiStates;

public readonly struct StateWait : IAiSimpleState
{
    [Serialize]
    public readonly float WaitForTime = 0;

    [Serialize]
    public readonly string WaitForAnimation = string.Empty;

    [Serialize]
    public readonly bool UseFacingForAnimation = false;

    [Serialize]
    public readonly float AddVerticalVelocity = 0;

    public StateWait() { }

    public void EnterState(World world, Entity entity)
    {
        // Make sure we are always stopped
        entity.RemoveMoveTo();
        entity.RemovePathfind();
    }

    public void ExitState(World world, Entity entity)
    {
        AgentServices.RemoveAnimationOverloadWithId(entity, WaitForAnimation);
    }


    public IEnumerator<Wait> State(World world, Entity entity)
    {
        // Stays true only if neither a time nor an animation was set, in which case the final
        // frame wait keeps State from ending without yielding.
        bool needsToStall = true;
        if (WaitForTime > 0)
        {
            needsToStall = false;
            yield return Wait.ForSeconds(WaitForTime);
        }

        if (AddVerticalVelocity != 0)
        {
            entity.SetVerticalPosition(0, AddVerticalVelocity);
        }

        if (!string.IsNullOrEmpty(WaitForAnimation))
        {
            needsToStall = false;

            // UseFacingForAnimation is passed negated as the third argument.
            entity.SetAnimationOverload(WaitForAnimation, false, !UseFacingForAnimation);
            yield return Wait.NextFrame;

            yield return Wait.ForMessage<AnimationCompleteMessage>();
        }

        if (needsToStall)
        {
            // Make sure we at least wait for one frame
            yield return Wait.NextFrame;
        }
    }
}
