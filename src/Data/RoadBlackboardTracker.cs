/*
 * Watches blackboard field writes and queues fields tagged with the reset attributes so they can
 * later be set back to the default of their type. OnFieldModified feeds three serialized queues.
 * ResetPendingOnDay drains the day queue plus any entries whose target day has arrived, and
 * ResetPendingOnSlot drains the slot queue; both go through Reset, which finds the blackboard and
 * writes the default. It also replaces a village name that RoadFontServices flags as having
 * invalid characters with the default name.
 */
using Bang;
using Murder;
using Murder.Save;
using System.Reflection;
using Murder.Attributes;
using System.Text.Json.Serialization;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Utilities;
using Murder.Core;
using Murder.Assets;
using Road.Services;
using Murder.Data;
using Road.Assets;
using Road.Core;
using Bang.Entities;
using System.Diagnostics.CodeAnalysis;

namespace Road.Data;

/// <summary>
/// Tracker that reacts to blackboard field updates and resets fields marked
/// with reset attributes on a new day, after a number of days or on a slot change.
/// </summary>
public class RoadBlackboardTracker : BlackboardTracker
{
    /// <summary>
    /// Pairs a queued field with the save day on or after which it resets.
    /// </summary>
    public readonly struct PendingBlackboardValueInfoOnDay
    {
        public readonly PendingBlackboardValueInfo Info;
        public readonly int ResetAfterDay;

        [JsonConstructor]
        public PendingBlackboardValueInfoOnDay(PendingBlackboardValueInfo info, int resetAfterDay)
        {
            Info = info;
            ResetAfterDay = resetAfterDay;
        }
    }

    /// <summary>
    /// Marked for serialization so that pending resets are stored with the tracker.
    /// </summary>
    [Serialize]
    [HideInEditor]
    private readonly List<PendingBlackboardValueInfo> _pendingValuesResetOnDay = new();

    [Serialize]
    [HideInEditor]
    private readonly List<PendingBlackboardValueInfo> _pendingValuesResetOnSlot = new();
    [Serialize]
    [HideInEditor]
    private readonly List<PendingBlackboardValueInfoOnDay> _pendingValuesResetAfterDays = new();

    protected override void OnFieldModified<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] T>(string blackboardName, Guid? blackboardGuid, FieldInfo fieldInfo, string fieldName, T value)
    {
        // Only a write of a non-default value is queued, since writing the default needs no reset.
        // A field written several times is queued once per write.
        if (Attribute.IsDefined(fieldInfo, typeof(ResetOnDayAttribute)) && !value!.Equals(default(T)))
        {
            _pendingValuesResetOnDay.Add(new(blackboardName, blackboardGuid, fieldName, typeof(T)));
        }

        if (Attribute.IsDefined(fieldInfo, typeof(ResetOnSlotAttribute)) && !value!.Equals(default(T)))
        {
            _pendingValuesResetOnSlot.Add(new(blackboardName, blackboardGuid, fieldName, typeof(T)));
        }

        if(Attribute.IsDefined(fieldInfo, typeof(ResetAfterDaysAttribute)))
        {
            if(Attribute.GetCustomAttribute(fieldInfo, typeof(ResetAfterDaysAttribute)) is ResetAfterDaysAttribute attribute && !value!.Equals(default(T)))
            {
                // Without a RoadSaveData save there is no current day, so the change is not
                // queued.
                if (SaveServices.TryGetSave() is RoadSaveData save)
                {
                    int day = save.Time.Day;
                    _pendingValuesResetAfterDays.Add(new(new PendingBlackboardValueInfo(blackboardName, blackboardGuid, fieldName, typeof(T)), day + attribute.Days));
                }
            }
        }
    }

    /// <summary>
    /// Resets this field on the next day (when <see cref="ResetPendingOnDay"/>), even if its value has not changed.
    /// </summary>
    public void ForceResetOnDay<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] T>(string blackboardName, Guid? blackboardGuid, string fieldName)
    {
        _pendingValuesResetOnDay.Add(new(blackboardName, blackboardGuid, fieldName, typeof(T)));
    }

    public void ResetPendingOnDay()
    {
        if (_pendingValuesResetOnDay.Count > 0)
        {
            GameLogger.Log($"Clearing variables that must be reset on day.");
            foreach (var info in _pendingValuesResetOnDay)
            {
                Reset(info);
            }

            // Clearing after the loop avoids changing the list while it is being enumerated.
            _pendingValuesResetOnDay.Clear();
        }

        if(_pendingValuesResetAfterDays.Count > 0)
        {
            // we need the current day from the save file
            if(SaveServices.TryGetSave() is RoadSaveData save)
            {
                // step back after each removal so we dont skip any items
                for(int i = 0; i < _pendingValuesResetAfterDays.Count; i++)
                {
                    var info = _pendingValuesResetAfterDays[i];

                    // An entry queued on day 3 with Days 2 resets on the first call made on day 5
                    // or any later day.
                    if(save.Time.Day >= info.ResetAfterDay)
                    {
                        Reset(info.Info);
                        _pendingValuesResetAfterDays.RemoveAt(i);
                        i--;
                    }
                }
            }                        
        }
    }

    public void ResetPendingOnSlot()
    {
        if (_pendingValuesResetOnSlot.Count > 0)
        {
            GameLogger.Log($"Clearing variables that must be reset on slot change.");
            foreach (var info in _pendingValuesResetOnSlot)
            {
                Reset(info);
            }

            _pendingValuesResetOnSlot.Clear();
        }
    }

    private void Reset(PendingBlackboardValueInfo info)
    {
        // The reset value is the default of the field type: zero, false or a default struct;
        // reference and nullable types reset to null.
        object? seed = info.Type.IsValueType ? Activator.CreateInstance(info.Type) : null;

        // The entry holds only identifiers, so the blackboard is looked up by name and Guid at
        // reset time.
        BlackboardInfo? blackboard = FindBlackboard(info.BlackboardName, info.BlackboardGuid);
        if (blackboard == null)
        {
            // Blackboard has been removed.
            GameLogger.Error("Unable to retrieve blackboard for reverting field " + info.BlackboardName + "." + info.FieldName);
            return;
        }

        SetValue(blackboard, info.FieldName, seed, true);
    }

    public override string ValidateStringField(string fieldName, string @string)
    {
        // Strings without invalid characters pass through unchanged. With invalid characters, only
        // VillageName is replaced by the default village name, and every other field is returned
        // as given.
        if(!RoadFontServices.HasAnyInvalidCharacter(@string))
            return @string;

        if (fieldName == "VillageName")
        {
            return RoadGame.Resources.DefaultVillageName;
        }

        else {
            return @string;
        }
    }
}
