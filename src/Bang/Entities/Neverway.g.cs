namespace Bang.Entities
{
    public static partial class NeverwayEntityExtensions
    {
        public static Entity WithDoNotRespawn(this Entity e, Road.Components.DoNotRespawnComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.DoNotRespawnComponent>(component, NeverwayComponentTypes.DoNotRespawn);
            return e;
        }
        public static Entity WithDoNotShowPauseUi(this Entity e, Road.Components.DoNotShowPauseUiComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.DoNotShowPauseUiComponent>(component, NeverwayComponentTypes.DoNotShowPauseUi);
            return e;
        }
        public static Entity WithDontDestroyOnDeath(this Entity e, Road.Components.Damage.DontDestroyOnDeathComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Damage.DontDestroyOnDeathComponent>(component, NeverwayComponentTypes.DontDestroyOnDeath);
            return e;
        }
        public static Entity WithDoorWithCustomCloseAnimation(this Entity e, Road.Components.DoorWithCustomCloseAnimationComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.DoorWithCustomCloseAnimationComponent>(component, NeverwayComponentTypes.DoorWithCustomCloseAnimation);
            return e;
        }
        public static Entity WithDoorWithKey(this Entity e, Road.Components.Objects.DoorWithKeyComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Objects.DoorWithKeyComponent>(component, NeverwayComponentTypes.DoorWithKey);
            return e;
        }
        public static Entity WithDramaticLamp(this Entity e, Road.Components.DramaticLampComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.DramaticLampComponent>(component, NeverwayComponentTypes.DramaticLamp);
            return e;
        }
        public static Entity WithDropOnDeath(this Entity e, Road.Components.Characters.DropOnDeathComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Characters.DropOnDeathComponent>(component, NeverwayComponentTypes.DropOnDeath);
            return e;
        }
        public static Entity WithDropShadow(this Entity e, Road.Components.DropShadowComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.DropShadowComponent>(component, NeverwayComponentTypes.DropShadow);
            return e;
        }
        public static Entity WithEmoji(this Entity e, Road.Components.EmojiComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.EmojiComponent>(component, NeverwayComponentTypes.Emoji);
            return e;
        }
        public static Entity WithEnableChildOnEvent(this Entity e, Road.Components.EnableChildOnEventComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.EnableChildOnEventComponent>(component, NeverwayComponentTypes.EnableChildOnEvent);
            return e;
        }
        public static Entity WithEnableChildOnTime(this Entity e, Road.Components.EnableChildOnTimeComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.EnableChildOnTimeComponent>(component, NeverwayComponentTypes.EnableChildOnTime);
            return e;
        }
        public static Entity WithEnableChildOnTimeStatus(this Entity e, Road.Components.EnableChildOnTimeStatusComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.EnableChildOnTimeStatusComponent>(component, NeverwayComponentTypes.EnableChildOnTimeStatus);
            return e;
        }
        public static Entity WithEnemyDeathInfo(this Entity e, Road.Components.EnemyDeathInfoComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.EnemyDeathInfoComponent>(component, NeverwayComponentTypes.EnemyDeathInfo);
            return e;
        }
        public static Entity WithEnemyId(this Entity e, Road.Components.EnemyIdComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.EnemyIdComponent>(component, NeverwayComponentTypes.EnemyId);
            return e;
        }
        public static Entity WithEntranceId(this Entity e, Road.Components.EntranceIdComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.EntranceIdComponent>(component, NeverwayComponentTypes.EntranceId);
            return e;
        }
        public static Entity WithExperienceInfo(this Entity e, Road.Components.ExperienceInfoComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.ExperienceInfoComponent>(component, NeverwayComponentTypes.ExperienceInfo);
            return e;
        }
        public static Entity WithFaceSpeakerWhileTalking(this Entity e, Road.Components.FaceSpeakerWhileTalkingComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.FaceSpeakerWhileTalkingComponent>(component, NeverwayComponentTypes.FaceSpeakerWhileTalking);
            return e;
        }
        public static Entity WithFaction(this Entity e, Road.Components.FactionComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.FactionComponent>(component, NeverwayComponentTypes.Faction);
            return e;
        }
        public static Entity WithFadeScreenAsGlitch(this Entity e, Road.Components.FadeScreenAsGlitchComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.FadeScreenAsGlitchComponent>(component, NeverwayComponentTypes.FadeScreenAsGlitch);
            return e;
        }
        public static Entity WithFangUiBalloon(this Entity e, Road.Components.FangUiBalloonComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.FangUiBalloonComponent>(component, NeverwayComponentTypes.FangUiBalloon);
            return e;
        }
        public static Entity WithFarmArea(this Entity e, Road.Components.Harvest.FarmAreaComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Harvest.FarmAreaComponent>(component, NeverwayComponentTypes.FarmArea);
            return e;
        }
        public static Entity WithFastTransitionArea(this Entity e, Road.Components.FastTransitionAreaComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.FastTransitionAreaComponent>(component, NeverwayComponentTypes.FastTransitionArea);
            return e;
        }
        public static Entity WithFastTransitionRecall(this Entity e, Road.Components.Util.FastTransitionRecallComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Util.FastTransitionRecallComponent>(component, NeverwayComponentTypes.FastTransitionRecall);
            return e;
        }
        public static Entity WithFeedbackOnHit(this Entity e, Road.Components.Damage.FeedbackOnHitComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Damage.FeedbackOnHitComponent>(component, NeverwayComponentTypes.FeedbackOnHit);
            return e;
        }
        public static Entity WithFinishedWaitingForQuest(this Entity e, Road.Components.Characters.FinishedWaitingForQuestComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Characters.FinishedWaitingForQuestComponent>(component, NeverwayComponentTypes.FinishedWaitingForQuest);
            return e;
        }
        public static Entity WithFionaBed(this Entity e, Road.Components.FionaBedComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.FionaBedComponent>(component, NeverwayComponentTypes.FionaBed);
            return e;
        }
        public static Entity WithFireArea(this Entity e, Road.Components.FireAreaComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.FireAreaComponent>(component, NeverwayComponentTypes.FireArea);
            return e;
        }
        public static Entity WithFishingPool(this Entity e, Road.Components.FishingPoolComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.FishingPoolComponent>(component, NeverwayComponentTypes.FishingPool);
            return e;
        }
        public static Entity WithFlicker(this Entity e, Road.Components.Effects.FlickerComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Effects.FlickerComponent>(component, NeverwayComponentTypes.Flicker);
            return e;
        }
        public static Entity WithFlickeringFlame(this Entity e, Road.Components.FlickeringFlameComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.FlickeringFlameComponent>(component, NeverwayComponentTypes.FlickeringFlame);
            return e;
        }
        public static Entity WithFlickerTimer(this Entity e, Road.Components.Effects.FlickerTimerComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Effects.FlickerTimerComponent>(component, NeverwayComponentTypes.FlickerTimer);
            return e;
        }
        public static Entity WithFloatingBalloon(this Entity e, Road.Components.FloatingBalloonComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.FloatingBalloonComponent>(component, NeverwayComponentTypes.FloatingBalloon);
            return e;
        }
        public static Entity WithFocusCameraOnArea(this Entity e, Road.Components.FocusCameraOnAreaComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.FocusCameraOnAreaComponent>(component, NeverwayComponentTypes.FocusCameraOnArea);
            return e;
        }
        public static Entity WithFootprints(this Entity e, Road.Components.Effects.FootprintsComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Effects.FootprintsComponent>(component, NeverwayComponentTypes.Footprints);
            return e;
        }
        public static Entity WithFootstepOverride(this Entity e, Road.Components.FootstepOverrideComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.FootstepOverrideComponent>(component, NeverwayComponentTypes.FootstepOverride);
            return e;
        }
        public static Entity WithForceAlwaysCombat(this Entity e, Road.Components.ForceAlwaysCombatComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.ForceAlwaysCombatComponent>(component, NeverwayComponentTypes.ForceAlwaysCombat);
            return e;
        }
        public static Entity WithForceClothes(this Entity e, Road.Components.ForceClothesComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.ForceClothesComponent>(component, NeverwayComponentTypes.ForceClothes);
            return e;
        }
        public static Entity WithForceCorpseOnKill(this Entity e, Road.Components.Damage.ForceCorpseOnKillComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Damage.ForceCorpseOnKillComponent>(component, NeverwayComponentTypes.ForceCorpseOnKill);
            return e;
        }
        public static Entity WithForceDialogueUiPosition(this Entity e, Road.Components.ForceDialogueUiPositionComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.ForceDialogueUiPositionComponent>(component, NeverwayComponentTypes.ForceDialogueUiPosition);
            return e;
        }
        public static Entity WithForceFootstepsEffects(this Entity e, Road.Components.ForceFootstepsEffectsComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.ForceFootstepsEffectsComponent>(component, NeverwayComponentTypes.ForceFootstepsEffects);
            return e;
        }
        public static Entity WithForcePauseMenu(this Entity e, Road.Components.ForcePauseMenuComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.ForcePauseMenuComponent>(component, NeverwayComponentTypes.ForcePauseMenu);
            return e;
        }
        public static Entity WithForceTweenOff(this Entity e, Road.Components.ForceTweenOffComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.ForceTweenOffComponent>(component, NeverwayComponentTypes.ForceTweenOff);
            return e;
        }
        public static Entity WithForceUiOnFreeze(this Entity e, Road.Components.ForceUiOnFreezeComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.ForceUiOnFreezeComponent>(component, NeverwayComponentTypes.ForceUiOnFreeze);
            return e;
        }
        public static Entity WithFreezeAgent(this Entity e, Road.Components.FreezeAgentComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.FreezeAgentComponent>(component, NeverwayComponentTypes.FreezeAgent);
            return e;
        }
        public static Entity WithFrontalShield(this Entity e, Road.Components.Damage.FrontalShieldComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Damage.FrontalShieldComponent>(component, NeverwayComponentTypes.FrontalShield);
            return e;
        }
        public static Entity WithFullCutsceneShown(this Entity e, Road.Components.FullCutsceneShownComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.FullCutsceneShownComponent>(component, NeverwayComponentTypes.FullCutsceneShown);
            return e;
        }
        public static Entity WithGameScenario(this Entity e, Murder.Components.GameScenarioComponent component)
        {
            e.AddOrReplaceComponent<Murder.Components.GameScenarioComponent>(component, NeverwayComponentTypes.GameScenario);
            return e;
        }
        public static Entity WithGameScenarioTracker(this Entity e, Road.Components.GameScenarioTrackerComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.GameScenarioTrackerComponent>(component, NeverwayComponentTypes.GameScenarioTracker);
            return e;
        }
        public static Entity WithGate(this Entity e, Road.Components.GateComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.GateComponent>(component, NeverwayComponentTypes.Gate);
            return e;
        }
        public static Entity WithGenericNpcId(this Entity e, Road.Components.GenericNpcIdComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.GenericNpcIdComponent>(component, NeverwayComponentTypes.GenericNpcId);
            return e;
        }
        public static Entity WithGlitchScreen(this Entity e, Road.Components.GlitchScreenComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.GlitchScreenComponent>(component, NeverwayComponentTypes.GlitchScreen);
            return e;
        }
        public static Entity WithGlitchShape(this Entity e, Road.Components.GlitchShapeComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.GlitchShapeComponent>(component, NeverwayComponentTypes.GlitchShape);
            return e;
        }
        public static Entity WithHarvested(this Entity e, Road.Components.HarvestedComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.HarvestedComponent>(component, NeverwayComponentTypes.Harvested);
            return e;
        }
        public static Entity WithHarvestState(this Entity e, Road.Components.HarvestStateComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.HarvestStateComponent>(component, NeverwayComponentTypes.HarvestState);
            return e;
        }
        public static Entity WithHasCorpse(this Entity e, Road.Components.HasCorpseComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.HasCorpseComponent>(component, NeverwayComponentTypes.HasCorpse);
            return e;
        }
        public static Entity WithHasIcon(this Entity e, Road.Components.HasIconComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.HasIconComponent>(component, NeverwayComponentTypes.HasIcon);
            return e;
        }
        public static Entity WithHealth(this Entity e, Road.Components.HealthComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.HealthComponent>(component, NeverwayComponentTypes.Health);
            return e;
        }
        public static Entity WithHealthHud(this Entity e, Road.Components.HealthHudComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.HealthHudComponent>(component, NeverwayComponentTypes.HealthHud);
            return e;
        }
        public static Entity WithHideBalloonOnNoDialogue(this Entity e, Road.Components.HideBalloonOnNoDialogueComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.HideBalloonOnNoDialogueComponent>(component, NeverwayComponentTypes.HideBalloonOnNoDialogue);
            return e;
        }
        public static Entity WithHideHealthByDefault(this Entity e, Road.Components.Player.HideHealthByDefaultComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Player.HideHealthByDefaultComponent>(component, NeverwayComponentTypes.HideHealthByDefault);
            return e;
        }
        public static Entity WithHideHud(this Entity e, Road.Components.Ui.HideHudComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Ui.HideHudComponent>(component, NeverwayComponentTypes.HideHud);
            return e;
        }
        public static Entity WithHighwayManager(this Entity e, Road.Components.Highway.HighwayManagerComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Highway.HighwayManagerComponent>(component, NeverwayComponentTypes.HighwayManager);
            return e;
        }
        public static Entity WithHoldingItem(this Entity e, Road.Components.Objects.HoldingItemComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Objects.HoldingItemComponent>(component, NeverwayComponentTypes.HoldingItem);
            return e;
        }
        public static Entity WithHookShotAttachment(this Entity e, Road.Components.Skills.HookShotAttachmentComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Skills.HookShotAttachmentComponent>(component, NeverwayComponentTypes.HookShotAttachment);
            return e;
        }
        public static Entity WithIgnoreBarRendering(this Entity e, Road.Components.IgnoreBarRenderingComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.IgnoreBarRenderingComponent>(component, NeverwayComponentTypes.IgnoreBarRendering);
            return e;
        }
        public static Entity WithIgnoreNpcUi(this Entity e, Road.Components.IgnoreNpcUiComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.IgnoreNpcUiComponent>(component, NeverwayComponentTypes.IgnoreNpcUi);
            return e;
        }
        public static Entity WithIgnoreRecipeOnComplete(this Entity e, Road.Components.IgnoreRecipeOnCompleteComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.IgnoreRecipeOnCompleteComponent>(component, NeverwayComponentTypes.IgnoreRecipeOnComplete);
            return e;
        }
        public static Entity WithIlluminate(this Entity e, Road.Components.IlluminateComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.IlluminateComponent>(component, NeverwayComponentTypes.Illuminate);
            return e;
        }
        internal static Entity WithIlluminated(this Entity e, Road.Components.IlluminatedComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.IlluminatedComponent>(component, NeverwayComponentTypes.Illuminated);
            return e;
        }
        public static Entity WithImminentExplosion(this Entity e, Road.Components.ImminentExplosionComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.ImminentExplosionComponent>(component, NeverwayComponentTypes.ImminentExplosion);
            return e;
        }
        public static Entity WithInDanger(this Entity e, Road.Components.InDangerComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.InDangerComponent>(component, NeverwayComponentTypes.InDanger);
            return e;
        }
        public static Entity WithInsideJumpArea(this Entity e, Road.Components.InsideJumpAreaComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.InsideJumpAreaComponent>(component, NeverwayComponentTypes.InsideJumpArea);
            return e;
        }
        public static Entity WithInteractedAt(this Entity e, Road.Components.Interactions.InteractedAtComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Interactions.InteractedAtComponent>(component, NeverwayComponentTypes.InteractedAt);
            return e;
        }
        public static Entity WithInteractionConsumed(this Entity e, Road.Components.InteractionConsumedComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.InteractionConsumedComponent>(component, NeverwayComponentTypes.InteractionConsumed);
            return e;
        }
        public static Entity WithInteractionTriggered(this Entity e, Road.Components.Interactions.InteractionTriggeredComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Interactions.InteractionTriggeredComponent>(component, NeverwayComponentTypes.InteractionTriggered);
            return e;
        }
        public static Entity WithInteractOnAttempted(this Entity e, Road.Components.InteractOnAttemptedComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.InteractOnAttemptedComponent>(component, NeverwayComponentTypes.InteractOnAttempted);
            return e;
        }
        public static Entity WithInteractOnButtonPress(this Entity e, Road.Components.InteractOnButtonPressComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.InteractOnButtonPressComponent>(component, NeverwayComponentTypes.InteractOnButtonPress);
            return e;
        }
        public static Entity WithInteractOnButtonPressingKind(this Entity e, Road.Components.InteractOnButtonPressingKindComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.InteractOnButtonPressingKindComponent>(component, NeverwayComponentTypes.InteractOnButtonPressingKind);
            return e;
        }
        public static Entity WithInteractOnCollisionWithWeight(this Entity e, Road.Components.InteractOnCollisionWithWeightComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.InteractOnCollisionWithWeightComponent>(component, NeverwayComponentTypes.InteractOnCollisionWithWeight);
            return e;
        }
        public static Entity WithInteractOnDamage(this Entity e, Road.Components.Interactions.InteractOnDamageComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Interactions.InteractOnDamageComponent>(component, NeverwayComponentTypes.InteractOnDamage);
            return e;
        }
        public static Entity WithInteractOnDayTime(this Entity e, Road.Components.Interactions.InteractOnDayTimeComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Interactions.InteractOnDayTimeComponent>(component, NeverwayComponentTypes.InteractOnDayTime);
            return e;
        }
        public static Entity WithInteractOnDeath(this Entity e, Road.Components.Damage.InteractOnDeathComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Damage.InteractOnDeathComponent>(component, NeverwayComponentTypes.InteractOnDeath);
            return e;
        }
        public static Entity WithInteractOnDoorOpened(this Entity e, Road.Components.InteractOnDoorOpenedComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.InteractOnDoorOpenedComponent>(component, NeverwayComponentTypes.InteractOnDoorOpened);
            return e;
        }
        public static Entity WithInteractOnIlluminate(this Entity e, Road.Components.InteractOnIlluminateComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.InteractOnIlluminateComponent>(component, NeverwayComponentTypes.InteractOnIlluminate);
            return e;
        }
        public static Entity WithInteractOnMonsterCount(this Entity e, Road.Components.Interactions.InteractOnMonsterCountComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Interactions.InteractOnMonsterCountComponent>(component, NeverwayComponentTypes.InteractOnMonsterCount);
            return e;
        }
        public static Entity WithInteractOnShovel(this Entity e, Road.Components.Skills.InteractOnShovelComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Skills.InteractOnShovelComponent>(component, NeverwayComponentTypes.InteractOnShovel);
            return e;
        }
        public static Entity WithInterior(this Entity e, Road.Components.InteriorComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.InteriorComponent>(component, NeverwayComponentTypes.Interior);
            return e;
        }
        public static Entity WithInventoryItem(this Entity e, Road.Components.InventoryItemComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.InventoryItemComponent>(component, NeverwayComponentTypes.InventoryItem);
            return e;
        }
        public static Entity WithIsBeingHeld(this Entity e, Road.Components.IsBeingHeldComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.IsBeingHeldComponent>(component, NeverwayComponentTypes.IsBeingHeld);
            return e;
        }
        public static Entity WithIsBeingSitByPlayer(this Entity e, Road.Components.IsBeingSitByPlayerComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.IsBeingSitByPlayerComponent>(component, NeverwayComponentTypes.IsBeingSitByPlayer);
            return e;
        }
        public static Entity WithIsBuildingBlocked(this Entity e, Road.Components.Harvest.IsBuildingBlockedComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Harvest.IsBuildingBlockedComponent>(component, NeverwayComponentTypes.IsBuildingBlocked);
            return e;
        }
        public static Entity WithIsConfused(this Entity e, Road.Components.IsConfusedComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.IsConfusedComponent>(component, NeverwayComponentTypes.IsConfused);
            return e;
        }
        public static Entity WithIsDoor(this Entity e, Road.Components.IsDoorComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.IsDoorComponent>(component, NeverwayComponentTypes.IsDoor);
            return e;
        }
        public static Entity WithIsEnemy(this Entity e, Road.Components.Interactions.IsEnemyComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Interactions.IsEnemyComponent>(component, NeverwayComponentTypes.IsEnemy);
            return e;
        }
        public static Entity WithIsGettingPoisoned(this Entity e, Road.Components.IsGettingPoisonedComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.IsGettingPoisonedComponent>(component, NeverwayComponentTypes.IsGettingPoisoned);
            return e;
        }
        public static Entity WithIsGettingSleepy(this Entity e, Road.Components.IsGettingSleepyComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.IsGettingSleepyComponent>(component, NeverwayComponentTypes.IsGettingSleepy);
            return e;
        }
        public static Entity WithIsInInteractionRange(this Entity e, Road.Components.IsInInteractionRangeComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.IsInInteractionRangeComponent>(component, NeverwayComponentTypes.IsInInteractionRange);
            return e;
        }
        public static Entity WithIsLeaning(this Entity e, Road.Components.IsLeaningComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.IsLeaningComponent>(component, NeverwayComponentTypes.IsLeaning);
            return e;
        }
        public static Entity WithIsMessy(this Entity e, Road.Components.IsMessyComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.IsMessyComponent>(component, NeverwayComponentTypes.IsMessy);
            return e;
        }
        public static Entity WithIsNpcCrop(this Entity e, Road.Components.IsNpcCropComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.IsNpcCropComponent>(component, NeverwayComponentTypes.IsNpcCrop);
            return e;
        }
        public static Entity WithIsNpcWaiting(this Entity e, Road.Components.IsNpcWaitingComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.IsNpcWaitingComponent>(component, NeverwayComponentTypes.IsNpcWaiting);
            return e;
        }
        public static Entity WithIsOrbingAround(this Entity e, Road.Components.IsOrbingAroundComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.IsOrbingAroundComponent>(component, NeverwayComponentTypes.IsOrbingAround);
            return e;
        }
        public static Entity WithIsPlantTile(this Entity e, Road.Components.IsPlantTileComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.IsPlantTileComponent>(component, NeverwayComponentTypes.IsPlantTile);
            return e;
        }
        public static Entity WithIsPlayingAmbience(this Entity e, Road.Components.IsPlayingAmbienceComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.IsPlayingAmbienceComponent>(component, NeverwayComponentTypes.IsPlayingAmbience);
            return e;
        }
        public static Entity WithIsPressed(this Entity e, Road.Components.Interactions.IsPressedComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Interactions.IsPressedComponent>(component, NeverwayComponentTypes.IsPressed);
            return e;
        }
        public static Entity WithIsPreviewTile(this Entity e, Road.Components.Harvest.IsPreviewTileComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Harvest.IsPreviewTileComponent>(component, NeverwayComponentTypes.IsPreviewTile);
            return e;
        }
        public static Entity WithIsSaving(this Entity e, Road.Components.IsSavingComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.IsSavingComponent>(component, NeverwayComponentTypes.IsSaving);
            return e;
        }
        public static Entity WithIsSitting(this Entity e, Road.Components.IsSittingComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.IsSittingComponent>(component, NeverwayComponentTypes.IsSitting);
            return e;
        }
        public static Entity WithItem(this Entity e, Road.Components.Objects.ItemComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Objects.ItemComponent>(component, NeverwayComponentTypes.Item);
            return e;
        }
        public static Entity WithItemEquipped(this Entity e, Road.Components.Characters.ItemEquippedComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Characters.ItemEquippedComponent>(component, NeverwayComponentTypes.ItemEquipped);
            return e;
        }
        public static Entity WithItemForSell(this Entity e, Road.Components.ItemForSellComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.ItemForSellComponent>(component, NeverwayComponentTypes.ItemForSell);
            return e;
        }
        public static Entity WithItemForSellShopSlot(this Entity e, Road.Components.ItemForSellShopSlotComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.ItemForSellShopSlotComponent>(component, NeverwayComponentTypes.ItemForSellShopSlot);
            return e;
        }
        public static Entity WithItemMagnet(this Entity e, Road.Components.Objects.ItemMagnetComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Objects.ItemMagnetComponent>(component, NeverwayComponentTypes.ItemMagnet);
            return e;
        }
        public static Entity WithJumpArea(this Entity e, Road.Components.JumpAreaComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.JumpAreaComponent>(component, NeverwayComponentTypes.JumpArea);
            return e;
        }
        public static Entity WithJumpscareFlash(this Entity e, Road.Components.JumpscareFlashComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.JumpscareFlashComponent>(component, NeverwayComponentTypes.JumpscareFlash);
            return e;
        }
        public static Entity WithKeepFacing(this Entity e, Road.Components.KeepFacingComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.KeepFacingComponent>(component, NeverwayComponentTypes.KeepFacing);
            return e;
        }
        public static Entity WithKeepUntil(this Entity e, Road.Components.KeepUntilComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.KeepUntilComponent>(component, NeverwayComponentTypes.KeepUntil);
            return e;
        }
        public static Entity WithKey(this Entity e, Road.Components.KeyComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.KeyComponent>(component, NeverwayComponentTypes.Key);
            return e;
        }
        public static Entity WithKillOnDeath(this Entity e, Road.Components.KillOnDeathComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.KillOnDeathComponent>(component, NeverwayComponentTypes.KillOnDeath);
            return e;
        }
    }
}
