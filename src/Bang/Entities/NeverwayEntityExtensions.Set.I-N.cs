/*
 * Extension methods that attach one component to an Entity, covering component kinds from
 * IsGettingPoisoned through NpcMoveTracker. Every method is a one-line wrapper that either builds
 * a component value or takes a ready-made one, then hands it to AddOrReplaceComponent together
 * with the matching index from NeverwayComponentTypes, so callers never pick the index themselves.
 * Each kind has a parameterless overload and an overload that takes a finished component, and some
 * kinds add overloads that forward arguments to a constructor. The methods share no state and
 * return nothing, and because they use AddOrReplaceComponent, calling one again on the same entity
 * overwrites the earlier value instead of adding a second one.
 */
using System;
using Bang.Entities;

namespace Bang.Entities
{
    public static partial class NeverwayEntityExtensions
    {
        /// <summary>
        /// The parameterless form builds the component with new, so a parameterless constructor or
        /// field initializers on the component, if it declares any, take effect. The default(...)
        /// forms further down skip every constructor.
        /// </summary>
        public static void SetIsGettingPoisoned(this Entity e) => e.AddOrReplaceComponent(new Road.Components.IsGettingPoisonedComponent(), NeverwayComponentTypes.IsGettingPoisoned);
        /// <summary>
        /// A single int binds here rather than to the set overload, because the compiler prefers
        /// the exact parameter type. Whatever difference there is between one id and a set is
        /// decided inside the component's constructor.
        /// </summary>
        public static void SetIsGettingPoisoned(this Entity e, int affectedBy) => e.AddOrReplaceComponent(new Road.Components.IsGettingPoisonedComponent(affectedBy), NeverwayComponentTypes.IsGettingPoisoned);
        /// <summary>
        /// Takes a whole set of ints. This overload and the single-int one write to the same
        /// IsGettingPoisoned slot, so on one entity the last call wins.
        /// </summary>
        public static void SetIsGettingPoisoned(this Entity e, System.Collections.Immutable.ImmutableHashSet<int> affectedBy) => e.AddOrReplaceComponent(new Road.Components.IsGettingPoisonedComponent(affectedBy), NeverwayComponentTypes.IsGettingPoisoned);
        /// <summary>
        /// The value is stored as given. The slot comes from the method, not from anything inside
        /// the value, so every kind must be paired with its own NeverwayComponentTypes constant; a
        /// wrong constant would file the component under another kind's index.
        /// </summary>
        public static void SetIsGettingPoisoned(this Entity e, Road.Components.IsGettingPoisonedComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.IsGettingPoisoned);
        /// <summary>
        /// default(...) gives a value with every field at its type's zero value and runs no
        /// constructor. For a struct this can differ from new IsGettingSleepyComponent() when that
        /// type declares a parameterless constructor or field initializers.
        /// </summary>
        public static void SetIsGettingSleepy(this Entity e) => e.AddOrReplaceComponent(default(Road.Components.IsGettingSleepyComponent), NeverwayComponentTypes.IsGettingSleepy);
        public static void SetIsGettingSleepy(this Entity e, Road.Components.IsGettingSleepyComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.IsGettingSleepy);
        public static void SetIsInInteractionRange(this Entity e) => e.AddOrReplaceComponent(new Road.Components.IsInInteractionRangeComponent(), NeverwayComponentTypes.IsInInteractionRange);
        /// <summary>
        /// Arguments are forwarded in the order name, start time, id. Their types differ, so the
        /// compiler rejects them in the wrong order, but nothing here checks their values.
        /// </summary>
        public static void SetIsInInteractionRange(this Entity e, string interactionName, float startTime, int id) => e.AddOrReplaceComponent(new Road.Components.IsInInteractionRangeComponent(interactionName, startTime, id), NeverwayComponentTypes.IsInInteractionRange);
        /// <summary>
        /// The fourth argument is a nullable Guid, so a caller may pass null explicitly. With only
        /// three arguments the compiler picks the overload above, and any difference between the
        /// two results lies in the component's constructors.
        /// </summary>
        public static void SetIsInInteractionRange(this Entity e, string interactionName, float startTime, int id, System.Guid? requiredItem) => e.AddOrReplaceComponent(new Road.Components.IsInInteractionRangeComponent(interactionName, startTime, id, requiredItem), NeverwayComponentTypes.IsInInteractionRange);
        public static void SetIsInInteractionRange(this Entity e, Road.Components.IsInInteractionRangeComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.IsInInteractionRange);
        /// <summary>
        /// addedAt is a float and targetEntity an int, both passed straight to the constructor. The
        /// parameterless overload is declared after this one, but declaration order has no effect
        /// on which overload is chosen.
        /// </summary>
        public static void SetIsLeaning(this Entity e, float addedAt, int targetEntity) => e.AddOrReplaceComponent(new Road.Components.IsLeaningComponent(addedAt, targetEntity), NeverwayComponentTypes.IsLeaning);
        public static void SetIsLeaning(this Entity e) => e.AddOrReplaceComponent(default(Road.Components.IsLeaningComponent), NeverwayComponentTypes.IsLeaning);
        public static void SetIsLeaning(this Entity e, Road.Components.IsLeaningComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.IsLeaning);
        /// <summary>
        /// Kinds that offer only a parameterless and a ready-made overload take no data through
        /// these helpers. The parameterless call stores the zero-valued component, and any other
        /// value must be built first and passed to the second overload.
        /// </summary>
        public static void SetIsMessy(this Entity e) => e.AddOrReplaceComponent(default(Road.Components.IsMessyComponent), NeverwayComponentTypes.IsMessy);
        public static void SetIsMessy(this Entity e, Road.Components.IsMessyComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.IsMessy);
        public static void SetIsNpcCrop(this Entity e) => e.AddOrReplaceComponent(new Road.Components.IsNpcCropComponent(), NeverwayComponentTypes.IsNpcCrop);
        /// <summary>
        /// Forwards an NpcId to the component's constructor. The same NpcId type also feeds
        /// SetNpcId and SetNpcJobTracker below, each writing its own slot, so setting one of them
        /// never sets the others.
        /// </summary>
        public static void SetIsNpcCrop(this Entity e, Road.Core.NpcId id) => e.AddOrReplaceComponent(new Road.Components.IsNpcCropComponent(id), NeverwayComponentTypes.IsNpcCrop);
        public static void SetIsNpcCrop(this Entity e, Road.Components.IsNpcCropComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.IsNpcCrop);
        public static void SetIsNpcWaiting(this Entity e) => e.AddOrReplaceComponent(default(Road.Components.IsNpcWaitingComponent), NeverwayComponentTypes.IsNpcWaiting);
        public static void SetIsNpcWaiting(this Entity e, Road.Components.IsNpcWaitingComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.IsNpcWaiting);
        /// <summary>
        /// Like the other new-based forms, this runs any parameterless constructor that
        /// IsOrbingAroundComponent declares, instead of storing a bare zeroed value.
        /// </summary>
        public static void SetIsOrbingAround(this Entity e) => e.AddOrReplaceComponent(new Road.Components.IsOrbingAroundComponent(), NeverwayComponentTypes.IsOrbingAround);
        public static void SetIsOrbingAround(this Entity e, Road.Components.IsOrbingAroundComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.IsOrbingAround);
        /// <summary>
        /// placedDay is forwarded as given with no range check, so a zero or negative day reaches
        /// the component unchanged. The parameterless overload on the next line uses default(...)
        /// and leaves every field at zero.
        /// </summary>
        public static void SetIsPlantTile(this Entity e, int placedDay) => e.AddOrReplaceComponent(new Road.Components.IsPlantTileComponent(placedDay), NeverwayComponentTypes.IsPlantTile);
        public static void SetIsPlantTile(this Entity e) => e.AddOrReplaceComponent(default(Road.Components.IsPlantTileComponent), NeverwayComponentTypes.IsPlantTile);
        public static void SetIsPlantTile(this Entity e, Road.Components.IsPlantTileComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.IsPlantTile);
        public static void SetIsPlayingAmbience(this Entity e) => e.AddOrReplaceComponent(default(Road.Components.IsPlayingAmbienceComponent), NeverwayComponentTypes.IsPlayingAmbience);
        public static void SetIsPlayingAmbience(this Entity e, Road.Components.IsPlayingAmbienceComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.IsPlayingAmbience);
        /// <summary>
        /// IsPressed sits in the Interactions sub-namespace and IsPreviewTile in Harvest. Full type
        /// names are written on each line, so these types need no using directive.
        /// </summary>
        public static void SetIsPressed(this Entity e) => e.AddOrReplaceComponent(default(Road.Components.Interactions.IsPressedComponent), NeverwayComponentTypes.IsPressed);
        public static void SetIsPressed(this Entity e, Road.Components.Interactions.IsPressedComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.IsPressed);
        public static void SetIsPreviewTile(this Entity e) => e.AddOrReplaceComponent(default(Road.Components.Harvest.IsPreviewTileComponent), NeverwayComponentTypes.IsPreviewTile);
        public static void SetIsPreviewTile(this Entity e, Road.Components.Harvest.IsPreviewTileComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.IsPreviewTile);
        public static void SetIsSaving(this Entity e) => e.AddOrReplaceComponent(default(Road.Components.IsSavingComponent), NeverwayComponentTypes.IsSaving);
        public static void SetIsSaving(this Entity e, Road.Components.IsSavingComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.IsSaving);
        public static void SetIsSitting(this Entity e) => e.AddOrReplaceComponent(new Road.Components.IsSittingComponent(), NeverwayComponentTypes.IsSitting);
        /// <summary>
        /// entityBeingSit is a plain int handed on unchanged; nothing here checks that an entity
        /// with that id exists.
        /// </summary>
        public static void SetIsSitting(this Entity e, int entityBeingSit) => e.AddOrReplaceComponent(new Road.Components.IsSittingComponent(entityBeingSit), NeverwayComponentTypes.IsSitting);
        public static void SetIsSitting(this Entity e, Road.Components.IsSittingComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.IsSitting);
        public static void SetItem(this Entity e) => e.AddOrReplaceComponent(new Road.Components.Objects.ItemComponent(), NeverwayComponentTypes.Item);
        /// <summary>
        /// With two floats, the first is pickUpRange and the second radiusMultiplier. A single
        /// float binds to the next overload and sets radiusMultiplier instead: SetItem(2f) passes 2
        /// as radiusMultiplier, and pickUpRange is whatever that one-argument constructor supplies.
        /// </summary>
        public static void SetItem(this Entity e, float pickUpRange, float radiusMultiplier) => e.AddOrReplaceComponent(new Road.Components.Objects.ItemComponent(pickUpRange, radiusMultiplier), NeverwayComponentTypes.Item);
        public static void SetItem(this Entity e, float radiusMultiplier) => e.AddOrReplaceComponent(new Road.Components.Objects.ItemComponent(radiusMultiplier), NeverwayComponentTypes.Item);
        public static void SetItem(this Entity e, Road.Components.Objects.ItemComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.Item);
        public static void SetItemEquipped(this Entity e) => e.AddOrReplaceComponent(new Road.Components.Characters.ItemEquippedComponent(), NeverwayComponentTypes.ItemEquipped);
        /// <summary>
        /// Takes three values in order: time of equipping, previousItem, targetItem. Both items are
        /// ints, so swapping them compiles without warning, and callers must keep this order.
        /// </summary>
        public static void SetItemEquipped(this Entity e, float equippedAtTime, int previousItem, int targetItem) => e.AddOrReplaceComponent(new Road.Components.Characters.ItemEquippedComponent(equippedAtTime, previousItem, targetItem), NeverwayComponentTypes.ItemEquipped);
        public static void SetItemEquipped(this Entity e, Road.Components.Characters.ItemEquippedComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.ItemEquipped);
        public static void SetItemForSell(this Entity e) => e.AddOrReplaceComponent(new Road.Components.ItemForSellComponent(), NeverwayComponentTypes.ItemForSell);
        /// <summary>
        /// Takes an item Guid and an int quantity. There is no check here, so a zero or negative
        /// quantity passes straight into the component.
        /// </summary>
        public static void SetItemForSell(this Entity e, System.Guid item, int quantity) => e.AddOrReplaceComponent(new Road.Components.ItemForSellComponent(item, quantity), NeverwayComponentTypes.ItemForSell);
        public static void SetItemForSell(this Entity e, Road.Components.ItemForSellComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.ItemForSell);
        public static void SetItemForSellShopSlot(this Entity e) => e.AddOrReplaceComponent(new Road.Components.ItemForSellShopSlotComponent(), NeverwayComponentTypes.ItemForSellShopSlot);
        /// <summary>
        /// slot is forwarded without any bounds check.
        /// </summary>
        public static void SetItemForSellShopSlot(this Entity e, int slot) => e.AddOrReplaceComponent(new Road.Components.ItemForSellShopSlotComponent(slot), NeverwayComponentTypes.ItemForSellShopSlot);
        public static void SetItemForSellShopSlot(this Entity e, Road.Components.ItemForSellShopSlotComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.ItemForSellShopSlot);
        /// <summary>
        /// range and strength are both floats, so the compiler cannot catch them in the wrong
        /// order; SetItemMagnet(a, b) passes a as range and b as strength.
        /// </summary>
        public static void SetItemMagnet(this Entity e, float range, float strength) => e.AddOrReplaceComponent(new Road.Components.Objects.ItemMagnetComponent(range, strength), NeverwayComponentTypes.ItemMagnet);
        public static void SetItemMagnet(this Entity e) => e.AddOrReplaceComponent(default(Road.Components.Objects.ItemMagnetComponent), NeverwayComponentTypes.ItemMagnet);
        public static void SetItemMagnet(this Entity e, Road.Components.Objects.ItemMagnetComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.ItemMagnet);
        public static void SetJumpArea(this Entity e) => e.AddOrReplaceComponent(new Road.Components.JumpAreaComponent(), NeverwayComponentTypes.JumpArea);
        public static void SetJumpArea(this Entity e, Road.Components.JumpAreaComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.JumpArea);
        public static void SetJumpscareFlash(this Entity e) => e.AddOrReplaceComponent(new Road.Components.JumpscareFlashComponent(), NeverwayComponentTypes.JumpscareFlash);
        public static void SetJumpscareFlash(this Entity e, Road.Components.JumpscareFlashComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.JumpscareFlash);
        public static void SetKeepFacing(this Entity e) => e.AddOrReplaceComponent(new Road.Components.KeepFacingComponent(), NeverwayComponentTypes.KeepFacing);
        /// <summary>
        /// entityId is a plain int handed to the constructor unchanged, with no check that such an
        /// entity exists.
        /// </summary>
        public static void SetKeepFacing(this Entity e, int entityId) => e.AddOrReplaceComponent(new Road.Components.KeepFacingComponent(entityId), NeverwayComponentTypes.KeepFacing);
        public static void SetKeepFacing(this Entity e, Road.Components.KeepFacingComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.KeepFacing);
        /// <summary>
        /// The first parameter is a RoadComponentKind value, not a component instance, even though
        /// it is named component. The overload two lines down uses the same parameter name for a
        /// whole KeepUntilComponent, and the compiler tells them apart only by parameter count and
        /// type.
        /// </summary>
        public static void SetKeepUntil(this Entity e, Road.Components.RoadComponentKind component, float until) => e.AddOrReplaceComponent(new Road.Components.KeepUntilComponent(component, until), NeverwayComponentTypes.KeepUntil);
        public static void SetKeepUntil(this Entity e) => e.AddOrReplaceComponent(default(Road.Components.KeepUntilComponent), NeverwayComponentTypes.KeepUntil);
        public static void SetKeepUntil(this Entity e, Road.Components.KeepUntilComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.KeepUntil);
        public static void SetKey(this Entity e) => e.AddOrReplaceComponent(default(Road.Components.KeyComponent), NeverwayComponentTypes.Key);
        public static void SetKey(this Entity e, Road.Components.KeyComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.Key);
        public static void SetKillOnDeath(this Entity e) => e.AddOrReplaceComponent(default(Road.Components.KillOnDeathComponent), NeverwayComponentTypes.KillOnDeath);
        public static void SetKillOnDeath(this Entity e, Road.Components.KillOnDeathComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.KillOnDeath);
        /// <summary>
        /// timeUsedInSlots is forwarded as given. The parameterless overload below stores
        /// default(...) instead, with every field at zero.
        /// </summary>
        public static void SetLastUsedAtTimeSlot(this Entity e, int timeUsedInSlots) => e.AddOrReplaceComponent(new Road.Components.LastUsedAtTimeSlotComponent(timeUsedInSlots), NeverwayComponentTypes.LastUsedAtTimeSlot);
        public static void SetLastUsedAtTimeSlot(this Entity e) => e.AddOrReplaceComponent(default(Road.Components.LastUsedAtTimeSlotComponent), NeverwayComponentTypes.LastUsedAtTimeSlot);
        public static void SetLastUsedAtTimeSlot(this Entity e, Road.Components.LastUsedAtTimeSlotComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.LastUsedAtTimeSlot);
        public static void SetLean(this Entity e) => e.AddOrReplaceComponent(new Road.Components.LeanComponent(), NeverwayComponentTypes.Lean);
        public static void SetLean(this Entity e, Road.Components.LeanComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.Lean);
        public static void SetLineReaction(this Entity e) => e.AddOrReplaceComponent(new Road.Components.LineReactionComponent(), NeverwayComponentTypes.LineReaction);
        public static void SetLineReaction(this Entity e, Road.Components.LineReactionComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.LineReaction);
        public static void SetListenMessageEventsOnVerticalPosition(this Entity e) => e.AddOrReplaceComponent(default(Road.Components.ListenMessageEventsOnVerticalPositionComponent), NeverwayComponentTypes.ListenMessageEventsOnVerticalPosition);
        public static void SetListenMessageEventsOnVerticalPosition(this Entity e, Road.Components.ListenMessageEventsOnVerticalPositionComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.ListenMessageEventsOnVerticalPosition);
        public static void SetLoadWithAnimation(this Entity e) => e.AddOrReplaceComponent(new Road.Components.LoadWithAnimationComponent(), NeverwayComponentTypes.LoadWithAnimation);
        /// <summary>
        /// progress and applyOnChildren go to a two-value constructor; adding a properties array
        /// selects the next overload. ImmutableArray is a struct, and
        /// default(ImmutableArray&lt;string&gt;) is an uninitialized array whose IsDefault is true
        /// and whose enumeration throws, which is not the same as
        /// ImmutableArray&lt;string&gt;.Empty.
        /// </summary>
        public static void SetLoadWithAnimation(this Entity e, System.Collections.Immutable.ImmutableArray<string> progress, bool applyOnChildren) => e.AddOrReplaceComponent(new Road.Components.LoadWithAnimationComponent(progress, applyOnChildren), NeverwayComponentTypes.LoadWithAnimation);
        /// <summary>
        /// Takes values in the order progress, properties, applyOnChildren. The bool stays last in
        /// both overloads, so the properties array goes in the middle.
        /// </summary>
        public static void SetLoadWithAnimation(this Entity e, System.Collections.Immutable.ImmutableArray<string> progress, System.Collections.Immutable.ImmutableArray<Road.Components.LoadWithAnimationProperties> properties, bool applyOnChildren) => e.AddOrReplaceComponent(new Road.Components.LoadWithAnimationComponent(progress, properties, applyOnChildren), NeverwayComponentTypes.LoadWithAnimation);
        public static void SetLoadWithAnimation(this Entity e, Road.Components.LoadWithAnimationComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.LoadWithAnimation);
        public static void SetLocationId(this Entity e) => e.AddOrReplaceComponent(new Road.Components.LocationIdComponent(), NeverwayComponentTypes.LocationId);
        public static void SetLocationId(this Entity e, Road.Components.LocationIdComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.LocationId);
        public static void SetLongGrass(this Entity e) => e.AddOrReplaceComponent(new Road.Components.Effects.LongGrassComponent(), NeverwayComponentTypes.LongGrass);
        public static void SetLongGrass(this Entity e, Road.Components.Effects.LongGrassComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.LongGrass);
        public static void SetLookAtPlayer(this Entity e) => e.AddOrReplaceComponent(default(Road.Components.LookAtPlayerComponent), NeverwayComponentTypes.LookAtPlayer);
        public static void SetLookAtPlayer(this Entity e, Road.Components.LookAtPlayerComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.LookAtPlayer);
        public static void SetLunaNightmare(this Entity e) => e.AddOrReplaceComponent(default(Road.Components.Tags.LunaNightmareComponent), NeverwayComponentTypes.LunaNightmare);
        public static void SetLunaNightmare(this Entity e, Road.Components.Tags.LunaNightmareComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.LunaNightmare);
        /// <summary>
        /// owner is an int and magnectic a bool, forwarded in that order. The name is used as
        /// spelled in the component type.
        /// </summary>
        public static void SetMagnecticKnife(this Entity e, int owner, bool magnectic) => e.AddOrReplaceComponent(new Road.Components.MagnecticKnifeComponent(owner, magnectic), NeverwayComponentTypes.MagnecticKnife);
        public static void SetMagnecticKnife(this Entity e) => e.AddOrReplaceComponent(default(Road.Components.MagnecticKnifeComponent), NeverwayComponentTypes.MagnecticKnife);
        public static void SetMagnecticKnife(this Entity e, Road.Components.MagnecticKnifeComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.MagnecticKnife);
        public static void SetMapRespawnerProperties(this Entity e) => e.AddOrReplaceComponent(new Road.Components.MapRespawnerPropertiesComponent(), NeverwayComponentTypes.MapRespawnerProperties);
        public static void SetMapRespawnerProperties(this Entity e, Road.Components.MapRespawnerPropertiesComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.MapRespawnerProperties);
        /// <summary>
        /// This kind has only a parameterless and a ready-made overload, so any non-default data
        /// must be set on a component built beforehand and passed to the next overload.
        /// </summary>
        public static void SetMaximumNumberOfRespawnsForEnemy(this Entity e) => e.AddOrReplaceComponent(new Road.Components.MaximumNumberOfRespawnsForEnemyComponent(), NeverwayComponentTypes.MaximumNumberOfRespawnsForEnemy);
        public static void SetMaximumNumberOfRespawnsForEnemy(this Entity e, Road.Components.MaximumNumberOfRespawnsForEnemyComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.MaximumNumberOfRespawnsForEnemy);
        public static void SetMessagePrompt(this Entity e) => e.AddOrReplaceComponent(default(Road.Components.MessagePromptComponent), NeverwayComponentTypes.MessagePrompt);
        public static void SetMessagePrompt(this Entity e, Road.Components.MessagePromptComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.MessagePrompt);
        public static void SetMinimap(this Entity e) => e.AddOrReplaceComponent(new Road.Components.MinimapComponent(), NeverwayComponentTypes.Minimap);
        public static void SetMinimap(this Entity e, Road.Components.MinimapComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.Minimap);
        /// <summary>
        /// Mirror comes from the Effects sub-namespace, like LongGrass above. Each type still has
        /// its own NeverwayComponentTypes constant, whatever its namespace.
        /// </summary>
        public static void SetMirror(this Entity e) => e.AddOrReplaceComponent(new Road.Components.Effects.MirrorComponent(), NeverwayComponentTypes.Mirror);
        public static void SetMirror(this Entity e, Road.Components.Effects.MirrorComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.Mirror);
        public static void SetMonicaProp(this Entity e) => e.AddOrReplaceComponent(default(Road.Components.MonicaPropComponent), NeverwayComponentTypes.MonicaProp);
        public static void SetMonicaProp(this Entity e, Road.Components.MonicaPropComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.MonicaProp);
        public static void SetMovingTrain(this Entity e) => e.AddOrReplaceComponent(new Road.Components.MovingTrainComponent(), NeverwayComponentTypes.MovingTrain);
        public static void SetMovingTrain(this Entity e, Road.Components.MovingTrainComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.MovingTrain);
        public static void SetNoRainAllowed(this Entity e) => e.AddOrReplaceComponent(new Road.Components.NoRainAllowedComponent(), NeverwayComponentTypes.NoRainAllowed);
        public static void SetNoRainAllowed(this Entity e, Road.Components.NoRainAllowedComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.NoRainAllowed);
        public static void SetNpcClothing(this Entity e) => e.AddOrReplaceComponent(new Road.Components.NpcClothingComponent(), NeverwayComponentTypes.NpcClothing);
        /// <summary>
        /// kind is a ClothesKind from Road.Assets, forwarded unchanged. The parameterless overload
        /// above uses new rather than default(...).
        /// </summary>
        public static void SetNpcClothing(this Entity e, Road.Assets.ClothesKind kind) => e.AddOrReplaceComponent(new Road.Components.NpcClothingComponent(kind), NeverwayComponentTypes.NpcClothing);
        public static void SetNpcClothing(this Entity e, Road.Components.NpcClothingComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.NpcClothing);
        public static void SetNpcDoor(this Entity e) => e.AddOrReplaceComponent(default(Road.Components.NpcDoorComponent), NeverwayComponentTypes.NpcDoor);
        public static void SetNpcDoor(this Entity e, Road.Components.NpcDoorComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.NpcDoor);
        public static void SetNpcDoorForceClose(this Entity e) => e.AddOrReplaceComponent(default(Road.Components.NpcDoorForceCloseComponent), NeverwayComponentTypes.NpcDoorForceClose);
        public static void SetNpcDoorForceClose(this Entity e, Road.Components.NpcDoorForceCloseComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.NpcDoorForceClose);
        /// <summary>
        /// The two door kinds above use default(...), but this parameterless form calls new, so any
        /// parameterless constructor or field initializers on NpcDoorOpenTimesComponent take
        /// effect.
        /// </summary>
        public static void SetNpcDoorOpenTimes(this Entity e) => e.AddOrReplaceComponent(new Road.Components.NpcDoorOpenTimesComponent(), NeverwayComponentTypes.NpcDoorOpenTimes);
        public static void SetNpcDoorOpenTimes(this Entity e, Road.Components.NpcDoorOpenTimesComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.NpcDoorOpenTimes);
        public static void SetNpcId(this Entity e) => e.AddOrReplaceComponent(new Road.Components.NpcIdComponent(), NeverwayComponentTypes.NpcId);
        /// <summary>
        /// Stores the given NpcId in the NpcId slot. SetNpcJobTracker takes the same NpcId type but
        /// writes a separate slot, so an entity that needs both must get both calls.
        /// </summary>
        public static void SetNpcId(this Entity e, Road.Core.NpcId id) => e.AddOrReplaceComponent(new Road.Components.NpcIdComponent(id), NeverwayComponentTypes.NpcId);
        public static void SetNpcId(this Entity e, Road.Components.NpcIdComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.NpcId);
        public static void SetNpcJobTracker(this Entity e) => e.AddOrReplaceComponent(new Road.Components.NpcJobTrackerComponent(), NeverwayComponentTypes.NpcJobTracker);
        public static void SetNpcJobTracker(this Entity e, Road.Core.NpcId id) => e.AddOrReplaceComponent(new Road.Components.NpcJobTrackerComponent(id), NeverwayComponentTypes.NpcJobTracker);
        public static void SetNpcJobTracker(this Entity e, Road.Components.NpcJobTrackerComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.NpcJobTracker);
        public static void SetNpcMoveTracker(this Entity e) => e.AddOrReplaceComponent(new Road.Components.NpcMoveTrackerComponent(), NeverwayComponentTypes.NpcMoveTracker);
        /// <summary>
        /// start and goal are System.Numerics vectors, and duration and startedAt are floats; all
        /// four go to the constructor in this order. Nothing here checks duration, so a zero or
        /// negative duration reaches the component as is.
        /// </summary>
        public static void SetNpcMoveTracker(this Entity e, System.Numerics.Vector2 start, System.Numerics.Vector2 goal, float duration, float startedAt) => e.AddOrReplaceComponent(new Road.Components.NpcMoveTrackerComponent(start, goal, duration, startedAt), NeverwayComponentTypes.NpcMoveTracker);
        public static void SetNpcMoveTracker(this Entity e, Road.Components.NpcMoveTrackerComponent component) => e.AddOrReplaceComponent(component, NeverwayComponentTypes.NpcMoveTracker);
    }
}
