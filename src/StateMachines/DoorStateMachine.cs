using Bang;
using Bang.Components;
using Bang.StateMachines;
using Murder.Attributes;
using Murder.Core.Physics;
using Murder.Messages;
using Murder.Services;
using Road.Components;
using Road.Messages;
using Bang.Entities;

namespace Road.StateMachines;

/// <summary>
/// A door opened and closed by <see cref="ToggleDoorComponent"/>, which it takes off once read, or
/// by <see cref="OpenMessage"/> and <see cref="CloseMessage"/>. <see cref="OpenedMessage"/> and
/// <see cref="ClosedMessage"/> set the door at once, without animation.
/// </summary>
public class DoorStateMachine : StateMachine
{
    [Serialize]
    [HideInEditor]
    private bool _isOpen;

    /// <summary>
    /// Set by <see cref="ToggleDoorStyle.OpenForever"/>: the door ignores any later close.
    /// </summary>
    [Serialize]
    [HideInEditor]
    private bool _openForever;

    /// <summary>
    /// Open (true) or close (false) asked for and not handled yet.
    /// </summary>
    private bool? _request;

    public DoorStateMachine()
    {
        State(Start);
    }

    private IEnumerator<Wait> Start()
    {
        yield return GoTo(_isOpen ? Opened : Closed);
    }

    private IEnumerator<Wait> Closed()
    {
        _isOpen = false;
        SetSolid(true);
        Entity.PlaySpriteAnimation(ClosedAnimation);

        while (TakeRequest() != true)
        {
            yield return Wait.NextFrame;
        }

        yield return GoTo(Open);
    }

    private IEnumerator<Wait> Open()
    {
        _isOpen = true;

        // Nobody sees a door off-screen open, so it opens at once.
        if (Entity.IsInCamera(World))
        {
            Entity.PlaySpriteAnimation("open", "opened");
            yield return Wait.NextFrame;
            yield return Wait.ForMessage<AnimationCompleteMessage>(30);
        }

        yield return GoTo(Opened);
    }

    private IEnumerator<Wait> Opened()
    {
        _isOpen = true;
        SetSolid(false);
        Entity.PlaySpriteAnimation("opened");

        while (TakeRequest() != false)
        {
            yield return Wait.NextFrame;
        }

        yield return GoTo(Close);
    }

    private IEnumerator<Wait> Close()
    {
        _isOpen = false;

        // Solid before the animation, so nobody slips through a closing door.
        SetSolid(true);
        if (Entity.IsInCamera(World))
        {
            Entity.PlaySpriteAnimation("close", ClosedAnimation);
            yield return Wait.NextFrame;
            yield return Wait.ForMessage<AnimationCompleteMessage>(30);
        }

        yield return GoTo(Closed);
    }

    private string ClosedAnimation => Entity.TryGetDoorWithCustomCloseAnimation()?.Animation ?? "closed";

    private void SetSolid(bool solid)
    {
        if (Entity.TryGetCollider() is { } collider)
        {
            Entity.SetCollider(collider.SetLayer(solid ? CollisionLayersBase.SOLID : CollisionLayersBase.NONE));
        }
    }

    /// <summary>
    /// Asks the door to open (true) or close (false) once it is done with what it is doing.
    /// </summary>
    protected void Request(bool open) => _request = open;

    /// <summary>
    /// Reads and takes off a pending <see cref="ToggleDoorComponent"/>, then hands out the pending
    /// request, if any.
    /// </summary>
    private bool? TakeRequest()
    {
        if (Entity.TryGetToggleDoor() is ToggleDoorComponent toggle)
        {
            Entity.RemoveToggleDoor();

            _openForever |= toggle.Style == ToggleDoorStyle.OpenForever;
            _request = toggle.Style switch
            {
                ToggleDoorStyle.Open or ToggleDoorStyle.OpenForever => true,
                ToggleDoorStyle.Close => false,
                _ => !_isOpen
            };
        }

        bool? request = _request;
        _request = null;

        return _openForever && request == false ? null : request;
    }

    protected override void OnMessage(IMessage message)
    {
        switch (message)
        {
            case OpenedMessage:
                _request = null;
                SwitchState(Opened);
                break;

            case ClosedMessage:
                _request = null;
                SwitchState(Closed);
                break;

            case OpenMessage:
                Request(true);
                break;

            case CloseMessage:
                Request(false);
                break;
        }
    }
}
