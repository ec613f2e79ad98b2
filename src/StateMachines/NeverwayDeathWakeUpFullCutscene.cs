/*
 * Shows a wake-up layer from OnMessage on the first StartMessage and creates a UI hider there. The
 * Start routine disposes that hider after it hides the layer on a later StartMessage. Start keeps
 * the player frozen from its first StartMessage until it ends.
 */
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Road.Messages;
using Road.Services;
using System.Collections.Generic;

namespace Road.StateMachines;
public class NeverwayDeathWakeUpFullCutscene : FullCutsceneStateMachine
{
    private bool _started = false;
    private HideUiForCutscene? _hideUi;
    public NeverwayDeathWakeUpFullCutscene()
    {
        State(Start);
    }

    /// <summary>
    /// This will make the cutscene run once. This is useful for making the player trigger the first interaction.
    /// </summary>
    public IEnumerator<Wait> Start()
    {
        yield return Wait.ForMessage<StartMessage>();

        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        
        yield return Wait.NextFrame;
        yield return Wait.ForMessage<StartMessage>();
        Hide("wakeup");

        _hideUi?.Dispose();
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        // _started makes the setup run only once; later StartMessages reach only the base handler
        // and the Start routine.
        if (_started)
        {
            return;
        }

        if (message is StartMessage)
        {
            _hideUi = new HideUiForCutscene(World);
            _started = true;
            
            InitializeOnScreen();
            Show("wakeup");
        }
    }
}
