/*
 * Drives a button sprite through off, press and on states from a _pressed flag that messages
 * toggle. Depending on its flags, it returns to off after release or after a ResetMessage. With
 * neither flag, it latches on and removes its collider.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Sounds;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities.Attributes;
using Road.Messages;
using System.Collections.Generic;

namespace Road.StateMachines;

[SoundPlayer]
public class ButtonStateMachine : StateMachine
{
    [Serialize]
    private readonly bool _resetAfterPressed;

    [Serialize]
    private readonly bool _resetAfterMessage;

    [Serialize]
    private readonly SoundEventId? _soundEvent;

    [Serialize]
    private bool _pressed = false;


    public ButtonStateMachine()
    {
        State(Off);
    }
    /// <summary>
    /// pressed only picks the starting state; _pressed itself stays false.
    /// </summary>
    public ButtonStateMachine(bool resetAfterPressed, bool pressed)
    {
        _resetAfterPressed = resetAfterPressed;
        if (pressed)
        {
            State(On);
            return;
        }
        State(Off);

    }

    protected override void OnMessage(IMessage message)
    {
        if (message is ButtonMessage button)
        {
            _pressed = !_pressed;
        }
        else if (message is ReleaseMessage release)
        {
            _pressed = false;
        }

        // IsPressed is re-synced with _pressed after every message, not only after button or
        // release messages.
        if (_pressed)
        {
            Entity.SetIsPressed();
        }
        else
        {
            Entity.RemoveIsPressed();
        }
    }

    public IEnumerator<Wait> Off()
    {
        // Leaves a playing press animation alone instead of switching it to off.
        if (Entity.GetSprite().CurrentAnimation != "press")
        {
            Entity.PlaySpriteAnimation("off");
        }

        // Polled each frame because _pressed changes in OnMessage.
        while (!_pressed)
        {
            yield return Wait.NextFrame;
        }

        yield return GoTo(Press);
    }

    public IEnumerator<Wait> Press()
    {
        // Plays press, then on. The sound plays only when the entity is in camera and a sound
        // event is set.
        Entity.PlaySpriteAnimation("press", "on");

        if (Entity.HasInCamera() && _soundEvent is not null)
        {
            SoundServices.Play(_soundEvent.Value);
        }

        yield return Wait.NextFrame;
        yield return Wait.ForMessage<AnimationCompleteMessage>();
        yield return GoTo(On);
    }

    public IEnumerator<Wait> On()
    {
        Entity.PlaySpriteAnimation("on");

        // resetAfterPressed applies only while the entity still has a collider. Both reset modes
        // wait for _pressed to clear before going back to Off.
        if (_resetAfterPressed && Entity.HasCollider())
        {
            while (_pressed)
            {
                yield return Wait.NextFrame;
            }
            yield return GoTo(Off);
        }
        else if (_resetAfterMessage)
        {
            yield return Wait.ForMessage<ResetMessage>();
            while (_pressed)
            {
                yield return Wait.NextFrame;
            }
            yield return GoTo(Off);
        }
        else
        {
            Entity.RemoveCollider();
            yield return Wait.Stop;
        }
    }
}
