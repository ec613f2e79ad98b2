/*
 * Lets code build or update an Entity through chained calls that each set one component, here for
 * the component types named LastUsedAtTimeSlot through SkipSleeping. Every method takes the same
 * two steps. It passes its component argument, typed by the generic parameter, to
 * e.AddOrReplaceComponent together with the matching id from NeverwayComponentTypes, then returns
 * the same e. The class holds no state of its own, so every effect lands on the entity passed in.
 * Calls in a chain run left to right: in e.WithLean(a).WithOwner(b), Lean is set before Owner.
 * When adding a setter, keep the generic type and its NeverwayComponentTypes entry under the same
 * short name.
 */
namespace Bang.Entities;

// AddOrReplaceComponent variants
    public static partial class NeverwayEntityExtensions
    {
        /// <summary>
        /// Works as an extension on Entity, so a call reads e.WithLastUsedAtTimeSlot(c). The
        /// component is built by the caller and passed in whole, so its contents are whatever the
        /// caller set on it.
        /// </summary>
        public static Entity WithLastUsedAtTimeSlot(this Entity e, Road.Components.LastUsedAtTimeSlotComponent component)
        {
            // The id is passed explicitly beside the generic argument, and both name
            // LastUsedAtTimeSlot. Keeping the type and the id matched is the one rule every setter
            // below follows.
            e.AddOrReplaceComponent<Road.Components.LastUsedAtTimeSlotComponent>(component, NeverwayComponentTypes.LastUsedAtTimeSlot);
            // Returns the receiver only after the call above has run, so the next With call in a
            // chain acts on the same entity with this component already handed over.
            return e;
        }

        /// <summary>
        /// Neither e nor the component is checked for null here. Both go straight to
        /// AddOrReplaceComponent, so whatever that call does with them is what the caller gets.
        /// </summary>
        public static Entity WithLean(this Entity e, Road.Components.LeanComponent component)
        {
            // The id used is NeverwayComponentTypes.Lean, the type's name with the Component
            // suffix dropped. Every id in this class is named that way.
            e.AddOrReplaceComponent<Road.Components.LeanComponent>(component, NeverwayComponentTypes.Lean);
            return e;
        }

        /// <summary>
        /// There is no separate add-only setter for LineReaction in this class. Setting it on a new
        /// entity and setting it again on one that already has it both go through this one call.
        /// </summary>
        public static Entity WithLineReaction(this Entity e, Road.Components.LineReactionComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.LineReactionComponent>(component, NeverwayComponentTypes.LineReaction);
            return e;
        }

        /// <summary>
        /// The long name appears three times: in the method, the type and the id. If the component
        /// type is renamed, all three have to change together, because the compiler resolves both
        /// the type and the id member by name.
        /// </summary>
        public static Entity WithListenMessageEventsOnVerticalPosition(this Entity e, Road.Components.ListenMessageEventsOnVerticalPositionComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.ListenMessageEventsOnVerticalPositionComponent>(component, NeverwayComponentTypes.ListenMessageEventsOnVerticalPosition);
            return e;
        }

        /// <summary>
        /// Like every setter here, this one does only one thing to the entity: it hands over
        /// LoadWithAnimation. It neither reads nor changes any other component on e.
        /// </summary>
        public static Entity WithLoadWithAnimation(this Entity e, Road.Components.LoadWithAnimationComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.LoadWithAnimationComponent>(component, NeverwayComponentTypes.LoadWithAnimation);
            return e;
        }

        /// <summary>
        /// The return type is Entity rather than void, which is what lets LocationId be set inside
        /// a chained expression when an entity is put together.
        /// </summary>
        public static Entity WithLocationId(this Entity e, Road.Components.LocationIdComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.LocationIdComponent>(component, NeverwayComponentTypes.LocationId);
            return e;
        }

        /// <summary>
        /// LongGrassComponent lives in Road.Components.Effects, yet its id is just
        /// NeverwayComponentTypes.LongGrass. Ids are keyed by the short name, without the namespace
        /// segment.
        /// </summary>
        public static Entity WithLongGrass(this Entity e, Road.Components.Effects.LongGrassComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Effects.LongGrassComponent>(component, NeverwayComponentTypes.LongGrass);
            return e;
        }

        /// <summary>
        /// The component is fully qualified as Road.Components.LookAtPlayerComponent, so no using
        /// directive is needed for the Road namespaces within this class.
        /// </summary>
        public static Entity WithLookAtPlayer(this Entity e, Road.Components.LookAtPlayerComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.LookAtPlayerComponent>(component, NeverwayComponentTypes.LookAtPlayer);
            return e;
        }

        /// <summary>
        /// The Tags namespace segment of LunaNightmareComponent is likewise absent from the id
        /// name. Only the short type name, minus Component, picks the entry.
        /// </summary>
        public static Entity WithLunaNightmare(this Entity e, Road.Components.Tags.LunaNightmareComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Tags.LunaNightmareComponent>(component, NeverwayComponentTypes.LunaNightmare);
            return e;
        }

        /// <summary>
        /// The method, the type and the id all use the spelling MagnecticKnife. They have to stay
        /// spelled alike, since the compiler matches each one by name.
        /// </summary>
        public static Entity WithMagnecticKnife(this Entity e, Road.Components.MagnecticKnifeComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.MagnecticKnifeComponent>(component, NeverwayComponentTypes.MagnecticKnife);
            return e;
        }

        /// <summary>
        /// MapRespawnerProperties is handed over as one component value. To change part of it, a
        /// caller passes a complete component again through this same call.
        /// </summary>
        public static Entity WithMapRespawnerProperties(this Entity e, Road.Components.MapRespawnerPropertiesComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.MapRespawnerPropertiesComponent>(component, NeverwayComponentTypes.MapRespawnerProperties);
            return e;
        }

        /// <summary>
        /// The setter applies no range check to the component passed in. Any limit it carries for
        /// respawns reaches the entity as given.
        /// </summary>
        public static Entity WithMaximumNumberOfRespawnsForEnemy(this Entity e, Road.Components.MaximumNumberOfRespawnsForEnemyComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.MaximumNumberOfRespawnsForEnemyComponent>(component, NeverwayComponentTypes.MaximumNumberOfRespawnsForEnemy);
            return e;
        }

        /// <summary>
        /// MessagePrompt is passed in the same position as every other component, with the id
        /// second. AddOrReplaceComponent receives the value first and the id second in every method
        /// of this class.
        /// </summary>
        public static Entity WithMessagePrompt(this Entity e, Road.Components.MessagePromptComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.MessagePromptComponent>(component, NeverwayComponentTypes.MessagePrompt);
            return e;
        }

        /// <summary>
        /// Callers do not need to test whether the entity already has a Minimap before calling
        /// this. The setter does no such test itself and makes the same call either way.
        /// </summary>
        public static Entity WithMinimap(this Entity e, Road.Components.MinimapComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.MinimapComponent>(component, NeverwayComponentTypes.Minimap);
            return e;
        }

        /// <summary>
        /// MirrorComponent comes from the Effects namespace, like LongGrass above. Its id still
        /// drops that segment and keeps only Mirror.
        /// </summary>
        public static Entity WithMirror(this Entity e, Road.Components.Effects.MirrorComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Effects.MirrorComponent>(component, NeverwayComponentTypes.Mirror);
            return e;
        }

        public static Entity WithMonicaProp(this Entity e, Road.Components.MonicaPropComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.MonicaPropComponent>(component, NeverwayComponentTypes.MonicaProp);
            return e;
        }

        /// <summary>
        /// Returning e means a builder can set MovingTrain and its neighbouring components in one
        /// expression. Nothing about ordering is required by this method itself.
        /// </summary>
        public static Entity WithMovingTrain(this Entity e, Road.Components.MovingTrainComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.MovingTrainComponent>(component, NeverwayComponentTypes.MovingTrain);
            return e;
        }

        /// <summary>
        /// The component argument is required even for this setter. Every With method here takes
        /// exactly one component value and no optional arguments.
        /// </summary>
        public static Entity WithNoRainAllowed(this Entity e, Road.Components.NoRainAllowedComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.NoRainAllowedComponent>(component, NeverwayComponentTypes.NoRainAllowed);
            return e;
        }

        /// <summary>
        /// The Npc setters from here on are independent of one another. Setting NpcClothing does
        /// not set NpcId or any tracker, and each of those needs its own call.
        /// </summary>
        public static Entity WithNpcClothing(this Entity e, Road.Components.NpcClothingComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.NpcClothingComponent>(component, NeverwayComponentTypes.NpcClothing);
            return e;
        }

        public static Entity WithNpcDoor(this Entity e, Road.Components.NpcDoorComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.NpcDoorComponent>(component, NeverwayComponentTypes.NpcDoor);
            return e;
        }

        /// <summary>
        /// NpcDoorForceClose has its own id, separate from NpcDoor above. Setting one leaves the
        /// other id untouched as far as this method goes.
        /// </summary>
        public static Entity WithNpcDoorForceClose(this Entity e, Road.Components.NpcDoorForceCloseComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.NpcDoorForceCloseComponent>(component, NeverwayComponentTypes.NpcDoorForceClose);
            return e;
        }

        /// <summary>
        /// NpcDoorOpenTimes is a third id in the door group, after NpcDoor and NpcDoorForceClose,
        /// so all three can be present on one entity at once.
        /// </summary>
        public static Entity WithNpcDoorOpenTimes(this Entity e, Road.Components.NpcDoorOpenTimesComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.NpcDoorOpenTimesComponent>(component, NeverwayComponentTypes.NpcDoorOpenTimes);
            return e;
        }

        /// <summary>
        /// NpcId, NpcPetId and PetId are three different NeverwayComponentTypes entries. This
        /// method writes only the NpcId one.
        /// </summary>
        public static Entity WithNpcId(this Entity e, Road.Components.NpcIdComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.NpcIdComponent>(component, NeverwayComponentTypes.NpcId);
            return e;
        }

        /// <summary>
        /// The tracker setters for job, move and quest each write their own id. Chaining all three
        /// sets three separate components, not one merged component.
        /// </summary>
        public static Entity WithNpcJobTracker(this Entity e, Road.Components.NpcJobTrackerComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.NpcJobTrackerComponent>(component, NeverwayComponentTypes.NpcJobTracker);
            return e;
        }

        public static Entity WithNpcMoveTracker(this Entity e, Road.Components.NpcMoveTrackerComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.NpcMoveTrackerComponent>(component, NeverwayComponentTypes.NpcMoveTracker);
            return e;
        }

        public static Entity WithNpcOptions(this Entity e, Road.Components.NpcOptionsComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.NpcOptionsComponent>(component, NeverwayComponentTypes.NpcOptions);
            return e;
        }

        /// <summary>
        /// NpcPetId is a different id from PetId further down. Choose the setter by the exact type
        /// in hand, because the compiler rejects a PetIdComponent passed here.
        /// </summary>
        public static Entity WithNpcPetId(this Entity e, Road.Components.NpcPetIdComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.NpcPetIdComponent>(component, NeverwayComponentTypes.NpcPetId);
            return e;
        }

        public static Entity WithNpcQuestTracker(this Entity e, Road.Components.NpcQuestTrackerComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.NpcQuestTrackerComponent>(component, NeverwayComponentTypes.NpcQuestTracker);
            return e;
        }

        /// <summary>
        /// The Tag in NpcReactWhenMessedTag is part of the name itself, not a namespace. The
        /// component sits directly in Road.Components, unlike the types in the Tags namespace.
        /// </summary>
        public static Entity WithNpcReactWhenMessedTag(this Entity e, Road.Components.NpcReactWhenMessedTagComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.NpcReactWhenMessedTagComponent>(component, NeverwayComponentTypes.NpcReactWhenMessedTag);
            return e;
        }

        public static Entity WithNpcUnstoppable(this Entity e, Road.Components.NpcUnstoppableComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.NpcUnstoppableComponent>(component, NeverwayComponentTypes.NpcUnstoppable);
            return e;
        }

        /// <summary>
        /// OnInteractionUnlocked, OnlyAllowPlanting and OnReaction are ordered by name here,
        /// ignoring case. That ordering is only for reading and has no effect on behaviour.
        /// </summary>
        public static Entity WithOnInteractionUnlocked(this Entity e, Road.Components.OnInteractionUnlockedComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.OnInteractionUnlockedComponent>(component, NeverwayComponentTypes.OnInteractionUnlocked);
            return e;
        }

        public static Entity WithOnlyAllowPlanting(this Entity e, Road.Components.OnlyAllowPlantingComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.OnlyAllowPlantingComponent>(component, NeverwayComponentTypes.OnlyAllowPlanting);
            return e;
        }

        public static Entity WithOnReaction(this Entity e, Road.Components.OnReactionComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.OnReactionComponent>(component, NeverwayComponentTypes.OnReaction);
            return e;
        }

        /// <summary>
        /// Whatever the component means at start-up is decided elsewhere. This setter only hands
        /// OpenOnStart to the entity under its id and does not act on it.
        /// </summary>
        public static Entity WithOpenOnStart(this Entity e, Road.Components.OpenOnStartComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.OpenOnStartComponent>(component, NeverwayComponentTypes.OpenOnStart);
            return e;
        }

        /// <summary>
        /// The Override setters that follow each write only their own id. This method does not
        /// remove or alter another component that the override may sit beside.
        /// </summary>
        public static Entity WithOverrideDistanceThresholdToShowUi(this Entity e, Road.Components.OverrideDistanceThresholdToShowUiComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.OverrideDistanceThresholdToShowUiComponent>(component, NeverwayComponentTypes.OverrideDistanceThresholdToShowUi);
            return e;
        }

        /// <summary>
        /// OverrideDropShadow is set the same way as the other overrides, and each call returns e,
        /// so several overrides can be chained on one entity.
        /// </summary>
        public static Entity WithOverrideDropShadow(this Entity e, Road.Components.OverrideDropShadowComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.OverrideDropShadowComponent>(component, NeverwayComponentTypes.OverrideDropShadow);
            return e;
        }

        public static Entity WithOverrideInteraction(this Entity e, Road.Components.OverrideInteractionComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.OverrideInteractionComponent>(component, NeverwayComponentTypes.OverrideInteraction);
            return e;
        }

        /// <summary>
        /// The long name OverrideItemForSellShopSprite is matched exactly in the id. A mismatch
        /// between type and id member names would stop the build, not fail at run time.
        /// </summary>
        public static Entity WithOverrideItemForSellShopSprite(this Entity e, Road.Components.OverrideItemForSellShopSpriteComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.OverrideItemForSellShopSpriteComponent>(component, NeverwayComponentTypes.OverrideItemForSellShopSprite);
            return e;
        }
        
        public static Entity WithOverrideOnSpeakAnimation(this Entity e, Road.Components.OverrideOnSpeakAnimationComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.OverrideOnSpeakAnimationComponent>(component, NeverwayComponentTypes.OverrideOnSpeakAnimation);
            return e;
        }

        /// <summary>
        /// OverrideSpeaker and OverrideSpeakerDefaultPortrait are separate ids. Setting the speaker
        /// here does not set a portrait, which needs the next method.
        /// </summary>
        public static Entity WithOverrideSpeaker(this Entity e, Road.Components.OverrideSpeakerComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.OverrideSpeakerComponent>(component, NeverwayComponentTypes.OverrideSpeaker);
            return e;
        }

        public static Entity WithOverrideSpeakerDefaultPortrait(this Entity e, Road.Components.OverrideSpeakerDefaultPortraitComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.OverrideSpeakerDefaultPortraitComponent>(component, NeverwayComponentTypes.OverrideSpeakerDefaultPortrait);
            return e;
        }

        public static Entity WithOverrideStatusOnDamage(this Entity e, Road.Components.OverrideStatusOnDamageComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.OverrideStatusOnDamageComponent>(component, NeverwayComponentTypes.OverrideStatusOnDamage);
            return e;
        }

        /// <summary>
        /// OwnerComponent is handed over as a value like any other. This setter does not itself
        /// link or notify the entity it refers to.
        /// </summary>
        public static Entity WithOwner(this Entity e, Road.Components.OwnerComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.OwnerComponent>(component, NeverwayComponentTypes.Owner);
            return e;
        }

        public static Entity WithPaintingHouse(this Entity e, Road.Components.PaintingHouseComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.PaintingHouseComponent>(component, NeverwayComponentTypes.PaintingHouse);
            return e;
        }

        public static Entity WithPaletteMask(this Entity e, Road.Components.PaletteMaskComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.PaletteMaskComponent>(component, NeverwayComponentTypes.PaletteMask);
            return e;
        }

        /// <summary>
        /// PartialWork is stored as a whole value again on each call. Any accumulation of work has
        /// to be done by the caller before passing the component in.
        /// </summary>
        public static Entity WithPartialWork(this Entity e, Road.Components.PartialWorkComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.PartialWorkComponent>(component, NeverwayComponentTypes.PartialWork);
            return e;
        }

        /// <summary>
        /// PartyDecoration and PrePartyDecoration further down are two distinct ids. Setting one
        /// does not clear the other in this method.
        /// </summary>
        public static Entity WithPartyDecoration(this Entity e, Road.Components.PartyDecorationComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.PartyDecorationComponent>(component, NeverwayComponentTypes.PartyDecoration);
            return e;
        }

        public static Entity WithPauseDayTime(this Entity e, Road.Components.PauseDayTimeComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.PauseDayTimeComponent>(component, NeverwayComponentTypes.PauseDayTime);
            return e;
        }
        
        /// <summary>
        /// PauseEnemyOnCutscene, PauseDayTime and PauseMenuInfo are separate components, each with
        /// its own id and its own setter.
        /// </summary>
        public static Entity WithPauseEnemyOnCutscene(this Entity e, Road.Components.PauseEnemyOnCutsceneComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.PauseEnemyOnCutsceneComponent>(component, NeverwayComponentTypes.PauseEnemyOnCutscene);
            return e;
        }

        public static Entity WithPauseMenuInfo(this Entity e, Road.Components.PauseMenuInfoComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.PauseMenuInfoComponent>(component, NeverwayComponentTypes.PauseMenuInfo);
            return e;
        }

        /// <summary>
        /// The Pending setters write their component like any other. Whether the pending work is
        /// ever carried out depends on code outside this class.
        /// </summary>
        public static Entity WithPendingCart(this Entity e, Road.Components.PendingCartComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.PendingCartComponent>(component, NeverwayComponentTypes.PendingCart);
            return e;
        }

        public static Entity WithPendingItemEffect(this Entity e, Road.Components.PendingItemEffectComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.PendingItemEffectComponent>(component, NeverwayComponentTypes.PendingItemEffect);
            return e;
        }

        /// <summary>
        /// PersistentDamageArea sits directly in Road.Components, while the other damage types here
        /// come from Road.Components.Damage. The id name ignores that difference.
        /// </summary>
        public static Entity WithPersistentDamageArea(this Entity e, Road.Components.PersistentDamageAreaComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.PersistentDamageAreaComponent>(component, NeverwayComponentTypes.PersistentDamageArea);
            return e;
        }

        public static Entity WithPersistPositionOnLoad(this Entity e, Road.Components.PersistPositionOnLoadComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.PersistPositionOnLoadComponent>(component, NeverwayComponentTypes.PersistPositionOnLoad);
            return e;
        }

        /// <summary>
        /// PetId writes the PetId id, not NpcPetId. The two setters take different component types
        /// and cannot be swapped.
        /// </summary>
        public static Entity WithPetId(this Entity e, Road.Components.PetIdComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.PetIdComponent>(component, NeverwayComponentTypes.PetId);
            return e;
        }

        /// <summary>
        /// The four Pinball setters take types from Road.Components.Pinball. Their ids keep the
        /// Pinball prefix because that prefix is part of each type name, not the namespace.
        /// </summary>
        public static Entity WithPinballActor(this Entity e, Road.Components.Pinball.PinballActorComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Pinball.PinballActorComponent>(component, NeverwayComponentTypes.PinballActor);
            return e;
        }

        public static Entity WithPinballFlipper(this Entity e, Road.Components.Pinball.PinballFlipperComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Pinball.PinballFlipperComponent>(component, NeverwayComponentTypes.PinballFlipper);
            return e;
        }

        public static Entity WithPinballPlayer(this Entity e, Road.Components.Pinball.PinballPlayerComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Pinball.PinballPlayerComponent>(component, NeverwayComponentTypes.PinballPlayer);
            return e;
        }

        public static Entity WithPinballRotation(this Entity e, Road.Components.Pinball.PinballRotationComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Pinball.PinballRotationComponent>(component, NeverwayComponentTypes.PinballRotation);
            return e;
        }

        /// <summary>
        /// PlantTileCandidateComponent is in the Harvest namespace. Its id drops Harvest and keeps
        /// only the short name.
        /// </summary>
        public static Entity WithPlantTileCandidate(this Entity e, Road.Components.Harvest.PlantTileCandidateComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Harvest.PlantTileCandidateComponent>(component, NeverwayComponentTypes.PlantTileCandidate);
            return e;
        }

        public static Entity WithPlayAmbienceOnRedAlertVisible(this Entity e, Road.Components.PlayAmbienceOnRedAlertVisibleComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.PlayAmbienceOnRedAlertVisibleComponent>(component, NeverwayComponentTypes.PlayAmbienceOnRedAlertVisible);
            return e;
        }

        /// <summary>
        /// PlayAnimationOnDamage and PlayAnimationOnParentOnDeath both come from
        /// Road.Components.Damage. Each writes its own id only to the entity it is called on.
        /// </summary>
        public static Entity WithPlayAnimationOnDamage(this Entity e, Road.Components.Damage.PlayAnimationOnDamageComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Damage.PlayAnimationOnDamageComponent>(component, NeverwayComponentTypes.PlayAnimationOnDamage);
            return e;
        }

        public static Entity WithPlayAnimationOnParentOnDeath(this Entity e, Road.Components.Damage.PlayAnimationOnParentOnDeathComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Damage.PlayAnimationOnParentOnDeathComponent>(component, NeverwayComponentTypes.PlayAnimationOnParentOnDeath);
            return e;
        }

        /// <summary>
        /// PlayerClone has an id separate from Player. This method does not also set Player, which
        /// needs WithPlayer below.
        /// </summary>
        public static Entity WithPlayerClone(this Entity e, Road.Components.PlayerCloneComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.PlayerCloneComponent>(component, NeverwayComponentTypes.PlayerClone);
            return e;
        }

        /// <summary>
        /// WithPlayer comes after WithPlayerClone in this class. That order is only where the
        /// methods sit and does not require either one to be called first.
        /// </summary>
        public static Entity WithPlayer(this Entity e, Road.Components.PlayerComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.PlayerComponent>(component, NeverwayComponentTypes.Player);
            return e;
        }
        
        /// <summary>
        /// Unlike the public setters around it, this one is internal, so only code in the same
        /// assembly can chain PlayerInside onto an entity.
        /// </summary>
        internal static Entity WithPlayerInside(this Entity e, Road.Components.PlayerInsideComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.PlayerInsideComponent>(component, NeverwayComponentTypes.PlayerInside);
            return e;
        }

        public static Entity WithPlayerModifierArea(this Entity e, Road.Components.PlayerModifierAreaComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.PlayerModifierAreaComponent>(component, NeverwayComponentTypes.PlayerModifierArea);
            return e;
        }

        /// <summary>
        /// PlayerSlowdownAreaComponent comes from the Agents namespace, while PlayerModifierArea
        /// just above is in Road.Components itself. Both ids use the short name only.
        /// </summary>
        public static Entity WithPlayerSlowdownArea(this Entity e, Road.Components.Agents.PlayerSlowdownAreaComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Agents.PlayerSlowdownAreaComponent>(component, NeverwayComponentTypes.PlayerSlowdownArea);
            return e;
        }

        /// <summary>
        /// PlayEventOnEmptyDialogue and PlayEventOnStartDialogue are separate ids, so an entity can
        /// carry both after two calls.
        /// </summary>
        public static Entity WithPlayEventOnEmptyDialogue(this Entity e, Road.Components.PlayEventOnEmptyDialogueComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.PlayEventOnEmptyDialogueComponent>(component, NeverwayComponentTypes.PlayEventOnEmptyDialogue);
            return e;
        }

        public static Entity WithPlayEventOnStartDialogue(this Entity e, Road.Components.PlayEventOnStartDialogueComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.PlayEventOnStartDialogueComponent>(component, NeverwayComponentTypes.PlayEventOnStartDialogue);
            return e;
        }

        /// <summary>
        /// PocketQuickSkill and PocketSkill are distinct components. Setting the quick one does not
        /// set PocketSkill.
        /// </summary>
        public static Entity WithPocketQuickSkill(this Entity e, Road.Components.PocketQuickSkillComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.PocketQuickSkillComponent>(component, NeverwayComponentTypes.PocketQuickSkill);
            return e;
        }

        public static Entity WithPocketSkill(this Entity e, Road.Components.PocketSkillComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.PocketSkillComponent>(component, NeverwayComponentTypes.PocketSkill);
            return e;
        }

        public static Entity WithPoisonArea(this Entity e, Road.Components.PoisonAreaComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.PoisonAreaComponent>(component, NeverwayComponentTypes.PoisonArea);
            return e;
        }

        public static Entity WithPopOutParticles(this Entity e, Road.Components.Effects.PopOutParticlesComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Effects.PopOutParticlesComponent>(component, NeverwayComponentTypes.PopOutParticles);
            return e;
        }

        /// <summary>
        /// PotentialInteractionComponent is drawn from Road.Components.Interactions. The id drops
        /// the Interactions segment.
        /// </summary>
        public static Entity WithPotentialInteraction(this Entity e, Road.Components.Interactions.PotentialInteractionComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Interactions.PotentialInteractionComponent>(component, NeverwayComponentTypes.PotentialInteraction);
            return e;
        }

        public static Entity WithPrePartyDecoration(this Entity e, Road.Components.PrePartyDecorationComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.PrePartyDecorationComponent>(component, NeverwayComponentTypes.PrePartyDecoration);
            return e;
        }

        /// <summary>
        /// PreviousNpcPosition comes from the Util namespace. Because the component is passed in
        /// whole, a caller supplies the position it wants stored.
        /// </summary>
        public static Entity WithPreviousNpcPosition(this Entity e, Road.Components.Util.PreviousNpcPositionComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Util.PreviousNpcPositionComponent>(component, NeverwayComponentTypes.PreviousNpcPosition);
            return e;
        }
        
        /// <summary>
        /// ProcessingItem and ProcessingItemSounds are two ids. The sounds component is not set by
        /// this call.
        /// </summary>
        public static Entity WithProcessingItem(this Entity e, Road.Components.ProcessingItemComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.ProcessingItemComponent>(component, NeverwayComponentTypes.ProcessingItem);
            return e;
        }

        public static Entity WithProcessingItemSounds(this Entity e, Road.Components.ProcessingItemSoundsComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.ProcessingItemSoundsComponent>(component, NeverwayComponentTypes.ProcessingItemSounds);
            return e;
        }

        public static Entity WithProjectile(this Entity e, Road.Components.ProjectileComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.ProjectileComponent>(component, NeverwayComponentTypes.Projectile);
            return e;
        }

        public static Entity WithPropagateNpcId(this Entity e, Road.Components.PropagateNpcIdComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.PropagateNpcIdComponent>(component, NeverwayComponentTypes.PropagateNpcId);
            return e;
        }

        public static Entity WithQueuePauseMenuOnResume(this Entity e, Road.Components.QueuePauseMenuOnResumeComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.QueuePauseMenuOnResumeComponent>(component, NeverwayComponentTypes.QueuePauseMenuOnResume);
            return e;
        }

        public static Entity WithRandomRotation(this Entity e, Road.Components.RandomRotationComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.RandomRotationComponent>(component, NeverwayComponentTypes.RandomRotation);
            return e;
        }

        /// <summary>
        /// ReactedAt, ReactWithDialogue and ReactWithEvent each write one id. The dialogue variant
        /// takes a type from Road.Components.Dialogues.
        /// </summary>
        public static Entity WithReactedAt(this Entity e, Road.Components.ReactedAtComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.ReactedAtComponent>(component, NeverwayComponentTypes.ReactedAt);
            return e;
        }

        public static Entity WithReactWithDialogue(this Entity e, Road.Components.Dialogues.ReactWithDialogueComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Dialogues.ReactWithDialogueComponent>(component, NeverwayComponentTypes.ReactWithDialogue);
            return e;
        }

        public static Entity WithReactWithEvent(this Entity e, Road.Components.ReactWithEventComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.ReactWithEventComponent>(component, NeverwayComponentTypes.ReactWithEvent);
            return e;
        }

        /// <summary>
        /// This is the one type here from Road.Interactions rather than Road.Components. The id is
        /// still named after the short type name.
        /// </summary>
        public static Entity WithRemoveInteractionOnSituationEmpty(this Entity e, Road.Interactions.RemoveInteractionOnSituationEmptyComponent component)
        {
            e.AddOrReplaceComponent<Road.Interactions.RemoveInteractionOnSituationEmptyComponent>(component, NeverwayComponentTypes.RemoveInteractionOnSituationEmpty);
            return e;
        }
        
        public static Entity WithRenderCollidersAtTiles(this Entity e, Road.Components.RenderCollidersAtTilesComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.RenderCollidersAtTilesComponent>(component, NeverwayComponentTypes.RenderCollidersAtTiles);
            return e;
        }

        /// <summary>
        /// RenderUi is set with the same two-argument call as everything else. Nothing here
        /// triggers drawing directly.
        /// </summary>
        public static Entity WithRenderUi(this Entity e, Road.Components.RenderUiComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.RenderUiComponent>(component, NeverwayComponentTypes.RenderUi);
            return e;
        }

        public static Entity WithResistDamage(this Entity e, Road.Components.Damage.ResistDamageComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Damage.ResistDamageComponent>(component, NeverwayComponentTypes.ResistDamage);
            return e;
        }

        public static Entity WithResources(this Entity e, Road.Components.ResourcesComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.ResourcesComponent>(component, NeverwayComponentTypes.Resources);
            return e;
        }

        public static Entity WithRobotSpider(this Entity e, Road.Components.RobotSpiderComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.RobotSpiderComponent>(component, NeverwayComponentTypes.RobotSpider);
            return e;
        }

        public static Entity WithRomanceChoice(this Entity e, Road.Components.RomanceChoiceComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.RomanceChoiceComponent>(component, NeverwayComponentTypes.RomanceChoice);
            return e;
        }

        public static Entity WithRotatable(this Entity e, Road.Components.RotatableComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.RotatableComponent>(component, NeverwayComponentTypes.Rotatable);
            return e;
        }

        /// <summary>
        /// RoutineManager and RoutinePlayingId are separate ids. Setting the manager leaves
        /// RoutinePlayingId as it was.
        /// </summary>
        public static Entity WithRoutineManager(this Entity e, Road.Components.RoutineManagerComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.RoutineManagerComponent>(component, NeverwayComponentTypes.RoutineManager);
            return e;
        }

        public static Entity WithRoutinePlayingId(this Entity e, Road.Components.RoutinePlayingIdComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.RoutinePlayingIdComponent>(component, NeverwayComponentTypes.RoutinePlayingId);
            return e;
        }

        public static Entity WithRuntimeDisableInteraction(this Entity e, Road.Components.RuntimeDisableInteractionComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.RuntimeDisableInteractionComponent>(component, NeverwayComponentTypes.RuntimeDisableInteraction);
            return e;
        }

        public static Entity WithScenarioKind(this Entity e, Road.Components.ScenarioKindComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.ScenarioKindComponent>(component, NeverwayComponentTypes.ScenarioKind);
            return e;
        }

        /// <summary>
        /// The Scrolling setters take types from Road.Components.Graphics. Their ids drop the
        /// Graphics segment.
        /// </summary>
        public static Entity WithScrollingOnly(this Entity e, Road.Components.Graphics.ScrollingOnlyComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Graphics.ScrollingOnlyComponent>(component, NeverwayComponentTypes.ScrollingOnly);
            return e;
        }

        public static Entity WithScrollingSprite(this Entity e, Road.Components.Graphics.ScrollingSpriteComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Graphics.ScrollingSpriteComponent>(component, NeverwayComponentTypes.ScrollingSprite);
            return e;
        }

        /// <summary>
        /// ScrollingSpriteDistance is the one type here without a Component suffix. Its id uses the
        /// type name unchanged, which still matches the short-name rule.
        /// </summary>
        public static Entity WithScrollingSpriteDistance(this Entity e, Road.Components.Graphics.ScrollingSpriteDistance component)
        {
            e.AddOrReplaceComponent<Road.Components.Graphics.ScrollingSpriteDistance>(component, NeverwayComponentTypes.ScrollingSpriteDistance);
            return e;
        }

        public static Entity WithScrollSpeed(this Entity e, Road.Components.Graphics.ScrollSpeedComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Graphics.ScrollSpeedComponent>(component, NeverwayComponentTypes.ScrollSpeed);
            return e;
        }

        public static Entity WithSeasons(this Entity e, Road.Components.SeasonsComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.SeasonsComponent>(component, NeverwayComponentTypes.Seasons);
            return e;
        }

        /// <summary>
        /// ServerOff is handed over under its own id and returned for chaining. The setter does not
        /// inspect the value it passes on.
        /// </summary>
        public static Entity WithServerOff(this Entity e, Road.Components.ServerOffComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.ServerOffComponent>(component, NeverwayComponentTypes.ServerOff);
            return e;
        }

        public static Entity WithShield(this Entity e, Road.Components.ShieldComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.ShieldComponent>(component, NeverwayComponentTypes.Shield);
            return e;
        }

        public static Entity WithShovelEquipped(this Entity e, Road.Components.ShovelEquippedComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.ShovelEquippedComponent>(component, NeverwayComponentTypes.ShovelEquipped);
            return e;
        }

        /// <summary>
        /// ShovelHolder and ShovelEquipped are independent ids. Chain both calls when an entity
        /// needs both components.
        /// </summary>
        public static Entity WithShovelHolder(this Entity e, Road.Components.ShovelHolderComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.ShovelHolderComponent>(component, NeverwayComponentTypes.ShovelHolder);
            return e;
        }

        public static Entity WithShowEndOfDaySummary(this Entity e, Road.Components.ShowEndOfDaySummaryComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.ShowEndOfDaySummaryComponent>(component, NeverwayComponentTypes.ShowEndOfDaySummary);
            return e;
        }

        /// <summary>
        /// ShowTodoComponent comes from Road.Components.Ui. Like the other namespaced types, its id
        /// keeps only the short name.
        /// </summary>
        public static Entity WithShowTodo(this Entity e, Road.Components.Ui.ShowTodoComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.Ui.ShowTodoComponent>(component, NeverwayComponentTypes.ShowTodo);
            return e;
        }
        
        public static Entity WithSilhouette(this Entity e, Road.Components.SilhouetteComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.SilhouetteComponent>(component, NeverwayComponentTypes.Silhouette);
            return e;
        }

        public static Entity WithSitDown(this Entity e, Road.Components.SitDownComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.SitDownComponent>(component, NeverwayComponentTypes.SitDown);
            return e;
        }

        public static Entity WithSkill(this Entity e, Road.Components.SkillComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.SkillComponent>(component, NeverwayComponentTypes.Skill);
            return e;
        }

        /// <summary>
        /// Skill and SkillEquipped are two ids, so setting SkillEquipped does not supply the Skill
        /// component itself.
        /// </summary>
        public static Entity WithSkillEquipped(this Entity e, Road.Components.SkillEquippedComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.SkillEquippedComponent>(component, NeverwayComponentTypes.SkillEquipped);
            return e;
        }

        public static Entity WithSkipAllTalk(this Entity e, Road.Components.SkipAllTalkComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.SkipAllTalkComponent>(component, NeverwayComponentTypes.SkipAllTalk);
            return e;
        }

        public static Entity WithSkipDrawingCinematicBorder(this Entity e, Road.Components.SkipDrawingCinematicBorderComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.SkipDrawingCinematicBorderComponent>(component, NeverwayComponentTypes.SkipDrawingCinematicBorder);
            return e;
        }

        public static Entity WithSkipOverridingDialogue(this Entity e, Road.Components.SkipOverridingDialogueComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.SkipOverridingDialogueComponent>(component, NeverwayComponentTypes.SkipOverridingDialogue);
            return e;
        }

        /// <summary>
        /// SkipSleeping ends this run of setters. Like every one before it, it hands back e, so it
        /// can sit anywhere in a chain.
        /// </summary>
        public static Entity WithSkipSleeping(this Entity e, Road.Components.SkipSleepingComponent component)
        {
            e.AddOrReplaceComponent<Road.Components.SkipSleepingComponent>(component, NeverwayComponentTypes.SkipSleeping);
            return e;
        }
    }
