/*
 * Attaches component values to entities through extension methods on Entity, with one group of
 * overloads for each component type. Every overload only decides how the value is produced: taken
 * whole from the caller, built from forwarded constructor arguments, or made with new T() or
 * default(T). It then hands that value, together with the matching NeverwayComponentTypes index,
 * to AddOrReplaceComponent. The class keeps no state of its own, so these methods have no required
 * call order among themselves. When adding or editing a method, keep the generic argument, the
 * constructed type and the NeverwayComponentTypes member all naming the same component, because
 * each method passes the index next to the type rather than deriving it.
 */
using Bang.Components;
using Murder.Diagnostics;
using System.Collections.Immutable;
using System.Numerics;
using Bang.Entities;
using Murder;
using Bang.Interactions;
using Murder.Messages;
using Murder.Assets.Graphics;
using Road;
using Bang;
using Murder.Components.Graphics;
using Road.Components;
using Road.Components.Player;
using Road.Core;
using Road.Components.Interactions;
using Road.Components.Highway;
using Road.Components.Skills;
using Road.Components.Objects;
using Road.Components.Harvest;
using Road.Components.Ui;
using Murder.Save;
using Murder.Serialization;
using Murder.Services;
using Murder.Assets;
using Murder.Components;

namespace Bang.Entities;

#pragma warning disable
public static partial class NeverwayEntityExtensions
{
    /// <summary>
    /// The parameterless form uses default(GameScenarioTrackerComponent). default(T) never runs a
    /// constructor, whereas new T() runs any parameterless constructor the type declares. The
    /// choice between the two in each group decides which initial field values a bare Set call
    /// produces.
    /// </summary>
    public static void SetGameScenarioTracker(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.GameScenarioTrackerComponent>(default(Road.Components.GameScenarioTrackerComponent), NeverwayComponentTypes.GameScenarioTracker);
    }
    /// <summary>
    /// Passes the caller's component straight through. This is the overload to use after reading an
    /// entity's current value and altering it, since no fields are rebuilt here.
    /// </summary>
    public static void SetGameScenarioTracker(this Entity e, Road.Components.GameScenarioTrackerComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.GameScenarioTrackerComponent>(component, NeverwayComponentTypes.GameScenarioTracker);
    }
    /// <summary>
    /// Uses new GateComponent() rather than default, so any parameterless constructor GateComponent
    /// declares runs before the value is attached.
    /// </summary>
    public static void SetGate(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.GateComponent>(new Road.Components.GateComponent(), NeverwayComponentTypes.Gate);
    }
    public static void SetGate(this Entity e, Road.Components.GateComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.GateComponent>(component, NeverwayComponentTypes.Gate);
    }
    /// <summary>
    /// Same pair as the gate group: new GenericNpcIdComponent() for a bare call, or a
    /// caller-supplied value.
    /// </summary>
    public static void SetGenericNpcId(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.GenericNpcIdComponent>(new Road.Components.GenericNpcIdComponent(), NeverwayComponentTypes.GenericNpcId);
    }
    public static void SetGenericNpcId(this Entity e, Road.Components.GenericNpcIdComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.GenericNpcIdComponent>(component, NeverwayComponentTypes.GenericNpcId);
    }
    /// <summary>
    /// Forwards intensity, duration and time to the GlitchScreenComponent constructor in that
    /// order. For example, SetGlitchScreen(e, 0.5f, 2f, 0f) attaches new
    /// GlitchScreenComponent(0.5f, 2f, 0f). No range checks happen here, so negative or zero
    /// durations reach the component unchanged.
    /// </summary>
    public static void SetGlitchScreen(this Entity e, float intensity, float duration, float time)
    {
        e.AddOrReplaceComponent<Road.Components.GlitchScreenComponent>(new Road.Components.GlitchScreenComponent(intensity, duration, time), NeverwayComponentTypes.GlitchScreen);
    }
    /// <summary>
    /// default(GlitchScreenComponent) bypasses the three-argument constructor entirely, so none of
    /// the work that constructor does with intensity, duration or time takes place for this value.
    /// </summary>
    public static void SetGlitchScreen(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.GlitchScreenComponent>(default(Road.Components.GlitchScreenComponent), NeverwayComponentTypes.GlitchScreen);
    }
    public static void SetGlitchScreen(this Entity e, Road.Components.GlitchScreenComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.GlitchScreenComponent>(component, NeverwayComponentTypes.GlitchScreen);
    }
    /// <summary>
    /// The shape group offers only a new-constructed value or a pass-through. Callers cannot set
    /// fields here except by building the component themselves.
    /// </summary>
    public static void SetGlitchShape(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.GlitchShapeComponent>(new Road.Components.GlitchShapeComponent(), NeverwayComponentTypes.GlitchShape);
    }
    public static void SetGlitchShape(this Entity e, Road.Components.GlitchShapeComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.GlitchShapeComponent>(component, NeverwayComponentTypes.GlitchShape);
    }
    /// <summary>
    /// Wraps addedTime in a new HarvestedComponent. Passing 30 attaches HarvestedComponent(30), and
    /// the integer is forwarded without any bounds check.
    /// </summary>
    public static void SetHarvested(this Entity e, int addedTime)
    {
        e.AddOrReplaceComponent<Road.Components.HarvestedComponent>(new Road.Components.HarvestedComponent(addedTime), NeverwayComponentTypes.Harvested);
    }
    /// <summary>
    /// Unlike the one-argument overload above, this uses default, so the HarvestedComponent
    /// constructor does not run.
    /// </summary>
    public static void SetHarvested(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.HarvestedComponent>(default(Road.Components.HarvestedComponent), NeverwayComponentTypes.Harvested);
    }
    public static void SetHarvested(this Entity e, Road.Components.HarvestedComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.HarvestedComponent>(component, NeverwayComponentTypes.Harvested);
    }
    /// <summary>
    /// Builds HarvestStateComponent with new and no arguments. The overload below instead chooses
    /// the HarvestState explicitly.
    /// </summary>
    public static void SetHarvestState(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.HarvestStateComponent>(new Road.Components.HarvestStateComponent(), NeverwayComponentTypes.HarvestState);
    }
    /// <summary>
    /// Forwards a single HarvestState to the component constructor. Whatever value the caller
    /// supplies is attached as is.
    /// </summary>
    public static void SetHarvestState(this Entity e, Road.Components.HarvestState state)
    {
        e.AddOrReplaceComponent<Road.Components.HarvestStateComponent>(new Road.Components.HarvestStateComponent(state), NeverwayComponentTypes.HarvestState);
    }
    public static void SetHarvestState(this Entity e, Road.Components.HarvestStateComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.HarvestStateComponent>(component, NeverwayComponentTypes.HarvestState);
    }
    /// <summary>
    /// HasCorpse has three entry points: a bare new HasCorpseComponent(), one wrapping a Guid, and
    /// a pass-through.
    /// </summary>
    public static void SetHasCorpse(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.HasCorpseComponent>(new Road.Components.HasCorpseComponent(), NeverwayComponentTypes.HasCorpse);
    }
    /// <summary>
    /// The Guid is forwarded to the HasCorpseComponent constructor without any check on its value.
    /// </summary>
    public static void SetHasCorpse(this Entity e, System.Guid corpse)
    {
        e.AddOrReplaceComponent<Road.Components.HasCorpseComponent>(new Road.Components.HasCorpseComponent(corpse), NeverwayComponentTypes.HasCorpse);
    }
    public static void SetHasCorpse(this Entity e, Road.Components.HasCorpseComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.HasCorpseComponent>(component, NeverwayComponentTypes.HasCorpse);
    }
    /// <summary>
    /// HasIcon overloads step up by argument count. The bare form runs the parameterless
    /// constructor, and the next two pass an icon, then an icon plus a kind.
    /// </summary>
    public static void SetHasIcon(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.HasIconComponent>(new Road.Components.HasIconComponent(), NeverwayComponentTypes.HasIcon);
    }
    /// <summary>
    /// With only a Portrait, the icon kind is left to whatever the one-argument HasIconComponent
    /// constructor sets.
    /// </summary>
    public static void SetHasIcon(this Entity e, Murder.Core.Portrait icon)
    {
        e.AddOrReplaceComponent<Road.Components.HasIconComponent>(new Road.Components.HasIconComponent(icon), NeverwayComponentTypes.HasIcon);
    }
    /// <summary>
    /// Passes both the Portrait and an explicit HasIconKind, so the caller, not the constructor,
    /// picks the kind.
    /// </summary>
    public static void SetHasIcon(this Entity e, Murder.Core.Portrait icon, Road.Components.HasIconKind kind)
    {
        e.AddOrReplaceComponent<Road.Components.HasIconComponent>(new Road.Components.HasIconComponent(icon, kind), NeverwayComponentTypes.HasIcon);
    }
    public static void SetHasIcon(this Entity e, Road.Components.HasIconComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.HasIconComponent>(component, NeverwayComponentTypes.HasIcon);
    }
    /// <summary>
    /// Builds HealthComponent with new and no arguments; use the overload below to give concrete
    /// numbers.
    /// </summary>
    public static void SetHealth(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.HealthComponent>(new Road.Components.HealthComponent(), NeverwayComponentTypes.Health);
    }
    /// <summary>
    /// onDeathAction is optional and falls back to OnDeathAction.DoNothing. For example,
    /// SetHealth(e, 3, 5) attaches new HealthComponent(3, 5, OnDeathAction.DoNothing). Nothing here
    /// checks that health is at most maxHealth or that either value is positive.
    /// </summary>
    public static void SetHealth(this Entity e, int health, int maxHealth, Road.Components.OnDeathAction onDeathAction = Road.Components.OnDeathAction.DoNothing)
    {
        e.AddOrReplaceComponent<Road.Components.HealthComponent>(new Road.Components.HealthComponent(health, maxHealth, onDeathAction), NeverwayComponentTypes.Health);
    }
    public static void SetHealth(this Entity e, Road.Components.HealthComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.HealthComponent>(component, NeverwayComponentTypes.Health);
    }
    /// <summary>
    /// Stores lastHealth in a new HealthHudComponent. SetHealthHud(e, 4) attaches
    /// HealthHudComponent(4).
    /// </summary>
    public static void SetHealthHud(this Entity e, int lastHealth)
    {
        e.AddOrReplaceComponent<Road.Components.HealthHudComponent>(new Road.Components.HealthHudComponent(lastHealth), NeverwayComponentTypes.HealthHud);
    }
    /// <summary>
    /// default(HealthHudComponent) skips the lastHealth constructor, so the attached value holds
    /// whatever the type's zero-initialized state is.
    /// </summary>
    public static void SetHealthHud(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.HealthHudComponent>(default(Road.Components.HealthHudComponent), NeverwayComponentTypes.HealthHud);
    }
    public static void SetHealthHud(this Entity e, Road.Components.HealthHudComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.HealthHudComponent>(component, NeverwayComponentTypes.HealthHud);
    }
    /// <summary>
    /// This component has only a default-valued setter and a pass-through, so a bare call attaches
    /// the type's default with no constructor involved.
    /// </summary>
    public static void SetHideBalloonOnNoDialogue(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.HideBalloonOnNoDialogueComponent>(default(Road.Components.HideBalloonOnNoDialogueComponent), NeverwayComponentTypes.HideBalloonOnNoDialogue);
    }
    public static void SetHideBalloonOnNoDialogue(this Entity e, Road.Components.HideBalloonOnNoDialogueComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.HideBalloonOnNoDialogueComponent>(component, NeverwayComponentTypes.HideBalloonOnNoDialogue);
    }
    /// <summary>
    /// HideHealthByDefaultComponent lives in Road.Components.Player. The fully qualified name here
    /// matches that namespace.
    /// </summary>
    public static void SetHideHealthByDefault(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.Player.HideHealthByDefaultComponent>(default(Road.Components.Player.HideHealthByDefaultComponent), NeverwayComponentTypes.HideHealthByDefault);
    }
    public static void SetHideHealthByDefault(this Entity e, Road.Components.Player.HideHealthByDefaultComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.Player.HideHealthByDefaultComponent>(component, NeverwayComponentTypes.HideHealthByDefault);
    }
    /// <summary>
    /// Like the other hide flags above, the bare form uses default rather than a constructor.
    /// </summary>
    public static void SetHideHud(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.Ui.HideHudComponent>(default(Road.Components.Ui.HideHudComponent), NeverwayComponentTypes.HideHud);
    }
    public static void SetHideHud(this Entity e, Road.Components.Ui.HideHudComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.Ui.HideHudComponent>(component, NeverwayComponentTypes.HideHud);
    }
    /// <summary>
    /// Uses new HighwayManagerComponent(), so any parameterless constructor it declares runs each
    /// time this is called.
    /// </summary>
    public static void SetHighwayManager(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.Highway.HighwayManagerComponent>(new Road.Components.Highway.HighwayManagerComponent(), NeverwayComponentTypes.HighwayManager);
    }
    public static void SetHighwayManager(this Entity e, Road.Components.Highway.HighwayManagerComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.Highway.HighwayManagerComponent>(component, NeverwayComponentTypes.HighwayManager);
    }
    /// <summary>
    /// Forwards both item and dropping. For example, SetHoldingItem(e, 7, true) attaches new
    /// HoldingItemComponent(7, true).
    /// </summary>
    public static void SetHoldingItem(this Entity e, int item, bool dropping)
    {
        e.AddOrReplaceComponent<Road.Components.Objects.HoldingItemComponent>(new Road.Components.Objects.HoldingItemComponent(item, dropping), NeverwayComponentTypes.HoldingItem);
    }
    /// <summary>
    /// With one argument, SetHoldingItem(e, 7) attaches new HoldingItemComponent(7), leaving
    /// dropping to that constructor. Overload resolution picks among the four forms purely by
    /// argument count and type.
    /// </summary>
    public static void SetHoldingItem(this Entity e, int item)
    {
        e.AddOrReplaceComponent<Road.Components.Objects.HoldingItemComponent>(new Road.Components.Objects.HoldingItemComponent(item), NeverwayComponentTypes.HoldingItem);
    }
    /// <summary>
    /// The zero-argument form uses default, so no HoldingItemComponent constructor runs, in
    /// contrast to the two overloads above.
    /// </summary>
    public static void SetHoldingItem(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.Objects.HoldingItemComponent>(default(Road.Components.Objects.HoldingItemComponent), NeverwayComponentTypes.HoldingItem);
    }
    public static void SetHoldingItem(this Entity e, Road.Components.Objects.HoldingItemComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.Objects.HoldingItemComponent>(component, NeverwayComponentTypes.HoldingItem);
    }
    /// <summary>
    /// The bare form runs the parameterless constructor; the next overload chooses a pull style
    /// explicitly.
    /// </summary>
    public static void SetHookShotAttachment(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.Skills.HookShotAttachmentComponent>(new Road.Components.Skills.HookShotAttachmentComponent(), NeverwayComponentTypes.HookShotAttachment);
    }
    /// <summary>
    /// PullStyle is a type nested inside HookShotAttachmentComponent. It is referred to through
    /// that outer type, both in this signature and in the call it makes.
    /// </summary>
    public static void SetHookShotAttachment(this Entity e, Road.Components.Skills.HookShotAttachmentComponent.PullStyle pull)
    {
        e.AddOrReplaceComponent<Road.Components.Skills.HookShotAttachmentComponent>(new Road.Components.Skills.HookShotAttachmentComponent(pull), NeverwayComponentTypes.HookShotAttachment);
    }
    public static void SetHookShotAttachment(this Entity e, Road.Components.Skills.HookShotAttachmentComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.Skills.HookShotAttachmentComponent>(component, NeverwayComponentTypes.HookShotAttachment);
    }
    /// <summary>
    /// The bar-rendering and NPC UI ignore components are attached with default in their bare form
    /// and take no field arguments here.
    /// </summary>
    public static void SetIgnoreBarRendering(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.IgnoreBarRenderingComponent>(default(Road.Components.IgnoreBarRenderingComponent), NeverwayComponentTypes.IgnoreBarRendering);
    }
    public static void SetIgnoreBarRendering(this Entity e, Road.Components.IgnoreBarRenderingComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.IgnoreBarRenderingComponent>(component, NeverwayComponentTypes.IgnoreBarRendering);
    }
    public static void SetIgnoreNpcUi(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.IgnoreNpcUiComponent>(default(Road.Components.IgnoreNpcUiComponent), NeverwayComponentTypes.IgnoreNpcUi);
    }
    public static void SetIgnoreNpcUi(this Entity e, Road.Components.IgnoreNpcUiComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.IgnoreNpcUiComponent>(component, NeverwayComponentTypes.IgnoreNpcUi);
    }
    /// <summary>
    /// Wraps a recipe Guid in a new IgnoreRecipeOnCompleteComponent. The Guid is forwarded without
    /// validation.
    /// </summary>
    public static void SetIgnoreRecipeOnComplete(this Entity e, System.Guid recipe)
    {
        e.AddOrReplaceComponent<Road.Components.IgnoreRecipeOnCompleteComponent>(new Road.Components.IgnoreRecipeOnCompleteComponent(recipe), NeverwayComponentTypes.IgnoreRecipeOnComplete);
    }
    /// <summary>
    /// Bare form uses default, so the recipe-taking constructor above does not run.
    /// </summary>
    public static void SetIgnoreRecipeOnComplete(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.IgnoreRecipeOnCompleteComponent>(default(Road.Components.IgnoreRecipeOnCompleteComponent), NeverwayComponentTypes.IgnoreRecipeOnComplete);
    }
    public static void SetIgnoreRecipeOnComplete(this Entity e, Road.Components.IgnoreRecipeOnCompleteComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.IgnoreRecipeOnCompleteComponent>(component, NeverwayComponentTypes.IgnoreRecipeOnComplete);
    }
    /// <summary>
    /// Illuminate offers only a default-valued setter and a pass-through.
    /// </summary>
    public static void SetIlluminate(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.IlluminateComponent>(default(Road.Components.IlluminateComponent), NeverwayComponentTypes.Illuminate);
    }
    public static void SetIlluminate(this Entity e, Road.Components.IlluminateComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.IlluminateComponent>(component, NeverwayComponentTypes.Illuminate);
    }
    /// <summary>
    /// These four Illuminated setters are internal, so only code in the same assembly can call
    /// them, unlike every other setter in this class.
    /// </summary>
    internal static void SetIlluminated(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.IlluminatedComponent>(new Road.Components.IlluminatedComponent(), NeverwayComponentTypes.Illuminated);
    }
    /// <summary>
    /// Forwards one owner id to the single-owner constructor; how it becomes the stored owner
    /// collection is up to that constructor.
    /// </summary>
    internal static void SetIlluminated(this Entity e, int owner)
    {
        e.AddOrReplaceComponent<Road.Components.IlluminatedComponent>(new Road.Components.IlluminatedComponent(owner), NeverwayComponentTypes.Illuminated);
    }
    /// <summary>
    /// Takes the owners as an ImmutableHashSet&lt;int&gt;, which cannot be modified after creation
    /// and holds no duplicate ids. A caller that later builds a different set must call this again
    /// to attach it.
    /// </summary>
    internal static void SetIlluminated(this Entity e, System.Collections.Immutable.ImmutableHashSet<int> owners)
    {
        e.AddOrReplaceComponent<Road.Components.IlluminatedComponent>(new Road.Components.IlluminatedComponent(owners), NeverwayComponentTypes.Illuminated);
    }
    internal static void SetIlluminated(this Entity e, Road.Components.IlluminatedComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.IlluminatedComponent>(component, NeverwayComponentTypes.Illuminated);
    }
    /// <summary>
    /// Records which entity id is the source by forwarding the int to the
    /// ImminentExplosionComponent constructor. SetImminentExplosion(e, 12) attaches
    /// ImminentExplosionComponent(12).
    /// </summary>
    public static void SetImminentExplosion(this Entity e, int source)
    {
        e.AddOrReplaceComponent<Road.Components.ImminentExplosionComponent>(new Road.Components.ImminentExplosionComponent(source), NeverwayComponentTypes.ImminentExplosion);
    }
    public static void SetImminentExplosion(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.ImminentExplosionComponent>(default(Road.Components.ImminentExplosionComponent), NeverwayComponentTypes.ImminentExplosion);
    }
    public static void SetImminentExplosion(this Entity e, Road.Components.ImminentExplosionComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.ImminentExplosionComponent>(component, NeverwayComponentTypes.ImminentExplosion);
    }
    /// <summary>
    /// Builds InDangerComponent with new; the pass-through overload below is the only other way to
    /// set it.
    /// </summary>
    public static void SetInDanger(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.InDangerComponent>(new Road.Components.InDangerComponent(), NeverwayComponentTypes.InDanger);
    }
    public static void SetInDanger(this Entity e, Road.Components.InDangerComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.InDangerComponent>(component, NeverwayComponentTypes.InDanger);
    }
    /// <summary>
    /// Forwards four values in constructor order: timeRemainingMax, direction, jumpDistance and
    /// properties. For example, a call with 0.3f, a Direction, new Vector2(32, 0) and a
    /// JumpAreaProperties value builds the component from exactly those four.
    /// </summary>
    public static void SetInsideJumpArea(this Entity e, float timeRemainingMax, Murder.Helpers.Direction direction, System.Numerics.Vector2 jumpDistance, Road.Components.JumpAreaProperties properties)
    {
        e.AddOrReplaceComponent<Road.Components.InsideJumpAreaComponent>(new Road.Components.InsideJumpAreaComponent(timeRemainingMax, direction, jumpDistance, properties), NeverwayComponentTypes.InsideJumpArea);
    }
    /// <summary>
    /// default(InsideJumpAreaComponent) bypasses the four-argument constructor, so the direction,
    /// distance and timer fields are left in their zero-initialized state.
    /// </summary>
    public static void SetInsideJumpArea(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.InsideJumpAreaComponent>(default(Road.Components.InsideJumpAreaComponent), NeverwayComponentTypes.InsideJumpArea);
    }
    public static void SetInsideJumpArea(this Entity e, Road.Components.InsideJumpAreaComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.InsideJumpAreaComponent>(component, NeverwayComponentTypes.InsideJumpArea);
    }
    public static void SetInteractedAt(this Entity e, System.Numerics.Vector2 @where, int withWho)
    {
        e.AddOrReplaceComponent<Road.Components.Interactions.InteractedAtComponent>(new Road.Components.Interactions.InteractedAtComponent(@where, withWho), NeverwayComponentTypes.InteractedAt);
    }
    public static void SetInteractedAt(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.Interactions.InteractedAtComponent>(default(Road.Components.Interactions.InteractedAtComponent), NeverwayComponentTypes.InteractedAt);
    }
    public static void SetInteractedAt(this Entity e, Road.Components.Interactions.InteractedAtComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.Interactions.InteractedAtComponent>(component, NeverwayComponentTypes.InteractedAt);
    }
    /// <summary>
    /// Both the consumed and triggered interaction flags are attached with default and carry no
    /// constructor arguments through these methods.
    /// </summary>
    public static void SetInteractionConsumed(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.InteractionConsumedComponent>(default(Road.Components.InteractionConsumedComponent), NeverwayComponentTypes.InteractionConsumed);
    }
    public static void SetInteractionConsumed(this Entity e, Road.Components.InteractionConsumedComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.InteractionConsumedComponent>(component, NeverwayComponentTypes.InteractionConsumed);
    }
    public static void SetInteractionTriggered(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.Interactions.InteractionTriggeredComponent>(default(Road.Components.Interactions.InteractionTriggeredComponent), NeverwayComponentTypes.InteractionTriggered);
    }
    public static void SetInteractionTriggered(this Entity e, Road.Components.Interactions.InteractionTriggeredComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.Interactions.InteractionTriggeredComponent>(component, NeverwayComponentTypes.InteractionTriggered);
    }
    /// <summary>
    /// Uses new InteractOnAttemptedComponent(), so the type's parameterless constructor, if
    /// declared, runs.
    /// </summary>
    public static void SetInteractOnAttempted(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.InteractOnAttemptedComponent>(new Road.Components.InteractOnAttemptedComponent(), NeverwayComponentTypes.InteractOnAttempted);
    }
    public static void SetInteractOnAttempted(this Entity e, Road.Components.InteractOnAttemptedComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.InteractOnAttemptedComponent>(component, NeverwayComponentTypes.InteractOnAttempted);
    }
    /// <summary>
    /// InteractOnButtonPress has five overloads; they differ only in which constructor of
    /// InteractOnButtonPressComponent they call.
    /// </summary>
    public static void SetInteractOnButtonPress(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.InteractOnButtonPressComponent>(new Road.Components.InteractOnButtonPressComponent(), NeverwayComponentTypes.InteractOnButtonPress);
    }
    /// <summary>
    /// Three-argument form: highlightOnRange, a LocalizedString name and range properties. It takes
    /// no priority, so that value is left to this constructor.
    /// </summary>
    public static void SetInteractOnButtonPress(this Entity e, bool highlightOnRange, Murder.Assets.LocalizedString interactionName, Road.Components.Interactions.InteractOnRangeProperties properties)
    {
        e.AddOrReplaceComponent<Road.Components.InteractOnButtonPressComponent>(new Road.Components.InteractOnButtonPressComponent(highlightOnRange, interactionName, properties), NeverwayComponentTypes.InteractOnButtonPress);
    }
    /// <summary>
    /// Six-argument form that carries a nullable Requirements. Passing null still selects this
    /// overload because of the argument count.
    /// </summary>
    public static void SetInteractOnButtonPress(this Entity e, int priority, Road.Core.InteractionInfo info, bool highlightOnRange, bool important, System.Nullable<Road.Components.Requirements> requirements, Road.Components.Interactions.InteractOnRangeProperties properties)
    {
        e.AddOrReplaceComponent<Road.Components.InteractOnButtonPressComponent>(new Road.Components.InteractOnButtonPressComponent(priority, info, highlightOnRange, important, requirements, properties), NeverwayComponentTypes.InteractOnButtonPress);
    }
    /// <summary>
    /// Same as the six-argument form minus requirements; the choice between the two rests on
    /// argument count, so the calls cannot be confused.
    /// </summary>
    public static void SetInteractOnButtonPress(this Entity e, int priority, Road.Core.InteractionInfo info, bool highlightOnRange, bool important, Road.Components.Interactions.InteractOnRangeProperties properties)
    {
        e.AddOrReplaceComponent<Road.Components.InteractOnButtonPressComponent>(new Road.Components.InteractOnButtonPressComponent(priority, info, highlightOnRange, important, properties), NeverwayComponentTypes.InteractOnButtonPress);
    }
    /// <summary>
    /// Takes a priority, a LocalizedString name, highlightOnRange and a UiWarningDisplay. Its four
    /// parameters differ in types from the three-argument form, so the two never compete in
    /// overload resolution.
    /// </summary>
    public static void SetInteractOnButtonPress(this Entity e, int priority, Murder.Assets.LocalizedString interactionName, bool highlightOnRange, Road.Components.UiWarningDisplay display)
    {
        e.AddOrReplaceComponent<Road.Components.InteractOnButtonPressComponent>(new Road.Components.InteractOnButtonPressComponent(priority, interactionName, highlightOnRange, display), NeverwayComponentTypes.InteractOnButtonPress);
    }
    public static void SetInteractOnButtonPress(this Entity e, Road.Components.InteractOnButtonPressComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.InteractOnButtonPressComponent>(component, NeverwayComponentTypes.InteractOnButtonPress);
    }
    /// <summary>
    /// The pressing kind is stored in its own component, separate from
    /// InteractOnButtonPressComponent, under its own type index.
    /// </summary>
    public static void SetInteractOnButtonPressingKind(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.InteractOnButtonPressingKindComponent>(new Road.Components.InteractOnButtonPressingKindComponent(), NeverwayComponentTypes.InteractOnButtonPressingKind);
    }
    public static void SetInteractOnButtonPressingKind(this Entity e, Road.Components.InteractOnButtonPressingKindComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.InteractOnButtonPressingKindComponent>(component, NeverwayComponentTypes.InteractOnButtonPressingKind);
    }
    /// <summary>
    /// Collision-with-weight uses default in its bare form, so no constructor runs.
    /// </summary>
    public static void SetInteractOnCollisionWithWeight(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.InteractOnCollisionWithWeightComponent>(default(Road.Components.InteractOnCollisionWithWeightComponent), NeverwayComponentTypes.InteractOnCollisionWithWeight);
    }
    public static void SetInteractOnCollisionWithWeight(this Entity e, Road.Components.InteractOnCollisionWithWeightComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.InteractOnCollisionWithWeightComponent>(component, NeverwayComponentTypes.InteractOnCollisionWithWeight);
    }
    /// <summary>
    /// InteractOnDamage can be built bare, around an IInteractiveComponent, or passed through.
    /// </summary>
    public static void SetInteractOnDamage(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.Interactions.InteractOnDamageComponent>(new Road.Components.Interactions.InteractOnDamageComponent(), NeverwayComponentTypes.InteractOnDamage);
    }
    /// <summary>
    /// Forwards the IInteractiveComponent to the constructor; no null check is made on it here.
    /// </summary>
    public static void SetInteractOnDamage(this Entity e, Bang.Interactions.IInteractiveComponent simpleInteraction)
    {
        e.AddOrReplaceComponent<Road.Components.Interactions.InteractOnDamageComponent>(new Road.Components.Interactions.InteractOnDamageComponent(simpleInteraction), NeverwayComponentTypes.InteractOnDamage);
    }
    public static void SetInteractOnDamage(this Entity e, Road.Components.Interactions.InteractOnDamageComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.Interactions.InteractOnDamageComponent>(component, NeverwayComponentTypes.InteractOnDamage);
    }
    public static void SetInteractOnDayTime(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.Interactions.InteractOnDayTimeComponent>(default(Road.Components.Interactions.InteractOnDayTimeComponent), NeverwayComponentTypes.InteractOnDayTime);
    }
    public static void SetInteractOnDayTime(this Entity e, Road.Components.Interactions.InteractOnDayTimeComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.Interactions.InteractOnDayTimeComponent>(component, NeverwayComponentTypes.InteractOnDayTime);
    }
    /// <summary>
    /// InteractOnDeathComponent lives in Road.Components.Damage, a namespace not among this file's
    /// using directives; the fully qualified name makes that irrelevant.
    /// </summary>
    public static void SetInteractOnDeath(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.Damage.InteractOnDeathComponent>(new Road.Components.Damage.InteractOnDeathComponent(), NeverwayComponentTypes.InteractOnDeath);
    }
    /// <summary>
    /// Same shape as the damage overload: the IInteractiveComponent is forwarded as given.
    /// </summary>
    public static void SetInteractOnDeath(this Entity e, Bang.Interactions.IInteractiveComponent simpleInteraction)
    {
        e.AddOrReplaceComponent<Road.Components.Damage.InteractOnDeathComponent>(new Road.Components.Damage.InteractOnDeathComponent(simpleInteraction), NeverwayComponentTypes.InteractOnDeath);
    }
    public static void SetInteractOnDeath(this Entity e, Road.Components.Damage.InteractOnDeathComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.Damage.InteractOnDeathComponent>(component, NeverwayComponentTypes.InteractOnDeath);
    }
    /// <summary>
    /// The door-opened, illuminate, monster-count and shovel interaction setters each build their
    /// value with new in the bare form.
    /// </summary>
    public static void SetInteractOnDoorOpened(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.InteractOnDoorOpenedComponent>(new Road.Components.InteractOnDoorOpenedComponent(), NeverwayComponentTypes.InteractOnDoorOpened);
    }
    public static void SetInteractOnDoorOpened(this Entity e, Road.Components.InteractOnDoorOpenedComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.InteractOnDoorOpenedComponent>(component, NeverwayComponentTypes.InteractOnDoorOpened);
    }
    public static void SetInteractOnIlluminate(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.InteractOnIlluminateComponent>(new Road.Components.InteractOnIlluminateComponent(), NeverwayComponentTypes.InteractOnIlluminate);
    }
    public static void SetInteractOnIlluminate(this Entity e, Road.Components.InteractOnIlluminateComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.InteractOnIlluminateComponent>(component, NeverwayComponentTypes.InteractOnIlluminate);
    }
    public static void SetInteractOnMonsterCount(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.Interactions.InteractOnMonsterCountComponent>(new Road.Components.Interactions.InteractOnMonsterCountComponent(), NeverwayComponentTypes.InteractOnMonsterCount);
    }
    public static void SetInteractOnMonsterCount(this Entity e, Road.Components.Interactions.InteractOnMonsterCountComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.Interactions.InteractOnMonsterCountComponent>(component, NeverwayComponentTypes.InteractOnMonsterCount);
    }
    public static void SetInteractOnShovel(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.Skills.InteractOnShovelComponent>(new Road.Components.Skills.InteractOnShovelComponent(), NeverwayComponentTypes.InteractOnShovel);
    }
    public static void SetInteractOnShovel(this Entity e, Road.Components.Skills.InteractOnShovelComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.Skills.InteractOnShovelComponent>(component, NeverwayComponentTypes.InteractOnShovel);
    }
    /// <summary>
    /// Interior uses default in its bare form and otherwise passes a caller value through.
    /// </summary>
    public static void SetInterior(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.InteriorComponent>(default(Road.Components.InteriorComponent), NeverwayComponentTypes.Interior);
    }
    public static void SetInterior(this Entity e, Road.Components.InteriorComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.InteriorComponent>(component, NeverwayComponentTypes.Interior);
    }
    /// <summary>
    /// InventoryItem overloads step up by argument count: bare new, an item Guid, and then a Guid
    /// plus forceAcquired.
    /// </summary>
    public static void SetInventoryItem(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.InventoryItemComponent>(new Road.Components.InventoryItemComponent(), NeverwayComponentTypes.InventoryItem);
    }
    /// <summary>
    /// With only a Guid, forceAcquired is left to the one-argument constructor.
    /// </summary>
    public static void SetInventoryItem(this Entity e, System.Guid item)
    {
        e.AddOrReplaceComponent<Road.Components.InventoryItemComponent>(new Road.Components.InventoryItemComponent(item), NeverwayComponentTypes.InventoryItem);
    }
    /// <summary>
    /// Passes forceAcquired explicitly, for example SetInventoryItem(e, id, true) attaches new
    /// InventoryItemComponent(id, true).
    /// </summary>
    public static void SetInventoryItem(this Entity e, System.Guid item, bool forceAcquired)
    {
        e.AddOrReplaceComponent<Road.Components.InventoryItemComponent>(new Road.Components.InventoryItemComponent(item, forceAcquired), NeverwayComponentTypes.InventoryItem);
    }
    public static void SetInventoryItem(this Entity e, Road.Components.InventoryItemComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.InventoryItemComponent>(component, NeverwayComponentTypes.InventoryItem);
    }
    /// <summary>
    /// The Is* flags from here to IsDoor all use default in their bare form and take no field
    /// arguments.
    /// </summary>
    public static void SetIsBeingHeld(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.IsBeingHeldComponent>(default(Road.Components.IsBeingHeldComponent), NeverwayComponentTypes.IsBeingHeld);
    }
    public static void SetIsBeingHeld(this Entity e, Road.Components.IsBeingHeldComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.IsBeingHeldComponent>(component, NeverwayComponentTypes.IsBeingHeld);
    }
    public static void SetIsBeingSitByPlayer(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.IsBeingSitByPlayerComponent>(default(Road.Components.IsBeingSitByPlayerComponent), NeverwayComponentTypes.IsBeingSitByPlayer);
    }
    public static void SetIsBeingSitByPlayer(this Entity e, Road.Components.IsBeingSitByPlayerComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.IsBeingSitByPlayerComponent>(component, NeverwayComponentTypes.IsBeingSitByPlayer);
    }
    public static void SetIsBuildingBlocked(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.Harvest.IsBuildingBlockedComponent>(default(Road.Components.Harvest.IsBuildingBlockedComponent), NeverwayComponentTypes.IsBuildingBlocked);
    }
    public static void SetIsBuildingBlocked(this Entity e, Road.Components.Harvest.IsBuildingBlockedComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.Harvest.IsBuildingBlockedComponent>(component, NeverwayComponentTypes.IsBuildingBlocked);
    }
    public static void SetIsConfused(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.IsConfusedComponent>(default(Road.Components.IsConfusedComponent), NeverwayComponentTypes.IsConfused);
    }
    public static void SetIsConfused(this Entity e, Road.Components.IsConfusedComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.IsConfusedComponent>(component, NeverwayComponentTypes.IsConfused);
    }
    public static void SetIsDoor(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.IsDoorComponent>(default(Road.Components.IsDoorComponent), NeverwayComponentTypes.IsDoor);
    }
    public static void SetIsDoor(this Entity e, Road.Components.IsDoorComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.IsDoorComponent>(component, NeverwayComponentTypes.IsDoor);
    }
    /// <summary>
    /// IsEnemy is built bare with new, from a ThreatKind, or passed through.
    /// </summary>
    public static void SetIsEnemy(this Entity e)
    {
        e.AddOrReplaceComponent<Road.Components.Interactions.IsEnemyComponent>(new Road.Components.Interactions.IsEnemyComponent(), NeverwayComponentTypes.IsEnemy);
    }
    /// <summary>
    /// Forwards the ThreatKind to the IsEnemyComponent constructor; whichever kind the caller
    /// passes is what gets attached.
    /// </summary>
    public static void SetIsEnemy(this Entity e, Road.Components.Interactions.ThreatKind threat)
    {
        e.AddOrReplaceComponent<Road.Components.Interactions.IsEnemyComponent>(new Road.Components.Interactions.IsEnemyComponent(threat), NeverwayComponentTypes.IsEnemy);
    }
    public static void SetIsEnemy(this Entity e, Road.Components.Interactions.IsEnemyComponent component)
    {
        e.AddOrReplaceComponent<Road.Components.Interactions.IsEnemyComponent>(component, NeverwayComponentTypes.IsEnemy);
    }
}
#pragma warning restore
