using Bang;
using Murder.Components;
using System;
using System.Collections.Immutable;
using System.Numerics;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Utilities.Attributes;
using Road.Components.Objects;
using Road.Components;
using Road.Components.Effects;
using Road.Components.Damage;
using Road.Core;
using Road.Core.Inventory;
using Road;

#pragma warning disable
#nullable enable

namespace Bang.Entities
{
    public static partial class NeverwayEntityExtensions
    {
        /// <summary>
        /// Adds a BuildingIdComponent and replaces it if it already exists.
        /// </summary>
        public static void SetBuildingId(this Entity e, BuildingIdComponent component)
        {
            // Every Set helper follows this shape. Any component of the same type already on the
            // entity is overwritten as a whole, not merged field by field, so values the caller
            // does not pass are lost.
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.BuildingId);
        }
        /// <summary>
        /// Adds a BuildingStatusComponent and replaces it if it already exists.
        /// </summary>
        public static void SetBuildingStatus(this Entity e)
        {
            // Passes no arguments, so whatever the parameterless constructor produces replaces the
            // current status, including one set earlier with an explicit BuildingStatus.
            e.AddOrReplaceComponent(new BuildingStatusComponent(), NeverwayComponentTypes.BuildingStatus);
        }
        /// <summary>
        /// Adds a BuildingStatusComponent and replaces it if it already exists.
        /// </summary>
        public static void SetBuildingStatus(this Entity e, BuildingStatus status)
        {
            // The status is passed straight to the constructor with no range check here.
            e.AddOrReplaceComponent(new BuildingStatusComponent(status), NeverwayComponentTypes.BuildingStatus);
        }
        /// <summary>
        /// Adds a BuildingStatusComponent and replaces it if it already exists.
        /// </summary>
        public static void SetBuildingStatus(this Entity e, BuildingStatusComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.BuildingStatus);
        }
        /// <summary>
        /// Adds a BusyComponent and replaces it if it already exists.
        /// </summary>
        public static void SetBusy(this Entity e)
        {
            e.AddOrReplaceComponent(new BusyComponent(), NeverwayComponentTypes.Busy);
        }
        /// <summary>
        /// Adds a BusyComponent and replaces it if it already exists.
        /// </summary>
        public static void SetBusy(this Entity e, BusyComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Busy);
        }
        /// <summary>
        /// Adds a CableRendererComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCableRenderer(this Entity e)
        {
            e.AddOrReplaceComponent(new CableRendererComponent(), NeverwayComponentTypes.CableRenderer);
        }
        /// <summary>
        /// Adds a CableRendererComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCableRenderer(this Entity e, CableRendererComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.CableRenderer);
        }
        /// <summary>
        /// Adds a CachedWorldInstanceComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCachedWorldInstance(this Entity e, World world)
        {
            // The World reference goes into the component as given. This helper does nothing to
            // keep it current if the entity later ends up in another world.
            e.AddOrReplaceComponent(new CachedWorldInstanceComponent(world), NeverwayComponentTypes.CachedWorldInstance);
        }
        /// <summary>
        /// Adds a CachedWorldInstanceComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCachedWorldInstance(this Entity e, World world, Vector2 position)
        {
            // Same as the World-only overload, with the position also handed to the constructor
            // unchanged.
            e.AddOrReplaceComponent(new CachedWorldInstanceComponent(world, position), NeverwayComponentTypes.CachedWorldInstance);
        }
        /// <summary>
        /// Adds a CachedWorldInstanceComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCachedWorldInstance(this Entity e)
        {
            e.AddOrReplaceComponent(new CachedWorldInstanceComponent(), NeverwayComponentTypes.CachedWorldInstance);
        }
        /// <summary>
        /// Adds a CachedWorldInstanceComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCachedWorldInstance(this Entity e, CachedWorldInstanceComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.CachedWorldInstance);
        }
        /// <summary>
        /// Adds a CanBeAlertedComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCanBeAlerted(this Entity e)
        {
            e.AddOrReplaceComponent(new CanBeAlertedComponent(), NeverwayComponentTypes.CanBeAlerted);
        }
        /// <summary>
        /// Adds a CanBeAlertedComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCanBeAlerted(this Entity e, CanBeAlertedComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.CanBeAlerted);
        }
        /// <summary>
        /// Adds a CanBeCutComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCanBeCut(this Entity e)
        {
            e.AddOrReplaceComponent(new CanBeCutComponent(), NeverwayComponentTypes.CanBeCut);
        }
        /// <summary>
        /// Adds a CanBeCutComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCanBeCut(this Entity e, CanBeCutComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.CanBeCut);
        }
        /// <summary>
        /// Adds a CanBeDeactivatedComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCanBeDeactivated(this Entity e)
        {
            e.AddOrReplaceComponent(new CanBeDeactivatedComponent(), NeverwayComponentTypes.CanBeDeactivated);
        }
        /// <summary>
        /// Adds a CanBeDeactivatedComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCanBeDeactivated(this Entity e, CanBeDeactivatedComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.CanBeDeactivated);
        }
        /// <summary>
        /// Adds a CanBeHarvestedComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCanBeHarvested(this Entity e)
        {
            e.AddOrReplaceComponent(new CanBeHarvestedComponent(), NeverwayComponentTypes.CanBeHarvested);
        }
        /// <summary>
        /// Adds a CanBeHarvestedComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCanBeHarvested(this Entity e, CanBeHarvestedComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.CanBeHarvested);
        }
        /// <summary>
        /// Adds a CanBeKickedComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCanBeKicked(this Entity e)
        {
            e.AddOrReplaceComponent(new CanBeKickedComponent(), NeverwayComponentTypes.CanBeKicked);
        }
        /// <summary>
        /// Adds a CanBeKickedComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCanBeKicked(this Entity e, CanBeKickedComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.CanBeKicked);
        }
        /// <summary>
        /// Adds a CanBeStunnedComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCanBeStunned(this Entity e)
        {
            e.AddOrReplaceComponent(new CanBeStunnedComponent(), NeverwayComponentTypes.CanBeStunned);
        }
        /// <summary>
        /// Adds a CanBeStunnedComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCanBeStunned(this Entity e, CanBeStunnedComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.CanBeStunned);
        }
        /// <summary>
        /// Adds a CartComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCart(this Entity e)
        {
            e.AddOrReplaceComponent(new CartComponent(), NeverwayComponentTypes.Cart);
        }
        /// <summary>
        /// Adds a CartComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCart(this Entity e, ImmutableArray<ItemStack> items)
        {
            // The items array goes to the constructor unchanged. A default or empty ImmutableArray
            // is not checked or replaced at this level.
            e.AddOrReplaceComponent(new CartComponent(items), NeverwayComponentTypes.Cart);
        }
        /// <summary>
        /// Adds a CartComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCart(this Entity e, CartComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Cart);
        }
        /// <summary>
        /// Adds a CheckedOnDayComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCheckedOnDay(this Entity e)
        {
            e.AddOrReplaceComponent(new CheckedOnDayComponent(), NeverwayComponentTypes.CheckedOnDay);
        }
        /// <summary>
        /// Adds a CheckedOnDayComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCheckedOnDay(this Entity e, int day)
        {
            // The day number is not checked here, so zero or negative values reach the component
            // as is.
            e.AddOrReplaceComponent(new CheckedOnDayComponent(day), NeverwayComponentTypes.CheckedOnDay);
        }
        /// <summary>
        /// Adds a CheckedOnDayComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCheckedOnDay(this Entity e, CheckedOnDayComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.CheckedOnDay);
        }
        /// <summary>
        /// Adds a ChestComponent and replaces it if it already exists.
        /// </summary>
        public static void SetChest(this Entity e)
        {
            e.AddOrReplaceComponent(new ChestComponent(), NeverwayComponentTypes.Chest);
        }
        /// <summary>
        /// Adds a ChestComponent and replaces it if it already exists.
        /// </summary>
        public static void SetChest(this Entity e, ChestComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Chest);
        }
        /// <summary>
        /// Adds a CinematicBorderComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCinematicBorder(this Entity e, float startTime)
        {
            // This is the only single-argument numeric overload, so an int argument converts
            // implicitly to float and lands here. For example, SetCinematicBorder(3) sets
            // startTime to 3, not count to 3.
            e.AddOrReplaceComponent(new CinematicBorderComponent(startTime), NeverwayComponentTypes.CinematicBorder);
        }
        /// <summary>
        /// Adds a CinematicBorderComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCinematicBorder(this Entity e, float startTime, bool show)
        {
            e.AddOrReplaceComponent(new CinematicBorderComponent(startTime, show), NeverwayComponentTypes.CinematicBorder);
        }
        /// <summary>
        /// Adds a CinematicBorderComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCinematicBorder(this Entity e, int count, float startTime)
        {
            // The count comes first and startTime second. Swapping two int-like literals still
            // compiles, since int converts to float, so argument order has to be checked by eye.
            e.AddOrReplaceComponent(new CinematicBorderComponent(count, startTime), NeverwayComponentTypes.CinematicBorder);
        }
        /// <summary>
        /// Adds a CinematicBorderComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCinematicBorder(this Entity e, int count, float startTime, bool show)
        {
            // This is the fullest form. Shorter overloads replace the component too, so mixing
            // them across calls keeps only the last call's values.
            e.AddOrReplaceComponent(new CinematicBorderComponent(count, startTime, show), NeverwayComponentTypes.CinematicBorder);
        }
        /// <summary>
        /// Adds a CinematicBorderComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCinematicBorder(this Entity e)
        {
            // This starts from the parameterless constructor, so any earlier startTime, count or
            // show on the entity is discarded.
            e.AddOrReplaceComponent(new CinematicBorderComponent(), NeverwayComponentTypes.CinematicBorder);
        }
        /// <summary>
        /// Adds a CinematicBorderComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCinematicBorder(this Entity e, CinematicBorderComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.CinematicBorder);
        }
        /// <summary>
        /// Adds a CinematicTrackerComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCinematicTracker(this Entity e, CinematicTrackerInfo info)
        {
            e.AddOrReplaceComponent(new CinematicTrackerComponent(info), NeverwayComponentTypes.CinematicTracker);
        }
        /// <summary>
        /// Adds a CinematicTrackerComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCinematicTracker(this Entity e)
        {
            e.AddOrReplaceComponent(new CinematicTrackerComponent(), NeverwayComponentTypes.CinematicTracker);
        }
        /// <summary>
        /// Adds a CinematicTrackerComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCinematicTracker(this Entity e, CinematicTrackerComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.CinematicTracker);
        }
        /// <summary>
        /// Adds a ClampHealthOnOneComponent and replaces it if it already exists.
        /// </summary>
        public static void SetClampHealthOnOne(this Entity e)
        {
            e.AddOrReplaceComponent(new ClampHealthOnOneComponent(), NeverwayComponentTypes.ClampHealthOnOne);
        }
        /// <summary>
        /// Adds a ClampHealthOnOneComponent and replaces it if it already exists.
        /// </summary>
        public static void SetClampHealthOnOne(this Entity e, ClampHealthOnOneComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.ClampHealthOnOne);
        }
        /// <summary>
        /// Adds a ComboDisplayReceiverComponent and replaces it if it already exists.
        /// </summary>
        public static void SetComboDisplayReceiver(this Entity e, int lastHit)
        {
            // lastHit is passed through unchanged with no check.
            e.AddOrReplaceComponent(new ComboDisplayReceiverComponent(lastHit), NeverwayComponentTypes.ComboDisplayReceiver);
        }
        /// <summary>
        /// Adds a ComboDisplayReceiverComponent and replaces it if it already exists.
        /// </summary>
        public static void SetComboDisplayReceiver(this Entity e)
        {
            e.AddOrReplaceComponent(new ComboDisplayReceiverComponent(), NeverwayComponentTypes.ComboDisplayReceiver);
        }
        /// <summary>
        /// Adds a ComboDisplayReceiverComponent and replaces it if it already exists.
        /// </summary>
        public static void SetComboDisplayReceiver(this Entity e, ComboDisplayReceiverComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.ComboDisplayReceiver);
        }
        /// <summary>
        /// Adds a CorpseComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCorpse(this Entity e)
        {
            e.AddOrReplaceComponent(new CorpseComponent(), NeverwayComponentTypes.Corpse);
        }
        /// <summary>
        /// Adds a CorpseComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCorpse(this Entity e, CorpseComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Corpse);
        }
        /// <summary>
        /// Adds a CorpseSpawnerForPossessorComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCorpseSpawnerForPossessor(this Entity e)
        {
            e.AddOrReplaceComponent(new CorpseSpawnerForPossessorComponent(), NeverwayComponentTypes.CorpseSpawnerForPossessor);
        }
        /// <summary>
        /// Adds a CorpseSpawnerForPossessorComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCorpseSpawnerForPossessor(this Entity e, CorpseSpawnerForPossessorComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.CorpseSpawnerForPossessor);
        }
        /// <summary>
        /// Adds a CosmeticSpriteComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCosmeticSprite(this Entity e)
        {
            e.AddOrReplaceComponent(new CosmeticSpriteComponent(), NeverwayComponentTypes.CosmeticSprite);
        }
        /// <summary>
        /// Adds a CosmeticSpriteComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCosmeticSprite(this Entity e, ImmutableDictionary<Cosmetic, CosmeticInfo> cosmetics)
        {
            // The dictionary goes to the constructor as given. It is not checked for null or empty
            // entries here.
            e.AddOrReplaceComponent(new CosmeticSpriteComponent(cosmetics), NeverwayComponentTypes.CosmeticSprite);
        }
        /// <summary>
        /// Adds a CosmeticSpriteComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCosmeticSprite(this Entity e, CosmeticInfo info)
        {
            // This builds the component from a single CosmeticInfo. It replaces any earlier
            // dictionary-based component completely rather than adding one entry to it.
            e.AddOrReplaceComponent(new CosmeticSpriteComponent(info), NeverwayComponentTypes.CosmeticSprite);
        }
        /// <summary>
        /// Adds a CosmeticSpriteComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCosmeticSprite(this Entity e, CosmeticSpriteComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.CosmeticSprite);
        }
        /// <summary>
        /// Adds a CraftingItemsComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCraftingItems(this Entity e)
        {
            e.AddOrReplaceComponent(new CraftingItemsComponent(), NeverwayComponentTypes.CraftingItems);
        }
        /// <summary>
        /// Adds a CraftingItemsComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCraftingItems(this Entity e, ImmutableArray<ItemStack> items, Guid replacePrefabOnComplete, bool returnOnComplete)
        {
            // All three values go straight to the constructor. The order is items, then prefab
            // guid, then the return flag.
            e.AddOrReplaceComponent(new CraftingItemsComponent(items, replacePrefabOnComplete, returnOnComplete), NeverwayComponentTypes.CraftingItems);
        }
        /// <summary>
        /// Adds a CraftingItemsComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCraftingItems(this Entity e, Guid replacePrefabOnComplete)
        {
            // Only the prefab guid is given, so items and returnOnComplete take whatever defaults
            // this constructor applies. An earlier item list on the entity is not kept.
            e.AddOrReplaceComponent(new CraftingItemsComponent(replacePrefabOnComplete), NeverwayComponentTypes.CraftingItems);
        }
        /// <summary>
        /// Adds a CraftingItemsComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCraftingItems(this Entity e, CraftingItemsComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.CraftingItems);
        }
        /// <summary>
        /// Adds a CreatedFromBuffComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCreatedFromBuff(this Entity e)
        {
            e.AddOrReplaceComponent(new CreatedFromBuffComponent(), NeverwayComponentTypes.CreatedFromBuff);
        }
        /// <summary>
        /// Adds a CreatedFromBuffComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCreatedFromBuff(this Entity e, Guid fromBuff)
        {
            // The guid is stored as given. This helper does not check for Guid.Empty.
            e.AddOrReplaceComponent(new CreatedFromBuffComponent(fromBuff), NeverwayComponentTypes.CreatedFromBuff);
        }
        /// <summary>
        /// Adds a CreatedFromBuffComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCreatedFromBuff(this Entity e, CreatedFromBuffComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.CreatedFromBuff);
        }
        /// <summary>
        /// Adds a CropComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCrop(this Entity e, int daysProcessed, int lastDayTracked)
        {
            // daysProcessed comes before lastDayTracked. Both are ints, so swapping them still
            // compiles and no check here catches it.
            e.AddOrReplaceComponent(new CropComponent(daysProcessed, lastDayTracked), NeverwayComponentTypes.Crop);
        }
        /// <summary>
        /// Adds a CropComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCrop(this Entity e)
        {
            e.AddOrReplaceComponent(new CropComponent(), NeverwayComponentTypes.Crop);
        }
        /// <summary>
        /// Adds a CropComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCrop(this Entity e, CropComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Crop);
        }
        /// <summary>
        /// Adds a CurrentlyPressingTrackerComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCurrentlyPressingTracker(this Entity e)
        {
            e.AddOrReplaceComponent(new CurrentlyPressingTrackerComponent(), NeverwayComponentTypes.CurrentlyPressingTracker);
        }
        /// <summary>
        /// Adds a CurrentlyPressingTrackerComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCurrentlyPressingTracker(this Entity e, CurrentlyPressingTrackerComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.CurrentlyPressingTracker);
        }
        /// <summary>
        /// Adds a CustomFootstepsAreaComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCustomFootstepsArea(this Entity e)
        {
            e.AddOrReplaceComponent(new CustomFootstepsAreaComponent(), NeverwayComponentTypes.CustomFootstepsArea);
        }
        /// <summary>
        /// Adds a CustomFootstepsAreaComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCustomFootstepsArea(this Entity e, CustomFootstepsAreaComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.CustomFootstepsArea);
        }
        /// <summary>
        /// Adds a CustomInteractionOnFastTransitionComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCustomInteractionOnFastTransition(this Entity e)
        {
            e.AddOrReplaceComponent(new CustomInteractionOnFastTransitionComponent(), NeverwayComponentTypes.CustomInteractionOnFastTransition);
        }
        /// <summary>
        /// Adds a CustomInteractionOnFastTransitionComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCustomInteractionOnFastTransition(this Entity e, CustomInteractionOnFastTransitionComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.CustomInteractionOnFastTransition);
        }
        /// <summary>
        /// Adds a CustomInteractOnButtonPressComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCustomInteractOnButtonPress(this Entity e)
        {
            e.AddOrReplaceComponent(new CustomInteractOnButtonPressComponent(), NeverwayComponentTypes.CustomInteractOnButtonPress);
        }
        /// <summary>
        /// Adds a CustomInteractOnButtonPressComponent and replaces it if it already exists.
        /// </summary>
        public static void SetCustomInteractOnButtonPress(this Entity e, CustomInteractOnButtonPressComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.CustomInteractOnButtonPress);
        }
        /// <summary>
        /// Adds a DamageDealerComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDamageDealer(this Entity e, DamageInfo damage, int duration, RemoveStyle onDurationEnd = RemoveStyle.Destroy)
        {
            // This overload omits currentDuration, so that value comes from the constructor.
            // Replacing an active dealer this way restarts it from whatever that default is.
            e.AddOrReplaceComponent(new DamageDealerComponent(damage, duration, onDurationEnd), NeverwayComponentTypes.DamageDealer);
        }
        /// <summary>
        /// Adds a DamageDealerComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDamageDealer(this Entity e, DamageInfo damage, int duration, int currentDuration, RemoveStyle remove)
        {
            // currentDuration sits between duration and remove. Both are ints, so swapping them
            // still compiles.
            e.AddOrReplaceComponent(new DamageDealerComponent(damage, duration, currentDuration, remove), NeverwayComponentTypes.DamageDealer);
        }
        /// <summary>
        /// Adds a DamageDealerComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDamageDealer(this Entity e)
        {
            e.AddOrReplaceComponent(new DamageDealerComponent(), NeverwayComponentTypes.DamageDealer);
        }
        /// <summary>
        /// Adds a DamageDealerComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDamageDealer(this Entity e, DamageDealerComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.DamageDealer);
        }
        /// <summary>
        /// Adds a DamageHitComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDamageHit(this Entity e, int targetHit)
        {
            // A single int and an int array go to separate constructor overloads. Which form
            // reaches the component depends only on the argument's static type.
            e.AddOrReplaceComponent(new DamageHitComponent(targetHit), NeverwayComponentTypes.DamageHit);
        }
        /// <summary>
        /// Adds a DamageHitComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDamageHit(this Entity e, int[] targetHit)
        {
            // The array reference is passed on as given, not copied here. A null or empty array is
            // not checked at this level.
            e.AddOrReplaceComponent(new DamageHitComponent(targetHit), NeverwayComponentTypes.DamageHit);
        }
        /// <summary>
        /// Adds a DamageHitComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDamageHit(this Entity e)
        {
            e.AddOrReplaceComponent(new DamageHitComponent(), NeverwayComponentTypes.DamageHit);
        }
        /// <summary>
        /// Adds a DamageHitComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDamageHit(this Entity e, DamageHitComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.DamageHit);
        }
        /// <summary>
        /// Adds a DamageOnInteractionCompleteComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDamageOnInteractionComplete(this Entity e)
        {
            e.AddOrReplaceComponent(new DamageOnInteractionCompleteComponent(), NeverwayComponentTypes.DamageOnInteractionComplete);
        }
        /// <summary>
        /// Adds a DamageOnInteractionCompleteComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDamageOnInteractionComplete(this Entity e, DamageOnInteractionCompleteComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.DamageOnInteractionComplete);
        }
        /// <summary>
        /// Adds a DamageOverTimeComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDamageOverTime(this Entity e)
        {
            e.AddOrReplaceComponent(new DamageOverTimeComponent(), NeverwayComponentTypes.DamageOverTime);
        }
        /// <summary>
        /// Adds a DamageOverTimeComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDamageOverTime(this Entity e, DamageOverTimeComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.DamageOverTime);
        }
        /// <summary>
        /// Adds a DamageOverTimeRuntimeComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDamageOverTimeRuntime(this Entity e, DamageOverTimeComponent baseComponent, int source)
        {
            // The base component and the int source are passed together to build the runtime
            // component. Nothing here adds or changes a DamageOverTimeComponent on the entity.
            e.AddOrReplaceComponent(new DamageOverTimeRuntimeComponent(baseComponent, source), NeverwayComponentTypes.DamageOverTimeRuntime);
        }
        /// <summary>
        /// Adds a DamageOverTimeRuntimeComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDamageOverTimeRuntime(this Entity e)
        {
            e.AddOrReplaceComponent(new DamageOverTimeRuntimeComponent(), NeverwayComponentTypes.DamageOverTimeRuntime);
        }
        /// <summary>
        /// Adds a DamageOverTimeRuntimeComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDamageOverTimeRuntime(this Entity e, DamageOverTimeRuntimeComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.DamageOverTimeRuntime);
        }
        /// <summary>
        /// Adds a DamageReceiverComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDamageReceiver(this Entity e)
        {
            e.AddOrReplaceComponent(new DamageReceiverComponent(), NeverwayComponentTypes.DamageReceiver);
        }
        /// <summary>
        /// Adds a DamageReceiverComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDamageReceiver(this Entity e, float knockback)
        {
            // knockback is passed unchanged. Zero or negative values are not filtered here.
            e.AddOrReplaceComponent(new DamageReceiverComponent(knockback), NeverwayComponentTypes.DamageReceiver);
        }
        /// <summary>
        /// Adds a DamageReceiverComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDamageReceiver(this Entity e, DamageReceiverComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.DamageReceiver);
        }
        /// <summary>
        /// Adds a DashingComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDashing(this Entity e, float speed, float start, float end, Vector2 direction)
        {
            // The order is speed, start, end, then direction, and the first three are all floats.
            // The direction vector is not normalized by this helper.
            e.AddOrReplaceComponent(new DashingComponent(speed, start, end, direction), NeverwayComponentTypes.Dashing);
        }
        /// <summary>
        /// Adds a DashingComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDashing(this Entity e)
        {
            e.AddOrReplaceComponent(new DashingComponent(), NeverwayComponentTypes.Dashing);
        }
        /// <summary>
        /// Adds a DashingComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDashing(this Entity e, DashingComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Dashing);
        }
        /// <summary>
        /// Adds a DelayedDamageCheckComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDelayedDamageCheck(this Entity e)
        {
            e.AddOrReplaceComponent(new DelayedDamageCheckComponent(), NeverwayComponentTypes.DelayedDamageCheck);
        }
        /// <summary>
        /// Adds a DelayedDamageCheckComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDelayedDamageCheck(this Entity e, DelayedDamageCheckComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.DelayedDamageCheck);
        }
        /// <summary>
        /// Adds a DestroyAfterTalkToComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDestroyAfterTalkTo(this Entity e)
        {
            e.AddOrReplaceComponent(new DestroyAfterTalkToComponent(), NeverwayComponentTypes.DestroyAfterTalkTo);
        }
        /// <summary>
        /// Adds a DestroyAfterTalkToComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDestroyAfterTalkTo(this Entity e, DestroyAfterTalkToComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.DestroyAfterTalkTo);
        }
        /// <summary>
        /// Adds a DestroyOnAttackComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDestroyOnAttack(this Entity e)
        {
            e.AddOrReplaceComponent(new DestroyOnAttackComponent(), NeverwayComponentTypes.DestroyOnAttack);
        }
        /// <summary>
        /// Adds a DestroyOnAttackComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDestroyOnAttack(this Entity e, DestroyOnAttackComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.DestroyOnAttack);
        }
        /// <summary>
        /// Adds a DestroyOnIlluminateComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDestroyOnIlluminate(this Entity e)
        {
            e.AddOrReplaceComponent(new DestroyOnIlluminateComponent(), NeverwayComponentTypes.DestroyOnIlluminate);
        }
        /// <summary>
        /// Adds a DestroyOnIlluminateComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDestroyOnIlluminate(this Entity e, DestroyOnIlluminateComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.DestroyOnIlluminate);
        }
        /// <summary>
        /// Adds a DirtyComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDirty(this Entity e)
        {
            e.AddOrReplaceComponent(new DirtyComponent(), NeverwayComponentTypes.Dirty);
        }
        /// <summary>
        /// Adds a DirtyComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDirty(this Entity e, DirtyComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Dirty);
        }
        /// <summary>
        /// Adds a DisableCanBeKickedComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDisableCanBeKicked(this Entity e)
        {
            e.AddOrReplaceComponent(new DisableCanBeKickedComponent(), NeverwayComponentTypes.DisableCanBeKicked);
        }
        /// <summary>
        /// Adds a DisableCanBeKickedComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDisableCanBeKicked(this Entity e, bool exceptByPlayer)
        {
            // Passing only a bool picks this overload. An int literal would not bind here, since
            // int does not convert implicitly to bool.
            e.AddOrReplaceComponent(new DisableCanBeKickedComponent(exceptByPlayer), NeverwayComponentTypes.DisableCanBeKicked);
        }
        /// <summary>
        /// Adds a DisableCanBeKickedComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDisableCanBeKicked(this Entity e, DisableCanBeKickedComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.DisableCanBeKicked);
        }
        /// <summary>
        /// Adds a DisableDropShadowComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDisableDropShadow(this Entity e)
        {
            e.AddOrReplaceComponent(new DisableDropShadowComponent(), NeverwayComponentTypes.DisableDropShadow);
        }
        /// <summary>
        /// Adds a DisableDropShadowComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDisableDropShadow(this Entity e, bool restoring)
        {
            // A lone bool binds here, while a lone numeric literal binds to the float time
            // overload. For example, SetDisableDropShadow(1) sets time to 1, with restoring left
            // to that constructor's default.
            e.AddOrReplaceComponent(new DisableDropShadowComponent(restoring), NeverwayComponentTypes.DisableDropShadow);
        }
        /// <summary>
        /// Adds a DisableDropShadowComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDisableDropShadow(this Entity e, float time, bool restoring)
        {
            // time comes first and restoring second. This replaces any earlier shadow state on the
            // entity completely.
            e.AddOrReplaceComponent(new DisableDropShadowComponent(time, restoring), NeverwayComponentTypes.DisableDropShadow);
        }
        /// <summary>
        /// Adds a DisableDropShadowComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDisableDropShadow(this Entity e, float time)
        {
            // An int argument converts to float and lands here, not in the bool overload.
            e.AddOrReplaceComponent(new DisableDropShadowComponent(time), NeverwayComponentTypes.DisableDropShadow);
        }
        /// <summary>
        /// Adds a DisableDropShadowComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDisableDropShadow(this Entity e, DisableDropShadowComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.DisableDropShadow);
        }
        /// <summary>
        /// Adds a DisableInteractOnButtonPressComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDisableInteractOnButtonPress(this Entity e)
        {
            e.AddOrReplaceComponent(new DisableInteractOnButtonPressComponent(), NeverwayComponentTypes.DisableInteractOnButtonPress);
        }
        /// <summary>
        /// Adds a DisableInteractOnButtonPressComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDisableInteractOnButtonPress(this Entity e, DisableInteractOnButtonPressComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.DisableInteractOnButtonPress);
        }
        /// <summary>
        /// Adds a DisableShieldComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDisableShield(this Entity e)
        {
            e.AddOrReplaceComponent(new DisableShieldComponent(), NeverwayComponentTypes.DisableShield);
        }
        /// <summary>
        /// Adds a DisableShieldComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDisableShield(this Entity e, DisableShieldComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.DisableShield);
        }
        /// <summary>
        /// Adds a DisassemblableComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDisassemblable(this Entity e)
        {
            e.AddOrReplaceComponent(new DisassemblableComponent(), NeverwayComponentTypes.Disassemblable);
        }
        /// <summary>
        /// Adds a DisassemblableComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDisassemblable(this Entity e, ImmutableArray<ItemStack> items)
        {
            // The items array is passed through unchanged. Default or empty arrays are not checked
            // here.
            e.AddOrReplaceComponent(new DisassemblableComponent(items), NeverwayComponentTypes.Disassemblable);
        }
        /// <summary>
        /// Adds a DisassemblableComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDisassemblable(this Entity e, DisassemblableComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Disassemblable);
        }
        /// <summary>
        /// Adds a DisassembleBlueprintComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDisassembleBlueprint(this Entity e)
        {
            e.AddOrReplaceComponent(new DisassembleBlueprintComponent(), NeverwayComponentTypes.DisassembleBlueprint);
        }
        /// <summary>
        /// Adds a DisassembleBlueprintComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDisassembleBlueprint(this Entity e, DisassembleBlueprintComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.DisassembleBlueprint);
        }
        /// <summary>
        /// Adds a DissolveScreenComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDissolveScreen(this Entity e)
        {
            e.AddOrReplaceComponent(new DissolveScreenComponent(), NeverwayComponentTypes.DissolveScreen);
        }
        /// <summary>
        /// Adds a DissolveScreenComponent and replaces it if it already exists.
        /// </summary>
        public static void SetDissolveScreen(this Entity e, DissolveScreenComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.DissolveScreen);
        }
    }
}
