using Bang;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core;
using System.Collections.Immutable;
using Murder.Core.Dialogs;
using Murder.Services;
using Murder.Serialization;
using Murder.Utilities;
using Bang.Interactions;
using Bang.StateMachines;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;
using Road.StateMachines;


namespace Road.Assets
{
    public readonly struct MapBuildingInfo
    {
        public readonly LocalizedString Name = new();

        /// <summary>
        /// The explicit constructor is needed so the field initializer runs;
        /// default(MapBuildingInfo) leaves Name uninitialized.
        /// </summary>
        public MapBuildingInfo() { }
    }

    /// <summary>
    /// A rule that moves the time of day to Slot before a new day starts, when all conditions hold.
    /// </summary>
    public readonly struct ChangeTimeSlotOnRules
    {
        /// <summary>
        /// Criteria that make this rule be skipped without checking its conditions.
        /// </summary>
        public readonly ImmutableArray<CriterionNode> SkipCheckingWhen = ImmutableArray<CriterionNode>.Empty;

        /// <summary>
        /// All of the conditions need to be true to trigger the event.
        /// </summary>
        public readonly ImmutableArray<ICondition> Conditions = ImmutableArray<ICondition>.Empty;
        
        /// <summary>
        /// Slot the rules are linked to.
        /// </summary>
        public readonly TimeSlot Slot = TimeSlot.Morning;

        /// <summary>
        /// Lets the field initializers run, so arrays start empty rather than default and Slot
        /// starts at Morning.
        /// </summary>
        public ChangeTimeSlotOnRules() { }
    }
    
    /// <summary>
    /// One conditional event; its cutscene, action and entity are only used when every condition
    /// holds.
    /// </summary>
    public readonly struct PlayOnlyWhen
    {
        /// <summary>
        /// Empty by default; nothing in this struct requires a value.
        /// </summary>
        public readonly string Name = "";
        
        /// <summary>
        /// All of the conditions need to be true to trigger the event.
        /// </summary>
        public readonly ImmutableArray<ICondition> Conditions = ImmutableArray<ICondition>.Empty;

        /// <summary>
        /// Cutscene to play
        /// </summary>
        [TypeOf(typeof(CutsceneStateMachine))]
        public readonly IStateMachineComponent? Cutscene = null;
        
        /// <summary>
        /// Action to take on level
        /// </summary>
        public readonly IInteractiveComponent? Action = null;

        /// <summary>
        /// Adds an entity to the world using WorldAssetEntityInfo
        /// </summary>
        public readonly WorldAssetEntityInfo Entity = new();

        public PlayOnlyWhen() { }
    }

    /// <summary>
    /// World events asset whose cutscenes are prepared when the world is built.
    /// </summary>
    public class RoadWorldEventsAsset : WorldEventsAsset
    {
        public override void Preprocess(World world, CreateWorldFlags flags) 
        {
            base.Preprocess(world, flags);
            // Runs after the base preprocessing, so cutscenes are prepared with the world the base
            // step has already set up.
            StoryServices.PreprocessCutscenes(world, this);
        }

        [Tooltip("Events that will be triggered right before initializing a new day. ONLY TRIGGERED FOR library.OnAdvancedDayTracker!")]
        public readonly ImmutableArray<ChangeTimeSlotOnRules> OnBeforeAdvancedDayNotification  = ImmutableArray<ChangeTimeSlotOnRules>.Empty;

        [Tooltip("Events that will be on time slot change. ONLY TRIGGERED FOR library.OnAdvancedDayTracker!")]
        public readonly ImmutableArray<PlayOnlyWhen> OnTimeSlotChangeCutscenes  = ImmutableArray<PlayOnlyWhen>.Empty;
        
        /// <summary>
        /// Checked each time a world loads, unlike the two lists above.
        /// </summary>
        [Tooltip("Events that will be triggered on world load")]
        public readonly ImmutableArray<PlayOnlyWhen> ConditionalCutscenes = ImmutableArray<PlayOnlyWhen>.Empty;
    }
}
