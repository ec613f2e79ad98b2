/*
 * Releases scheduled letters one at a time as in-game days pass. StartDay polls the save every
 * frame. On each new day it scans the remaining schedules, removes the first one whose
 * requirements hold, stores its letter in _pendingLetter and switches to DispatchLetter. The
 * schedule list, the pending letter and the last checked day are all serialized, so progress
 * survives a save.
 */
using Bang;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Core.Dialogs;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using System.Collections.Immutable;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;
using Bang.Entities;
using System.Numerics;
using Road.Assets;

namespace Road.StateMachines.Cutscenes;

public readonly struct LetterSchedule
{
    public readonly SituationComponent Letter;

    [Tooltip("When the letter will be sent.")]
    public readonly AdvancedSchedule? Requirements;

    /// <summary>
    /// Gives a new letter with no requirements. StartDay never picks a schedule whose Requirements
    /// is null.
    /// </summary>
    public LetterSchedule()
    {
        Letter = new SituationComponent();
        Requirements = null;
    }
}

public partial class LettersStateMachine : StateMachine
{
    [Serialize]
    private readonly AssetRef<PrefabAsset> _letterAsset;

    [Serialize, HideInEditor]
    private int _lastDayChecked;

    [Serialize]
    private ImmutableArray<LetterSchedule> _letters = ImmutableArray<LetterSchedule>.Empty;

    [Serialize, HideInEditor]
    private SituationComponent _pendingLetter = new();

    public LettersStateMachine()
    {
        State(StartDay);
    }

    public IEnumerator<Wait> StartDay()
    {
        // With no schedules at all, the machine stops immediately.
        if (_letters.IsEmpty)
        {
            yield return Wait.Stop;
        }

        var save = SaveServices.GetOrCreateSave();
        while (true)
        {
            // Example: with _lastDayChecked at 3 and the save on day 4, the scan runs once and
            // records 4. Later frames skip the scan until the save reaches day 5.
            if(_lastDayChecked < save.Time.Day && save.Time.Slot != TimeSlot.Never)
            {
                int day = save.Time.Day;
                _lastDayChecked = day;

                for (int i = 0; i < _letters.Length; i++)
                {
                    LetterSchedule letter = _letters[i];

                    if (letter.Requirements is not null && StoryServices.IsValidSchedule(World, letter.Requirements.Value))
                    {
                        _letters = _letters.RemoveAt(i);
                        _pendingLetter = letter.Letter;

                        yield return GoTo(DispatchLetter);
                    }
                }
            }
            yield return Wait.NextFrame;
        }
    }
}
