/*
 * Idle polls each frame until OnMessage stores the activity from an OnBreakActivityChosenMessage
 * in _onRecipeLearned, then switches to the Learn state.
 */
using Bang;
using Bang.Components;
using Bang.StateMachines;
using Murder.Attributes;
using Road.Messages;

namespace Road.StateMachines;

public partial class StudyCutscene : CutsceneStateMachine
{
    /// <summary>
    /// Null keeps Idle waiting.
    /// </summary>
    [Serialize]
    [HideInEditor]
    private Guid? _onRecipeLearned;

    public StudyCutscene()
    {
        State(Idle);
    }

    /// <summary>
    /// Wait until we chose an activity during the break.
    /// </summary>
    public IEnumerator<Wait> Idle()
    {
        while (!_onRecipeLearned.HasValue)
        {
            yield return Wait.NextFrame;
        }

        yield return GoTo(Learn);
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        // base.OnMessage runs first. A later message replaces the stored id.
        if (message is OnBreakActivityChosenMessage onActivitySelected)
        {
            _onRecipeLearned = onActivitySelected.Activity;
        }
    }

}
