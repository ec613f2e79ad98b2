/*
 * Gives entities one-call component lookups that return either the component or null. Each method
 * takes the entity as an extension receiver and asks the matching Has accessor whether that
 * component is attached. Only then does it call the matching Get accessor, so Get is never reached
 * for a component the entity lacks. The methods share no state and do not depend on each other or
 * on call order. They form one part of a partial static class, and the ones here cover component
 * names from B through F in alphabetical order.
 */
using Murder.Components;
using Road.Components;
using Road.Components.Ai;
using Road.Components.Blueprints;
using Road.Components.Characters;
using Road.Components.Damage;
using Road.Components.Effects;
using Road.Components.Harvest;
using Road.Components.Objects;
using Road.Components.Util;
using Road;

namespace Bang.Entities;

public static partial class NeverwayEntityExtensions
{
    /// <summary>
    /// Returns null when the entity has no BlueprintAreaPropertiesComponent; otherwise it returns
    /// whatever GetBlueprintAreaProperties yields. A caller can test and bind in one step with a
    /// pattern such as "is BlueprintAreaPropertiesComponent props" instead of pairing the Has and
    /// Get calls itself.
    /// </summary>
    public static BlueprintAreaPropertiesComponent? TryGetBlueprintAreaProperties(this Entity e)
    {
        // The presence test must come first so the Get accessor runs only for an attached
        // component. Without it, Get would be called on entities lacking the component, a case
        // this method leaves to the Get accessor rather than handling itself.
        if (!e.HasBlueprintAreaProperties())
        {
            // Null here means the component is absent, not that it holds default values. The
            // caller gets no further detail about why it is missing.
            return null;
        }
        // Reached only after HasBlueprintAreaProperties returned true. If the component type is a
        // struct, the value is wrapped into a nullable on return. If it is a class, the reference
        // from the Get accessor is passed through.
        return e.GetBlueprintAreaProperties();
    }

    /// <summary>
    /// Independent of the BlueprintAreaPropertiesComponent lookup above. An entity may carry either
    /// component, both or neither, and each one is checked on its own.
    /// </summary>
    public static BlueprintComponent? TryGetBlueprint(this Entity e)
    {
        if (!e.HasBlueprint())
        {
            return null;
        }
        return e.GetBlueprint();
    }

    public static BossComponent? TryGetBoss(this Entity e)
    {
        if (!e.HasBoss())
        {
            return null;
        }
        return e.GetBoss();
    }

    public static BreakActivityIdComponent? TryGetBreakActivityId(this Entity e)
    {
        if (!e.HasBreakActivityId())
        {
            return null;
        }
        return e.GetBreakActivityId();
    }

    /// <summary>
    /// BroadcastImminentExplosionComponent and BroadCastMessagesComponent in the next method are
    /// distinct types with distinct Has and Get accessors. The exact method name therefore decides
    /// which component is read.
    /// </summary>
    public static BroadcastImminentExplosionComponent? TryGetBroadcastImminentExplosion(this Entity e)
    {
        if (!e.HasBroadcastImminentExplosion())
        {
            return null;
        }
        return e.GetBroadcastImminentExplosion();
    }

    public static BroadCastMessagesComponent? TryGetBroadCastMessages(this Entity e)
    {
        if (!e.HasBroadCastMessages())
        {
            return null;
        }
        return e.GetBroadCastMessages();
    }

    public static BrokenComponent? TryGetBroken(this Entity e)
    {
        if (!e.HasBroken())
        {
            return null;
        }
        return e.GetBroken();
    }

    public static BuildingIdComponent? TryGetBuildingId(this Entity e)
    {
        if (!e.HasBuildingId())
        {
            return null;
        }
        return e.GetBuildingId();
    }

    public static BuildingStatusComponent? TryGetBuildingStatus(this Entity e)
    {
        if (!e.HasBuildingStatus())
        {
            return null;
        }
        return e.GetBuildingStatus();
    }

    /// <summary>
    /// Each successful lookup calls two accessors, HasBusy and then GetBusy, so the entity is
    /// queried twice. Code that has already confirmed the component with HasBusy can call GetBusy
    /// directly and skip the repeat.
    /// </summary>
    public static BusyComponent? TryGetBusy(this Entity e)
    {
        if (!e.HasBusy())
        {
            return null;
        }
        return e.GetBusy();
    }

    public static CableRendererComponent? TryGetCableRenderer(this Entity e)
    {
        if (!e.HasCableRenderer())
        {
            return null;
        }
        return e.GetCableRenderer();
    }

    public static CachedWorldInstanceComponent? TryGetCachedWorldInstance(this Entity e)
    {
        if (!e.HasCachedWorldInstance())
        {
            return null;
        }
        return e.GetCachedWorldInstance();
    }

    public static CanBeAlertedComponent? TryGetCanBeAlerted(this Entity e)
    {
        if (!e.HasCanBeAlerted())
        {
            return null;
        }
        return e.GetCanBeAlerted();
    }

    public static CanBeCutComponent? TryGetCanBeCut(this Entity e)
    {
        if (!e.HasCanBeCut())
        {
            return null;
        }
        return e.GetCanBeCut();
    }

    public static CanBeDeactivatedComponent? TryGetCanBeDeactivated(this Entity e)
    {
        if (!e.HasCanBeDeactivated())
        {
            return null;
        }
        return e.GetCanBeDeactivated();
    }

    public static CanBeHarvestedComponent? TryGetCanBeHarvested(this Entity e)
    {
        if (!e.HasCanBeHarvested())
        {
            return null;
        }
        return e.GetCanBeHarvested();
    }

    /// <summary>
    /// Returns the component whenever it is attached and never looks at
    /// DisableCanBeKickedComponent. A caller that must respect both has to call
    /// TryGetDisableCanBeKicked as well and combine the two results.
    /// </summary>
    public static CanBeKickedComponent? TryGetCanBeKicked(this Entity e)
    {
        if (!e.HasCanBeKicked())
        {
            return null;
        }
        return e.GetCanBeKicked();
    }

    public static CanBeStunnedComponent? TryGetCanBeStunned(this Entity e)
    {
        if (!e.HasCanBeStunned())
        {
            return null;
        }
        return e.GetCanBeStunned();
    }

    public static CartComponent? TryGetCart(this Entity e)
    {
        if (!e.HasCart())
        {
            return null;
        }
        return e.GetCart();
    }

    public static CheckedOnDayComponent? TryGetCheckedOnDay(this Entity e)
    {
        if (!e.HasCheckedOnDay())
        {
            return null;
        }
        return e.GetCheckedOnDay();
    }

    public static ChestComponent? TryGetChest(this Entity e)
    {
        if (!e.HasChest())
        {
            return null;
        }
        return e.GetChest();
    }

    public static CinematicBorderComponent? TryGetCinematicBorder(this Entity e)
    {
        if (!e.HasCinematicBorder())
        {
            return null;
        }
        return e.GetCinematicBorder();
    }

    public static CinematicTrackerComponent? TryGetCinematicTracker(this Entity e)
    {
        if (!e.HasCinematicTracker())
        {
            return null;
        }
        return e.GetCinematicTracker();
    }

    public static ClampHealthOnOneComponent? TryGetClampHealthOnOne(this Entity e)
    {
        if (!e.HasClampHealthOnOne())
        {
            return null;
        }
        return e.GetClampHealthOnOne();
    }

    public static ComboDisplayReceiverComponent? TryGetComboDisplayReceiver(this Entity e)
    {
        if (!e.HasComboDisplayReceiver())
        {
            return null;
        }
        return e.GetComboDisplayReceiver();
    }

    /// <summary>
    /// Reads only CorpseComponent. A non-null result says nothing about
    /// CorpseSpawnerForPossessorComponent in the next method, which has its own separate check.
    /// </summary>
    public static CorpseComponent? TryGetCorpse(this Entity e)
    {
        if (!e.HasCorpse())
        {
            return null;
        }
        return e.GetCorpse();
    }

    public static CorpseSpawnerForPossessorComponent? TryGetCorpseSpawnerForPossessor(this Entity e)
    {
        if (!e.HasCorpseSpawnerForPossessor())
        {
            return null;
        }
        return e.GetCorpseSpawnerForPossessor();
    }

    public static CosmeticSpriteComponent? TryGetCosmeticSprite(this Entity e)
    {
        if (!e.HasCosmeticSprite())
        {
            return null;
        }
        return e.GetCosmeticSprite();
    }

    public static CraftingItemsComponent? TryGetCraftingItems(this Entity e)
    {
        if (!e.HasCraftingItems())
        {
            return null;
        }
        return e.GetCraftingItems();
    }

    public static CreatedFromBuffComponent? TryGetCreatedFromBuff(this Entity e)
    {
        if (!e.HasCreatedFromBuff())
        {
            return null;
        }
        return e.GetCreatedFromBuff();
    }

    public static CropComponent? TryGetCrop(this Entity e)
    {
        if (!e.HasCrop())
        {
            return null;
        }
        return e.GetCrop();
    }

    public static CurrentlyPressingTrackerComponent? TryGetCurrentlyPressingTracker(this Entity e)
    {
        if (!e.HasCurrentlyPressingTracker())
        {
            return null;
        }
        return e.GetCurrentlyPressingTracker();
    }

    public static CustomFootstepsAreaComponent? TryGetCustomFootstepsArea(this Entity e)
    {
        if (!e.HasCustomFootstepsArea())
        {
            return null;
        }
        return e.GetCustomFootstepsArea();
    }

    /// <summary>
    /// CustomInteractionOnFastTransitionComponent and CustomInteractOnButtonPressComponent in the
    /// next method are separate components despite their similar names. Each is read through its
    /// own Has and Get pair.
    /// </summary>
    public static CustomInteractionOnFastTransitionComponent? TryGetCustomInteractionOnFastTransition(this Entity e)
    {
        if (!e.HasCustomInteractionOnFastTransition())
        {
            return null;
        }
        return e.GetCustomInteractionOnFastTransition();
    }

    public static CustomInteractOnButtonPressComponent? TryGetCustomInteractOnButtonPress(this Entity e)
    {
        if (!e.HasCustomInteractOnButtonPress())
        {
            return null;
        }
        return e.GetCustomInteractOnButtonPress();
    }

    public static DamageDealerComponent? TryGetDamageDealer(this Entity e)
    {
        if (!e.HasDamageDealer())
        {
            return null;
        }
        return e.GetDamageDealer();
    }

    public static DamageHitComponent? TryGetDamageHit(this Entity e)
    {
        if (!e.HasDamageHit())
        {
            return null;
        }
        return e.GetDamageHit();
    }

    public static DamageOnInteractionCompleteComponent? TryGetDamageOnInteractionComplete(this Entity e)
    {
        if (!e.HasDamageOnInteractionComplete())
        {
            return null;
        }
        return e.GetDamageOnInteractionComplete();
    }

    /// <summary>
    /// Reads only DamageOverTimeComponent. The runtime counterpart in the next method is a separate
    /// type, so a value here does not mean TryGetDamageOverTimeRuntime will also return one, and
    /// the reverse holds too.
    /// </summary>
    public static DamageOverTimeComponent? TryGetDamageOverTime(this Entity e)
    {
        if (!e.HasDamageOverTime())
        {
            return null;
        }
        return e.GetDamageOverTime();
    }

    public static DamageOverTimeRuntimeComponent? TryGetDamageOverTimeRuntime(this Entity e)
    {
        if (!e.HasDamageOverTimeRuntime())
        {
            return null;
        }
        return e.GetDamageOverTimeRuntime();
    }

    public static DamageReceiverComponent? TryGetDamageReceiver(this Entity e)
    {
        if (!e.HasDamageReceiver())
        {
            return null;
        }
        return e.GetDamageReceiver();
    }

    public static DashingComponent? TryGetDashing(this Entity e)
    {
        if (!e.HasDashing())
        {
            return null;
        }
        return e.GetDashing();
    }

    public static DelayedDamageCheckComponent? TryGetDelayedDamageCheck(this Entity e)
    {
        if (!e.HasDelayedDamageCheck())
        {
            return null;
        }
        return e.GetDelayedDamageCheck();
    }

    public static DestroyAfterTalkToComponent? TryGetDestroyAfterTalkTo(this Entity e)
    {
        if (!e.HasDestroyAfterTalkTo())
        {
            return null;
        }
        return e.GetDestroyAfterTalkTo();
    }

    public static DestroyOnAttackComponent? TryGetDestroyOnAttack(this Entity e)
    {
        if (!e.HasDestroyOnAttack())
        {
            return null;
        }
        return e.GetDestroyOnAttack();
    }

    public static DestroyOnIlluminateComponent? TryGetDestroyOnIlluminate(this Entity e)
    {
        if (!e.HasDestroyOnIlluminate())
        {
            return null;
        }
        return e.GetDestroyOnIlluminate();
    }

    public static DirtyComponent? TryGetDirty(this Entity e)
    {
        if (!e.HasDirty())
        {
            return null;
        }
        return e.GetDirty();
    }

    /// <summary>
    /// Mirrors TryGetCanBeKicked: a non-null result only reports that this component is attached.
    /// Nothing here removes, reads or changes CanBeKickedComponent.
    /// </summary>
    public static DisableCanBeKickedComponent? TryGetDisableCanBeKicked(this Entity e)
    {
        if (!e.HasDisableCanBeKicked())
        {
            return null;
        }
        return e.GetDisableCanBeKicked();
    }

    /// <summary>
    /// Same split as the kick pair. This method reports only DisableDropShadowComponent, and
    /// TryGetDropShadow further down returns DropShadowComponent whether or not this one is
    /// present.
    /// </summary>
    public static DisableDropShadowComponent? TryGetDisableDropShadow(this Entity e)
    {
        if (!e.HasDisableDropShadow())
        {
            return null;
        }
        return e.GetDisableDropShadow();
    }

    /// <summary>
    /// Looks up only DisableInteractOnButtonPressComponent. TryGetCustomInteractOnButtonPress still
    /// returns its own component when both are attached, so a caller must check both.
    /// </summary>
    public static DisableInteractOnButtonPressComponent? TryGetDisableInteractOnButtonPress(this Entity e)
    {
        if (!e.HasDisableInteractOnButtonPress())
        {
            return null;
        }
        return e.GetDisableInteractOnButtonPress();
    }

    public static DisableShieldComponent? TryGetDisableShield(this Entity e)
    {
        if (!e.HasDisableShield())
        {
            return null;
        }
        return e.GetDisableShield();
    }

    public static DisassemblableComponent? TryGetDisassemblable(this Entity e)
    {
        if (!e.HasDisassemblable())
        {
            return null;
        }
        return e.GetDisassemblable();
    }

    public static DisassembleBlueprintComponent? TryGetDisassembleBlueprint(this Entity e)
    {
        if (!e.HasDisassembleBlueprint())
        {
            return null;
        }
        return e.GetDisassembleBlueprint();
    }

    public static DissolveScreenComponent? TryGetDissolveScreen(this Entity e)
    {
        if (!e.HasDissolveScreen())
        {
            return null;
        }
        return e.GetDissolveScreen();
    }

    public static DistanceToDisplayHarvestBarComponent? TryGetDistanceToDisplayHarvestBar(this Entity e)
    {
        if (!e.HasDistanceToDisplayHarvestBar())
        {
            return null;
        }
        return e.GetDistanceToDisplayHarvestBar();
    }

    public static DistortedAreaComponent? TryGetDistortedArea(this Entity e)
    {
        if (!e.HasDistortedArea())
        {
            return null;
        }
        return e.GetDistortedArea();
    }

    public static DoNotAllowToSkipDialogueComponent? TryGetDoNotAllowToSkipDialogue(this Entity e)
    {
        if (!e.HasDoNotAllowToSkipDialogue())
        {
            return null;
        }
        return e.GetDoNotAllowToSkipDialogue();
    }

    /// <summary>
    /// When a caller only needs to know whether the component is attached, it can compare this
    /// result with null. When the component is present, its value is still returned in full.
    /// </summary>
    public static DoNotFadeComponent? TryGetDoNotFade(this Entity e)
    {
        if (!e.HasDoNotFade())
        {
            return null;
        }
        return e.GetDoNotFade();
    }

    public static DoNotRespawnComponent? TryGetDoNotRespawn(this Entity e)
    {
        if (!e.HasDoNotRespawn())
        {
            return null;
        }
        return e.GetDoNotRespawn();
    }

    public static DoNotShowPauseUiComponent? TryGetDoNotShowPauseUi(this Entity e)
    {
        if (!e.HasDoNotShowPauseUi())
        {
            return null;
        }
        return e.GetDoNotShowPauseUi();
    }

    public static DontDestroyOnDeathComponent? TryGetDontDestroyOnDeath(this Entity e)
    {
        if (!e.HasDontDestroyOnDeath())
        {
            return null;
        }
        return e.GetDontDestroyOnDeath();
    }

    public static DoorWithCustomCloseAnimationComponent? TryGetDoorWithCustomCloseAnimation(this Entity e)
    {
        if (!e.HasDoorWithCustomCloseAnimation())
        {
            return null;
        }
        return e.GetDoorWithCustomCloseAnimation();
    }

    public static DoorWithKeyComponent? TryGetDoorWithKey(this Entity e)
    {
        if (!e.HasDoorWithKey())
        {
            return null;
        }
        return e.GetDoorWithKey();
    }

    public static DramaticLampComponent? TryGetDramaticLamp(this Entity e)
    {
        if (!e.HasDramaticLamp())
        {
            return null;
        }
        return e.GetDramaticLamp();
    }

    public static DropOnDeathComponent? TryGetDropOnDeath(this Entity e)
    {
        if (!e.HasDropOnDeath())
        {
            return null;
        }
        return e.GetDropOnDeath();
    }

    public static DropShadowComponent? TryGetDropShadow(this Entity e)
    {
        if (!e.HasDropShadow())
        {
            return null;
        }
        return e.GetDropShadow();
    }

    public static EmojiComponent? TryGetEmoji(this Entity e)
    {
        if (!e.HasEmoji())
        {
            return null;
        }
        return e.GetEmoji();
    }

    public static EnableChildOnEventComponent? TryGetEnableChildOnEvent(this Entity e)
    {
        if (!e.HasEnableChildOnEvent())
        {
            return null;
        }
        return e.GetEnableChildOnEvent();
    }

    /// <summary>
    /// EnableChildOnTimeComponent and EnableChildOnTimeStatusComponent in the next method are
    /// looked up independently, so either can be present without the other. A caller needing both
    /// must handle the case where only one comes back non-null.
    /// </summary>
    public static EnableChildOnTimeComponent? TryGetEnableChildOnTime(this Entity e)
    {
        if (!e.HasEnableChildOnTime())
        {
            return null;
        }
        return e.GetEnableChildOnTime();
    }

    public static EnableChildOnTimeStatusComponent? TryGetEnableChildOnTimeStatus(this Entity e)
    {
        if (!e.HasEnableChildOnTimeStatus())
        {
            return null;
        }
        return e.GetEnableChildOnTimeStatus();
    }

    public static EnemyDeathInfoComponent? TryGetEnemyDeathInfo(this Entity e)
    {
        if (!e.HasEnemyDeathInfo())
        {
            return null;
        }
        return e.GetEnemyDeathInfo();
    }

    /// <summary>
    /// Returns EnemyIdComponent only. It does not consult EnemyDeathInfoComponent, which the method
    /// above reads through its own accessors.
    /// </summary>
    public static EnemyIdComponent? TryGetEnemyId(this Entity e)
    {
        if (!e.HasEnemyId())
        {
            return null;
        }
        return e.GetEnemyId();
    }

    public static EntranceIdComponent? TryGetEntranceId(this Entity e)
    {
        if (!e.HasEntranceId())
        {
            return null;
        }
        return e.GetEntranceId();
    }

    public static ExperienceInfoComponent? TryGetExperienceInfo(this Entity e)
    {
        if (!e.HasExperienceInfo())
        {
            return null;
        }
        return e.GetExperienceInfo();
    }

    public static FaceSpeakerWhileTalkingComponent? TryGetFaceSpeakerWhileTalking(this Entity e)
    {
        if (!e.HasFaceSpeakerWhileTalking())
        {
            return null;
        }
        return e.GetFaceSpeakerWhileTalking();
    }

    public static FactionComponent? TryGetFaction(this Entity e)
    {
        if (!e.HasFaction())
        {
            return null;
        }
        return e.GetFaction();
    }

    public static FadeScreenAsGlitchComponent? TryGetFadeScreenAsGlitch(this Entity e)
    {
        if (!e.HasFadeScreenAsGlitch())
        {
            return null;
        }
        return e.GetFadeScreenAsGlitch();
    }

    public static FangUiBalloonComponent? TryGetFangUiBalloon(this Entity e)
    {
        if (!e.HasFangUiBalloon())
        {
            return null;
        }
        return e.GetFangUiBalloon();
    }

    public static FarmAreaComponent? TryGetFarmArea(this Entity e)
    {
        if (!e.HasFarmArea())
        {
            return null;
        }
        return e.GetFarmArea();
    }

    /// <summary>
    /// FastTransitionAreaComponent and FastTransitionRecallComponent in the next method are
    /// separate types. An entity holding one is not assumed to hold the other, and each call
    /// performs its own presence test.
    /// </summary>
    public static FastTransitionAreaComponent? TryGetFastTransitionArea(this Entity e)
    {
        if (!e.HasFastTransitionArea())
        {
            return null;
        }
        return e.GetFastTransitionArea();
    }

    public static FastTransitionRecallComponent? TryGetFastTransitionRecall(this Entity e)
    {
        if (!e.HasFastTransitionRecall())
        {
            return null;
        }
        return e.GetFastTransitionRecall();
    }

    public static FeedbackOnHitComponent? TryGetFeedbackOnHit(this Entity e)
    {
        if (!e.HasFeedbackOnHit())
        {
            return null;
        }
        return e.GetFeedbackOnHit();
    }

    public static FinishedWaitingForQuestComponent? TryGetFinishedWaitingForQuest(this Entity e)
    {
        if (!e.HasFinishedWaitingForQuest())
        {
            return null;
        }
        return e.GetFinishedWaitingForQuest();
    }

    public static FionaBedComponent? TryGetFionaBed(this Entity e)
    {
        if (!e.HasFionaBed())
        {
            return null;
        }
        return e.GetFionaBed();
    }

    public static FireAreaComponent? TryGetFireArea(this Entity e)
    {
        if (!e.HasFireArea())
        {
            return null;
        }
        return e.GetFireArea();
    }

    public static FishingPoolComponent? TryGetFishingPool(this Entity e)
    {
        if (!e.HasFishingPool())
        {
            return null;
        }
        return e.GetFishingPool();
    }

    public static FlickerComponent? TryGetFlicker(this Entity e)
    {
        if (!e.HasFlicker())
        {
            return null;
        }
        // Last lookup in this part. Like every method here it keeps nothing between calls, so each
        // call asks the entity again through HasFlicker and GetFlicker.
        return e.GetFlicker();
    }
}
