namespace Bang.Entities
{
    /// <summary>
    /// Generator for Neverway components extensions.
    /// </summary>
    public static partial class NeverwayEntityExtensions
    {
        /// <summary>
        /// Try to get the component FlickeringFlameComponent from the entity.
        /// </summary>
        public static Road.Components.FlickeringFlameComponent? TryGetFlickeringFlame(this Entity e)
        {
            // Each accessor here follows one rule: check presence, then read. Null therefore
            // always means "the entity does not carry this component", never a failed read, so
            // callers can test with a null check or pattern match.
            if (!HasFlickeringFlame(e)) return null;
            // This line runs only after HasFlickeringFlame returned true, so the read never
            // targets a missing component.
            return GetFlickeringFlame(e);
        }

        /// <summary>
        /// Try to get the component FlickerTimerComponent from the entity.
        /// </summary>
        public static Road.Components.Effects.FlickerTimerComponent? TryGetFlickerTimer(this Entity e)
        {
            // Reversing the check and the read would call GetFlickerTimer on entities that lack
            // the component, so the check must stay first.
            if (!HasFlickerTimer(e)) return null;
            return GetFlickerTimer(e);
        }

        /// <summary>
        /// Try to get the component FloatingBalloonComponent from the entity.
        /// </summary>
        public static Road.Components.FloatingBalloonComponent? TryGetFloatingBalloon(this Entity e)
        {
            // Returning null on absence lets callers chain with ?. or ?? instead of calling
            // HasFloatingBalloon themselves.
            if (!HasFloatingBalloon(e)) return null;
            return GetFloatingBalloon(e);
        }

        /// <summary>
        /// Try to get the component FocusCameraOnAreaComponent from the entity.
        /// </summary>
        public static Road.Components.FocusCameraOnAreaComponent? TryGetFocusCameraOnArea(this Entity e)
        {
            // The check and the read are two separate lookups; both act on the same entity, with
            // nothing between them that changes it.
            if (!HasFocusCameraOnArea(e)) return null;
            return GetFocusCameraOnArea(e);
        }

        /// <summary>
        /// Try to get the component FootprintsComponent from the entity.
        /// </summary>
        public static Road.Components.Effects.FootprintsComponent? TryGetFootprints(this Entity e)
        {
            // Absence gives null; presence gives the current value from GetFootprints.
            if (!HasFootprints(e)) return null;
            return GetFootprints(e);
        }

        /// <summary>
        /// Try to get the component FootstepOverrideComponent from the entity.
        /// </summary>
        public static Road.Components.FootstepOverrideComponent? TryGetFootstepOverride(this Entity e)
        {
            // Callers get null when the entity has no FootstepOverride, so a caller can fall back
            // to a default instead of failing.
            if (!HasFootstepOverride(e)) return null;
            return GetFootstepOverride(e);
        }

        /// <summary>
        /// Try to get the component ForceAlwaysCombatComponent from the entity.
        /// </summary>
        public static Road.Components.ForceAlwaysCombatComponent? TryGetForceAlwaysCombat(this Entity e)
        {
            // A present component always comes back non-null, so null here only ever signals
            // absence.
            if (!HasForceAlwaysCombat(e)) return null;
            return GetForceAlwaysCombat(e);
        }

        /// <summary>
        /// Try to get the component ForceClothesComponent from the entity.
        /// </summary>
        public static Road.Components.ForceClothesComponent? TryGetForceClothes(this Entity e)
        {
            if (!HasForceClothes(e)) return null;
            return GetForceClothes(e);
        }

        /// <summary>
        /// Try to get the component ForceCorpseOnKillComponent from the entity.
        /// </summary>
        public static Road.Components.Damage.ForceCorpseOnKillComponent? TryGetForceCorpseOnKill(this Entity e)
        {
            // The presence test guards GetForceCorpseOnKill, which only runs for entities that
            // carry the component.
            if (!HasForceCorpseOnKill(e)) return null;
            return GetForceCorpseOnKill(e);
        }

        /// <summary>
        /// Try to get the component ForceDialogueUiPositionComponent from the entity.
        /// </summary>
        public static Road.Components.ForceDialogueUiPositionComponent? TryGetForceDialogueUiPosition(this Entity e)
        {
            // Null means the entity has no forced dialogue UI position; callers should treat that
            // as "no override".
            if (!HasForceDialogueUiPosition(e)) return null;
            return GetForceDialogueUiPosition(e);
        }

        /// <summary>
        /// Try to get the component ForceFootstepsEffectsComponent from the entity.
        /// </summary>
        public static Road.Components.ForceFootstepsEffectsComponent? TryGetForceFootstepsEffects(this Entity e)
        {
            if (!HasForceFootstepsEffects(e)) return null;
            return GetForceFootstepsEffects(e);
        }

        /// <summary>
        /// Try to get the component ForcePauseMenuComponent from the entity.
        /// </summary>
        public static Road.Components.ForcePauseMenuComponent? TryGetForcePauseMenu(this Entity e)
        {
            // Only entities with ForcePauseMenu reach the read below; all others yield null.
            if (!HasForcePauseMenu(e)) return null;
            return GetForcePauseMenu(e);
        }

        /// <summary>
        /// Try to get the component ForceTweenOffComponent from the entity.
        /// </summary>
        public static Road.Components.ForceTweenOffComponent? TryGetForceTweenOff(this Entity e)
        {
            if (!HasForceTweenOff(e)) return null;
            return GetForceTweenOff(e);
        }

        /// <summary>
        /// Try to get the component ForceUiOnFreezeComponent from the entity.
        /// </summary>
        public static Road.Components.ForceUiOnFreezeComponent? TryGetForceUiOnFreeze(this Entity e)
        {
            if (!HasForceUiOnFreeze(e)) return null;
            return GetForceUiOnFreeze(e);
        }

        /// <summary>
        /// Try to get the component FreezeAgentComponent from the entity.
        /// </summary>
        public static Road.Components.FreezeAgentComponent? TryGetFreezeAgent(this Entity e)
        {
            // Check first, then read; removing the check would send entities without FreezeAgent
            // straight into GetFreezeAgent.
            if (!HasFreezeAgent(e)) return null;
            return GetFreezeAgent(e);
        }

        /// <summary>
        /// Try to get the component FrontalShieldComponent from the entity.
        /// </summary>
        public static Road.Components.Damage.FrontalShieldComponent? TryGetFrontalShield(this Entity e)
        {
            // Null when there is no FrontalShield; a caller must not read fields from the result
            // before checking it.
            if (!HasFrontalShield(e)) return null;
            return GetFrontalShield(e);
        }

        /// <summary>
        /// Try to get the component FullCutsceneShownComponent from the entity.
        /// </summary>
        public static Road.Components.FullCutsceneShownComponent? TryGetFullCutsceneShown(this Entity e)
        {
            if (!HasFullCutsceneShown(e)) return null;
            return GetFullCutsceneShown(e);
        }

        /// <summary>
        /// Try to get the component GameScenarioComponent from the entity.
        /// </summary>
        public static Murder.Components.GameScenarioComponent? TryGetGameScenario(this Entity e)
        {
            // This is the only accessor here returning a Murder.Components type instead of a Road
            // one; it still follows the same check-then-read pattern.
            if (!HasGameScenario(e)) return null;
            // Reached only when HasGameScenario is true; otherwise the method has already returned
            // null.
            return GetGameScenario(e);
        }

        /// <summary>
        /// Try to get the component GameScenarioTrackerComponent from the entity.
        /// </summary>
        public static Road.Components.GameScenarioTrackerComponent? TryGetGameScenarioTracker(this Entity e)
        {
            // Same rule as the other accessors: null for absence, the component value otherwise.
            if (!HasGameScenarioTracker(e)) return null;
            return GetGameScenarioTracker(e);
        }

        /// <summary>
        /// Try to get the component GateComponent from the entity.
        /// </summary>
        public static Road.Components.GateComponent? TryGetGate(this Entity e)
        {
            // The guard keeps GetGate from being called on entities without a GateComponent.
            if (!HasGate(e)) return null;
            return GetGate(e);
        }

        /// <summary>
        /// Try to get the component GenericNpcIdComponent from the entity.
        /// </summary>
        public static Road.Components.GenericNpcIdComponent? TryGetGenericNpcId(this Entity e)
        {
            if (!HasGenericNpcId(e)) return null;
            return GetGenericNpcId(e);
        }

        /// <summary>
        /// Try to get the component GlitchScreenComponent from the entity.
        /// </summary>
        public static Road.Components.GlitchScreenComponent? TryGetGlitchScreen(this Entity e)
        {
            if (!HasGlitchScreen(e)) return null;
            return GetGlitchScreen(e);
        }

        /// <summary>
        /// Try to get the component GlitchShapeComponent from the entity.
        /// </summary>
        public static Road.Components.GlitchShapeComponent? TryGetGlitchShape(this Entity e)
        {
            if (!HasGlitchShape(e)) return null;
            return GetGlitchShape(e);
        }

        /// <summary>
        /// Try to get the component HarvestedComponent from the entity.
        /// </summary>
        public static Road.Components.HarvestedComponent? TryGetHarvested(this Entity e)
        {
            // HarvestedComponent and HarvestStateComponent are separate types with separate
            // checks; one being present says nothing about the other.
            if (!HasHarvested(e)) return null;
            return GetHarvested(e);
        }

        /// <summary>
        /// Try to get the component HarvestStateComponent from the entity.
        /// </summary>
        public static Road.Components.HarvestStateComponent? TryGetHarvestState(this Entity e)
        {
            if (!HasHarvestState(e)) return null;
            return GetHarvestState(e);
        }

        /// <summary>
        /// Try to get the component HasCorpseComponent from the entity.
        /// </summary>
        public static Road.Components.HasCorpseComponent? TryGetHasCorpse(this Entity e)
        {
            // The doubled "Has" in HasHasCorpse comes from prefixing the component name HasCorpse,
            // not from a second check.
            if (!HasHasCorpse(e)) return null;
            return GetHasCorpse(e);
        }

        /// <summary>
        /// Try to get the component HasIconComponent from the entity.
        /// </summary>
        public static Road.Components.HasIconComponent? TryGetHasIcon(this Entity e)
        {
            // As with HasCorpse, HasHasIcon is the presence check for the HasIcon component.
            if (!HasHasIcon(e)) return null;
            return GetHasIcon(e);
        }

        /// <summary>
        /// Try to get the component HealthComponent from the entity.
        /// </summary>
        public static Road.Components.HealthComponent? TryGetHealth(this Entity e)
        {
            // Null means no health component at all, which is distinct from a present component
            // holding any particular value.
            if (!HasHealth(e)) return null;
            return GetHealth(e);
        }

        /// <summary>
        /// Try to get the component HealthHudComponent from the entity.
        /// </summary>
        public static Road.Components.HealthHudComponent? TryGetHealthHud(this Entity e)
        {
            // Returns null when the entity has no HealthHud, before GetHealthHud is ever called.
            if (!HasHealthHud(e)) return null;
            return GetHealthHud(e);
        }

        /// <summary>
        /// Try to get the component HideBalloonOnNoDialogueComponent from the entity.
        /// </summary>
        public static Road.Components.HideBalloonOnNoDialogueComponent? TryGetHideBalloonOnNoDialogue(this Entity e)
        {
            if (!HasHideBalloonOnNoDialogue(e)) return null;
            return GetHideBalloonOnNoDialogue(e);
        }

        /// <summary>
        /// Try to get the component HideHealthByDefaultComponent from the entity.
        /// </summary>
        public static Road.Components.Player.HideHealthByDefaultComponent? TryGetHideHealthByDefault(this Entity e)
        {
            if (!HasHideHealthByDefault(e)) return null;
            return GetHideHealthByDefault(e);
        }

        /// <summary>
        /// Try to get the component HideHudComponent from the entity.
        /// </summary>
        public static Road.Components.Ui.HideHudComponent? TryGetHideHud(this Entity e)
        {
            if (!HasHideHud(e)) return null;
            return GetHideHud(e);
        }

        /// <summary>
        /// Try to get the component HighwayManagerComponent from the entity.
        /// </summary>
        public static Road.Components.Highway.HighwayManagerComponent? TryGetHighwayManager(this Entity e)
        {
            // The guard keeps GetHighwayManager from running on entities that lack the component.
            if (!HasHighwayManager(e)) return null;
            return GetHighwayManager(e);
        }

        /// <summary>
        /// Try to get the component HoldingItemComponent from the entity.
        /// </summary>
        public static Road.Components.Objects.HoldingItemComponent? TryGetHoldingItem(this Entity e)
        {
            // Callers reading the held item must handle null, which is returned when the entity
            // holds nothing of this component type.
            if (!HasHoldingItem(e)) return null;
            return GetHoldingItem(e);
        }

        /// <summary>
        /// Try to get the component HookShotAttachmentComponent from the entity.
        /// </summary>
        public static Road.Components.Skills.HookShotAttachmentComponent? TryGetHookShotAttachment(this Entity e)
        {
            // Presence is checked before the read, so GetHookShotAttachment is never called on an
            // entity without it.
            if (!HasHookShotAttachment(e)) return null;
            return GetHookShotAttachment(e);
        }

        /// <summary>
        /// Try to get the component IgnoreBarRenderingComponent from the entity.
        /// </summary>
        public static Road.Components.IgnoreBarRenderingComponent? TryGetIgnoreBarRendering(this Entity e)
        {
            if (!HasIgnoreBarRendering(e)) return null;
            return GetIgnoreBarRendering(e);
        }

        /// <summary>
        /// Try to get the component IgnoreNpcUiComponent from the entity.
        /// </summary>
        public static Road.Components.IgnoreNpcUiComponent? TryGetIgnoreNpcUi(this Entity e)
        {
            if (!HasIgnoreNpcUi(e)) return null;
            return GetIgnoreNpcUi(e);
        }

        /// <summary>
        /// Try to get the component IgnoreRecipeOnCompleteComponent from the entity.
        /// </summary>
        public static Road.Components.IgnoreRecipeOnCompleteComponent? TryGetIgnoreRecipeOnComplete(this Entity e)
        {
            if (!HasIgnoreRecipeOnComplete(e)) return null;
            return GetIgnoreRecipeOnComplete(e);
        }

        /// <summary>
        /// Try to get the component IlluminateComponent from the entity.
        /// </summary>
        public static Road.Components.IlluminateComponent? TryGetIlluminate(this Entity e)
        {
            if (!HasIlluminate(e)) return null;
            return GetIlluminate(e);
        }
        /// <summary>
        /// Unlike its neighbours this accessor is internal, so only code in the same assembly can
        /// call it; widening it to public makes it part of the extension surface every consumer
        /// sees.
        /// </summary>
        internal static Road.Components.IlluminatedComponent? TryGetIlluminated(this Entity e)
        {
            // The presence check comes first so GetIlluminated is only reached for entities that
            // carry the component; a null return means the entity lacks it.
            if (!HasIlluminated(e)) return null;
            return GetIlluminated(e);
        }

        /// <summary>
        /// Try to get the component ImminentExplosionComponent from the entity.
        /// </summary>
        public static Road.Components.ImminentExplosionComponent? TryGetImminentExplosion(this Entity e)
        {
            if (!HasImminentExplosion(e)) return null;
            return GetImminentExplosion(e);
        }

        /// <summary>
        /// Try to get the component InDangerComponent from the entity.
        /// </summary>
        public static Road.Components.InDangerComponent? TryGetInDanger(this Entity e)
        {
            if (!HasInDanger(e)) return null;
            return GetInDanger(e);
        }

        /// <summary>
        /// Try to get the component InsideJumpAreaComponent from the entity.
        /// </summary>
        public static Road.Components.InsideJumpAreaComponent? TryGetInsideJumpArea(this Entity e)
        {
            if (!HasInsideJumpArea(e)) return null;
            return GetInsideJumpArea(e);
        }

        /// <summary>
        /// Try to get the component InteractedAtComponent from the entity.
        /// </summary>
        public static Road.Components.Interactions.InteractedAtComponent? TryGetInteractedAt(this Entity e)
        {
            // InteractedAt, InteractionConsumed and InteractionTriggered each have their own
            // check; testing one does not test the others.
            if (!HasInteractedAt(e)) return null;
            return GetInteractedAt(e);
        }

        /// <summary>
        /// Try to get the component InteractionConsumedComponent from the entity.
        /// </summary>
        public static Road.Components.InteractionConsumedComponent? TryGetInteractionConsumed(this Entity e)
        {
            if (!HasInteractionConsumed(e)) return null;
            return GetInteractionConsumed(e);
        }

        /// <summary>
        /// Try to get the component InteractionTriggeredComponent from the entity.
        /// </summary>
        public static Road.Components.Interactions.InteractionTriggeredComponent? TryGetInteractionTriggered(this Entity e)
        {
            if (!HasInteractionTriggered(e)) return null;
            return GetInteractionTriggered(e);
        }

        /// <summary>
        /// Try to get the component InteractOnAttemptedComponent from the entity.
        /// </summary>
        public static Road.Components.InteractOnAttemptedComponent? TryGetInteractOnAttempted(this Entity e)
        {
            if (!HasInteractOnAttempted(e)) return null;
            return GetInteractOnAttempted(e);
        }

        /// <summary>
        /// Try to get the component InteractOnButtonPressComponent from the entity.
        /// </summary>
        public static Road.Components.InteractOnButtonPressComponent? TryGetInteractOnButtonPress(this Entity e)
        {
            if (!HasInteractOnButtonPress(e)) return null;
            return GetInteractOnButtonPress(e);
        }

        /// <summary>
        /// Try to get the component InteractOnButtonPressingKindComponent from the entity.
        /// </summary>
        public static Road.Components.InteractOnButtonPressingKindComponent? TryGetInteractOnButtonPressingKind(this Entity e)
        {
            if (!HasInteractOnButtonPressingKind(e)) return null;
            return GetInteractOnButtonPressingKind(e);
        }

        /// <summary>
        /// Try to get the component InteractOnCollisionWithWeightComponent from the entity.
        /// </summary>
        public static Road.Components.InteractOnCollisionWithWeightComponent? TryGetInteractOnCollisionWithWeight(this Entity e)
        {
            if (!HasInteractOnCollisionWithWeight(e)) return null;
            return GetInteractOnCollisionWithWeight(e);
        }

        /// <summary>
        /// Try to get the component InteractOnDamageComponent from the entity.
        /// </summary>
        public static Road.Components.Interactions.InteractOnDamageComponent? TryGetInteractOnDamage(this Entity e)
        {
            // Null when the entity has no InteractOnDamage; the read below runs only after a
            // successful check.
            if (!HasInteractOnDamage(e)) return null;
            return GetInteractOnDamage(e);
        }

        /// <summary>
        /// Try to get the component InteractOnDayTimeComponent from the entity.
        /// </summary>
        public static Road.Components.Interactions.InteractOnDayTimeComponent? TryGetInteractOnDayTime(this Entity e)
        {
            if (!HasInteractOnDayTime(e)) return null;
            return GetInteractOnDayTime(e);
        }

        /// <summary>
        /// Try to get the component InteractOnDeathComponent from the entity.
        /// </summary>
        public static Road.Components.Damage.InteractOnDeathComponent? TryGetInteractOnDeath(this Entity e)
        {
            // Returns null on absence; otherwise the value from GetInteractOnDeath.
            if (!HasInteractOnDeath(e)) return null;
            return GetInteractOnDeath(e);
        }

        /// <summary>
        /// Try to get the component InteractOnDoorOpenedComponent from the entity.
        /// </summary>
        public static Road.Components.InteractOnDoorOpenedComponent? TryGetInteractOnDoorOpened(this Entity e)
        {
            if (!HasInteractOnDoorOpened(e)) return null;
            return GetInteractOnDoorOpened(e);
        }

        /// <summary>
        /// Try to get the component InteractOnIlluminateComponent from the entity.
        /// </summary>
        public static Road.Components.InteractOnIlluminateComponent? TryGetInteractOnIlluminate(this Entity e)
        {
            if (!HasInteractOnIlluminate(e)) return null;
            return GetInteractOnIlluminate(e);
        }

        /// <summary>
        /// Try to get the component InteractOnMonsterCountComponent from the entity.
        /// </summary>
        public static Road.Components.Interactions.InteractOnMonsterCountComponent? TryGetInteractOnMonsterCount(this Entity e)
        {
            if (!HasInteractOnMonsterCount(e)) return null;
            return GetInteractOnMonsterCount(e);
        }

        /// <summary>
        /// Try to get the component InteractOnShovelComponent from the entity.
        /// </summary>
        public static Road.Components.Skills.InteractOnShovelComponent? TryGetInteractOnShovel(this Entity e)
        {
            if (!HasInteractOnShovel(e)) return null;
            return GetInteractOnShovel(e);
        }

        /// <summary>
        /// Try to get the component InteriorComponent from the entity.
        /// </summary>
        public static Road.Components.InteriorComponent? TryGetInterior(this Entity e)
        {
            if (!HasInterior(e)) return null;
            return GetInterior(e);
        }

        /// <summary>
        /// Try to get the component InventoryItemComponent from the entity.
        /// </summary>
        public static Road.Components.InventoryItemComponent? TryGetInventoryItem(this Entity e)
        {
            // Null means the entity is not an inventory item as far as this component is
            // concerned.
            if (!HasInventoryItem(e)) return null;
            return GetInventoryItem(e);
        }

        /// <summary>
        /// Try to get the component IsBeingHeldComponent from the entity.
        /// </summary>
        public static Road.Components.IsBeingHeldComponent? TryGetIsBeingHeld(this Entity e)
        {
            if (!HasIsBeingHeld(e)) return null;
            return GetIsBeingHeld(e);
        }

        /// <summary>
        /// Try to get the component IsBeingSitByPlayerComponent from the entity.
        /// </summary>
        public static Road.Components.IsBeingSitByPlayerComponent? TryGetIsBeingSitByPlayer(this Entity e)
        {
            if (!HasIsBeingSitByPlayer(e)) return null;
            return GetIsBeingSitByPlayer(e);
        }

        /// <summary>
        /// Try to get the component IsBuildingBlockedComponent from the entity.
        /// </summary>
        public static Road.Components.Harvest.IsBuildingBlockedComponent? TryGetIsBuildingBlocked(this Entity e)
        {
            if (!HasIsBuildingBlocked(e)) return null;
            return GetIsBuildingBlocked(e);
        }

        /// <summary>
        /// Try to get the component IsConfusedComponent from the entity.
        /// </summary>
        public static Road.Components.IsConfusedComponent? TryGetIsConfused(this Entity e)
        {
            if (!HasIsConfused(e)) return null;
            return GetIsConfused(e);
        }

        /// <summary>
        /// Try to get the component IsDoorComponent from the entity.
        /// </summary>
        public static Road.Components.IsDoorComponent? TryGetIsDoor(this Entity e)
        {
            if (!HasIsDoor(e)) return null;
            return GetIsDoor(e);
        }

        /// <summary>
        /// Try to get the component IsEnemyComponent from the entity.
        /// </summary>
        public static Road.Components.Interactions.IsEnemyComponent? TryGetIsEnemy(this Entity e)
        {
            // Use the null result to tell entities with IsEnemy apart from those without it.
            if (!HasIsEnemy(e)) return null;
            return GetIsEnemy(e);
        }

        /// <summary>
        /// Try to get the component IsGettingPoisonedComponent from the entity.
        /// </summary>
        public static Road.Components.IsGettingPoisonedComponent? TryGetIsGettingPoisoned(this Entity e)
        {
            if (!HasIsGettingPoisoned(e)) return null;
            return GetIsGettingPoisoned(e);
        }

        /// <summary>
        /// Try to get the component IsGettingSleepyComponent from the entity.
        /// </summary>
        public static Road.Components.IsGettingSleepyComponent? TryGetIsGettingSleepy(this Entity e)
        {
            if (!HasIsGettingSleepy(e)) return null;
            return GetIsGettingSleepy(e);
        }

        /// <summary>
        /// Try to get the component IsInInteractionRangeComponent from the entity.
        /// </summary>
        public static Road.Components.IsInInteractionRangeComponent? TryGetIsInInteractionRange(this Entity e)
        {
            if (!HasIsInInteractionRange(e)) return null;
            return GetIsInInteractionRange(e);
        }

        /// <summary>
        /// Try to get the component IsLeaningComponent from the entity.
        /// </summary>
        public static Road.Components.IsLeaningComponent? TryGetIsLeaning(this Entity e)
        {
            if (!HasIsLeaning(e)) return null;
            return GetIsLeaning(e);
        }

        /// <summary>
        /// Try to get the component IsMessyComponent from the entity.
        /// </summary>
        public static Road.Components.IsMessyComponent? TryGetIsMessy(this Entity e)
        {
            if (!HasIsMessy(e)) return null;
            return GetIsMessy(e);
        }

        /// <summary>
        /// Try to get the component IsNpcCropComponent from the entity.
        /// </summary>
        public static Road.Components.IsNpcCropComponent? TryGetIsNpcCrop(this Entity e)
        {
            if (!HasIsNpcCrop(e)) return null;
            return GetIsNpcCrop(e);
        }

        /// <summary>
        /// Try to get the component IsNpcWaitingComponent from the entity.
        /// </summary>
        public static Road.Components.IsNpcWaitingComponent? TryGetIsNpcWaiting(this Entity e)
        {
            if (!HasIsNpcWaiting(e)) return null;
            return GetIsNpcWaiting(e);
        }

        /// <summary>
        /// Try to get the component IsOrbingAroundComponent from the entity.
        /// </summary>
        public static Road.Components.IsOrbingAroundComponent? TryGetIsOrbingAround(this Entity e)
        {
            if (!HasIsOrbingAround(e)) return null;
            return GetIsOrbingAround(e);
        }

        /// <summary>
        /// Try to get the component IsPlantTileComponent from the entity.
        /// </summary>
        public static Road.Components.IsPlantTileComponent? TryGetIsPlantTile(this Entity e)
        {
            if (!HasIsPlantTile(e)) return null;
            return GetIsPlantTile(e);
        }

        /// <summary>
        /// Try to get the component IsPlayingAmbienceComponent from the entity.
        /// </summary>
        public static Road.Components.IsPlayingAmbienceComponent? TryGetIsPlayingAmbience(this Entity e)
        {
            if (!HasIsPlayingAmbience(e)) return null;
            return GetIsPlayingAmbience(e);
        }

        /// <summary>
        /// Try to get the component IsPressedComponent from the entity.
        /// </summary>
        public static Road.Components.Interactions.IsPressedComponent? TryGetIsPressed(this Entity e)
        {
            if (!HasIsPressed(e)) return null;
            return GetIsPressed(e);
        }

        /// <summary>
        /// Try to get the component IsPreviewTileComponent from the entity.
        /// </summary>
        public static Road.Components.Harvest.IsPreviewTileComponent? TryGetIsPreviewTile(this Entity e)
        {
            if (!HasIsPreviewTile(e)) return null;
            return GetIsPreviewTile(e);
        }

        /// <summary>
        /// Try to get the component IsSavingComponent from the entity.
        /// </summary>
        public static Road.Components.IsSavingComponent? TryGetIsSaving(this Entity e)
        {
            if (!HasIsSaving(e)) return null;
            return GetIsSaving(e);
        }

        /// <summary>
        /// Try to get the component IsSittingComponent from the entity.
        /// </summary>
        public static Road.Components.IsSittingComponent? TryGetIsSitting(this Entity e)
        {
            if (!HasIsSitting(e)) return null;
            return GetIsSitting(e);
        }

        /// <summary>
        /// Try to get the component ItemComponent from the entity.
        /// </summary>
        public static Road.Components.Objects.ItemComponent? TryGetItem(this Entity e)
        {
            // Only reached for entities without the component; present ones fall through to
            // GetItem.
            if (!HasItem(e)) return null;
            return GetItem(e);
        }

        /// <summary>
        /// Try to get the component ItemEquippedComponent from the entity.
        /// </summary>
        public static Road.Components.Characters.ItemEquippedComponent? TryGetItemEquipped(this Entity e)
        {
            // Null when nothing is recorded as equipped through this component.
            if (!HasItemEquipped(e)) return null;
            return GetItemEquipped(e);
        }

        /// <summary>
        /// Try to get the component ItemForSellComponent from the entity.
        /// </summary>
        public static Road.Components.ItemForSellComponent? TryGetItemForSell(this Entity e)
        {
            // ItemForSell and ItemForSellShopSlot are checked independently; either may be present
            // without the other.
            if (!HasItemForSell(e)) return null;
            return GetItemForSell(e);
        }

        /// <summary>
        /// Try to get the component ItemForSellShopSlotComponent from the entity.
        /// </summary>
        public static Road.Components.ItemForSellShopSlotComponent? TryGetItemForSellShopSlot(this Entity e)
        {
            if (!HasItemForSellShopSlot(e)) return null;
            return GetItemForSellShopSlot(e);
        }

        /// <summary>
        /// Try to get the component ItemMagnetComponent from the entity.
        /// </summary>
        public static Road.Components.Objects.ItemMagnetComponent? TryGetItemMagnet(this Entity e)
        {
            if (!HasItemMagnet(e)) return null;
            return GetItemMagnet(e);
        }

        /// <summary>
        /// Try to get the component JumpAreaComponent from the entity.
        /// </summary>
        public static Road.Components.JumpAreaComponent? TryGetJumpArea(this Entity e)
        {
            if (!HasJumpArea(e)) return null;
            return GetJumpArea(e);
        }

        /// <summary>
        /// Try to get the component JumpscareFlashComponent from the entity.
        /// </summary>
        public static Road.Components.JumpscareFlashComponent? TryGetJumpscareFlash(this Entity e)
        {
            if (!HasJumpscareFlash(e)) return null;
            return GetJumpscareFlash(e);
        }

        /// <summary>
        /// Try to get the component KeepFacingComponent from the entity.
        /// </summary>
        public static Road.Components.KeepFacingComponent? TryGetKeepFacing(this Entity e)
        {
            if (!HasKeepFacing(e)) return null;
            return GetKeepFacing(e);
        }

        /// <summary>
        /// Try to get the component KeepUntilComponent from the entity.
        /// </summary>
        public static Road.Components.KeepUntilComponent? TryGetKeepUntil(this Entity e)
        {
            // The last accessor keeps the same rule: check presence first, and return null before
            // the read when the component is absent.
            if (!HasKeepUntil(e)) return null;
            return GetKeepUntil(e);
        }
    }
}
