/*
 * Toggles a Light child on a lantern entity owned by another entity. TurnOn makes the lantern
 * follow its owner and grows the light's scale to 0.8 over 0.15 s. TurnOff shrinks the light and
 * deactivates it. OnMessage switches between the two on SkillCastMessage. Both states then idle
 * forever, so the machine waits for the next toggle. A missing or deactivated owner destroys the
 * entity instead.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Components.Skills;
using Road.Messages;
using Road.Services;
using System.Collections.Generic;
using System.Numerics;
using Bang.Systems;
using Road.Systems.Skills;

namespace Road.StateMachines.Skills;

public class Lantern : SkillStateMachine
{
   
    /// <summary>
    /// Starts true to match the initial TurnOn state, so a first Activate message is ignored.
    /// </summary>
    bool _on = true;

    public Lantern() : base()
    {
        State(TurnOn);
    }

    IEnumerator<Wait> TurnOn()
    {
        var on = Entity!;
        var world = World;
        var owner = on.GetOwner();
        var ownerEntity = world.TryGetEntity(owner.Owner);
        if (ownerEntity == null || ownerEntity.IsDeactivated)
        {
            Entity.Destroy();
            yield break;
        }

        // Ties the lantern to the owner, passing its current global position.
        Entity.SetFollowPosition(ownerEntity.EntityId, Entity.GetGlobalPosition());

        Entity? light = Entity.TryFetchChild("Light");
        light?.Activate();
        // Turn On Light

        float lightStart = Game.Now;

        while (true)
        {
            if (light is not null)
            {
                // The loop exits only when lightSize equals exactly 1. With no Light child it
                // never exits and just waits each frame.
                var lightSize = Calculator.ClampTime(Game.Now - lightStart, 0.15f);
                light.SetScale(Vector2.One * lightSize * 0.8f);

                if (lightSize == 1)
                {
                    break;
                }
            }
            yield return Wait.NextFrame;
        }

        // Idles until a message transitions away.
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    IEnumerator<Wait> TurnOff()
    {
        var on = Entity!;
        var world = World;

        var owner = on.GetOwner();
        var ownerEntity = world.TryGetEntity(owner.Owner);
        if (ownerEntity == null || ownerEntity.IsDeactivated)
        {
            Entity.Destroy();
            yield break;
        }

        Entity? light = Entity.TryFetchChild("Light");

        float lightStart = Game.Now;

        while (true)
        {
            if (light is not null)
            {
                var lightSize = 1- Calculator.ClampTime(Game.Now - lightStart, 0.15f);
                light.SetScale(Vector2.One * lightSize * 0.8f);

                if (lightSize == 0f)
                {
                    break;
                }
            }
            yield return Wait.NextFrame;
        }

        // kill any instance of the light particles

        light?.Deactivate();

        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void OnMessage(IMessage message)
    {
        if (message is SkillCastMessage scm)
        {
            bool turnOn = scm.State == SkillCastState.Activate;
            // Any state other than Activate counts as off. Repeats of the current state are
            // dropped, so a grow or shrink in progress does not restart.
            if (turnOn == _on) return; // Ignore same-state-transitions

            _on = turnOn;

            if(!_on)
            {
                Transition(TurnOff);
                return;
            }
            Transition(TurnOn);
        }
    }

  
}
