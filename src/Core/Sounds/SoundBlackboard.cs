/*
 * Lists the values that sound and music logic can read, registered as a blackboard under the name
 * Sound. Every instance field is readonly, and several have initial values, such as one for rain
 * intensity and music act, and the village music scenario. A fresh instance therefore does not
 * report zeros for them. A helper maps game time slots onto the sound-side time of day.
 */
using Bang;
using Murder.Attributes;
using Murder.Core.Dialogs;

namespace Road.Core.Sounds;

[Blackboard(Name, false)]
public class SoundBlackboard : ISoundBlackboard
{
    /// <summary>
    /// Returns the same text as Name, so the property and the attribute stay tied to one constant.
    /// </summary>
    public static string BlackboardName => Name;
    public const string Name = "Sound"; // The name for this blackboard.
 
    /// <summary>
    /// GameScenario under which this play. Should always be true (or in-core).
    /// </summary>
    public readonly GameScenario GameScenario;

    public readonly MusicScenario MusicScenario = MusicScenario.Village;
    
    public readonly GameUiState GameUiState;

    public readonly FloorKind Floor;
    public readonly ConsumeKind FoodType;

    public readonly RealityLayer RealityLayer;
    public readonly DialogueMood Mood;
    public readonly InteractionProcessKind ProcessKind;

    // Not meant to be used for the game per se, but editor logic for playtesting
    public readonly bool Unrealism;

    public readonly int VirtualClothes;
    public readonly float Glitch;
    public readonly bool Noise;

    public readonly bool InConversation; // is False when "any" operator is being used
    public readonly bool InCrafting;
    public readonly bool IsPlayerMoving;
    public readonly bool IsPlayerInCombat;
    public readonly bool IsPlayerInCombatAndAttacking;
    public readonly bool IsTrainMoving;
    public readonly float RainIntensity = 1f;
    public readonly TimeOfDay TimeOfDay;
    public readonly bool IsNeverway;
    public readonly bool IsSimulationTutorial;
    public readonly float TimeFreeze;
    public readonly bool SpeakerLineIsSpecialCharacter;
    public readonly bool SwordCorrupted;
    public readonly bool IsDefragSound;
    public readonly bool IsTutorial;

    public readonly float FishingStatus;

    // Music-specific blackboards

    public readonly TrainParameterProgression TrainParameterProgression;
    /// <summary>
    /// The neutral buff and the values of one mean an unset instance starts at music act one,
    /// arrangement one and full music distance, not at zero.
    /// </summary>
    public readonly Road.Core.Blackboards.Sounds.BuffKind BuffKind = Road.Core.Blackboards.Sounds.BuffKind.Neutral;
    public readonly float MasterBusQuantampDrive = 1f;
    public readonly int BreakupProgression = 1;
    public readonly float MusicDuck1s;
    public readonly float LancelotIntensity;
    public readonly int MusicArrangement = 1;
    public readonly int MusicAct = 1;
    public readonly int MusicFade10s = 1;
    public readonly float MusicDistance = 1f;
    public readonly float FadeScreenWithSolidColorDuration = 1f;
    public readonly float TotalStamina = 1f;

    public readonly MothState MothState;

    public readonly int FionaSwordCombo;

    public readonly float PoisonTracker;

    public readonly FionaStressLevel FionaStressLevel;
}

public static class SoundBlackboardHelpers
{
    /// <summary>
    /// Morning and afternoon map directly; any other slot value falls to the discard arm and
    /// becomes night.
    /// </summary>
    public static Road.Core.Sounds.TimeOfDay ToSoundTimeOfDay(this TimeSlot slot) => slot switch
    {
        TimeSlot.Morning => Road.Core.Sounds.TimeOfDay.Morning,
        TimeSlot.Afternoon => Road.Core.Sounds.TimeOfDay.Afternoon,
        _ => Road.Core.Sounds.TimeOfDay.Night
    };
}
