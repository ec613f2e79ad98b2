/*
 * Plays a lamp's on and off sprites and scales its "LightSprite" child in or out over 0.2 seconds
 * whenever an InteractMessage or ToggleLampMessage arrives. _state records whether the lamp is lit
 * and decides which state comes next. While the lamp is on, the light's alpha follows the inverse
 * of the "Roof" target's alpha.
 */
using Bang;
using Bang.StateMachines;
using Bang.Components;
using Murder.Core.Graphics;
using Murder.Components;
using Bang.Entities;
using Murder;
using Bang.Systems;
using Murder.Systems;
using Murder.Utilities;
using System.Numerics;
using Road.Messages;
using Murder.Messages;
using Murder.Services;
using Road.Services;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Utilities.Attributes;

namespace Road.StateMachines;

public class IndoorLampStateMachine : StateMachine
{
    [Serialize, HideInEditor]
    bool _state = false;


    [Serialize, ShowInEditor]
    protected float _maxScale = 1.5f;


    /// <summary>
    /// The lamp starts lit: On sets _state to true without playing the grow animation.
    /// </summary>
    public IndoorLampStateMachine()
    {
        State(On);
    }
    
    public IEnumerator<Wait>  TurnOn()
    {
        EntityServices.PlaySpriteAnimation(Entity, "turn_on", "on");
        _state = true;
        var lightSprite = Entity.TryFetchChild("LightSprite");
        if(lightSprite != null)
        {
            lightSprite.Activate();
            float fadeStart = Game.Now;
            bool tweenDone = false;
            while (!tweenDone)
            {
                // Progress runs from 0 to 1 over 0.2 seconds; halfway through, 0.5 gives a scale
                // of 0.75 with the default _maxScale of 1.5.
                float time = Calculator.ClampTime(Game.Now - fadeStart, .2f);

                lightSprite.SetScale(_maxScale * time, _maxScale * time);

                if(time == 1)
                {
                    tweenDone = true;
                }

                yield return Wait.NextFrame;
            }
        }

        yield return GoTo(On);

    }

    public IEnumerator<Wait> On()
    {
        EntityServices.PlaySpriteAnimation(Entity, "on");
        _state = true;

        var roof = EntityServices.FetchTarget(Entity, World, "Roof");
        var lightSprite = Entity.TryFetchChild("LightSprite");
        // Runs every frame for as long as the lamp stays on, because the roof's alpha can change.
        while (true)
        {
            if (roof is not null)
            {
                var roofAlpha = roof.GetAlpha();
                // A roof alpha of 0.25 leaves the light at 0.75, so the light fades as the roof
                // becomes opaque.
                lightSprite?.SetAlpha(1f - roofAlpha.Alpha);
            }

            yield return Wait.NextFrame;
        }
    }

    public IEnumerator<Wait> Off()
    {
        // Only a lit lamp plays "turn_off" and shrinks the light, hiding it once the reversed
        // progress reaches 0; an unlit lamp just shows "off" and hides the light.
        if (_state)
        {
            EntityServices.PlaySpriteAnimation(Entity, "turn_off", "off");
            _state = false;

            var lightSprite = Entity.TryFetchChild("LightSprite");
            if (lightSprite != null)
            {
                float fadeStart = Game.Now;
                bool tweenDone = false;
                while (!tweenDone)
                {
                    float time = 1 - (Calculator.ClampTime(Game.Now - fadeStart, .2f));

                    lightSprite.SetScale(_maxScale * time, _maxScale * time);

                    if (time == 0)
                    {
                        tweenDone = true;
                        lightSprite.Deactivate();
                    }

                    yield return Wait.NextFrame;
                }
            }
        }
        else
        {
            EntityServices.PlaySpriteAnimation(Entity, "off");
            var lightSprite = Entity.TryFetchChild("LightSprite");
            if(lightSprite != null)
            {
                lightSprite.Deactivate();
            }
        }

        // Holds the off state until a message transitions away.
        while(true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void OnMessage(IMessage message)
    {
        if (message is InteractMessage or ToggleLampMessage)
        {
            // Off is chosen when the lamp is lit and TurnOn otherwise, so each message flips the
            // lamp.
            if (_state)
            {
                Transition(Off);
            }
            else
            {
                Transition(TurnOn);
            }
        }

    }
}
