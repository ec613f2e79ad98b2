/*
 * Attaches gameplay components to a Bang entity through extension methods, grouped by component
 * type for the types from D to G. Each group has a form with no arguments and a form that takes a
 * finished component. Some groups also have a form that takes constructor arguments and builds the
 * component inline. Every method ends in a single AddOrReplaceComponent call that pairs the value
 * with that type's index constant, so the entity holds at most one instance of each type and a
 * later call overwrites an earlier one. None of the methods read the entity's current state or
 * return a value, so calls cannot be chained.
 */
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Core;
using Murder.Components;
using Murder.Utilities;
using Murder.Core.Dialogs;
using Murder.Core.Physics;
using Murder.Services;
using Murder.Diagnostics;
using System.Collections.Immutable;
using System;
using System.Numerics;
using Bang.Components;
using Bang.Entities;
using Bang;
using Murder.Core.Geometry;
using Road.Components;
using Road.Components.Characters;
using Road.Services;
using Road.Components.Effects;
using Road.Components.Harvest;
using Road.Components.Objects;
using Road.Components.Damage;
using Road.Components.Util;
using Road.Core;
using Road.Systems.Effects;

namespace Bang.Entities;

public static partial class NeverwayEntityExtensions
{
    /// <summary>
    /// Builds the component with new rather than default. For a struct, new runs a declared
    /// parameterless constructor if one exists; for a class, it allocates an instance where default
    /// would give null. So the new-based forms and the default-based forms in this file are not
    /// interchangeable.
    /// </summary>
    public static void SetDistanceToDisplayHarvestBar(this Entity e)
    {
        // The second argument is the type index the component is stored under. It must name the
        // same component type as the value, or the component is filed under another type's slot.
        e.AddOrReplaceComponent(new DistanceToDisplayHarvestBarComponent(), NeverwayComponentTypes.DistanceToDisplayHarvestBar);
    }
    
    /// <summary>
    /// Takes a component the caller has already built, with fields set as needed, and passes it
    /// straight through with no checks.
    /// </summary>
    public static void SetDistanceToDisplayHarvestBar(this Entity e, DistanceToDisplayHarvestBarComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DistanceToDisplayHarvestBar);
    }

    public static void SetDistortedArea(this Entity e)
    {
        e.AddOrReplaceComponent(new DistortedAreaComponent(), NeverwayComponentTypes.DistortedArea);
    }
    
    public static void SetDistortedArea(this Entity e, DistortedAreaComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DistortedArea);
    }

    /// <summary>
    /// default yields the zero value of a struct, or null for a reference type, and runs no
    /// constructor. The entity therefore gains this component with every field at its zero value.
    /// </summary>
    public static void SetDoNotAllowToSkipDialogue(this Entity e)
    {
        e.AddOrReplaceComponent(default(DoNotAllowToSkipDialogueComponent), NeverwayComponentTypes.DoNotAllowToSkipDialogue);
    }
    
    public static void SetDoNotAllowToSkipDialogue(this Entity e, DoNotAllowToSkipDialogueComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DoNotAllowToSkipDialogue);
    }

    public static void SetDoNotFade(this Entity e)
    {
        e.AddOrReplaceComponent(default(DoNotFadeComponent), NeverwayComponentTypes.DoNotFade);
    }
    
    public static void SetDoNotFade(this Entity e, DoNotFadeComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DoNotFade);
    }

    /// <summary>
    /// Follows the same default-based pattern as the group above: a second call leaves one
    /// component on the entity, not two.
    /// </summary>
    public static void SetDoNotRespawn(this Entity e)
    {
        e.AddOrReplaceComponent(default(DoNotRespawnComponent), NeverwayComponentTypes.DoNotRespawn);
    }
    
    public static void SetDoNotRespawn(this Entity e, DoNotRespawnComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DoNotRespawn);
    }

    public static void SetDoNotShowPauseUi(this Entity e)
    {
        e.AddOrReplaceComponent(default(DoNotShowPauseUiComponent), NeverwayComponentTypes.DoNotShowPauseUi);
    }
    
    public static void SetDoNotShowPauseUi(this Entity e, DoNotShowPauseUiComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DoNotShowPauseUi);
    }

    /// <summary>
    /// Uses new, so any parameterless constructor of this component runs before the component is
    /// attached.
    /// </summary>
    public static void SetDontDestroyOnDeath(this Entity e)
    {
        e.AddOrReplaceComponent(new DontDestroyOnDeathComponent(), NeverwayComponentTypes.DontDestroyOnDeath);
    }
    
    public static void SetDontDestroyOnDeath(this Entity e, DontDestroyOnDeathComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DontDestroyOnDeath);
    }

    public static void SetDoorWithCustomCloseAnimation(this Entity e)
    {
        e.AddOrReplaceComponent(new DoorWithCustomCloseAnimationComponent(), NeverwayComponentTypes.DoorWithCustomCloseAnimation);
    }
    
    /// <summary>
    /// The string goes to the constructor as given. Null or empty text is not checked here, so any
    /// handling of it is left to the constructor and to code that reads the component.
    /// </summary>
    public static void SetDoorWithCustomCloseAnimation(this Entity e, string animation)
    {
        e.AddOrReplaceComponent(new DoorWithCustomCloseAnimationComponent(animation), NeverwayComponentTypes.DoorWithCustomCloseAnimation);
    }
    
    public static void SetDoorWithCustomCloseAnimation(this Entity e, DoorWithCustomCloseAnimationComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DoorWithCustomCloseAnimation);
    }

    /// <summary>
    /// The zero value is attached with no constructor call. The component overload below is the
    /// only way in this file to attach non-zero fields.
    /// </summary>
    public static void SetDoorWithKey(this Entity e)
    {
        e.AddOrReplaceComponent(default(DoorWithKeyComponent), NeverwayComponentTypes.DoorWithKey);
    }
    
    public static void SetDoorWithKey(this Entity e, DoorWithKeyComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DoorWithKey);
    }

    public static void SetDramaticLamp(this Entity e)
    {
        e.AddOrReplaceComponent(new DramaticLampComponent(), NeverwayComponentTypes.DramaticLamp);
    }
    
    public static void SetDramaticLamp(this Entity e, DramaticLampComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DramaticLamp);
    }

    public static void SetDropOnDeath(this Entity e)
    {
        e.AddOrReplaceComponent(new DropOnDeathComponent(), NeverwayComponentTypes.DropOnDeath);
    }
    
    public static void SetDropOnDeath(this Entity e, DropOnDeathComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DropOnDeath);
    }

    public static void SetDropShadow(this Entity e)
    {
        e.AddOrReplaceComponent(new DropShadowComponent(), NeverwayComponentTypes.DropShadow);
    }
    
    public static void SetDropShadow(this Entity e, DropShadowComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DropShadow);
    }

    /// <summary>
    /// Example: SetEmoji(e, x, 2.5f) attaches EmojiComponent(x, 2.5f); a later SetEmoji(e, x, 4f)
    /// replaces it rather than adding a second, so only the latest start time remains.
    /// </summary>
    public static void SetEmoji(this Entity e, EmojiType emoji, float startTime)
    {
        e.AddOrReplaceComponent(new EmojiComponent(emoji, startTime), NeverwayComponentTypes.Emoji);
    }

    /// <summary>
    /// Gives the zero value without calling the two-argument constructor, so nothing that
    /// constructor derives from its inputs happens here.
    /// </summary>
    public static void SetEmoji(this Entity e)
    {
        e.AddOrReplaceComponent(default(EmojiComponent), NeverwayComponentTypes.Emoji);
    }
    
    public static void SetEmoji(this Entity e, EmojiComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.Emoji);
    }

    public static void SetEnableChildOnEvent(this Entity e)
    {
        e.AddOrReplaceComponent(new EnableChildOnEventComponent(), NeverwayComponentTypes.EnableChildOnEvent);
    }
    
    public static void SetEnableChildOnEvent(this Entity e, EnableChildOnEventComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.EnableChildOnEvent);
    }

    public static void SetEnableChildOnTime(this Entity e)
    {
        e.AddOrReplaceComponent(new EnableChildOnTimeComponent(), NeverwayComponentTypes.EnableChildOnTime);
    }
    
    public static void SetEnableChildOnTime(this Entity e, EnableChildOnTimeComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.EnableChildOnTime);
    }

    /// <summary>
    /// The set is handed to the constructor as is. ImmutableHashSet cannot be changed by either the
    /// caller or the component after this call.
    /// </summary>
    public static void SetEnableChildOnTimeStatus(this Entity e, ImmutableHashSet<int> set)
    {
        e.AddOrReplaceComponent(new EnableChildOnTimeStatusComponent(set), NeverwayComponentTypes.EnableChildOnTimeStatus);
    }

    /// <summary>
    /// default leaves the set field at null if the component is a struct holding a reference, which
    /// is not the same as an empty set, so readers must tell the two apart.
    /// </summary>
    public static void SetEnableChildOnTimeStatus(this Entity e)
    {
        e.AddOrReplaceComponent(default(EnableChildOnTimeStatusComponent), NeverwayComponentTypes.EnableChildOnTimeStatus);
    }
    
    public static void SetEnableChildOnTimeStatus(this Entity e, EnableChildOnTimeStatusComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.EnableChildOnTimeStatus);
    }

    public static void SetEnemyDeathInfo(this Entity e)
    {
        e.AddOrReplaceComponent(new EnemyDeathInfoComponent(), NeverwayComponentTypes.EnemyDeathInfo);
    }

    /// <summary>
    /// Example: SetEnemyDeathInfo(e, 3) followed by SetEnemyDeathInfo(e, 5) leaves one component
    /// built from 5. The int is not range-checked, so zero or negative days pass through.
    /// </summary>
    public static void SetEnemyDeathInfo(this Entity e, int day)
    {
        e.AddOrReplaceComponent(new EnemyDeathInfoComponent(day), NeverwayComponentTypes.EnemyDeathInfo);
    }
    
    public static void SetEnemyDeathInfo(this Entity e, EnemyDeathInfoComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.EnemyDeathInfo);
    }

    public static void SetEnemyId(this Entity e)
    {
        e.AddOrReplaceComponent(new EnemyIdComponent(), NeverwayComponentTypes.EnemyId);
    }

    /// <summary>
    /// Overload resolution picks this form for an int and the component form for an
    /// EnemyIdComponent. So SetEnemyId(e, 7) and SetEnemyId(e, new EnemyIdComponent(7)) make the
    /// same constructor call.
    /// </summary>
    public static void SetEnemyId(this Entity e, int id)
    {
        e.AddOrReplaceComponent(new EnemyIdComponent(id), NeverwayComponentTypes.EnemyId);
    }
    
    public static void SetEnemyId(this Entity e, EnemyIdComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.EnemyId);
    }

    public static void SetEntranceId(this Entity e)
    {
        e.AddOrReplaceComponent(new EntranceIdComponent(), NeverwayComponentTypes.EntranceId);
    }
    
    public static void SetEntranceId(this Entity e, EntranceIdComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.EntranceId);
    }

    /// <summary>
    /// The two arguments go to the constructor in this order. Neither an empty Guid nor a zero or
    /// negative amount is rejected here.
    /// </summary>
    public static void SetExperienceInfo(this Entity e, Guid trace, int amount)
    {
        e.AddOrReplaceComponent(new ExperienceInfoComponent(trace, amount), NeverwayComponentTypes.ExperienceInfo);
    }

    public static void SetExperienceInfo(this Entity e)
    {
        e.AddOrReplaceComponent(new ExperienceInfoComponent(), NeverwayComponentTypes.ExperienceInfo);
    }
    
    public static void SetExperienceInfo(this Entity e, ExperienceInfoComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.ExperienceInfo);
    }

    public static void SetFaceSpeakerWhileTalking(this Entity e)
    {
        e.AddOrReplaceComponent(default(FaceSpeakerWhileTalkingComponent), NeverwayComponentTypes.FaceSpeakerWhileTalking);
    }
    
    public static void SetFaceSpeakerWhileTalking(this Entity e, FaceSpeakerWhileTalkingComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.FaceSpeakerWhileTalking);
    }

    public static void SetFaction(this Entity e)
    {
        e.AddOrReplaceComponent(new FactionComponent(), NeverwayComponentTypes.Faction);
    }

    /// <summary>
    /// Enum parameters accept any value of the underlying integer type, including values cast from
    /// numbers with no named member, and this method passes them on without validation.
    /// </summary>
    public static void SetFaction(this Entity e, Factions faction)
    {
        e.AddOrReplaceComponent(new FactionComponent(faction), NeverwayComponentTypes.Faction);
    }
    
    public static void SetFaction(this Entity e, FactionComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.Faction);
    }

    public static void SetFadeScreenAsGlitch(this Entity e)
    {
        e.AddOrReplaceComponent(default(FadeScreenAsGlitchComponent), NeverwayComponentTypes.FadeScreenAsGlitch);
    }
    
    public static void SetFadeScreenAsGlitch(this Entity e, FadeScreenAsGlitchComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.FadeScreenAsGlitch);
    }

    public static void SetFangUiBalloon(this Entity e)
    {
        e.AddOrReplaceComponent(default(FangUiBalloonComponent), NeverwayComponentTypes.FangUiBalloon);
    }
    
    public static void SetFangUiBalloon(this Entity e, FangUiBalloonComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.FangUiBalloon);
    }

    /// <summary>
    /// The zero value is attached with no constructor call; use the component overload when fields
    /// must be set.
    /// </summary>
    public static void SetFarmArea(this Entity e)
    {
        e.AddOrReplaceComponent(default(FarmAreaComponent), NeverwayComponentTypes.FarmArea);
    }
    
    public static void SetFarmArea(this Entity e, FarmAreaComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.FarmArea);
    }

    public static void SetFastTransitionArea(this Entity e)
    {
        e.AddOrReplaceComponent(new FastTransitionAreaComponent(), NeverwayComponentTypes.FastTransitionArea);
    }
    
    public static void SetFastTransitionArea(this Entity e, FastTransitionAreaComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.FastTransitionArea);
    }

    /// <summary>
    /// The first parameter is a World instance despite its name. It and the position go to the
    /// constructor in that order.
    /// </summary>
    public static void SetFastTransitionRecall(this Entity e, World worldGuid, Vector2 playerPosition)
    {
        e.AddOrReplaceComponent(new FastTransitionRecallComponent(worldGuid, playerPosition), NeverwayComponentTypes.FastTransitionRecall);
    }

    /// <summary>
    /// The zero value leaves a reference-type field such as the World null if the component is a
    /// struct, so code reading it must expect that.
    /// </summary>
    public static void SetFastTransitionRecall(this Entity e)
    {
        e.AddOrReplaceComponent(default(FastTransitionRecallComponent), NeverwayComponentTypes.FastTransitionRecall);
    }
    
    public static void SetFastTransitionRecall(this Entity e, FastTransitionRecallComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.FastTransitionRecall);
    }

    public static void SetFeedbackOnHit(this Entity e)
    {
        e.AddOrReplaceComponent(new FeedbackOnHitComponent(), NeverwayComponentTypes.FeedbackOnHit);
    }
    
    public static void SetFeedbackOnHit(this Entity e, FeedbackOnHitComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.FeedbackOnHit);
    }

    public static void SetFinishedWaitingForQuest(this Entity e)
    {
        e.AddOrReplaceComponent(default(FinishedWaitingForQuestComponent), NeverwayComponentTypes.FinishedWaitingForQuest);
    }
    
    public static void SetFinishedWaitingForQuest(this Entity e, FinishedWaitingForQuestComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.FinishedWaitingForQuest);
    }

    public static void SetFionaBed(this Entity e)
    {
        e.AddOrReplaceComponent(default(FionaBedComponent), NeverwayComponentTypes.FionaBed);
    }
    
    public static void SetFionaBed(this Entity e, FionaBedComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.FionaBed);
    }

    public static void SetFireArea(this Entity e)
    {
        e.AddOrReplaceComponent(new FireAreaComponent(), NeverwayComponentTypes.FireArea);
    }
    
    public static void SetFireArea(this Entity e, FireAreaComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.FireArea);
    }

    public static void SetFishingPool(this Entity e)
    {
        e.AddOrReplaceComponent(new FishingPoolComponent(), NeverwayComponentTypes.FishingPool);
    }

    /// <summary>
    /// ImmutableArray is a struct, so a default, uninitialized array can be passed. Its Length
    /// throws, unlike an empty array's, and nothing here turns one into the other.
    /// </summary>
    public static void SetFishingPool(this Entity e, ImmutableArray<FishingCandidate> pool)
    {
        e.AddOrReplaceComponent(new FishingPoolComponent(pool), NeverwayComponentTypes.FishingPool);
    }
    
    public static void SetFishingPool(this Entity e, FishingPoolComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.FishingPool);
    }

    public static void SetFlicker(this Entity e)
    {
        e.AddOrReplaceComponent(default(FlickerComponent), NeverwayComponentTypes.Flicker);
    }
    
    public static void SetFlicker(this Entity e, FlickerComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.Flicker);
    }

    public static void SetFlickeringFlame(this Entity e)
    {
        e.AddOrReplaceComponent(default(FlickeringFlameComponent), NeverwayComponentTypes.FlickeringFlame);
    }
    
    public static void SetFlickeringFlame(this Entity e, FlickeringFlameComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.FlickeringFlame);
    }

    /// <summary>
    /// start and next are both floats, so swapping them still compiles; callers must keep this
    /// order themselves.
    /// </summary>
    public static void SetFlickerTimer(this Entity e, float start, float next)
    {
        e.AddOrReplaceComponent(new FlickerTimerComponent(start, next), NeverwayComponentTypes.FlickerTimer);
    }

    public static void SetFlickerTimer(this Entity e)
    {
        e.AddOrReplaceComponent(default(FlickerTimerComponent), NeverwayComponentTypes.FlickerTimer);
    }
    
    public static void SetFlickerTimer(this Entity e, FlickerTimerComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.FlickerTimer);
    }

    /// <summary>
    /// The text goes to the constructor unchecked, so null or empty strings reach the component as
    /// given.
    /// </summary>
    public static void SetFloatingBalloon(this Entity e, string text)
    {
        e.AddOrReplaceComponent(new FloatingBalloonComponent(text), NeverwayComponentTypes.FloatingBalloon);
    }

    public static void SetFloatingBalloon(this Entity e)
    {
        e.AddOrReplaceComponent(default(FloatingBalloonComponent), NeverwayComponentTypes.FloatingBalloon);
    }
    
    public static void SetFloatingBalloon(this Entity e, FloatingBalloonComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.FloatingBalloon);
    }

    public static void SetFocusCameraOnArea(this Entity e)
    {
        e.AddOrReplaceComponent(default(FocusCameraOnAreaComponent), NeverwayComponentTypes.FocusCameraOnArea);
    }
    
    public static void SetFocusCameraOnArea(this Entity e, FocusCameraOnAreaComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.FocusCameraOnArea);
    }

    public static void SetFootprints(this Entity e, FloorKind floorKind)
    {
        e.AddOrReplaceComponent(new FootprintsComponent(floorKind), NeverwayComponentTypes.Footprints);
    }

    public static void SetFootprints(this Entity e)
    {
        e.AddOrReplaceComponent(default(FootprintsComponent), NeverwayComponentTypes.Footprints);
    }
    
    public static void SetFootprints(this Entity e, FootprintsComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.Footprints);
    }

    /// <summary>
    /// A single FloorInformation selects this overload and an ImmutableArray selects the next one.
    /// Both build the same component under the same index, so either call replaces whatever an
    /// earlier call set.
    /// </summary>
    public static void SetFootstepOverride(this Entity e, FloorInformation info)
    {
        e.AddOrReplaceComponent(new FootstepOverrideComponent(info), NeverwayComponentTypes.FootstepOverride);
    }

    /// <summary>
    /// The same note on default ImmutableArray values applies here: an uninitialized array is
    /// passed through, not converted to an empty one.
    /// </summary>
    public static void SetFootstepOverride(this Entity e, ImmutableArray<FloorInformation> info)
    {
        e.AddOrReplaceComponent(new FootstepOverrideComponent(info), NeverwayComponentTypes.FootstepOverride);
    }

    public static void SetFootstepOverride(this Entity e)
    {
        e.AddOrReplaceComponent(default(FootstepOverrideComponent), NeverwayComponentTypes.FootstepOverride);
    }
    
    public static void SetFootstepOverride(this Entity e, FootstepOverrideComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.FootstepOverride);
    }

    public static void SetForceAlwaysCombat(this Entity e)
    {
        e.AddOrReplaceComponent(default(ForceAlwaysCombatComponent), NeverwayComponentTypes.ForceAlwaysCombat);
    }
    
    public static void SetForceAlwaysCombat(this Entity e, ForceAlwaysCombatComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.ForceAlwaysCombat);
    }

    /// <summary>
    /// Uses new, so any declared parameterless constructor runs, unlike the default-based groups
    /// such as the one just above.
    /// </summary>
    public static void SetForceClothes(this Entity e)
    {
        e.AddOrReplaceComponent(new ForceClothesComponent(), NeverwayComponentTypes.ForceClothes);
    }
    
    public static void SetForceClothes(this Entity e, ForceClothesComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.ForceClothes);
    }

    public static void SetForceCorpseOnKill(this Entity e)
    {
        e.AddOrReplaceComponent(new ForceCorpseOnKillComponent(), NeverwayComponentTypes.ForceCorpseOnKill);
    }

    /// <summary>
    /// The animation list is not checked for being empty or uninitialized before it reaches the
    /// constructor.
    /// </summary>
    public static void SetForceCorpseOnKill(this Entity e, ImmutableArray<string> playAnimations)
    {
        e.AddOrReplaceComponent(new ForceCorpseOnKillComponent(playAnimations), NeverwayComponentTypes.ForceCorpseOnKill);
    }
    
    public static void SetForceCorpseOnKill(this Entity e, ForceCorpseOnKillComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.ForceCorpseOnKill);
    }

    public static void SetForceDialogueUiPosition(this Entity e)
    {
        e.AddOrReplaceComponent(new ForceDialogueUiPositionComponent(), NeverwayComponentTypes.ForceDialogueUiPosition);
    }

    /// <summary>
    /// All three parameters are floats in the order dialogueUi, portraitY, offset. The compiler
    /// cannot catch a swap, so call sites must match this order.
    /// </summary>
    public static void SetForceDialogueUiPosition(this Entity e, float dialogueUi, float portraitY, float offset)
    {
        e.AddOrReplaceComponent(new ForceDialogueUiPositionComponent(dialogueUi, portraitY, offset), NeverwayComponentTypes.ForceDialogueUiPosition);
    }
    
    public static void SetForceDialogueUiPosition(this Entity e, ForceDialogueUiPositionComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.ForceDialogueUiPosition);
    }

    public static void SetForceFootstepsEffects(this Entity e)
    {
        e.AddOrReplaceComponent(new ForceFootstepsEffectsComponent(), NeverwayComponentTypes.ForceFootstepsEffects);
    }

    /// <summary>
    /// The FloorKind value is passed on without checking that it names a defined member.
    /// </summary>
    public static void SetForceFootstepsEffects(this Entity e, FloorKind kind)
    {
        e.AddOrReplaceComponent(new ForceFootstepsEffectsComponent(kind), NeverwayComponentTypes.ForceFootstepsEffects);
    }
    
    public static void SetForceFootstepsEffects(this Entity e, ForceFootstepsEffectsComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.ForceFootstepsEffects);
    }

    /// <summary>
    /// Attaching this zero-valued component again has no additional effect beyond replacing the
    /// existing instance.
    /// </summary>
    public static void SetForcePauseMenu(this Entity e)
    {
        e.AddOrReplaceComponent(default(ForcePauseMenuComponent), NeverwayComponentTypes.ForcePauseMenu);
    }
    
    public static void SetForcePauseMenu(this Entity e, ForcePauseMenuComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.ForcePauseMenu);
    }

    public static void SetForceTweenOff(this Entity e)
    {
        e.AddOrReplaceComponent(new ForceTweenOffComponent(), NeverwayComponentTypes.ForceTweenOff);
    }

    /// <summary>
    /// The TweenType value reaches the constructor unvalidated; the parameterless form above calls
    /// the component's parameterless constructor instead.
    /// </summary>
    public static void SetForceTweenOff(this Entity e, TweenType type)
    {
        e.AddOrReplaceComponent(new ForceTweenOffComponent(type), NeverwayComponentTypes.ForceTweenOff);
    }
    
    public static void SetForceTweenOff(this Entity e, ForceTweenOffComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.ForceTweenOff);
    }

    public static void SetForceUiOnFreeze(this Entity e)
    {
        e.AddOrReplaceComponent(default(ForceUiOnFreezeComponent), NeverwayComponentTypes.ForceUiOnFreeze);
    }
    
    public static void SetForceUiOnFreeze(this Entity e, ForceUiOnFreezeComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.ForceUiOnFreeze);
    }

    /// <summary>
    /// The zero value is attached; the component overload below is the only way here to set fields.
    /// </summary>
    public static void SetFreezeAgent(this Entity e)
    {
        e.AddOrReplaceComponent(default(FreezeAgentComponent), NeverwayComponentTypes.FreezeAgent);
    }
    
    public static void SetFreezeAgent(this Entity e, FreezeAgentComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.FreezeAgent);
    }

    public static void SetFrontalShield(this Entity e)
    {
        e.AddOrReplaceComponent(new FrontalShieldComponent(), NeverwayComponentTypes.FrontalShield);
    }
    
    public static void SetFrontalShield(this Entity e, FrontalShieldComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.FrontalShield);
    }

    /// <summary>
    /// The int offset is not range-checked, so negative values or zero reach the constructor as
    /// given.
    /// </summary>
    public static void SetFullCutsceneShown(this Entity e, int offset)
    {
        e.AddOrReplaceComponent(new FullCutsceneShownComponent(offset), NeverwayComponentTypes.FullCutsceneShown);
    }

    public static void SetFullCutsceneShown(this Entity e)
    {
        e.AddOrReplaceComponent(default(FullCutsceneShownComponent), NeverwayComponentTypes.FullCutsceneShown);
    }
    
    public static void SetFullCutsceneShown(this Entity e, FullCutsceneShownComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.FullCutsceneShown);
    }

    /// <summary>
    /// Uses new, so the component's parameterless constructor, if one is declared, decides the
    /// initial field values.
    /// </summary>
    public static void SetGameScenario(this Entity e)
    {
        e.AddOrReplaceComponent(new GameScenarioComponent(), NeverwayComponentTypes.GameScenario);
    }
    
    /// <summary>
    /// Passes a caller-built component through; repeating the call keeps only the last value on the
    /// entity.
    /// </summary>
    public static void SetGameScenario(this Entity e, GameScenarioComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.GameScenario);
    }
}
