/*
 * Runs a television that shows its situation's dialogue lines as floating balloons. Incoming
 * messages only set flags for power, pausing, skipping and interruption, and the two states poll
 * those flags each frame. The off state shows the off pose and stops the "on" sound until the set
 * is switched on. The on state plays the on pose and sound and steps through the pending lines,
 * holding each for a time based on its length. Lines are fetched again only when none are left
 * unfinished, so an interrupted run resumes at its last shown line. Power, the lines and the line
 * position are serialized.
 */
using Bang;
using Bang.Components;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Dialogs;
using Murder.Messages;
using Murder.Utilities.Attributes;
using System.Diagnostics.CodeAnalysis;
using Murder.Core.Sounds;
using Murder.Services;
using Bang.Entities;
using Road.Messages;
using Road.Systems;
using Murder.Utilities;

namespace Road.StateMachines;

[EventMessages("on", "off")]
public class Television : StateMachine
{
    /// <summary>
    /// Animation played each time the on state begins.
    /// </summary>
    [Serialize]
    readonly string _turnOnAnimation = "on";

    [Serialize]
    private bool _on = false;

    /// <summary>
    /// Kept only between fetches; the index always points to the next line to show.
    /// </summary>
    [Serialize, HideInEditor]
    private Line[]? _pendingLines;

    [Serialize, HideInEditor]
    private int _pendingLineIndex = 0;

    private bool _wait; // Should we wait a second before turning off after we're done?

    /// <summary>
    /// Set by a press while the set is on; it ends the current balloon early and is cleared once
    /// used.
    /// </summary>
    private bool _skipToNextLine;

    /// <summary>
    /// Set by an interrupt message and read each frame of the line loop, which clears it on
    /// entering the on state.
    /// </summary>
    private bool _interrupt;

    public Television()
    {
        State(WaitUntilTurnOn);
    }

    public IEnumerator<Wait> WaitUntilTurnOn()
    {
        EntityServices.PlaySpriteAnimation(Entity, "off");
        Entity.TryFetchChild("light")?.Deactivate();

        if (SoundServices.TryGetSoundForEvent(Entity, "on") is SoundEventId id)
        {
            SoundServices.Stop(id, true, Entity.EntityId);
        }

        while (!_on)
        {
            yield return Wait.NextFrame;
        }

        // _wait is true after Start or Stop messages and false after a press, so only
        // message-driven starts pause for one second.
        if (_wait)
        {
            yield return Wait.ForSeconds(1f);
        }

        yield return GoTo(WaitUntilTurnOff);
    }

    public IEnumerator<Wait> WaitUntilTurnOff()
    {
        EntityServices.PlaySpriteAnimation(Entity, _turnOnAnimation);
        Entity.TryFetchChild("light")?.Activate();

        // Reset here so that a run ending without presses pauses half a second before returning to
        // off.
        _wait = true;
        _interrupt = false;

        if (SoundServices.TryGetSoundForEvent(Entity, "on") is SoundEventId id)
        {
            SoundServices.Play(id, Entity, SoundLayer.Sfx, SoundProperties.Persist);
        }

        // With no lines, the set stays on for two seconds, sends "off", turns itself off and
        // returns to the off state.
        if (!HasLines)
        {
            // If we don't have lines. Just wait before turning it off...
            yield return Wait.ForSeconds(2f);

            Entity.SendAnimationEventMessage("off");
            Stop();

            yield return GoTo(WaitUntilTurnOn);
            yield break;
        }

        // Starting at now makes the first line show on the first frame.
        float nextLineOn = Game.Now;

        while (_on)
        {
            if (World.TryGetUniqueCinematicBorder() is not null)
            {
                // Aborting due to cinematic border
                Stop();
                break;
            }

            if (_interrupt)
            {
                nextLineOn = Game.Now;
                Stop();
                _wait = false;

                // Continue where we were left off
                _pendingLineIndex = Math.Max(0, _pendingLineIndex - 1);

                break;
            }

            // HasLines held above and FetchLatestLine never assigns null, so the array is set
            // here.
            if (_pendingLineIndex >= _pendingLines!.Length)
            {
                // Finished all lines
                break;
            }

            // Wait a bit for each line.
            if (_skipToNextLine || Game.Now > nextLineOn)
            {
                // A line with no localized string still advances, with zero extra wait.
                float waitLonger = 0f;

                if (LocalizationServices.TryGetLocalizedString(_pendingLines[_pendingLineIndex].Text) is string line)
                {
                    Entity.SetFloatingBalloon(line);
                    waitLonger = FloatingBalloonSystem.GetBalloonDuration(line.Length);
                }

                _skipToNextLine = false;
                _pendingLineIndex++;
                // The line's display time starts now, so a skip moves straight to the next line on
                // the following frame.
                nextLineOn = Game.Now + waitLonger;
            }
            yield return Wait.NextFrame;
        }

        // Holds the last balloon until its time ends or a press sets the skip flag; after an
        // interrupt, nextLineOn was set to now, so this falls through at once.
        while (!_skipToNextLine && Game.Now < nextLineOn)
        {
            yield return Wait.NextFrame;
        }
        _skipToNextLine = false;

        // Finished all lines: turned off only now, so a press during the last balloon still skips it.
        if (!HasLines)
        {
            Stop();
        }

        // Every exit from the loop sends "off" and removes the balloon.
        Entity.SendAnimationEventMessage("off");
        Entity.RemoveFloatingBalloon();

        // A press or an interrupt clears _wait, skipping this half-second pause.
        if (_wait)
        {
            yield return Wait.ForSeconds(.5f);
        }

        yield return GoTo(WaitUntilTurnOn);
    }

    [MemberNotNull(nameof(_pendingLines))]
    private void FetchLatestLine()
    {
        // Unfinished lines are kept, so restarting after an interrupt continues rather than
        // refetching.
        if (_pendingLines is not null && _pendingLineIndex < _pendingLines.Length)
        {
            // Don't fetch. We are just finishing lines
            return;
        }

        // Without a situation, the empty array makes HasLines false, and the set uses the timed
        // on/off branch.
        if (Entity.TryGetSituation() is not SituationComponent situation)
        {
            _pendingLines = Array.Empty<Line>();
            return;
        }

        // Fetch latest situation and acknowledge pending lines
        _pendingLines = DialogueServices.FetchAllLines(World, Entity, situation);
        _pendingLineIndex = 0;
        // Each fresh fetch records the situation's character with the talk-context tracker.
        Road.Services.TalkContextTracker.Track(situation.Character);
    }

    /// <summary>
    /// False when the array is missing or fully shown.
    /// </summary>
    [MemberNotNullWhen(true, nameof(_pendingLines))]
    private bool HasLines => _pendingLines != null && _pendingLineIndex < _pendingLines.Length;

    private void Start()
    {
        FetchLatestLine();
        _on = true;
    }

    private void Stop()
    {
        _on = false;
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        switch (message)
        {
            // A press turns the set on when it is off; otherwise it skips the current line. Either
            // way, the pauses are dropped.
            case NextMessage _:
            case InteractMessage _:
                {
                    _wait = false;

                    if (!_on)
                    {
                        Start();
                    }
                    else
                    {
                        // Skip to next line
                        _skipToNextLine = true;
                    }

                    break;
                }

            // Calls Start even when already on; FetchLatestLine then refetches only if the lines
            // are finished.
            case StartMessage _:
                {
                    _wait = true;
                    Start();
                    break;
                }

            case StopMessage _:
                {
                    _wait = true;
                    Stop();
                    break;
                }

            // Only flags the interrupt; the line loop rewinds the index and turns the set off.
            case InterruptMessage _:
                {
                    _interrupt = true;
                    break;
                }
        }
    }
}
