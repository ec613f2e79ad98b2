/*
 * Once interacted with, waits six seconds, then activates the "fly" target and plays its appear
 * and fly-away sequence. A second later it moves the fly to the FlyTarget anchor with an
 * exponential ease-in.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Components;
using Murder.Core.Dialogs;
using Murder.Core.Graphics;
using Murder.Messages;
using Murder.Services;
using Murder.StateMachines;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Components;
using System.Numerics;
using Bang;
using Murder.Diagnostics;
using Road.Services;

namespace Road.StateMachines;

public class FlyInNeverwayDeath : CutsceneStateMachine
{
  public FlyInNeverwayDeath()
  {
    State(WaitUntilStart);
  }

  public IEnumerator<Wait> WaitUntilStart()
  {
    yield return Wait.ForMessage<InteractMessage>();

    yield return GoTo(FlyAway);
  }

  public IEnumerator<Wait> FlyAway()
  {
    yield return Wait.ForSeconds(6f);

    // Throws InvalidStateMachineException if the fly target, or later the FlyTarget anchor, is
    // missing.
    Entity? fly = FetchRequiredTarget("fly");
    fly.Activate();
    fly.PlaySpriteAnimation(["appear", "fly-away", "fly-loop"]);
    fly.SendAnimationEventMessage("fly-spawn");

    yield return Wait.ForSeconds(1);
    fly.SetMoveToPerfect(FetchRequiredAnchor("FlyTarget"), 4, EaseKind.ExpoIn);
    fly.SendAnimationEventMessage("fly-off");
  }
}
