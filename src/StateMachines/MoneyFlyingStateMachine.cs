/*
 * Animates a dropped coin. It launches upward, lands after a fixed delay and becomes a pickable
 * item. When the coin is interacted with, it sends an "acquire" event and fades its sprite away.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Core.Sounds;
using Murder.Messages;
using Murder.Services;
using Murder.Save;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Murder.Components.Graphics;
using Road.Messages;
using System.Collections.Generic;

namespace Road.StateMachines;

[EventMessages("acquire")]
public class MoneyFlyingStateMachine : StateMachine
{
    public MoneyFlyingStateMachine() => State(FlyUntilStop);

    IEnumerator<Wait> FlyUntilStop()
    {
        // Gives a random upward launch height between -40 and -60. The "fly" animation plays for
        // the 1.8 seconds that the coin is assumed to take to land.
        Entity.SetVerticalPosition(1, Game.Random.NextFloat(-40, -60));
        EntityServices.PlaySpriteAnimation(Entity, "fly");
        yield return Wait.ForSeconds(1.8f);

        // Already reached the floor!
        EntityServices.PlaySpriteAnimation(Entity, "idle");
        // The coin can only be collected after landing, because before this point it is not an
        // item.
        Entity.SetItem(4f);

        // Waiting for an interaction ends the flight phase. Nothing here loops, so the state runs
        // only once.
        yield return Wait.ForMessage<InteractMessage>();

        Entity.SendAnimationEventMessage("acquire");

        Entity.SetDisableDropShadow();
        // Uses a 0.25 second fade that is driven by the spawn-message flag. The shadow is removed
        // first so that it does not linger.
        Entity.SetFadeSprite(0.25f, FadeSpriteFlags.OnSpawnMessage | FadeSpriteFlags.Fill);
    }
}
