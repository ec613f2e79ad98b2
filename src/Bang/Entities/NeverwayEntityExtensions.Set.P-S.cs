/*
 * Attaches or overwrites one component on an entity, with a family of extension-method overloads
 * for each component type. Every method builds or receives a component and passes it to the
 * entity's AddOrReplaceComponent, paired with a NeverwayComponentTypes id that is fixed for that
 * method. Most families have three forms: one with no arguments that uses the default constructor,
 * one or more that forward loose values to a matching constructor, and one that takes a ready-made
 * component. No state is held here and no call order is required. Each call acts on its entity
 * alone, and the entity argument is used directly, with no null check.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Microsoft.Xna.Framework.Input;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Particles;
using Murder.Core.Physics;
using Murder.Utilities;
using System.Collections.Immutable;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.JavaScript;
using Murder.Save;
using Murder.Core.Sounds;
using Murder.Components.Graphics;
using Murder.Services;
using Murder.Diagnostics;
using System.Text.Json.Serialization;
using Road;
using Road.Components;
using Murder.Interactions;
using Road.Core.Inventory;
using Road.Core;
using Road.Components.Util;
using Road.Core.Skills;
using Road.Components.Graphics;
using Road.Components.Ui;
using Road.Components.Effects;
using Road.Components.Interactions;
using Road.Components.Ai;
using Road.Components.Damage;
using Road.Components.Dialogues;
using Road.Interactions;
#nullable enable

namespace Bang.Entities
{
    public static partial class NeverwayEntityExtensions
    {
        /// <summary>
        /// Every setter here stores its component under the matching NeverwayComponentTypes id, so
        /// calling one again on the same entity replaces the earlier value instead of adding a
        /// second one.
        /// </summary>
        public static void SetPlayEventOnStartDialogue( this Entity e, Road.Components.PlayEventOnStartDialogueComponent component)
        {
            // Only the ready-made form exists for this type, so a caller has to build the
            // component first. The id comes from the method and not from the argument, so a
            // component can only be filed under the id that matches its own type.
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.PlayEventOnStartDialogue);
        }
        /// <summary>
        /// The parameterless overloads build the component with its default constructor, so every
        /// field takes whatever default that type defines.
        /// </summary>
        public static void SetPocketQuickSkill( this Entity e )
        {
            // Replacing with a freshly built default means that calling this on an entity that
            // already has the component resets it, and none of the earlier field values carry
            // over.
            e.AddOrReplaceComponent( new Road.Components.PocketQuickSkillComponent(), NeverwayComponentTypes.PocketQuickSkill);
        }

        /// <summary>
        /// The overloads that take a whole component store it as given, with no checks on its
        /// fields.
        /// </summary>
        public static void SetPocketQuickSkill( this Entity e, Road.Components.PocketQuickSkillComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.PocketQuickSkill);
        }
        /// <summary>
        /// PocketSkill and PocketQuickSkill use separate ids, so setting one of them neither adds
        /// nor removes the other.
        /// </summary>
        public static void SetPocketSkill( this Entity e )
        {
            e.AddOrReplaceComponent( new Road.Components.PocketSkillComponent(), NeverwayComponentTypes.PocketSkill);
        }

        public static void SetPocketSkill( this Entity e, Road.Components.PocketSkillComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.PocketSkill);
        }
        /// <summary>
        /// The component is built with its parameterless constructor. Any values the component
        /// needs later must come from the overload that takes a prebuilt instance.
        /// </summary>
        public static void SetPoisonArea( this Entity e )
        {
            e.AddOrReplaceComponent( new Road.Components.PoisonAreaComponent(), NeverwayComponentTypes.PoisonArea);
        }

        public static void SetPoisonArea( this Entity e, Road.Components.PoisonAreaComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.PoisonArea);
        }
        /// <summary>
        /// A bare integer literal converts implicitly to the float parameter here, so
        /// SetPopOutParticles(2) compiles and means a time of 2.
        /// </summary>
        public static void SetPopOutParticles( this Entity e, float popOutTime )
        {
            // popOutTime goes to the constructor as it is. Zero, negative and NaN values are not
            // filtered at this step.
            e.AddOrReplaceComponent( new Road.Components.Effects.PopOutParticlesComponent(popOutTime), NeverwayComponentTypes.PopOutParticles);
        }

        public static void SetPopOutParticles( this Entity e )
        {
            // A call with no arguments binds here and not to the float overload, because
            // popOutTime has no default value.
            e.AddOrReplaceComponent( new Road.Components.Effects.PopOutParticlesComponent(), NeverwayComponentTypes.PopOutParticles);
        }

        public static void SetPopOutParticles( this Entity e, Road.Components.Effects.PopOutParticlesComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.PopOutParticles);
        }
        public static void SetPotentialInteraction( this Entity e )
        {
            // The interaction component is attached in its default state. A configured one has to
            // be passed through the overload below.
            e.AddOrReplaceComponent( new Road.Components.Interactions.PotentialInteractionComponent(), NeverwayComponentTypes.PotentialInteraction);
        }

        public static void SetPotentialInteraction( this Entity e, Road.Components.Interactions.PotentialInteractionComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.PotentialInteraction);
        }
        public static void SetPrePartyDecoration( this Entity e )
        {
            // Calling this again on an entity that is already decorated overwrites the component
            // with a new default instance, with the same replace behaviour as every setter here.
            e.AddOrReplaceComponent( new Road.Components.PrePartyDecorationComponent(), NeverwayComponentTypes.PrePartyDecoration);
        }

        public static void SetPrePartyDecoration( this Entity e, Road.Components.PrePartyDecorationComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.PrePartyDecoration);
        }
        /// <summary>
        /// The position and the time are stored as a pair. Pass a "when" that matches the moment
        /// the position was sampled, or the two will not belong together.
        /// </summary>
        public static void SetPreviousNpcPosition( this Entity e, Vector2 position, float when )
        {
            // The values reach the constructor in parameter order, position first and then when,
            // so the pair is stored exactly as the caller grouped it.
            e.AddOrReplaceComponent( new Road.Components.Util.PreviousNpcPositionComponent(position, when), NeverwayComponentTypes.PreviousNpcPosition);
        }

        public static void SetPreviousNpcPosition( this Entity e )
        {
            // Without arguments, both the position and the time take the defaults of the
            // component's own constructor.
            e.AddOrReplaceComponent( new Road.Components.Util.PreviousNpcPositionComponent(), NeverwayComponentTypes.PreviousNpcPosition);
        }

        public static void SetPreviousNpcPosition( this Entity e, Road.Components.Util.PreviousNpcPositionComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.PreviousNpcPosition);
        }
        /// <summary>
        /// Both values are counted in slots, not seconds. For example, a start of 10 with a
        /// duration of 4 describes the range from slot 10 to slot 14.
        /// </summary>
        public static void SetProcessingItem( this Entity e, int startTimeInSlots, int durationInSlots )
        {
            // A call with exactly two ints binds here. The long overload below has no optional
            // parameters, so it is chosen only when all eight arguments are given.
            e.AddOrReplaceComponent( new Road.Components.ProcessingItemComponent(startTimeInSlots, durationInSlots), NeverwayComponentTypes.ProcessingItem);
        }
        /// <summary>
        /// Every argument goes straight to the component constructor, in the same order. The two
        /// nullable arguments may be null, and what null means is up to the component.
        /// </summary>
        public static void SetProcessingItem( this Entity e, ImmutableArray<Road.Core.Inventory.ItemStack> itemsToSpawn, int startTimeInSlots, int duration, HarvestProperties? waitForInteractionProperties, Murder.Utilities.AssetRef<Murder.Assets.PrefabAsset> replaceWhenDone, Vector2 dropDirection, Road.Core.ExperienceInfo experience, Murder.Interactions.InteractionCollection? interactOnComplete )
        {
            // itemsToSpawn is a struct, so default(ImmutableArray<ItemStack>) is forwarded as it
            // is and is not turned into an empty array. The third parameter here is named
            // duration, while the two-int overload calls it durationInSlots, so a named-argument
            // call has to use the name of the overload it means.
            e.AddOrReplaceComponent( new Road.Components.ProcessingItemComponent(itemsToSpawn, startTimeInSlots, duration, waitForInteractionProperties, replaceWhenDone, dropDirection, experience, interactOnComplete), NeverwayComponentTypes.ProcessingItem);
        }

        public static void SetProcessingItem( this Entity e )
        {
            // Every field, including the item list and both nullable values, is left as the
            // parameterless constructor sets it.
            e.AddOrReplaceComponent( new Road.Components.ProcessingItemComponent(), NeverwayComponentTypes.ProcessingItem);
        }

        public static void SetProcessingItem( this Entity e, Road.Components.ProcessingItemComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.ProcessingItem);
        }
        /// <summary>
        /// Either sound may be null, and each one is passed through unchanged.
        /// </summary>
        public static void SetProcessingItemSounds( this Entity e, Murder.Core.Sounds.SoundEventId? ready, Murder.Core.Sounds.SoundEventId? processing )
        {
            // ready comes before processing, and both have the same type. Passing them in the
            // wrong order still compiles and silently swaps the two sounds.
            e.AddOrReplaceComponent( new Road.Components.ProcessingItemSoundsComponent(ready, processing), NeverwayComponentTypes.ProcessingItemSounds);
        }

        public static void SetProcessingItemSounds( this Entity e )
        {
            e.AddOrReplaceComponent( new Road.Components.ProcessingItemSoundsComponent(), NeverwayComponentTypes.ProcessingItemSounds);
        }

        public static void SetProcessingItemSounds( this Entity e, Road.Components.ProcessingItemSoundsComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.ProcessingItemSounds);
        }
        public static void SetProjectile( this Entity e )
        {
            // A default projectile is attached. Speed, lifespan and the destroy flag all come from
            // the constructor's own defaults.
            e.AddOrReplaceComponent( new Road.Components.ProjectileComponent(), NeverwayComponentTypes.Projectile);
        }
        /// <summary>
        /// The values are passed positionally. Swapping speed and lifespan still compiles, because
        /// both are floats.
        /// </summary>
        public static void SetProjectile( this Entity e, float speed, float lifespan, bool destroyAfter )
        {
            // For example, SetProjectile(3, 2, true) converts both int literals to float, which
            // stores speed 3, lifespan 2 and destroyAfter true.
            e.AddOrReplaceComponent( new Road.Components.ProjectileComponent(speed, lifespan, destroyAfter), NeverwayComponentTypes.Projectile);
        }

        public static void SetProjectile( this Entity e, Road.Components.ProjectileComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.Projectile);
        }
        public static void SetPropagateNpcId( this Entity e )
        {
            // Like every parameterless setter here, this builds a new instance on each call, so no
            // component object is shared between entities.
            e.AddOrReplaceComponent( new Road.Components.PropagateNpcIdComponent(), NeverwayComponentTypes.PropagateNpcId);
        }

        public static void SetPropagateNpcId( this Entity e, Road.Components.PropagateNpcIdComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.PropagateNpcId);
        }
        public static void SetQueuePauseMenuOnResume( this Entity e )
        {
            // This setter attaches the component with the constructor's default selection.
            e.AddOrReplaceComponent( new Road.Components.QueuePauseMenuOnResumeComponent(), NeverwayComponentTypes.QueuePauseMenuOnResume);
        }
        /// <summary>
        /// selectItemAt is handed to the component unchanged, so its valid range is whatever the
        /// pause menu accepts.
        /// </summary>
        public static void SetQueuePauseMenuOnResume( this Entity e, int selectItemAt )
        {
            // Only an int fits here. A call such as SetQueuePauseMenuOnResume(1.5f) fails to
            // compile, because C# has no implicit conversion from float to int.
            e.AddOrReplaceComponent( new Road.Components.QueuePauseMenuOnResumeComponent(selectItemAt), NeverwayComponentTypes.QueuePauseMenuOnResume);
        }

        public static void SetQueuePauseMenuOnResume( this Entity e, Road.Components.QueuePauseMenuOnResumeComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.QueuePauseMenuOnResume);
        }
        public static void SetRandomRotation( this Entity e )
        {
            // Only the default form and the prebuilt form exist for this type. Any custom setting
            // has to go through the overload below.
            e.AddOrReplaceComponent( new Road.Components.RandomRotationComponent(), NeverwayComponentTypes.RandomRotation);
        }

        public static void SetRandomRotation( this Entity e, Road.Components.RandomRotationComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.RandomRotation);
        }
        public static void SetReactedAt( this Entity e )
        {
            // Without an argument, the stored time is whatever the parameterless constructor
            // picks.
            e.AddOrReplaceComponent( new Road.Components.ReactedAtComponent(), NeverwayComponentTypes.ReactedAt);
        }
        /// <summary>
        /// at is stored exactly as given. The caller picks the clock it is measured on.
        /// </summary>
        public static void SetReactedAt( this Entity e, float at )
        {
            // SetReactedAt(3) binds here, and 3 is converted to 3f. This is the only overload that
            // takes a single number, so no other overload competes for it.
            e.AddOrReplaceComponent( new Road.Components.ReactedAtComponent(at), NeverwayComponentTypes.ReactedAt);
        }

        public static void SetReactedAt( this Entity e, Road.Components.ReactedAtComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.ReactedAt);
        }
        public static void SetReactWithDialogue( this Entity e )
        {
            // The dialogue reaction is attached with no situation and the default kind.
            e.AddOrReplaceComponent( new Road.Components.Dialogues.ReactWithDialogueComponent(), NeverwayComponentTypes.ReactWithDialogue);
        }
        /// <summary>
        /// This overload and the next one build the component from a situation. The next one also
        /// fixes the kind, while this one leaves the kind at the constructor's default.
        /// </summary>
        public static void SetReactWithDialogue( this Entity e, Murder.Components.SituationComponent situation )
        {
            e.AddOrReplaceComponent( new Road.Components.Dialogues.ReactWithDialogueComponent(situation), NeverwayComponentTypes.ReactWithDialogue);
        }
        public static void SetReactWithDialogue( this Entity e, Murder.Components.SituationComponent situation, Road.Components.Dialogues.ReactWithDialogueKind kind )
        {
            // The situation and the kind reach the constructor in that order.
            e.AddOrReplaceComponent( new Road.Components.Dialogues.ReactWithDialogueComponent(situation, kind), NeverwayComponentTypes.ReactWithDialogue);
        }

        public static void SetReactWithDialogue( this Entity e, Road.Components.Dialogues.ReactWithDialogueComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.ReactWithDialogue);
        }
        public static void SetReactWithEvent( this Entity e )
        {
            // The event reaction is attached without any reaction object supplied.
            e.AddOrReplaceComponent( new Road.Components.ReactWithEventComponent(), NeverwayComponentTypes.ReactWithEvent);
        }
        /// <summary>
        /// The reaction is passed in as an interface and stored as given.
        /// </summary>
        public static void SetReactWithEvent( this Entity e, Road.Components.IReactWithEvent reaction )
        {
            // Under nullable annotations, passing null for reaction only raises a warning. The
            // null would still reach the constructor unchanged.
            e.AddOrReplaceComponent( new Road.Components.ReactWithEventComponent(reaction), NeverwayComponentTypes.ReactWithEvent);
        }

        public static void SetReactWithEvent( this Entity e, Road.Components.ReactWithEventComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.ReactWithEvent);
        }
        public static void SetRemoveInteractionOnSituationEmpty( this Entity e )
        {
            // This component type comes from the Road.Interactions namespace, not Road.Components,
            // but it is stored under its own id in the same way as the others.
            e.AddOrReplaceComponent( new Road.Interactions.RemoveInteractionOnSituationEmptyComponent(), NeverwayComponentTypes.RemoveInteractionOnSituationEmpty);
        }

        public static void SetRemoveInteractionOnSituationEmpty( this Entity e, Road.Interactions.RemoveInteractionOnSituationEmptyComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.RemoveInteractionOnSituationEmpty);
        }
        public static void SetRenderCollidersAtTiles( this Entity e )
        {
            // The default form supplies no tileset reference at all.
            e.AddOrReplaceComponent( new Road.Components.RenderCollidersAtTilesComponent(), NeverwayComponentTypes.RenderCollidersAtTiles);
        }
        /// <summary>
        /// Only the tileset reference is supplied here; every other field keeps its default.
        /// </summary>
        public static void SetRenderCollidersAtTiles( this Entity e, Murder.Utilities.AssetRef<Murder.Assets.Graphics.TilesetAsset> tileset )
        {
            // The AssetRef is forwarded as it is. It is not resolved or checked against loaded
            // assets at this point.
            e.AddOrReplaceComponent( new Road.Components.RenderCollidersAtTilesComponent(tileset), NeverwayComponentTypes.RenderCollidersAtTiles);
        }

        public static void SetRenderCollidersAtTiles( this Entity e, Road.Components.RenderCollidersAtTilesComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.RenderCollidersAtTiles);
        }
        public static void SetRenderUi( this Entity e )
        {
            // Setting RenderUi on an entity that already has it replaces the component with a new
            // default instance.
            e.AddOrReplaceComponent( new Road.Components.RenderUiComponent(), NeverwayComponentTypes.RenderUi);
        }

        public static void SetRenderUi( this Entity e, Road.Components.RenderUiComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.RenderUi);
        }
        /// <summary>
        /// SetResistDamage(5) binds to this int overload as a flat reduction, while
        /// SetResistDamage(5f) or SetResistDamage(0.5f) binds to the float percent overload below.
        /// A bare integer literal always resolves here, so write a float suffix when a percentage
        /// is meant.
        /// </summary>
        public static void SetResistDamage( this Entity e, int reduceFlat )
        {
            // For example, SetResistDamage(0) stores a flat reduction of 0. A double such as 0.5
            // matches neither the int nor the float overload and fails to compile, while a long
            // such as 5L binds to the float overload, because long converts implicitly to float
            // but not to int.
            e.AddOrReplaceComponent( new Road.Components.Damage.ResistDamageComponent(reduceFlat), NeverwayComponentTypes.ResistDamage);
        }
        /// <summary>
        /// This overload is chosen only for float arguments. The scale the percentage uses, such as
        /// 0 to 1 or 0 to 100, is defined by the component, not here.
        /// </summary>
        public static void SetResistDamage( this Entity e, float reducePercent )
        {
            // reducePercent is forwarded without any clamping, so values below zero or above the
            // component's expected scale are stored as given.
            e.AddOrReplaceComponent( new Road.Components.Damage.ResistDamageComponent(reducePercent), NeverwayComponentTypes.ResistDamage);
        }
        public static void SetResistDamage( this Entity e )
        {
            // The parameterless constructor decides which reduction, flat or percent, a default
            // component uses.
            e.AddOrReplaceComponent( new Road.Components.Damage.ResistDamageComponent(), NeverwayComponentTypes.ResistDamage);
        }

        public static void SetResistDamage( this Entity e, Road.Components.Damage.ResistDamageComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.ResistDamage);
        }
        public static void SetResources( this Entity e )
        {
            // The default form leaves hasResources at whatever the constructor sets.
            e.AddOrReplaceComponent( new Road.Components.ResourcesComponent(), NeverwayComponentTypes.Resources);
        }
        /// <summary>
        /// Passing false stores an explicit false value, which may differ from the component's
        /// parameterless default.
        /// </summary>
        public static void SetResources( this Entity e, bool hasResources )
        {
            // Any bool is stored as given, so SetResources(false) still attaches the component; it
            // does not remove it.
            e.AddOrReplaceComponent( new Road.Components.ResourcesComponent(hasResources), NeverwayComponentTypes.Resources);
        }

        public static void SetResources( this Entity e, Road.Components.ResourcesComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.Resources);
        }
        /// <summary>
        /// The three values are stored together. Reading canMergeTime as a duration or as a point
        /// in time is up to the component.
        /// </summary>
        public static void SetRobotSpider( this Entity e, int size, float canMergeTime, bool broken )
        {
            // For example, SetRobotSpider(2, 1, false) stores size 2, canMergeTime 1f (converted
            // from the int literal) and broken false. Size is not range-checked here.
            e.AddOrReplaceComponent( new Road.Components.RobotSpiderComponent(size, canMergeTime, broken), NeverwayComponentTypes.RobotSpider);
        }

        public static void SetRobotSpider( this Entity e )
        {
            e.AddOrReplaceComponent( new Road.Components.RobotSpiderComponent(), NeverwayComponentTypes.RobotSpider);
        }

        public static void SetRobotSpider( this Entity e, Road.Components.RobotSpiderComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.RobotSpider);
        }
        public static void SetRomanceChoice( this Entity e )
        {
            // A parameterless call binds here and not to the int overload, because romanceAt has
            // no default value.
            e.AddOrReplaceComponent( new Road.Components.RomanceChoiceComponent(), NeverwayComponentTypes.RomanceChoice);
        }
        /// <summary>
        /// romanceAt is passed through unchanged; no range is enforced here.
        /// </summary>
        public static void SetRomanceChoice( this Entity e, int romanceAt )
        {
            // Any int, including zero or a negative number, is forwarded to the constructor.
            e.AddOrReplaceComponent( new Road.Components.RomanceChoiceComponent(romanceAt), NeverwayComponentTypes.RomanceChoice);
        }

        public static void SetRomanceChoice( this Entity e, Road.Components.RomanceChoiceComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.RomanceChoice);
        }
        public static void SetRotatable( this Entity e )
        {
            // Rotatable has only the default form and the prebuilt form.
            e.AddOrReplaceComponent( new Road.Components.RotatableComponent(), NeverwayComponentTypes.Rotatable);
        }
        public static void SetRotatable( this Entity e, Road.Components.RotatableComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.Rotatable);
        }
        public static void SetRoutineManager( this Entity e )
        {
            // The routine manager is attached in its default state. A configured one must be built
            // first and passed to the overload below.
            e.AddOrReplaceComponent( new Road.Components.RoutineManagerComponent(), NeverwayComponentTypes.RoutineManager);
        }

        public static void SetRoutineManager( this Entity e, Road.Components.RoutineManagerComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.RoutineManager);
        }
        public static void SetRoutinePlayingId( this Entity e )
        {
            // The default form leaves the index as the parameterless constructor sets it.
            e.AddOrReplaceComponent( new Road.Components.RoutinePlayingIdComponent(), NeverwayComponentTypes.RoutinePlayingId);
        }
        /// <summary>
        /// The string is passed through unchanged. Null or empty values are not rejected at this
        /// point.
        /// </summary>
        public static void SetRoutinePlayingId( this Entity e, string index )
        {
            // The argument is a string, so passing a number such as 3 fails to compile; the caller
            // has to pass "3" instead.
            e.AddOrReplaceComponent( new Road.Components.RoutinePlayingIdComponent(index), NeverwayComponentTypes.RoutinePlayingId);
        }

        public static void SetRoutinePlayingId( this Entity e, Road.Components.RoutinePlayingIdComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.RoutinePlayingId);
        }
        public static void SetRuntimeDisableInteraction( this Entity e )
        {
            // The component is attached with its defaults. Setting it again does not stack; it
            // only replaces the earlier value.
            e.AddOrReplaceComponent( new Road.Components.RuntimeDisableInteractionComponent(), NeverwayComponentTypes.RuntimeDisableInteraction);
        }

        public static void SetRuntimeDisableInteraction( this Entity e, Road.Components.RuntimeDisableInteractionComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.RuntimeDisableInteraction);
        }
        public static void SetScenarioKind( this Entity e )
        {
            // No value-taking overload exists for this type, so a specific kind has to be set
            // through a prebuilt component.
            e.AddOrReplaceComponent( new Road.Components.ScenarioKindComponent(), NeverwayComponentTypes.ScenarioKind);
        }

        public static void SetScenarioKind( this Entity e, Road.Components.ScenarioKindComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.ScenarioKind);
        }
        /// <summary>
        /// Both vectors are stored as given. Speed is not scaled by frame time here.
        /// </summary>
        public static void SetScrollingOnly( this Entity e, Vector2 origin, Vector2 speed )
        {
            // origin comes before speed, and both are Vector2, so swapping them still compiles and
            // stores the wrong values.
            e.AddOrReplaceComponent( new Road.Components.Graphics.ScrollingOnlyComponent(origin, speed), NeverwayComponentTypes.ScrollingOnly);
        }
        public static void SetScrollingOnly( this Entity e )
        {
            // Both vectors take the parameterless constructor's values.
            e.AddOrReplaceComponent( new Road.Components.Graphics.ScrollingOnlyComponent(), NeverwayComponentTypes.ScrollingOnly);
        }

        public static void SetScrollingOnly( this Entity e, Road.Components.Graphics.ScrollingOnlyComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.ScrollingOnly);
        }
        public static void SetScrollingSprite( this Entity e )
        {
            // The sprite component is attached with its defaults. Any configuration has to come
            // through the prebuilt overload.
            e.AddOrReplaceComponent( new Road.Components.Graphics.ScrollingSpriteComponent(), NeverwayComponentTypes.ScrollingSprite);
        }

        public static void SetScrollingSprite( this Entity e, Road.Components.Graphics.ScrollingSpriteComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.ScrollingSprite);
        }
        /// <summary>
        /// The distance vector is passed through unchanged.
        /// </summary>
        public static void SetScrollingSpriteDistance( this Entity e, Vector2 distance )
        {
            // The type name here has no Component suffix, but the value is attached under its own
            // id in the same way as the others.
            e.AddOrReplaceComponent( new Road.Components.Graphics.ScrollingSpriteDistance(distance), NeverwayComponentTypes.ScrollingSpriteDistance);
        }

        public static void SetScrollingSpriteDistance( this Entity e )
        {
            // A parameterless call binds here because distance has no default value.
            e.AddOrReplaceComponent( new Road.Components.Graphics.ScrollingSpriteDistance(), NeverwayComponentTypes.ScrollingSpriteDistance);
        }

        public static void SetScrollingSpriteDistance( this Entity e, Road.Components.Graphics.ScrollingSpriteDistance component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.ScrollingSpriteDistance);
        }
        public static void SetScrollSpeed( this Entity e )
        {
            // Only the default form and the prebuilt form exist, so a specific speed has to be set
            // on the component before it is passed in.
            e.AddOrReplaceComponent( new Road.Components.Graphics.ScrollSpeedComponent(), NeverwayComponentTypes.ScrollSpeed);
        }

        public static void SetScrollSpeed( this Entity e, Road.Components.Graphics.ScrollSpeedComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.ScrollSpeed);
        }
        public static void SetSeasons( this Entity e )
        {
            // The seasons component is attached with its defaults.
            e.AddOrReplaceComponent( new Road.Components.SeasonsComponent(), NeverwayComponentTypes.Seasons);
        }

        public static void SetSeasons( this Entity e, Road.Components.SeasonsComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.Seasons);
        }
        public static void SetServerOff( this Entity e )
        {
            // Setting this again replaces the earlier instance; it does not add a second one.
            e.AddOrReplaceComponent( new Road.Components.ServerOffComponent(), NeverwayComponentTypes.ServerOff);
        }

        public static void SetServerOff( this Entity e, Road.Components.ServerOffComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.ServerOff);
        }
        public static void SetShield( this Entity e )
        {
            // The shield is attached with its parameterless defaults.
            e.AddOrReplaceComponent( new Road.Components.ShieldComponent(), NeverwayComponentTypes.Shield);
        }

        public static void SetShield( this Entity e, Road.Components.ShieldComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.Shield);
        }
        /// <summary>
        /// The id is stored as a plain int, so the entity it refers to may have been destroyed by
        /// the time it is read.
        /// </summary>
        public static void SetShovelEquipped( this Entity e, int exitEntityId )
        {
            // The id is forwarded as it is, so any int, including zero or a negative number, is
            // stored.
            e.AddOrReplaceComponent( new Road.Components.ShovelEquippedComponent(exitEntityId), NeverwayComponentTypes.ShovelEquipped);
        }
        public static void SetShovelEquipped( this Entity e )
        {
            e.AddOrReplaceComponent( new Road.Components.ShovelEquippedComponent(), NeverwayComponentTypes.ShovelEquipped);
        }

        public static void SetShovelEquipped( this Entity e, Road.Components.ShovelEquippedComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.ShovelEquipped);
        }
        public static void SetShovelHolder( this Entity e )
        {
            // ShovelHolder and ShovelEquipped use separate ids, so setting one does not affect the
            // other.
            e.AddOrReplaceComponent( new Road.Components.ShovelHolderComponent(), NeverwayComponentTypes.ShovelHolder);
        }

        public static void SetShovelHolder( this Entity e, Road.Components.ShovelHolderComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.ShovelHolder);
        }
        public static void SetShowEndOfDaySummary( this Entity e )
        {
            // The summary component is attached with its defaults. Calling this again only
            // replaces it.
            e.AddOrReplaceComponent( new Road.Components.ShowEndOfDaySummaryComponent(), NeverwayComponentTypes.ShowEndOfDaySummary);
        }

        public static void SetShowEndOfDaySummary( this Entity e, Road.Components.ShowEndOfDaySummaryComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.ShowEndOfDaySummary);
        }
        /// <summary>
        /// The fold style comes from the nested enum of ShowTodoComponent and is stored together
        /// with the time.
        /// </summary>
        public static void SetShowTodo( this Entity e, Road.Components.Ui.ShowTodoComponent.FoldStyle style, float time )
        {
            // style is the nested FoldStyle enum, and it goes to the constructor ahead of time,
            // matching the parameter order.
            e.AddOrReplaceComponent( new Road.Components.Ui.ShowTodoComponent(style, time), NeverwayComponentTypes.ShowTodo);
        }

        public static void SetShowTodo( this Entity e )
        {
            // Both the fold style and the time take the values of the parameterless constructor.
            e.AddOrReplaceComponent( new Road.Components.Ui.ShowTodoComponent(), NeverwayComponentTypes.ShowTodo);
        }

        public static void SetShowTodo( this Entity e, Road.Components.Ui.ShowTodoComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.ShowTodo);
        }
        public static void SetSilhouette( this Entity e )
        {
            // The silhouette is attached with its defaults. Calling this again replaces it.
            e.AddOrReplaceComponent( new Road.Components.SilhouetteComponent(), NeverwayComponentTypes.Silhouette);
        }

        public static void SetSilhouette( this Entity e, Road.Components.SilhouetteComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.Silhouette);
        }
        public static void SetSitDown( this Entity e )
        {
            // The sit-down component is attached with its parameterless defaults.
            e.AddOrReplaceComponent( new Road.Components.SitDownComponent(), NeverwayComponentTypes.SitDown);
        }

        public static void SetSitDown( this Entity e, Road.Components.SitDownComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.SitDown);
        }
        /// <summary>
        /// The dictionary is immutable, so later changes made by the caller through builders cannot
        /// reach the stored component.
        /// </summary>
        public static void SetSkill( this Entity e, ImmutableDictionary<Road.Core.Skills.SkillInfoId, Road.Core.Skills.SkillInfo> infos )
        {
            // ImmutableDictionary is a reference type, so passing null compiles with a nullable
            // warning and is forwarded unchanged. An empty dictionary is forwarded like any other.
            e.AddOrReplaceComponent( new Road.Components.SkillComponent(infos), NeverwayComponentTypes.Skill);
        }

        public static void SetSkill( this Entity e )
        {
            // The default form does not supply a skill dictionary.
            e.AddOrReplaceComponent( new Road.Components.SkillComponent(), NeverwayComponentTypes.Skill);
        }

        public static void SetSkill( this Entity e, Road.Components.SkillComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.Skill);
        }
        public static void SetSkillEquipped( this Entity e )
        {
            // Both flag sets take the parameterless constructor's values.
            e.AddOrReplaceComponent( new Road.Components.SkillEquippedComponent(), NeverwayComponentTypes.SkillEquipped);
        }
        /// <summary>
        /// This overload sets the equipped flags only, so the stop flags keep the constructor's
        /// default. Use the overload below to set both.
        /// </summary>
        public static void SetSkillEquipped( this Entity e, Road.Components.SkillEquippedFlags flags )
        {
            e.AddOrReplaceComponent( new Road.Components.SkillEquippedComponent(flags), NeverwayComponentTypes.SkillEquipped);
        }
        public static void SetSkillEquipped( this Entity e, Road.Components.SkillEquippedFlags flags, Road.Components.StopSelectedFlags stop )
        {
            // The two arguments have different enum types, so swapping them fails to compile. The
            // literal 0, though, converts to any enum type and is accepted in either position.
            e.AddOrReplaceComponent( new Road.Components.SkillEquippedComponent(flags, stop), NeverwayComponentTypes.SkillEquipped);
        }

        public static void SetSkillEquipped( this Entity e, Road.Components.SkillEquippedComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.SkillEquipped);
        }
        public static void SetSkipAllTalk( this Entity e )
        {
            // The skip component is attached with its defaults.
            e.AddOrReplaceComponent( new Road.Components.SkipAllTalkComponent(), NeverwayComponentTypes.SkipAllTalk);
        }

        public static void SetSkipAllTalk( this Entity e, Road.Components.SkipAllTalkComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.SkipAllTalk);
        }
        public static void SetSkipDrawingCinematicBorder( this Entity e )
        {
            // Calling this again only replaces the existing component; it does not add another.
            e.AddOrReplaceComponent( new Road.Components.SkipDrawingCinematicBorderComponent(), NeverwayComponentTypes.SkipDrawingCinematicBorder);
        }

        public static void SetSkipDrawingCinematicBorder( this Entity e, Road.Components.SkipDrawingCinematicBorderComponent component)
        {
            e.AddOrReplaceComponent( component, NeverwayComponentTypes.SkipDrawingCinematicBorder);
        }
        public static void SetSkipOverridingDialogue( this Entity e )
        {
            // Without arguments, the skip set is whatever the parameterless constructor provides.
            e.AddOrReplaceComponent( new Road.Components.SkipOverridingDialogueComponent(), NeverwayComponentTypes.SkipOverridingDialogue);
        }
        /// <summary>
        /// The set is immutable, so it can be stored without copying. An empty set is passed
        /// through like any other.
        /// </summary>
        public static void SetSkipOverridingDialogue( this Entity e, ImmutableHashSet<Murder.Components.SituationOrigin> skip )
        {
            // ImmutableHashSet is a reference type, so passing null compiles with a nullable
            // warning and reaches the constructor unchanged.
            e.AddOrReplaceComponent( new Road.Components.SkipOverridingDialogueComponent(skip), NeverwayComponentTypes.SkipOverridingDialogue);
        }
    }
}
