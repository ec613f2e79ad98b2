using Murder;
using Road.Assets;
using Road.Core;
using Road.Services;

namespace Road.StateMachines.Ui;

public partial class TakeABreakUi
{
    private CinematicBorder? _border;

    /// <summary>
    /// Works out what the selected activity would change, for the preview and for
    /// TrackPendingStatus: buffs added (or kept, when already active) and removed, recipes
    /// learned, activities, calendar events and custom info unlocked.
    /// </summary>
    private void UpdateInfo(RoadLibraryAsset library, RoadSaveData save)
    {
        _activitiesUnlocked.Clear();
        _recipesLearned.Clear();
        _orderedRecipesLearned.Clear();
        _buffsAdded.Clear();
        _buffsKept.Clear();
        _buffsRemoved.Clear();
        _buffsAddedToDisplay.Clear();
        _buffsRemovedToDisplay.Clear();
        _orderedBuffsAddedToDisplay.Clear();
        _orderedBuffsKeptToDisplay.Clear();
        _orderedBuffsRemovedToDisplay.Clear();
        _calendarUnlocked = null;
        _unlockCustom = null;

        if (Game.Data.TryGetAsset<BreakActivityAsset>(_activity) is not { Effect: PlayerEffect effect })
        {
            return;
        }

        foreach (Guid buff in effect.AddBuffs ?? [])
        {
            if (save.HasBuff(buff))
            {
                _buffsKept.Add(buff);
                _orderedBuffsKeptToDisplay.Add(buff);
            }
            else if (_buffsAdded.Add(buff))
            {
                _buffsAddedToDisplay.Add(buff);
                _orderedBuffsAddedToDisplay.Add(buff);
            }
        }

        foreach (Guid buff in effect.RemoveBuffs ?? [])
        {
            if (save.HasBuff(buff) && _buffsRemoved.Add(buff))
            {
                _buffsRemovedToDisplay.Add(buff);
                _orderedBuffsRemovedToDisplay.Add(buff);
            }
        }

        foreach (Guid recipe in effect.UnlockRecipes ?? [])
        {
            if (_recipesLearned.Add(recipe))
            {
                _orderedRecipesLearned.Add(recipe);
            }
        }

        foreach (Guid activity in effect.UnlockBreakActivities ?? [])
        {
            _activitiesUnlocked.Add(activity);
        }

        _calendarUnlocked = effect.UnlockCalendarEvents;
        _unlockCustom = effect.UnlockedCustom;
    }

    /// <summary>
    /// Puts the cinematic border up for the rest of the break; it goes away with this machine.
    /// </summary>
    private void ShowCinematicBorder()
    {
        _border ??= new CinematicBorder(World);
    }

    public override void OnDestroyed()
    {
        _border?.Dispose();
        _border = null;
        _modalFreeze?.Dispose();
        _modalFreeze = null;
        base.OnDestroyed();
    }
}
