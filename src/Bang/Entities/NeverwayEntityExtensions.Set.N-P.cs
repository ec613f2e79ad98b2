/*
 * Extension setters on Bang's Entity for the components named N through P, in a partial class
 * split by letter range. Every method builds or takes one component and hands it to
 * AddOrReplaceComponent with the NeverwayComponentTypes member of the same name, which adds the
 * component or replaces the one already there. A component type usually gets two kinds of
 * overload: one taking no arguments, which calls the component's parameterless constructor, and
 * one taking a ready-made instance, which is stored as given. Some types also get overloads that
 * pass their arguments straight to a matching component constructor. The methods keep no state and
 * need no call order beyond the entity existing.
 */
using System.Diagnostics.CodeAnalysis;
using Bang.Components;
using Murder.Core.Geometry;
using Road;
using Road.Components;
using Road.Components.Agents;
using Road.Components.Damage;
using Road.Components.Harvest;
using Road.Components.Pinball;
using Road.Core;
using System;
using System.Numerics;

#pragma warning restore
namespace Bang.Entities;

public static partial class NeverwayEntityExtensions
{

/// <summary>
/// Builds NpcOptionsComponent with its parameterless constructor, so the entity gets whatever
/// defaults that type defines. Because the call adds or replaces, this resets a configured
/// component rather than merging with it.
/// </summary>
public static void SetNpcOptions(this Entity e) {
    e.AddOrReplaceComponent(new NpcOptionsComponent(), NeverwayComponentTypes.NpcOptions);
}
/// <summary>
/// Stores the caller's instance under the NpcOptions type id. Every setter here pairs a component
/// with the NeverwayComponentTypes member of the same name, and a new setter should keep that
/// pairing.
/// </summary>
public static void SetNpcOptions(this Entity e, NpcOptionsComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.NpcOptions);
}
public static void SetNpcPetId(this Entity e) {
    e.AddOrReplaceComponent(new NpcPetIdComponent(), NeverwayComponentTypes.NpcPetId);
}
/// <summary>
/// The NpcId is passed unchanged to the NpcPetIdComponent constructor. What the component stores or
/// checks is defined there, not here.
/// </summary>
public static void SetNpcPetId(this Entity e, NpcId owner) {
    e.AddOrReplaceComponent(new NpcPetIdComponent(owner), NeverwayComponentTypes.NpcPetId);
}
/// <summary>
/// Use this overload when the component was built or changed elsewhere, for example when copying it
/// from another entity.
/// </summary>
public static void SetNpcPetId(this Entity e, NpcPetIdComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.NpcPetId);
}
public static void SetNpcQuestTracker(this Entity e) {
    e.AddOrReplaceComponent(new NpcQuestTrackerComponent(), NeverwayComponentTypes.NpcQuestTracker);
}
public static void SetNpcQuestTracker(this Entity e, NpcQuestTrackerComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.NpcQuestTracker);
}
public static void SetNpcReactWhenMessedTag(this Entity e) {
    e.AddOrReplaceComponent(new NpcReactWhenMessedTagComponent(), NeverwayComponentTypes.NpcReactWhenMessedTag);
}
public static void SetNpcReactWhenMessedTag(this Entity e, NpcReactWhenMessedTagComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.NpcReactWhenMessedTag);
}
public static void SetNpcUnstoppable(this Entity e) {
    e.AddOrReplaceComponent(new NpcUnstoppableComponent(), NeverwayComponentTypes.NpcUnstoppable);
}
public static void SetNpcUnstoppable(this Entity e, NpcUnstoppableComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.NpcUnstoppable);
}
/// <summary>
/// Tag-like component set with default construction only. A second call replaces the component with
/// a fresh default one, so repeating it has no further effect.
/// </summary>
public static void SetOnInteractionUnlocked(this Entity e) {
    e.AddOrReplaceComponent(new OnInteractionUnlockedComponent(), NeverwayComponentTypes.OnInteractionUnlocked);
}
public static void SetOnInteractionUnlocked(this Entity e, OnInteractionUnlockedComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.OnInteractionUnlocked);
}
public static void SetOnlyAllowPlanting(this Entity e) {
    e.AddOrReplaceComponent(new OnlyAllowPlantingComponent(), NeverwayComponentTypes.OnlyAllowPlanting);
}
public static void SetOnlyAllowPlanting(this Entity e, OnlyAllowPlantingComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.OnlyAllowPlanting);
}
public static void SetOnReaction(this Entity e) {
    e.AddOrReplaceComponent(new OnReactionComponent(), NeverwayComponentTypes.OnReaction);
}
public static void SetOnReaction(this Entity e, OnReactionComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.OnReaction);
}
public static void SetOpenOnStart(this Entity e) {
    e.AddOrReplaceComponent(new OpenOnStartComponent(), NeverwayComponentTypes.OpenOnStart);
}
public static void SetOpenOnStart(this Entity e, OpenOnStartComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.OpenOnStart);
}
public static void SetOverrideDistanceThresholdToShowUi(this Entity e) {
    e.AddOrReplaceComponent(new OverrideDistanceThresholdToShowUiComponent(), NeverwayComponentTypes.OverrideDistanceThresholdToShowUi);
}
/// <summary>
/// Wraps a single int distance in a new component. No range check happens here, so zero or negative
/// values reach the component unchanged.
/// </summary>
public static void SetOverrideDistanceThresholdToShowUi(this Entity e, int distance) {
    e.AddOrReplaceComponent(new OverrideDistanceThresholdToShowUiComponent(distance), NeverwayComponentTypes.OverrideDistanceThresholdToShowUi);
}
public static void SetOverrideDistanceThresholdToShowUi(this Entity e, OverrideDistanceThresholdToShowUiComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.OverrideDistanceThresholdToShowUi);
}
public static void SetOverrideDropShadow(this Entity e) {
    e.AddOrReplaceComponent(new OverrideDropShadowComponent(), NeverwayComponentTypes.OverrideDropShadow);
}
/// <summary>
/// One of four ways to build the drop-shadow override. With this one the offset comes from a Point,
/// and the component constructor decides what happens to its other fields.
/// </summary>
public static void SetOverrideDropShadow(this Entity e, Point offset) {
    e.AddOrReplaceComponent(new OverrideDropShadowComponent(offset), NeverwayComponentTypes.OverrideDropShadow);
}
/// <summary>
/// Builds the override from DropShadowFlags alone. Because the call replaces the whole component, a
/// call to this overload drops any offset set earlier through the Point or x,y overloads, unless
/// the constructor keeps a default for it.
/// </summary>
public static void SetOverrideDropShadow(this Entity e, DropShadowFlags flags) {
    e.AddOrReplaceComponent(new OverrideDropShadowComponent(flags), NeverwayComponentTypes.OverrideDropShadow);
}
/// <summary>
/// Takes the offset as two ints. SetOverrideDropShadow(e, 3, -2) forwards 3 and -2 to the (x, y)
/// constructor. Overload resolution picks this one over the Point form only when two int arguments
/// are given.
/// </summary>
public static void SetOverrideDropShadow(this Entity e, int x, int y) {
    e.AddOrReplaceComponent(new OverrideDropShadowComponent(x, y), NeverwayComponentTypes.OverrideDropShadow);
}
/// <summary>
/// Callers who need both an offset and flags set together should build the component themselves and
/// pass it here, since each narrower overload sets only one of them.
/// </summary>
public static void SetOverrideDropShadow(this Entity e, OverrideDropShadowComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.OverrideDropShadow);
}
public static void SetOverrideInteraction(this Entity e) {
    e.AddOrReplaceComponent(new OverrideInteractionComponent(), NeverwayComponentTypes.OverrideInteraction);
}
public static void SetOverrideInteraction(this Entity e, OverrideInteractionComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.OverrideInteraction);
}
public static void SetOverrideItemForSellShopSprite(this Entity e) {
    e.AddOrReplaceComponent(new OverrideItemForSellShopSpriteComponent(), NeverwayComponentTypes.OverrideItemForSellShopSprite);
}
public static void SetOverrideItemForSellShopSprite(this Entity e, OverrideItemForSellShopSpriteComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.OverrideItemForSellShopSprite);
}
public static void SetOverrideOnSpeakAnimation(this Entity e) {
    e.AddOrReplaceComponent(new OverrideOnSpeakAnimationComponent(), NeverwayComponentTypes.OverrideOnSpeakAnimation);
}
/// <summary>
/// Three animation names: start, loop and end. The strings go to the constructor unchecked, so null
/// or empty names are allowed here.
/// </summary>
public static void SetOverrideOnSpeakAnimation(this Entity e, string start, string loop, string end) {
    e.AddOrReplaceComponent(new OverrideOnSpeakAnimationComponent(start, loop, end), NeverwayComponentTypes.OverrideOnSpeakAnimation);
}
/// <summary>
/// Two-name form with no end animation. The component constructor decides what the missing end
/// becomes.
/// </summary>
public static void SetOverrideOnSpeakAnimation(this Entity e, string start, string loop) {
    e.AddOrReplaceComponent(new OverrideOnSpeakAnimationComponent(start, loop), NeverwayComponentTypes.OverrideOnSpeakAnimation);
}
/// <summary>
/// Same as the three-name form plus an int offset, forwarded as the constructor's fourth argument.
/// </summary>
public static void SetOverrideOnSpeakAnimation(this Entity e, string start, string loop, string end, int offset) {
    e.AddOrReplaceComponent(new OverrideOnSpeakAnimationComponent(start, loop, end, offset), NeverwayComponentTypes.OverrideOnSpeakAnimation);
}
public static void SetOverrideOnSpeakAnimation(this Entity e, OverrideOnSpeakAnimationComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.OverrideOnSpeakAnimation);
}
public static void SetOverrideSpeaker(this Entity e) {
    e.AddOrReplaceComponent(new OverrideSpeakerComponent(), NeverwayComponentTypes.OverrideSpeaker);
}
/// <summary>
/// Sets the speaker by Guid. Which side it appears on is left to the component constructor.
/// </summary>
public static void SetOverrideSpeaker(this Entity e, Guid speaker) {
    e.AddOrReplaceComponent(new OverrideSpeakerComponent(speaker), NeverwayComponentTypes.OverrideSpeaker);
}
/// <summary>
/// Adds the isRightSpeaker flag to the Guid. Calling this after the one-argument overload replaces
/// the whole component, so both values come from this call.
/// </summary>
public static void SetOverrideSpeaker(this Entity e, Guid speaker, bool isRightSpeaker) {
    e.AddOrReplaceComponent(new OverrideSpeakerComponent(speaker, isRightSpeaker), NeverwayComponentTypes.OverrideSpeaker);
}
public static void SetOverrideSpeaker(this Entity e, OverrideSpeakerComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.OverrideSpeaker);
}
public static void SetOverrideSpeakerDefaultPortrait(this Entity e) {
    e.AddOrReplaceComponent(new OverrideSpeakerDefaultPortraitComponent(), NeverwayComponentTypes.OverrideSpeakerDefaultPortrait);
}
/// <summary>
/// Left and right animation names go to the two-string constructor. A one-string call instead binds
/// to the leftAnimation-only overload below.
/// </summary>
public static void SetOverrideSpeakerDefaultPortrait(this Entity e, string leftAnimation, string rightAnimation) {
    e.AddOrReplaceComponent(new OverrideSpeakerDefaultPortraitComponent(leftAnimation, rightAnimation), NeverwayComponentTypes.OverrideSpeakerDefaultPortrait);
}
/// <summary>
/// Only the left animation name is given. The right side is whatever the single-argument
/// constructor sets.
/// </summary>
public static void SetOverrideSpeakerDefaultPortrait(this Entity e, string leftAnimation) {
    e.AddOrReplaceComponent(new OverrideSpeakerDefaultPortraitComponent(leftAnimation), NeverwayComponentTypes.OverrideSpeakerDefaultPortrait);
}
/// <summary>
/// Builds the portrait override from a SpeakerSettings value rather than raw animation names.
/// </summary>
public static void SetOverrideSpeakerDefaultPortrait(this Entity e, SpeakerSettings settings) {
    e.AddOrReplaceComponent(new OverrideSpeakerDefaultPortraitComponent(settings), NeverwayComponentTypes.OverrideSpeakerDefaultPortrait);
}
public static void SetOverrideSpeakerDefaultPortrait(this Entity e, OverrideSpeakerDefaultPortraitComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.OverrideSpeakerDefaultPortrait);
}
public static void SetOverrideStatusOnDamage(this Entity e) {
    e.AddOrReplaceComponent(new OverrideStatusOnDamageComponent(), NeverwayComponentTypes.OverrideStatusOnDamage);
}
public static void SetOverrideStatusOnDamage(this Entity e, OverrideStatusOnDamageComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.OverrideStatusOnDamage);
}
/// <summary>
/// Takes the owner as an int, which is passed to OwnerComponent unchanged. This setter is declared
/// before the parameterless one, but the order has no effect on the call.
/// </summary>
public static void SetOwner(this Entity e, int owner) {
    e.AddOrReplaceComponent(new OwnerComponent(owner), NeverwayComponentTypes.Owner);
}
public static void SetOwner(this Entity e) {
    e.AddOrReplaceComponent(new OwnerComponent(), NeverwayComponentTypes.Owner);
}
public static void SetOwner(this Entity e, OwnerComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.Owner);
}
public static void SetPaintingHouse(this Entity e) {
    e.AddOrReplaceComponent(new PaintingHouseComponent(), NeverwayComponentTypes.PaintingHouse);
}
public static void SetPaintingHouse(this Entity e, PaintingHouseComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PaintingHouse);
}
public static void SetPaletteMask(this Entity e) {
    e.AddOrReplaceComponent(new PaletteMaskComponent(), NeverwayComponentTypes.PaletteMask);
}
public static void SetPaletteMask(this Entity e, PaletteMaskComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PaletteMask);
}
/// <summary>
/// Sets the work amount without a time. Compare the next overload, which also takes a nullable
/// DayTime.
/// </summary>
public static void SetPartialWork(this Entity e, float amount) {
    e.AddOrReplaceComponent(new PartialWorkComponent(amount), NeverwayComponentTypes.PartialWork);
}
/// <summary>
/// Takes a nullable DayTime together with the amount. SetPartialWork(e, 0.5f, null) forwards 0.5
/// and a null time to the two-argument constructor, and that constructor decides what null means.
/// </summary>
public static void SetPartialWork(this Entity e, float amount, DayTime? time) {
    e.AddOrReplaceComponent(new PartialWorkComponent(amount, time), NeverwayComponentTypes.PartialWork);
}
public static void SetPartialWork(this Entity e) {
    e.AddOrReplaceComponent(new PartialWorkComponent(), NeverwayComponentTypes.PartialWork);
}
public static void SetPartialWork(this Entity e, PartialWorkComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PartialWork);
}
public static void SetPartyDecoration(this Entity e) {
    e.AddOrReplaceComponent(new PartyDecorationComponent(), NeverwayComponentTypes.PartyDecoration);
}
public static void SetPartyDecoration(this Entity e, PartyDecorationComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PartyDecoration);
}
/// <summary>
/// Default-constructed component only. The setter itself does not pause anything, because it only
/// attaches data under the PauseDayTime id.
/// </summary>
public static void SetPauseDayTime(this Entity e) {
    e.AddOrReplaceComponent(new PauseDayTimeComponent(), NeverwayComponentTypes.PauseDayTime);
}
public static void SetPauseDayTime(this Entity e, PauseDayTimeComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PauseDayTime);
}
public static void SetPauseEnemyOnCutscene(this Entity e) {
    e.AddOrReplaceComponent(new PauseEnemyOnCutsceneComponent(), NeverwayComponentTypes.PauseEnemyOnCutscene);
}
public static void SetPauseEnemyOnCutscene(this Entity e, PauseEnemyOnCutsceneComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PauseEnemyOnCutscene);
}
/// <summary>
/// The float time and the nested PauseMenuInfoComponent.Style value are passed to the constructor
/// in that order.
/// </summary>
public static void SetPauseMenuInfo(this Entity e, float time, PauseMenuInfoComponent.Style current) {
    e.AddOrReplaceComponent(new PauseMenuInfoComponent(time, current), NeverwayComponentTypes.PauseMenuInfo);
}
public static void SetPauseMenuInfo(this Entity e) {
    e.AddOrReplaceComponent(new PauseMenuInfoComponent(), NeverwayComponentTypes.PauseMenuInfo);
}
public static void SetPauseMenuInfo(this Entity e, PauseMenuInfoComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PauseMenuInfo);
}
/// <summary>
/// Wraps an existing CartComponent and an int day in a PendingCartComponent. The cart is passed by
/// whatever semantics its type has, and is not separately added to the entity.
/// </summary>
public static void SetPendingCart(this Entity e, CartComponent cart, int day) {
    e.AddOrReplaceComponent(new PendingCartComponent(cart, day), NeverwayComponentTypes.PendingCart);
}
public static void SetPendingCart(this Entity e) {
    e.AddOrReplaceComponent(new PendingCartComponent(), NeverwayComponentTypes.PendingCart);
}
public static void SetPendingCart(this Entity e, PendingCartComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PendingCart);
}
/// <summary>
/// Wraps a PlayerEffect in a PendingItemEffectComponent. Like every setter here, a second call
/// replaces any pending effect already on the entity.
/// </summary>
public static void SetPendingItemEffect(this Entity e, PlayerEffect effect) {
    e.AddOrReplaceComponent(new PendingItemEffectComponent(effect), NeverwayComponentTypes.PendingItemEffect);
}
public static void SetPendingItemEffect(this Entity e) {
    e.AddOrReplaceComponent(new PendingItemEffectComponent(), NeverwayComponentTypes.PendingItemEffect);
}
public static void SetPendingItemEffect(this Entity e, PendingItemEffectComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PendingItemEffect);
}
public static void SetPersistentDamageArea(this Entity e) {
    e.AddOrReplaceComponent(new PersistentDamageAreaComponent(), NeverwayComponentTypes.PersistentDamageArea);
}
public static void SetPersistentDamageArea(this Entity e, PersistentDamageAreaComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PersistentDamageArea);
}
public static void SetPersistPositionOnLoad(this Entity e) {
    e.AddOrReplaceComponent(new PersistPositionOnLoadComponent(), NeverwayComponentTypes.PersistPositionOnLoad);
}
/// <summary>
/// Takes a System.Numerics Vector2 position, not an engine Point, and forwards it to the
/// constructor.
/// </summary>
public static void SetPersistPositionOnLoad(this Entity e, Vector2 position) {
    e.AddOrReplaceComponent(new PersistPositionOnLoadComponent(position), NeverwayComponentTypes.PersistPositionOnLoad);
}
public static void SetPersistPositionOnLoad(this Entity e, PersistPositionOnLoadComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PersistPositionOnLoad);
}
public static void SetPetId(this Entity e) {
    e.AddOrReplaceComponent(new PetIdComponent(), NeverwayComponentTypes.PetId);
}
/// <summary>
/// Stores an int id. This is a different component type from NpcPetId above, with its own id.
/// </summary>
public static void SetPetId(this Entity e, int id) {
    e.AddOrReplaceComponent(new PetIdComponent(id), NeverwayComponentTypes.PetId);
}
public static void SetPetId(this Entity e, PetIdComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PetId);
}
public static void SetPinballActor(this Entity e) {
    e.AddOrReplaceComponent(new PinballActorComponent(), NeverwayComponentTypes.PinballActor);
}
public static void SetPinballActor(this Entity e, PinballActorComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PinballActor);
}
public static void SetPinballFlipper(this Entity e) {
    e.AddOrReplaceComponent(new PinballFlipperComponent(), NeverwayComponentTypes.PinballFlipper);
}
public static void SetPinballFlipper(this Entity e, PinballFlipperComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PinballFlipper);
}
public static void SetPinballPlayer(this Entity e) {
    e.AddOrReplaceComponent(new PinballPlayerComponent(), NeverwayComponentTypes.PinballPlayer);
}
public static void SetPinballPlayer(this Entity e, PinballPlayerComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PinballPlayer);
}
/// <summary>
/// Angle and angular velocity are forwarded in that order. Swapping the two float arguments
/// compiles but sets the wrong fields, so callers must keep the order.
/// </summary>
public static void SetPinballRotation(this Entity e, float angle, float angularVelocity) {
    e.AddOrReplaceComponent(new PinballRotationComponent(angle, angularVelocity), NeverwayComponentTypes.PinballRotation);
}
public static void SetPinballRotation(this Entity e) {
    e.AddOrReplaceComponent(new PinballRotationComponent(), NeverwayComponentTypes.PinballRotation);
}
public static void SetPinballRotation(this Entity e, PinballRotationComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PinballRotation);
}
public static void SetPlantTileCandidate(this Entity e) {
    e.AddOrReplaceComponent(new PlantTileCandidateComponent(), NeverwayComponentTypes.PlantTileCandidate);
}
/// <summary>
/// The int is named entityId and is passed as is. No check is made that an entity with that id
/// exists.
/// </summary>
public static void SetPlantTileCandidate(this Entity e, int entityId) {
    e.AddOrReplaceComponent(new PlantTileCandidateComponent(entityId), NeverwayComponentTypes.PlantTileCandidate);
}
public static void SetPlantTileCandidate(this Entity e, PlantTileCandidateComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PlantTileCandidate);
}
public static void SetPlayAmbienceOnRedAlertVisible(this Entity e) {
    e.AddOrReplaceComponent(new PlayAmbienceOnRedAlertVisibleComponent(), NeverwayComponentTypes.PlayAmbienceOnRedAlertVisible);
}
public static void SetPlayAmbienceOnRedAlertVisible(this Entity e, PlayAmbienceOnRedAlertVisibleComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PlayAmbienceOnRedAlertVisible);
}
public static void SetPlayAnimationOnDamage(this Entity e) {
    e.AddOrReplaceComponent(new PlayAnimationOnDamageComponent(), NeverwayComponentTypes.PlayAnimationOnDamage);
}
public static void SetPlayAnimationOnDamage(this Entity e, PlayAnimationOnDamageComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PlayAnimationOnDamage);
}
public static void SetPlayAnimationOnParentOnDeath(this Entity e) {
    e.AddOrReplaceComponent(new PlayAnimationOnParentOnDeathComponent(), NeverwayComponentTypes.PlayAnimationOnParentOnDeath);
}
/// <summary>
/// Forwards one animation name to the constructor. Null or empty strings are not rejected here.
/// </summary>
public static void SetPlayAnimationOnParentOnDeath(this Entity e, string animationName) {
    e.AddOrReplaceComponent(new PlayAnimationOnParentOnDeathComponent(animationName), NeverwayComponentTypes.PlayAnimationOnParentOnDeath);
}
public static void SetPlayAnimationOnParentOnDeath(this Entity e, PlayAnimationOnParentOnDeathComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PlayAnimationOnParentOnDeath);
}
public static void SetPlayerClone(this Entity e) {
    e.AddOrReplaceComponent(new PlayerCloneComponent(), NeverwayComponentTypes.PlayerClone);
}
public static void SetPlayerClone(this Entity e, PlayerCloneComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PlayerClone);
}
public static void SetPlayer(this Entity e) {
    e.AddOrReplaceComponent(new PlayerComponent(), NeverwayComponentTypes.Player);
}
public static void SetPlayer(this Entity e, PlayerComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.Player);
}
/// <summary>
/// The three PlayerInside setters are internal, unlike the rest, so only code in the same assembly
/// can call them.
/// </summary>
internal static void SetPlayerInside(this Entity e, int playerId) {
    e.AddOrReplaceComponent(new PlayerInsideComponent(playerId), NeverwayComponentTypes.PlayerInside);
}
internal static void SetPlayerInside(this Entity e) {
    e.AddOrReplaceComponent(new PlayerInsideComponent(), NeverwayComponentTypes.PlayerInside);
}
internal static void SetPlayerInside(this Entity e, PlayerInsideComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PlayerInside);
}
public static void SetPlayerModifierArea(this Entity e) {
    e.AddOrReplaceComponent(new PlayerModifierAreaComponent(), NeverwayComponentTypes.PlayerModifierArea);
}
/// <summary>
/// Forwards a float multiplier to PlayerModifierAreaComponent. Its meaning and valid range belong
/// to the systems that read it.
/// </summary>
public static void SetPlayerModifierArea(this Entity e, float multiplier) {
    e.AddOrReplaceComponent(new PlayerModifierAreaComponent(multiplier), NeverwayComponentTypes.PlayerModifierArea);
}
public static void SetPlayerModifierArea(this Entity e, PlayerModifierAreaComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PlayerModifierArea);
}
/// <summary>
/// Same shape as the modifier-area setter but for a separate component type and id, so setting one
/// does not touch the other.
/// </summary>
public static void SetPlayerSlowdownArea(this Entity e, float multiplier) {
    e.AddOrReplaceComponent(new PlayerSlowdownAreaComponent(multiplier), NeverwayComponentTypes.PlayerSlowdownArea);
}
public static void SetPlayerSlowdownArea(this Entity e) {
    e.AddOrReplaceComponent(new PlayerSlowdownAreaComponent(), NeverwayComponentTypes.PlayerSlowdownArea);
}
public static void SetPlayerSlowdownArea(this Entity e, PlayerSlowdownAreaComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PlayerSlowdownArea);
}
public static void SetPlayEventOnEmptyDialogue(this Entity e) {
    e.AddOrReplaceComponent(new PlayEventOnEmptyDialogueComponent(), NeverwayComponentTypes.PlayEventOnEmptyDialogue);
}
public static void SetPlayEventOnEmptyDialogue(this Entity e, PlayEventOnEmptyDialogueComponent component) {
    e.AddOrReplaceComponent(component, NeverwayComponentTypes.PlayEventOnEmptyDialogue);
}
/// <summary>
/// Default-construction setter for PlayEventOnStartDialogue. This file has no component overload
/// for it.
/// </summary>
public static void SetPlayEventOnStartDialogue(this Entity e) {
    e.AddOrReplaceComponent(new PlayEventOnStartDialogueComponent(), NeverwayComponentTypes.PlayEventOnStartDialogue);
}
}
