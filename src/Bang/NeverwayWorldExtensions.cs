/*
 * Gives game code named shortcuts for reading singleton components from a Bang World. Each
 * component listed has two kinds of accessor: a pair that returns the component itself, and, in a
 * second block, a pair that returns the entity holding it. Every shortcut is one call into World's
 * generic TryGetUnique, GetUnique, TryGetUniqueEntity or GetUniqueEntity. Each call passes the
 * component type as the generic argument and the matching NeverwayComponentTypes member as the
 * lookup key. Nothing is stored here, so the methods can be called in any order and any number of
 * times; the World argument is the only input.
 */
using System.CodeDom.Compiler;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;

namespace Bang
{
    /// <summary>
    /// Static class of extension methods: because each method takes this World w, callers write
    /// world.GetUniqueZoom() instead of the generic call plus its key constant. For the compiler to
    /// find them, calling code must see namespace Bang, either by being inside it or through a
    /// using directive. Members come in two blocks, component accessors and then entity accessors.
    /// Both blocks are sorted alphabetically by the component's short name, with the Try form
    /// directly above its plain twin. Keeping that layout lets a reader check at a glance that each
    /// component has all four accessors.
    /// </summary>
    public static class NeverwayWorldExtensions
    {
        /// <summary>
        /// Worked example: world.TryGetUniqueAdvanceTimeUiShowing() expands to
        /// w.TryGetUnique&lt;Road.Components.AdvanceTimeUiShowingComponent&gt;(NeverwayComponentTypes.AdvanceTimeUiShowing).
        /// The generic argument fixes the declared return type and the constant is the key World is
        /// handed, so both must name the same component. If one type were paired with another
        /// component's constant, the lookup would be keyed for one component while the caller
        /// receives a different type.
        /// </summary>
        public static Road.Components.AdvanceTimeUiShowingComponent? TryGetUniqueAdvanceTimeUiShowing(this World w) => w.TryGetUnique<Road.Components.AdvanceTimeUiShowingComponent>(Bang.Entities.NeverwayComponentTypes.AdvanceTimeUiShowing);
        /// <summary>
        /// Plain twin of the Try form: same type argument and same key, but declared without the
        /// nullable marker. It fits call sites that treat this singleton as required rather than
        /// optional.
        /// </summary>
        public static Road.Components.AdvanceTimeUiShowingComponent GetUniqueAdvanceTimeUiShowing(this World w) => w.GetUnique<Road.Components.AdvanceTimeUiShowingComponent>(Bang.Entities.NeverwayComponentTypes.AdvanceTimeUiShowing);
        
        /// <summary>
        /// Component lives directly in Road.Components and is keyed by AllEnemiesDeathTracker. Its
        /// entity pair, TryGetUniqueEntityAllEnemiesDeathTracker and
        /// GetUniqueEntityAllEnemiesDeathTracker, sits in the second block, so a rename here needs
        /// the same rename there.
        /// </summary>
        public static Road.Components.AllEnemiesDeathTrackerComponent? TryGetUniqueAllEnemiesDeathTracker(this World w) => w.TryGetUnique<Road.Components.AllEnemiesDeathTrackerComponent>(Bang.Entities.NeverwayComponentTypes.AllEnemiesDeathTracker);
        public static Road.Components.AllEnemiesDeathTrackerComponent GetUniqueAllEnemiesDeathTracker(this World w) => w.GetUnique<Road.Components.AllEnemiesDeathTrackerComponent>(Bang.Entities.NeverwayComponentTypes.AllEnemiesDeathTracker);
        
        /// <summary>
        /// The name differs from the previous pair only after the AllEnemies prefix. When copying
        /// or editing, check the type and the constant in full: both use AllEnemiesRespawnerTracker
        /// on these two lines.
        /// </summary>
        public static Road.Components.AllEnemiesRespawnerTrackerComponent? TryGetUniqueAllEnemiesRespawnerTracker(this World w) => w.TryGetUnique<Road.Components.AllEnemiesRespawnerTrackerComponent>(Bang.Entities.NeverwayComponentTypes.AllEnemiesRespawnerTracker);
        public static Road.Components.AllEnemiesRespawnerTrackerComponent GetUniqueAllEnemiesRespawnerTracker(this World w) => w.GetUnique<Road.Components.AllEnemiesRespawnerTrackerComponent>(Bang.Entities.NeverwayComponentTypes.AllEnemiesRespawnerTracker);
        
        /// <summary>
        /// Sorted under B by its short name; the generic argument and the key both spell
        /// BarducManager. The key must match a member of NeverwayComponentTypes exactly, or the
        /// file does not compile.
        /// </summary>
        public static Road.Components.BarducManagerComponent? TryGetUniqueBarducManager(this World w) => w.TryGetUnique<Road.Components.BarducManagerComponent>(Bang.Entities.NeverwayComponentTypes.BarducManager);
        public static Road.Components.BarducManagerComponent GetUniqueBarducManager(this World w) => w.GetUnique<Road.Components.BarducManagerComponent>(Bang.Entities.NeverwayComponentTypes.BarducManager);
        
        /// <summary>
        /// Unlike most entries, this component type lives in Road.Systems rather than
        /// Road.Components, which is why its qualified name differs. The key still comes from
        /// NeverwayComponentTypes like every other entry. Moving the type to another namespace
        /// means updating this line, its plain twin and both entity accessors in the second block.
        /// </summary>
        public static Road.Systems.BlockDialogueAdvanceOrCancelComponent? TryGetUniqueBlockDialogueAdvanceOrCancel(this World w) => w.TryGetUnique<Road.Systems.BlockDialogueAdvanceOrCancelComponent>(Bang.Entities.NeverwayComponentTypes.BlockDialogueAdvanceOrCancel);
        /// <summary>
        /// Plain form for the Road.Systems component; the Road.Systems prefix has to appear here
        /// too, because each line names its type in full rather than relying on a using directive.
        /// </summary>
        public static Road.Systems.BlockDialogueAdvanceOrCancelComponent GetUniqueBlockDialogueAdvanceOrCancel(this World w) => w.GetUnique<Road.Systems.BlockDialogueAdvanceOrCancelComponent>(Bang.Entities.NeverwayComponentTypes.BlockDialogueAdvanceOrCancel);
        
        /// <summary>
        /// The Try form's nullable result lets a caller treat a missing BlockPlayerDeath singleton
        /// as an ordinary case by testing the result for null before reading it.
        /// </summary>
        public static Road.Components.BlockPlayerDeathComponent? TryGetUniqueBlockPlayerDeath(this World w) => w.TryGetUnique<Road.Components.BlockPlayerDeathComponent>(Bang.Entities.NeverwayComponentTypes.BlockPlayerDeath);
        public static Road.Components.BlockPlayerDeathComponent GetUniqueBlockPlayerDeath(this World w) => w.GetUnique<Road.Components.BlockPlayerDeathComponent>(Bang.Entities.NeverwayComponentTypes.BlockPlayerDeath);
        
        /// <summary>
        /// Keyed by Blueprint. DisassembleBlueprint, a few entries down, is a separate component
        /// with its own key and type, not another accessor for this one.
        /// </summary>
        public static Road.Components.BlueprintComponent? TryGetUniqueBlueprint(this World w) => w.TryGetUnique<Road.Components.BlueprintComponent>(Bang.Entities.NeverwayComponentTypes.Blueprint);
        public static Road.Components.BlueprintComponent GetUniqueBlueprint(this World w) => w.GetUnique<Road.Components.BlueprintComponent>(Bang.Entities.NeverwayComponentTypes.Blueprint);
        
        /// <summary>
        /// Worked example for the plain form: world.GetUniqueCart() is the same call as
        /// w.GetUnique&lt;Road.Components.CartComponent&gt;(NeverwayComponentTypes.Cart). The
        /// shortcut only saves spelling out that generic call and key at each call site.
        /// </summary>
        public static Road.Components.CartComponent? TryGetUniqueCart(this World w) => w.TryGetUnique<Road.Components.CartComponent>(Bang.Entities.NeverwayComponentTypes.Cart);
        public static Road.Components.CartComponent GetUniqueCart(this World w) => w.GetUnique<Road.Components.CartComponent>(Bang.Entities.NeverwayComponentTypes.Cart);
        
        /// <summary>
        /// CinematicBorder and CinematicTracker sit next to each other only because of the
        /// alphabetical order. Each has its own type and key, so asking for one never reaches the
        /// other.
        /// </summary>
        public static Road.Components.CinematicBorderComponent? TryGetUniqueCinematicBorder(this World w) => w.TryGetUnique<Road.Components.CinematicBorderComponent>(Bang.Entities.NeverwayComponentTypes.CinematicBorder);
        public static Road.Components.CinematicBorderComponent GetUniqueCinematicBorder(this World w) => w.GetUnique<Road.Components.CinematicBorderComponent>(Bang.Entities.NeverwayComponentTypes.CinematicBorder);
        
        /// <summary>
        /// Tracker pair keyed by CinematicTracker; the Try and plain forms differ only in which
        /// World method they call and in the nullable marker on the result.
        /// </summary>
        public static Road.Components.CinematicTrackerComponent? TryGetUniqueCinematicTracker(this World w) => w.TryGetUnique<Road.Components.CinematicTrackerComponent>(Bang.Entities.NeverwayComponentTypes.CinematicTracker);
        public static Road.Components.CinematicTrackerComponent GetUniqueCinematicTracker(this World w) => w.GetUnique<Road.Components.CinematicTrackerComponent>(Bang.Entities.NeverwayComponentTypes.CinematicTracker);
        
        /// <summary>
        /// Keyed by CurrentlyPressingTracker. Like every component accessor here, it reads through
        /// World alone and keeps no cached copy, so each call asks World again.
        /// </summary>
        public static Road.Components.CurrentlyPressingTrackerComponent? TryGetUniqueCurrentlyPressingTracker(this World w) => w.TryGetUnique<Road.Components.CurrentlyPressingTrackerComponent>(Bang.Entities.NeverwayComponentTypes.CurrentlyPressingTracker);
        public static Road.Components.CurrentlyPressingTrackerComponent GetUniqueCurrentlyPressingTracker(this World w) => w.GetUnique<Road.Components.CurrentlyPressingTrackerComponent>(Bang.Entities.NeverwayComponentTypes.CurrentlyPressingTracker);
        
        /// <summary>
        /// Separate from the Blueprint pair: the type is DisassembleBlueprintComponent and the key
        /// is NeverwayComponentTypes.DisassembleBlueprint.
        /// </summary>
        public static Road.Components.DisassembleBlueprintComponent? TryGetUniqueDisassembleBlueprint(this World w) => w.TryGetUnique<Road.Components.DisassembleBlueprintComponent>(Bang.Entities.NeverwayComponentTypes.DisassembleBlueprint);
        public static Road.Components.DisassembleBlueprintComponent GetUniqueDisassembleBlueprint(this World w) => w.GetUnique<Road.Components.DisassembleBlueprintComponent>(Bang.Entities.NeverwayComponentTypes.DisassembleBlueprint);
        
        /// <summary>
        /// DoNotFade and DoNotShowPauseUi share a prefix but are distinct components with distinct
        /// keys. A copy-paste slip between them would still compile as long as type and key both
        /// exist, so check each name in full.
        /// </summary>
        public static Road.Components.DoNotFadeComponent? TryGetUniqueDoNotFade(this World w) => w.TryGetUnique<Road.Components.DoNotFadeComponent>(Bang.Entities.NeverwayComponentTypes.DoNotFade);
        public static Road.Components.DoNotFadeComponent GetUniqueDoNotFade(this World w) => w.GetUnique<Road.Components.DoNotFadeComponent>(Bang.Entities.NeverwayComponentTypes.DoNotFade);
        
        /// <summary>
        /// Pair keyed by DoNotShowPauseUi. The Try form suits callers that only react when this
        /// singleton is present; the plain form is for callers that require it.
        /// </summary>
        public static Road.Components.DoNotShowPauseUiComponent? TryGetUniqueDoNotShowPauseUi(this World w) => w.TryGetUnique<Road.Components.DoNotShowPauseUiComponent>(Bang.Entities.NeverwayComponentTypes.DoNotShowPauseUi);
        public static Road.Components.DoNotShowPauseUiComponent GetUniqueDoNotShowPauseUi(this World w) => w.GetUnique<Road.Components.DoNotShowPauseUiComponent>(Bang.Entities.NeverwayComponentTypes.DoNotShowPauseUi);
        
        /// <summary>
        /// FadeScreenAsGlitch is a different component from GlitchScreen further down, even though
        /// both names contain Glitch; each pair uses its own type and key.
        /// </summary>
        public static Road.Components.FadeScreenAsGlitchComponent? TryGetUniqueFadeScreenAsGlitch(this World w) => w.TryGetUnique<Road.Components.FadeScreenAsGlitchComponent>(Bang.Entities.NeverwayComponentTypes.FadeScreenAsGlitch);
        public static Road.Components.FadeScreenAsGlitchComponent GetUniqueFadeScreenAsGlitch(this World w) => w.GetUnique<Road.Components.FadeScreenAsGlitchComponent>(Bang.Entities.NeverwayComponentTypes.FadeScreenAsGlitch);
        
        /// <summary>
        /// Keyed by FangUiBalloon, with the component type taken directly from Road.Components.
        /// </summary>
        public static Road.Components.FangUiBalloonComponent? TryGetUniqueFangUiBalloon(this World w) => w.TryGetUnique<Road.Components.FangUiBalloonComponent>(Bang.Entities.NeverwayComponentTypes.FangUiBalloon);
        public static Road.Components.FangUiBalloonComponent GetUniqueFangUiBalloon(this World w) => w.GetUnique<Road.Components.FangUiBalloonComponent>(Bang.Entities.NeverwayComponentTypes.FangUiBalloon);
        
        /// <summary>
        /// This component type lives in Road.Components.Util, so its qualified name carries the
        /// Util segment that most entries lack. The key is still the plain FastTransitionRecall
        /// member of NeverwayComponentTypes.
        /// </summary>
        public static Road.Components.Util.FastTransitionRecallComponent? TryGetUniqueFastTransitionRecall(this World w) => w.TryGetUnique<Road.Components.Util.FastTransitionRecallComponent>(Bang.Entities.NeverwayComponentTypes.FastTransitionRecall);
        public static Road.Components.Util.FastTransitionRecallComponent GetUniqueFastTransitionRecall(this World w) => w.GetUnique<Road.Components.Util.FastTransitionRecallComponent>(Bang.Entities.NeverwayComponentTypes.FastTransitionRecall);
        
        /// <summary>
        /// Standard pair whose component type sits directly in Road.Components; the key member has
        /// the same short name as the type minus the Component suffix, like the other entries.
        /// </summary>
        public static Road.Components.FionaBedComponent? TryGetUniqueFionaBed(this World w) => w.TryGetUnique<Road.Components.FionaBedComponent>(Bang.Entities.NeverwayComponentTypes.FionaBed);
        public static Road.Components.FionaBedComponent GetUniqueFionaBed(this World w) => w.GetUnique<Road.Components.FionaBedComponent>(Bang.Entities.NeverwayComponentTypes.FionaBed);
        
        /// <summary>
        /// Keyed by FlickeringFlame. The same type and key appear again in the entity block, where
        /// the accessor returns the holder instead of the component.
        /// </summary>
        public static Road.Components.FlickeringFlameComponent? TryGetUniqueFlickeringFlame(this World w) => w.TryGetUnique<Road.Components.FlickeringFlameComponent>(Bang.Entities.NeverwayComponentTypes.FlickeringFlame);
        public static Road.Components.FlickeringFlameComponent GetUniqueFlickeringFlame(this World w) => w.GetUnique<Road.Components.FlickeringFlameComponent>(Bang.Entities.NeverwayComponentTypes.FlickeringFlame);
        
        /// <summary>
        /// ForceClothes and ForcePauseMenu are adjacent only through sorting; each has its own key.
        /// </summary>
        public static Road.Components.ForceClothesComponent? TryGetUniqueForceClothes(this World w) => w.TryGetUnique<Road.Components.ForceClothesComponent>(Bang.Entities.NeverwayComponentTypes.ForceClothes);
        public static Road.Components.ForceClothesComponent GetUniqueForceClothes(this World w) => w.GetUnique<Road.Components.ForceClothesComponent>(Bang.Entities.NeverwayComponentTypes.ForceClothes);
        
        /// <summary>
        /// Pair keyed by ForcePauseMenu. QueuePauseMenuOnResume and PauseMenuInfo, further down,
        /// are separate components with separate keys.
        /// </summary>
        public static Road.Components.ForcePauseMenuComponent? TryGetUniqueForcePauseMenu(this World w) => w.TryGetUnique<Road.Components.ForcePauseMenuComponent>(Bang.Entities.NeverwayComponentTypes.ForcePauseMenu);
        public static Road.Components.ForcePauseMenuComponent GetUniqueForcePauseMenu(this World w) => w.GetUnique<Road.Components.ForcePauseMenuComponent>(Bang.Entities.NeverwayComponentTypes.ForcePauseMenu);
        
        /// <summary>
        /// Keyed by FullCutsceneShown, type from Road.Components.
        /// </summary>
        public static Road.Components.FullCutsceneShownComponent? TryGetUniqueFullCutsceneShown(this World w) => w.TryGetUnique<Road.Components.FullCutsceneShownComponent>(Bang.Entities.NeverwayComponentTypes.FullCutsceneShown);
        public static Road.Components.FullCutsceneShownComponent GetUniqueFullCutsceneShown(this World w) => w.GetUnique<Road.Components.FullCutsceneShownComponent>(Bang.Entities.NeverwayComponentTypes.FullCutsceneShown);
        
        /// <summary>
        /// GlitchScreen pair; not to be confused with FadeScreenAsGlitch above, which has its own
        /// type and key.
        /// </summary>
        public static Road.Components.GlitchScreenComponent? TryGetUniqueGlitchScreen(this World w) => w.TryGetUnique<Road.Components.GlitchScreenComponent>(Bang.Entities.NeverwayComponentTypes.GlitchScreen);
        public static Road.Components.GlitchScreenComponent GetUniqueGlitchScreen(this World w) => w.GetUnique<Road.Components.GlitchScreenComponent>(Bang.Entities.NeverwayComponentTypes.GlitchScreen);
        
        /// <summary>
        /// Keyed by HealthHud, type directly in Road.Components. HideHealthByDefault, next, comes
        /// from a different namespace.
        /// </summary>
        public static Road.Components.HealthHudComponent? TryGetUniqueHealthHud(this World w) => w.TryGetUnique<Road.Components.HealthHudComponent>(Bang.Entities.NeverwayComponentTypes.HealthHud);
        public static Road.Components.HealthHudComponent GetUniqueHealthHud(this World w) => w.GetUnique<Road.Components.HealthHudComponent>(Bang.Entities.NeverwayComponentTypes.HealthHud);
        
        /// <summary>
        /// Here Player is a namespace segment, Road.Components.Player, and it holds
        /// HideHealthByDefaultComponent. It is unrelated to Road.Components.PlayerComponent, whose
        /// accessors come later; spelling the full name keeps the two apart.
        /// </summary>
        public static Road.Components.Player.HideHealthByDefaultComponent? TryGetUniqueHideHealthByDefault(this World w) => w.TryGetUnique<Road.Components.Player.HideHealthByDefaultComponent>(Bang.Entities.NeverwayComponentTypes.HideHealthByDefault);
        public static Road.Components.Player.HideHealthByDefaultComponent GetUniqueHideHealthByDefault(this World w) => w.GetUnique<Road.Components.Player.HideHealthByDefaultComponent>(Bang.Entities.NeverwayComponentTypes.HideHealthByDefault);
        
        /// <summary>
        /// This component type lives in Road.Components.Ui, as do ShowTodo and UnfoldBuff further
        /// down. The key still comes from NeverwayComponentTypes.HideHud.
        /// </summary>
        public static Road.Components.Ui.HideHudComponent? TryGetUniqueHideHud(this World w) => w.TryGetUnique<Road.Components.Ui.HideHudComponent>(Bang.Entities.NeverwayComponentTypes.HideHud);
        public static Road.Components.Ui.HideHudComponent GetUniqueHideHud(this World w) => w.GetUnique<Road.Components.Ui.HideHudComponent>(Bang.Entities.NeverwayComponentTypes.HideHud);
        
        /// <summary>
        /// Keyed by IsSaving. Callers wanting to check whether this singleton exists can use the
        /// Try form and test its result instead of requiring it through the plain form.
        /// </summary>
        public static Road.Components.IsSavingComponent? TryGetUniqueIsSaving(this World w) => w.TryGetUnique<Road.Components.IsSavingComponent>(Bang.Entities.NeverwayComponentTypes.IsSaving);
        public static Road.Components.IsSavingComponent GetUniqueIsSaving(this World w) => w.GetUnique<Road.Components.IsSavingComponent>(Bang.Entities.NeverwayComponentTypes.IsSaving);
        
        /// <summary>
        /// Pair keyed by LineReaction, type directly in Road.Components.
        /// </summary>
        public static Road.Components.LineReactionComponent? TryGetUniqueLineReaction(this World w) => w.TryGetUnique<Road.Components.LineReactionComponent>(Bang.Entities.NeverwayComponentTypes.LineReaction);
        public static Road.Components.LineReactionComponent GetUniqueLineReaction(this World w) => w.GetUnique<Road.Components.LineReactionComponent>(Bang.Entities.NeverwayComponentTypes.LineReaction);
        
        /// <summary>
        /// Keyed by MapRespawnerProperties; unrelated to AllEnemiesRespawnerTracker near the top
        /// despite the shared word.
        /// </summary>
        public static Road.Components.MapRespawnerPropertiesComponent? TryGetUniqueMapRespawnerProperties(this World w) => w.TryGetUnique<Road.Components.MapRespawnerPropertiesComponent>(Bang.Entities.NeverwayComponentTypes.MapRespawnerProperties);
        public static Road.Components.MapRespawnerPropertiesComponent GetUniqueMapRespawnerProperties(this World w) => w.GetUnique<Road.Components.MapRespawnerPropertiesComponent>(Bang.Entities.NeverwayComponentTypes.MapRespawnerProperties);
        
        /// <summary>
        /// Keyed by MessagePrompt. As with each entry, the plain accessor's name differs from the
        /// Try accessor's only by the missing Try prefix.
        /// </summary>
        public static Road.Components.MessagePromptComponent? TryGetUniqueMessagePrompt(this World w) => w.TryGetUnique<Road.Components.MessagePromptComponent>(Bang.Entities.NeverwayComponentTypes.MessagePrompt);
        public static Road.Components.MessagePromptComponent GetUniqueMessagePrompt(this World w) => w.GetUnique<Road.Components.MessagePromptComponent>(Bang.Entities.NeverwayComponentTypes.MessagePrompt);
        
        /// <summary>
        /// NoRainAllowed pair, type directly in Road.Components.
        /// </summary>
        public static Road.Components.NoRainAllowedComponent? TryGetUniqueNoRainAllowed(this World w) => w.TryGetUnique<Road.Components.NoRainAllowedComponent>(Bang.Entities.NeverwayComponentTypes.NoRainAllowed);
        public static Road.Components.NoRainAllowedComponent GetUniqueNoRainAllowed(this World w) => w.GetUnique<Road.Components.NoRainAllowedComponent>(Bang.Entities.NeverwayComponentTypes.NoRainAllowed);
        
        /// <summary>
        /// Keyed by PauseMenuInfo; separate from ForcePauseMenu and QueuePauseMenuOnResume, which
        /// have their own keys.
        /// </summary>
        public static Road.Components.PauseMenuInfoComponent? TryGetUniquePauseMenuInfo(this World w) => w.TryGetUnique<Road.Components.PauseMenuInfoComponent>(Bang.Entities.NeverwayComponentTypes.PauseMenuInfo);
        public static Road.Components.PauseMenuInfoComponent GetUniquePauseMenuInfo(this World w) => w.GetUnique<Road.Components.PauseMenuInfoComponent>(Bang.Entities.NeverwayComponentTypes.PauseMenuInfo);
        
        /// <summary>
        /// Worked example: world.GetUniquePlayer() expands to
        /// w.GetUnique&lt;Road.Components.PlayerComponent&gt;(NeverwayComponentTypes.Player). The
        /// type sits directly in Road.Components, not in the Road.Components.Player namespace used
        /// for HideHealthByDefault.
        /// </summary>
        public static Road.Components.PlayerComponent? TryGetUniquePlayer(this World w) => w.TryGetUnique<Road.Components.PlayerComponent>(Bang.Entities.NeverwayComponentTypes.Player);
        public static Road.Components.PlayerComponent GetUniquePlayer(this World w) => w.GetUnique<Road.Components.PlayerComponent>(Bang.Entities.NeverwayComponentTypes.Player);
        
        /// <summary>
        /// PocketQuickSkill and PocketSkill are two components with two keys. Sorting puts the
        /// longer name first here because Q comes before S.
        /// </summary>
        public static Road.Components.PocketQuickSkillComponent? TryGetUniquePocketQuickSkill(this World w) => w.TryGetUnique<Road.Components.PocketQuickSkillComponent>(Bang.Entities.NeverwayComponentTypes.PocketQuickSkill);
        public static Road.Components.PocketQuickSkillComponent GetUniquePocketQuickSkill(this World w) => w.GetUnique<Road.Components.PocketQuickSkillComponent>(Bang.Entities.NeverwayComponentTypes.PocketQuickSkill);
        
        /// <summary>
        /// Keyed by PocketSkill. SwordSkill further down is yet another separate component.
        /// </summary>
        public static Road.Components.PocketSkillComponent? TryGetUniquePocketSkill(this World w) => w.TryGetUnique<Road.Components.PocketSkillComponent>(Bang.Entities.NeverwayComponentTypes.PocketSkill);
        public static Road.Components.PocketSkillComponent GetUniquePocketSkill(this World w) => w.GetUnique<Road.Components.PocketSkillComponent>(Bang.Entities.NeverwayComponentTypes.PocketSkill);
        
        /// <summary>
        /// Keyed by QueuePauseMenuOnResume, type from Road.Components.
        /// </summary>
        public static Road.Components.QueuePauseMenuOnResumeComponent? TryGetUniqueQueuePauseMenuOnResume(this World w) => w.TryGetUnique<Road.Components.QueuePauseMenuOnResumeComponent>(Bang.Entities.NeverwayComponentTypes.QueuePauseMenuOnResume);
        public static Road.Components.QueuePauseMenuOnResumeComponent GetUniqueQueuePauseMenuOnResume(this World w) => w.GetUnique<Road.Components.QueuePauseMenuOnResumeComponent>(Bang.Entities.NeverwayComponentTypes.QueuePauseMenuOnResume);
        
        /// <summary>
        /// RoutineManager pair; as everywhere in this class, the extension form only forwards to
        /// World and adds no checks of its own.
        /// </summary>
        public static Road.Components.RoutineManagerComponent? TryGetUniqueRoutineManager(this World w) => w.TryGetUnique<Road.Components.RoutineManagerComponent>(Bang.Entities.NeverwayComponentTypes.RoutineManager);
        public static Road.Components.RoutineManagerComponent GetUniqueRoutineManager(this World w) => w.GetUnique<Road.Components.RoutineManagerComponent>(Bang.Entities.NeverwayComponentTypes.RoutineManager);
        
        /// <summary>
        /// Keyed by ScenarioKind, type directly in Road.Components.
        /// </summary>
        public static Road.Components.ScenarioKindComponent? TryGetUniqueScenarioKind(this World w) => w.TryGetUnique<Road.Components.ScenarioKindComponent>(Bang.Entities.NeverwayComponentTypes.ScenarioKind);
        public static Road.Components.ScenarioKindComponent GetUniqueScenarioKind(this World w) => w.GetUnique<Road.Components.ScenarioKindComponent>(Bang.Entities.NeverwayComponentTypes.ScenarioKind);
        
        /// <summary>
        /// Keyed by ShowEndOfDaySummary. ShowTodo, next, has the same prefix but comes from the Ui
        /// namespace.
        /// </summary>
        public static Road.Components.ShowEndOfDaySummaryComponent? TryGetUniqueShowEndOfDaySummary(this World w) => w.TryGetUnique<Road.Components.ShowEndOfDaySummaryComponent>(Bang.Entities.NeverwayComponentTypes.ShowEndOfDaySummary);
        public static Road.Components.ShowEndOfDaySummaryComponent GetUniqueShowEndOfDaySummary(this World w) => w.GetUnique<Road.Components.ShowEndOfDaySummaryComponent>(Bang.Entities.NeverwayComponentTypes.ShowEndOfDaySummary);
        
        /// <summary>
        /// This component type lives in Road.Components.Ui; the key is
        /// NeverwayComponentTypes.ShowTodo.
        /// </summary>
        public static Road.Components.Ui.ShowTodoComponent? TryGetUniqueShowTodo(this World w) => w.TryGetUnique<Road.Components.Ui.ShowTodoComponent>(Bang.Entities.NeverwayComponentTypes.ShowTodo);
        public static Road.Components.Ui.ShowTodoComponent GetUniqueShowTodo(this World w) => w.GetUnique<Road.Components.Ui.ShowTodoComponent>(Bang.Entities.NeverwayComponentTypes.ShowTodo);
        
        /// <summary>
        /// StopDayTime and StopPauseOrInteractions are adjacent through sorting but are separate
        /// components.
        /// </summary>
        public static Road.Components.StopDayTimeComponent? TryGetUniqueStopDayTime(this World w) => w.TryGetUnique<Road.Components.StopDayTimeComponent>(Bang.Entities.NeverwayComponentTypes.StopDayTime);
        public static Road.Components.StopDayTimeComponent GetUniqueStopDayTime(this World w) => w.GetUnique<Road.Components.StopDayTimeComponent>(Bang.Entities.NeverwayComponentTypes.StopDayTime);
        
        /// <summary>
        /// Keyed by StopPauseOrInteractions, type directly in Road.Components.
        /// </summary>
        public static Road.Components.StopPauseOrInteractionsComponent? TryGetUniqueStopPauseOrInteractions(this World w) => w.TryGetUnique<Road.Components.StopPauseOrInteractionsComponent>(Bang.Entities.NeverwayComponentTypes.StopPauseOrInteractions);
        public static Road.Components.StopPauseOrInteractionsComponent GetUniqueStopPauseOrInteractions(this World w) => w.GetUnique<Road.Components.StopPauseOrInteractionsComponent>(Bang.Entities.NeverwayComponentTypes.StopPauseOrInteractions);
        
        /// <summary>
        /// This component type lives in Road.Components.Dialogues, which sets it apart from
        /// SwordSkillComponent on the next pair, whose type sits directly in Road.Components. Both
        /// keys are distinct NeverwayComponentTypes members.
        /// </summary>
        public static Road.Components.Dialogues.SwordComponent? TryGetUniqueSword(this World w) => w.TryGetUnique<Road.Components.Dialogues.SwordComponent>(Bang.Entities.NeverwayComponentTypes.Sword);
        public static Road.Components.Dialogues.SwordComponent GetUniqueSword(this World w) => w.GetUnique<Road.Components.Dialogues.SwordComponent>(Bang.Entities.NeverwayComponentTypes.Sword);
        
        /// <summary>
        /// Keyed by SwordSkill. Its type's namespace differs from Sword's, so copying the Sword
        /// pair and renaming only the short name would not compile.
        /// </summary>
        public static Road.Components.SwordSkillComponent? TryGetUniqueSwordSkill(this World w) => w.TryGetUnique<Road.Components.SwordSkillComponent>(Bang.Entities.NeverwayComponentTypes.SwordSkill);
        public static Road.Components.SwordSkillComponent GetUniqueSwordSkill(this World w) => w.GetUnique<Road.Components.SwordSkillComponent>(Bang.Entities.NeverwayComponentTypes.SwordSkill);
        
        /// <summary>
        /// Keyed by TutorialWatcher, type from Road.Components.
        /// </summary>
        public static Road.Components.TutorialWatcherComponent? TryGetUniqueTutorialWatcher(this World w) => w.TryGetUnique<Road.Components.TutorialWatcherComponent>(Bang.Entities.NeverwayComponentTypes.TutorialWatcher);
        public static Road.Components.TutorialWatcherComponent GetUniqueTutorialWatcher(this World w) => w.GetUnique<Road.Components.TutorialWatcherComponent>(Bang.Entities.NeverwayComponentTypes.TutorialWatcher);
        
        /// <summary>
        /// Third of the entries whose type lives in Road.Components.Ui; keyed by UnfoldBuff.
        /// </summary>
        public static Road.Components.Ui.UnfoldBuffComponent? TryGetUniqueUnfoldBuff(this World w) => w.TryGetUnique<Road.Components.Ui.UnfoldBuffComponent>(Bang.Entities.NeverwayComponentTypes.UnfoldBuff);
        public static Road.Components.Ui.UnfoldBuffComponent GetUniqueUnfoldBuff(this World w) => w.GetUnique<Road.Components.Ui.UnfoldBuffComponent>(Bang.Entities.NeverwayComponentTypes.UnfoldBuff);
        
        /// <summary>
        /// Keyed by WorkbenchNotificationTracker, type directly in Road.Components.
        /// </summary>
        public static Road.Components.WorkbenchNotificationTrackerComponent? TryGetUniqueWorkbenchNotificationTracker(this World w) => w.TryGetUnique<Road.Components.WorkbenchNotificationTrackerComponent>(Bang.Entities.NeverwayComponentTypes.WorkbenchNotificationTracker);
        public static Road.Components.WorkbenchNotificationTrackerComponent GetUniqueWorkbenchNotificationTracker(this World w) => w.GetUnique<Road.Components.WorkbenchNotificationTrackerComponent>(Bang.Entities.NeverwayComponentTypes.WorkbenchNotificationTracker);
        
        /// <summary>
        /// This component type lives in Road.Components.Effects, the only Effects namespace used in
        /// the class. The key is NeverwayComponentTypes.WorldCustomPalette.
        /// </summary>
        public static Road.Components.Effects.WorldCustomPaletteComponent? TryGetUniqueWorldCustomPalette(this World w) => w.TryGetUnique<Road.Components.Effects.WorldCustomPaletteComponent>(Bang.Entities.NeverwayComponentTypes.WorldCustomPalette);
        public static Road.Components.Effects.WorldCustomPaletteComponent GetUniqueWorldCustomPalette(this World w) => w.GetUnique<Road.Components.Effects.WorldCustomPaletteComponent>(Bang.Entities.NeverwayComponentTypes.WorldCustomPalette);
        
        /// <summary>
        /// Last entry of the component block. Adding a new component means adding a pair here in
        /// alphabetical order and a matching entity pair in the second block.
        /// </summary>
        public static Road.Components.ZoomComponent? TryGetUniqueZoom(this World w) => w.TryGetUnique<Road.Components.ZoomComponent>(Bang.Entities.NeverwayComponentTypes.Zoom);
        public static Road.Components.ZoomComponent GetUniqueZoom(this World w) => w.GetUnique<Road.Components.ZoomComponent>(Bang.Entities.NeverwayComponentTypes.Zoom);
        
        /// <summary>
        /// Start of the entity block: the same components in the same order, now calling
        /// TryGetUniqueEntity and GetUniqueEntity. These take the same generic argument and key but
        /// are declared to return the Bang.Entities.Entity that holds the component. Use them when
        /// the caller needs the holder itself, not just the component value.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityAdvanceTimeUiShowing(this World w) => w.TryGetUniqueEntity<Road.Components.AdvanceTimeUiShowingComponent>(Bang.Entities.NeverwayComponentTypes.AdvanceTimeUiShowing);
        /// <summary>
        /// Worked example: world.GetUniqueEntityAdvanceTimeUiShowing() expands to
        /// w.GetUniqueEntity&lt;Road.Components.AdvanceTimeUiShowingComponent&gt;(NeverwayComponentTypes.AdvanceTimeUiShowing).
        /// Both forms in this block declare Entity as the return type; they differ only in which
        /// World method they call.
        /// </summary>
        public static Bang.Entities.Entity GetUniqueEntityAdvanceTimeUiShowing(this World w) => w.GetUniqueEntity<Road.Components.AdvanceTimeUiShowingComponent>(Bang.Entities.NeverwayComponentTypes.AdvanceTimeUiShowing);
        
        /// <summary>
        /// Entity holder for the component read by GetUniqueAllEnemiesDeathTracker; the type and
        /// key must stay identical to that pair.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityAllEnemiesDeathTracker(this World w) => w.TryGetUniqueEntity<Road.Components.AllEnemiesDeathTrackerComponent>(Bang.Entities.NeverwayComponentTypes.AllEnemiesDeathTracker);
        public static Bang.Entities.Entity GetUniqueEntityAllEnemiesDeathTracker(this World w) => w.GetUniqueEntity<Road.Components.AllEnemiesDeathTrackerComponent>(Bang.Entities.NeverwayComponentTypes.AllEnemiesDeathTracker);
        
        /// <summary>
        /// Holder lookup keyed by AllEnemiesRespawnerTracker, mirroring the component pair in the
        /// first block.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityAllEnemiesRespawnerTracker(this World w) => w.TryGetUniqueEntity<Road.Components.AllEnemiesRespawnerTrackerComponent>(Bang.Entities.NeverwayComponentTypes.AllEnemiesRespawnerTracker);
        public static Bang.Entities.Entity GetUniqueEntityAllEnemiesRespawnerTracker(this World w) => w.GetUniqueEntity<Road.Components.AllEnemiesRespawnerTrackerComponent>(Bang.Entities.NeverwayComponentTypes.AllEnemiesRespawnerTracker);
        
        /// <summary>
        /// Entity pair keyed by BarducManager; same spelling as the component pair so both blocks
        /// stay in step.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityBarducManager(this World w) => w.TryGetUniqueEntity<Road.Components.BarducManagerComponent>(Bang.Entities.NeverwayComponentTypes.BarducManager);
        public static Bang.Entities.Entity GetUniqueEntityBarducManager(this World w) => w.GetUniqueEntity<Road.Components.BarducManagerComponent>(Bang.Entities.NeverwayComponentTypes.BarducManager);
        
        /// <summary>
        /// As in the component block, the type argument carries the Road.Systems namespace here
        /// rather than Road.Components.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityBlockDialogueAdvanceOrCancel(this World w) => w.TryGetUniqueEntity<Road.Systems.BlockDialogueAdvanceOrCancelComponent>(Bang.Entities.NeverwayComponentTypes.BlockDialogueAdvanceOrCancel);
        public static Bang.Entities.Entity GetUniqueEntityBlockDialogueAdvanceOrCancel(this World w) => w.GetUniqueEntity<Road.Systems.BlockDialogueAdvanceOrCancelComponent>(Bang.Entities.NeverwayComponentTypes.BlockDialogueAdvanceOrCancel);
        
        /// <summary>
        /// Entity pair for BlockPlayerDeath. It is only useful if the component accessors and these
        /// agree on type and key.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityBlockPlayerDeath(this World w) => w.TryGetUniqueEntity<Road.Components.BlockPlayerDeathComponent>(Bang.Entities.NeverwayComponentTypes.BlockPlayerDeath);
        public static Bang.Entities.Entity GetUniqueEntityBlockPlayerDeath(this World w) => w.GetUniqueEntity<Road.Components.BlockPlayerDeathComponent>(Bang.Entities.NeverwayComponentTypes.BlockPlayerDeath);
        
        /// <summary>
        /// Holder of the Blueprint singleton, distinct from the DisassembleBlueprint holder below.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityBlueprint(this World w) => w.TryGetUniqueEntity<Road.Components.BlueprintComponent>(Bang.Entities.NeverwayComponentTypes.Blueprint);
        public static Bang.Entities.Entity GetUniqueEntityBlueprint(this World w) => w.GetUniqueEntity<Road.Components.BlueprintComponent>(Bang.Entities.NeverwayComponentTypes.Blueprint);
        
        /// <summary>
        /// Worked example: world.GetUniqueEntityCart() is
        /// w.GetUniqueEntity&lt;Road.Components.CartComponent&gt;(NeverwayComponentTypes.Cart), the
        /// entity-returning counterpart of GetUniqueCart.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityCart(this World w) => w.TryGetUniqueEntity<Road.Components.CartComponent>(Bang.Entities.NeverwayComponentTypes.Cart);
        public static Bang.Entities.Entity GetUniqueEntityCart(this World w) => w.GetUniqueEntity<Road.Components.CartComponent>(Bang.Entities.NeverwayComponentTypes.Cart);
        
        /// <summary>
        /// Entity pair keyed by CinematicBorder; CinematicTracker's holder follows on the next
        /// pair.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityCinematicBorder(this World w) => w.TryGetUniqueEntity<Road.Components.CinematicBorderComponent>(Bang.Entities.NeverwayComponentTypes.CinematicBorder);
        public static Bang.Entities.Entity GetUniqueEntityCinematicBorder(this World w) => w.GetUniqueEntity<Road.Components.CinematicBorderComponent>(Bang.Entities.NeverwayComponentTypes.CinematicBorder);
        
        /// <summary>
        /// Holder lookup keyed by CinematicTracker.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityCinematicTracker(this World w) => w.TryGetUniqueEntity<Road.Components.CinematicTrackerComponent>(Bang.Entities.NeverwayComponentTypes.CinematicTracker);
        public static Bang.Entities.Entity GetUniqueEntityCinematicTracker(this World w) => w.GetUniqueEntity<Road.Components.CinematicTrackerComponent>(Bang.Entities.NeverwayComponentTypes.CinematicTracker);
        
        /// <summary>
        /// Entity pair keyed by CurrentlyPressingTracker, type directly in Road.Components.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityCurrentlyPressingTracker(this World w) => w.TryGetUniqueEntity<Road.Components.CurrentlyPressingTrackerComponent>(Bang.Entities.NeverwayComponentTypes.CurrentlyPressingTracker);
        public static Bang.Entities.Entity GetUniqueEntityCurrentlyPressingTracker(this World w) => w.GetUniqueEntity<Road.Components.CurrentlyPressingTrackerComponent>(Bang.Entities.NeverwayComponentTypes.CurrentlyPressingTracker);
        
        /// <summary>
        /// Holder of the DisassembleBlueprint component, keyed separately from Blueprint.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityDisassembleBlueprint(this World w) => w.TryGetUniqueEntity<Road.Components.DisassembleBlueprintComponent>(Bang.Entities.NeverwayComponentTypes.DisassembleBlueprint);
        public static Bang.Entities.Entity GetUniqueEntityDisassembleBlueprint(this World w) => w.GetUniqueEntity<Road.Components.DisassembleBlueprintComponent>(Bang.Entities.NeverwayComponentTypes.DisassembleBlueprint);
        
        /// <summary>
        /// Entity pairs for DoNotFade and then DoNotShowPauseUi follow the same order as in the
        /// component block.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityDoNotFade(this World w) => w.TryGetUniqueEntity<Road.Components.DoNotFadeComponent>(Bang.Entities.NeverwayComponentTypes.DoNotFade);
        public static Bang.Entities.Entity GetUniqueEntityDoNotFade(this World w) => w.GetUniqueEntity<Road.Components.DoNotFadeComponent>(Bang.Entities.NeverwayComponentTypes.DoNotFade);
        
        /// <summary>
        /// Holder lookup keyed by DoNotShowPauseUi.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityDoNotShowPauseUi(this World w) => w.TryGetUniqueEntity<Road.Components.DoNotShowPauseUiComponent>(Bang.Entities.NeverwayComponentTypes.DoNotShowPauseUi);
        public static Bang.Entities.Entity GetUniqueEntityDoNotShowPauseUi(this World w) => w.GetUniqueEntity<Road.Components.DoNotShowPauseUiComponent>(Bang.Entities.NeverwayComponentTypes.DoNotShowPauseUi);
        
        /// <summary>
        /// Holder lookup keyed by FadeScreenAsGlitch; GlitchScreen's holder comes later, under G.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityFadeScreenAsGlitch(this World w) => w.TryGetUniqueEntity<Road.Components.FadeScreenAsGlitchComponent>(Bang.Entities.NeverwayComponentTypes.FadeScreenAsGlitch);
        public static Bang.Entities.Entity GetUniqueEntityFadeScreenAsGlitch(this World w) => w.GetUniqueEntity<Road.Components.FadeScreenAsGlitchComponent>(Bang.Entities.NeverwayComponentTypes.FadeScreenAsGlitch);
        
        /// <summary>
        /// Entity pair keyed by FangUiBalloon.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityFangUiBalloon(this World w) => w.TryGetUniqueEntity<Road.Components.FangUiBalloonComponent>(Bang.Entities.NeverwayComponentTypes.FangUiBalloon);
        public static Bang.Entities.Entity GetUniqueEntityFangUiBalloon(this World w) => w.GetUniqueEntity<Road.Components.FangUiBalloonComponent>(Bang.Entities.NeverwayComponentTypes.FangUiBalloon);
        
        /// <summary>
        /// The type argument keeps the Util segment,
        /// Road.Components.Util.FastTransitionRecallComponent, as in the component block.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityFastTransitionRecall(this World w) => w.TryGetUniqueEntity<Road.Components.Util.FastTransitionRecallComponent>(Bang.Entities.NeverwayComponentTypes.FastTransitionRecall);
        public static Bang.Entities.Entity GetUniqueEntityFastTransitionRecall(this World w) => w.GetUniqueEntity<Road.Components.Util.FastTransitionRecallComponent>(Bang.Entities.NeverwayComponentTypes.FastTransitionRecall);
        
        /// <summary>
        /// Entity pair whose type sits directly in Road.Components; same key as its component pair.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityFionaBed(this World w) => w.TryGetUniqueEntity<Road.Components.FionaBedComponent>(Bang.Entities.NeverwayComponentTypes.FionaBed);
        public static Bang.Entities.Entity GetUniqueEntityFionaBed(this World w) => w.GetUniqueEntity<Road.Components.FionaBedComponent>(Bang.Entities.NeverwayComponentTypes.FionaBed);
        
        /// <summary>
        /// Holder lookup keyed by FlickeringFlame.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityFlickeringFlame(this World w) => w.TryGetUniqueEntity<Road.Components.FlickeringFlameComponent>(Bang.Entities.NeverwayComponentTypes.FlickeringFlame);
        public static Bang.Entities.Entity GetUniqueEntityFlickeringFlame(this World w) => w.GetUniqueEntity<Road.Components.FlickeringFlameComponent>(Bang.Entities.NeverwayComponentTypes.FlickeringFlame);
        
        /// <summary>
        /// Entity pair keyed by ForceClothes.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityForceClothes(this World w) => w.TryGetUniqueEntity<Road.Components.ForceClothesComponent>(Bang.Entities.NeverwayComponentTypes.ForceClothes);
        public static Bang.Entities.Entity GetUniqueEntityForceClothes(this World w) => w.GetUniqueEntity<Road.Components.ForceClothesComponent>(Bang.Entities.NeverwayComponentTypes.ForceClothes);
        
        /// <summary>
        /// Holder lookup keyed by ForcePauseMenu.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityForcePauseMenu(this World w) => w.TryGetUniqueEntity<Road.Components.ForcePauseMenuComponent>(Bang.Entities.NeverwayComponentTypes.ForcePauseMenu);
        public static Bang.Entities.Entity GetUniqueEntityForcePauseMenu(this World w) => w.GetUniqueEntity<Road.Components.ForcePauseMenuComponent>(Bang.Entities.NeverwayComponentTypes.ForcePauseMenu);
        
        /// <summary>
        /// Entity pair keyed by FullCutsceneShown.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityFullCutsceneShown(this World w) => w.TryGetUniqueEntity<Road.Components.FullCutsceneShownComponent>(Bang.Entities.NeverwayComponentTypes.FullCutsceneShown);
        public static Bang.Entities.Entity GetUniqueEntityFullCutsceneShown(this World w) => w.GetUniqueEntity<Road.Components.FullCutsceneShownComponent>(Bang.Entities.NeverwayComponentTypes.FullCutsceneShown);
        
        /// <summary>
        /// Holder of the GlitchScreen component.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityGlitchScreen(this World w) => w.TryGetUniqueEntity<Road.Components.GlitchScreenComponent>(Bang.Entities.NeverwayComponentTypes.GlitchScreen);
        public static Bang.Entities.Entity GetUniqueEntityGlitchScreen(this World w) => w.GetUniqueEntity<Road.Components.GlitchScreenComponent>(Bang.Entities.NeverwayComponentTypes.GlitchScreen);
        
        /// <summary>
        /// Entity pair keyed by HealthHud.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityHealthHud(this World w) => w.TryGetUniqueEntity<Road.Components.HealthHudComponent>(Bang.Entities.NeverwayComponentTypes.HealthHud);
        public static Bang.Entities.Entity GetUniqueEntityHealthHud(this World w) => w.GetUniqueEntity<Road.Components.HealthHudComponent>(Bang.Entities.NeverwayComponentTypes.HealthHud);
        
        /// <summary>
        /// Type argument from the Road.Components.Player namespace, matching the component accessor
        /// for HideHealthByDefault.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityHideHealthByDefault(this World w) => w.TryGetUniqueEntity<Road.Components.Player.HideHealthByDefaultComponent>(Bang.Entities.NeverwayComponentTypes.HideHealthByDefault);
        public static Bang.Entities.Entity GetUniqueEntityHideHealthByDefault(this World w) => w.GetUniqueEntity<Road.Components.Player.HideHealthByDefaultComponent>(Bang.Entities.NeverwayComponentTypes.HideHealthByDefault);
        
        /// <summary>
        /// Type argument from Road.Components.Ui, as in the component block for HideHud.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityHideHud(this World w) => w.TryGetUniqueEntity<Road.Components.Ui.HideHudComponent>(Bang.Entities.NeverwayComponentTypes.HideHud);
        public static Bang.Entities.Entity GetUniqueEntityHideHud(this World w) => w.GetUniqueEntity<Road.Components.Ui.HideHudComponent>(Bang.Entities.NeverwayComponentTypes.HideHud);
        
        /// <summary>
        /// Holder lookup keyed by IsSaving.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityIsSaving(this World w) => w.TryGetUniqueEntity<Road.Components.IsSavingComponent>(Bang.Entities.NeverwayComponentTypes.IsSaving);
        public static Bang.Entities.Entity GetUniqueEntityIsSaving(this World w) => w.GetUniqueEntity<Road.Components.IsSavingComponent>(Bang.Entities.NeverwayComponentTypes.IsSaving);
        
        /// <summary>
        /// Entity pair keyed by LineReaction.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityLineReaction(this World w) => w.TryGetUniqueEntity<Road.Components.LineReactionComponent>(Bang.Entities.NeverwayComponentTypes.LineReaction);
        public static Bang.Entities.Entity GetUniqueEntityLineReaction(this World w) => w.GetUniqueEntity<Road.Components.LineReactionComponent>(Bang.Entities.NeverwayComponentTypes.LineReaction);
        
        /// <summary>
        /// Holder lookup keyed by MapRespawnerProperties.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityMapRespawnerProperties(this World w) => w.TryGetUniqueEntity<Road.Components.MapRespawnerPropertiesComponent>(Bang.Entities.NeverwayComponentTypes.MapRespawnerProperties);
        public static Bang.Entities.Entity GetUniqueEntityMapRespawnerProperties(this World w) => w.GetUniqueEntity<Road.Components.MapRespawnerPropertiesComponent>(Bang.Entities.NeverwayComponentTypes.MapRespawnerProperties);
        
        /// <summary>
        /// Entity pair keyed by MessagePrompt.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityMessagePrompt(this World w) => w.TryGetUniqueEntity<Road.Components.MessagePromptComponent>(Bang.Entities.NeverwayComponentTypes.MessagePrompt);
        public static Bang.Entities.Entity GetUniqueEntityMessagePrompt(this World w) => w.GetUniqueEntity<Road.Components.MessagePromptComponent>(Bang.Entities.NeverwayComponentTypes.MessagePrompt);
        
        /// <summary>
        /// Holder lookup keyed by NoRainAllowed.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityNoRainAllowed(this World w) => w.TryGetUniqueEntity<Road.Components.NoRainAllowedComponent>(Bang.Entities.NeverwayComponentTypes.NoRainAllowed);
        public static Bang.Entities.Entity GetUniqueEntityNoRainAllowed(this World w) => w.GetUniqueEntity<Road.Components.NoRainAllowedComponent>(Bang.Entities.NeverwayComponentTypes.NoRainAllowed);
        
        /// <summary>
        /// Entity pair keyed by PauseMenuInfo.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityPauseMenuInfo(this World w) => w.TryGetUniqueEntity<Road.Components.PauseMenuInfoComponent>(Bang.Entities.NeverwayComponentTypes.PauseMenuInfo);
        public static Bang.Entities.Entity GetUniqueEntityPauseMenuInfo(this World w) => w.GetUniqueEntity<Road.Components.PauseMenuInfoComponent>(Bang.Entities.NeverwayComponentTypes.PauseMenuInfo);
        
        /// <summary>
        /// Worked example: world.GetUniqueEntityPlayer() is
        /// w.GetUniqueEntity&lt;Road.Components.PlayerComponent&gt;(NeverwayComponentTypes.Player).
        /// It gives the entity holding the player component rather than the component value
        /// returned by GetUniquePlayer.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityPlayer(this World w) => w.TryGetUniqueEntity<Road.Components.PlayerComponent>(Bang.Entities.NeverwayComponentTypes.Player);
        public static Bang.Entities.Entity GetUniqueEntityPlayer(this World w) => w.GetUniqueEntity<Road.Components.PlayerComponent>(Bang.Entities.NeverwayComponentTypes.Player);
        
        /// <summary>
        /// Holder lookups for PocketQuickSkill and then PocketSkill, in the same order as their
        /// component pairs.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityPocketQuickSkill(this World w) => w.TryGetUniqueEntity<Road.Components.PocketQuickSkillComponent>(Bang.Entities.NeverwayComponentTypes.PocketQuickSkill);
        public static Bang.Entities.Entity GetUniqueEntityPocketQuickSkill(this World w) => w.GetUniqueEntity<Road.Components.PocketQuickSkillComponent>(Bang.Entities.NeverwayComponentTypes.PocketQuickSkill);
        
        /// <summary>
        /// Entity pair keyed by PocketSkill.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityPocketSkill(this World w) => w.TryGetUniqueEntity<Road.Components.PocketSkillComponent>(Bang.Entities.NeverwayComponentTypes.PocketSkill);
        public static Bang.Entities.Entity GetUniqueEntityPocketSkill(this World w) => w.GetUniqueEntity<Road.Components.PocketSkillComponent>(Bang.Entities.NeverwayComponentTypes.PocketSkill);
        
        /// <summary>
        /// Holder lookup keyed by QueuePauseMenuOnResume.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityQueuePauseMenuOnResume(this World w) => w.TryGetUniqueEntity<Road.Components.QueuePauseMenuOnResumeComponent>(Bang.Entities.NeverwayComponentTypes.QueuePauseMenuOnResume);
        public static Bang.Entities.Entity GetUniqueEntityQueuePauseMenuOnResume(this World w) => w.GetUniqueEntity<Road.Components.QueuePauseMenuOnResumeComponent>(Bang.Entities.NeverwayComponentTypes.QueuePauseMenuOnResume);
        
        /// <summary>
        /// Entity pair keyed by RoutineManager.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityRoutineManager(this World w) => w.TryGetUniqueEntity<Road.Components.RoutineManagerComponent>(Bang.Entities.NeverwayComponentTypes.RoutineManager);
        public static Bang.Entities.Entity GetUniqueEntityRoutineManager(this World w) => w.GetUniqueEntity<Road.Components.RoutineManagerComponent>(Bang.Entities.NeverwayComponentTypes.RoutineManager);
        
        /// <summary>
        /// Holder lookup keyed by ScenarioKind.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityScenarioKind(this World w) => w.TryGetUniqueEntity<Road.Components.ScenarioKindComponent>(Bang.Entities.NeverwayComponentTypes.ScenarioKind);
        public static Bang.Entities.Entity GetUniqueEntityScenarioKind(this World w) => w.GetUniqueEntity<Road.Components.ScenarioKindComponent>(Bang.Entities.NeverwayComponentTypes.ScenarioKind);
        
        /// <summary>
        /// Entity pair keyed by ShowEndOfDaySummary.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityShowEndOfDaySummary(this World w) => w.TryGetUniqueEntity<Road.Components.ShowEndOfDaySummaryComponent>(Bang.Entities.NeverwayComponentTypes.ShowEndOfDaySummary);
        public static Bang.Entities.Entity GetUniqueEntityShowEndOfDaySummary(this World w) => w.GetUniqueEntity<Road.Components.ShowEndOfDaySummaryComponent>(Bang.Entities.NeverwayComponentTypes.ShowEndOfDaySummary);
        
        /// <summary>
        /// Type argument from Road.Components.Ui for ShowTodo, as in the component block.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityShowTodo(this World w) => w.TryGetUniqueEntity<Road.Components.Ui.ShowTodoComponent>(Bang.Entities.NeverwayComponentTypes.ShowTodo);
        public static Bang.Entities.Entity GetUniqueEntityShowTodo(this World w) => w.GetUniqueEntity<Road.Components.Ui.ShowTodoComponent>(Bang.Entities.NeverwayComponentTypes.ShowTodo);
        
        /// <summary>
        /// Holder lookup keyed by StopDayTime.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityStopDayTime(this World w) => w.TryGetUniqueEntity<Road.Components.StopDayTimeComponent>(Bang.Entities.NeverwayComponentTypes.StopDayTime);
        public static Bang.Entities.Entity GetUniqueEntityStopDayTime(this World w) => w.GetUniqueEntity<Road.Components.StopDayTimeComponent>(Bang.Entities.NeverwayComponentTypes.StopDayTime);
        
        /// <summary>
        /// Entity pair keyed by StopPauseOrInteractions.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityStopPauseOrInteractions(this World w) => w.TryGetUniqueEntity<Road.Components.StopPauseOrInteractionsComponent>(Bang.Entities.NeverwayComponentTypes.StopPauseOrInteractions);
        public static Bang.Entities.Entity GetUniqueEntityStopPauseOrInteractions(this World w) => w.GetUniqueEntity<Road.Components.StopPauseOrInteractionsComponent>(Bang.Entities.NeverwayComponentTypes.StopPauseOrInteractions);
        
        /// <summary>
        /// Type argument keeps the Road.Components.Dialogues namespace for SwordComponent.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntitySword(this World w) => w.TryGetUniqueEntity<Road.Components.Dialogues.SwordComponent>(Bang.Entities.NeverwayComponentTypes.Sword);
        public static Bang.Entities.Entity GetUniqueEntitySword(this World w) => w.GetUniqueEntity<Road.Components.Dialogues.SwordComponent>(Bang.Entities.NeverwayComponentTypes.Sword);
        
        /// <summary>
        /// SwordSkill's holder; its type comes from Road.Components, unlike Sword's on the previous
        /// pair.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntitySwordSkill(this World w) => w.TryGetUniqueEntity<Road.Components.SwordSkillComponent>(Bang.Entities.NeverwayComponentTypes.SwordSkill);
        public static Bang.Entities.Entity GetUniqueEntitySwordSkill(this World w) => w.GetUniqueEntity<Road.Components.SwordSkillComponent>(Bang.Entities.NeverwayComponentTypes.SwordSkill);
        
        /// <summary>
        /// Entity pair keyed by TutorialWatcher.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityTutorialWatcher(this World w) => w.TryGetUniqueEntity<Road.Components.TutorialWatcherComponent>(Bang.Entities.NeverwayComponentTypes.TutorialWatcher);
        public static Bang.Entities.Entity GetUniqueEntityTutorialWatcher(this World w) => w.GetUniqueEntity<Road.Components.TutorialWatcherComponent>(Bang.Entities.NeverwayComponentTypes.TutorialWatcher);
        
        /// <summary>
        /// Type argument from Road.Components.Ui for UnfoldBuff.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityUnfoldBuff(this World w) => w.TryGetUniqueEntity<Road.Components.Ui.UnfoldBuffComponent>(Bang.Entities.NeverwayComponentTypes.UnfoldBuff);
        public static Bang.Entities.Entity GetUniqueEntityUnfoldBuff(this World w) => w.GetUniqueEntity<Road.Components.Ui.UnfoldBuffComponent>(Bang.Entities.NeverwayComponentTypes.UnfoldBuff);
        
        /// <summary>
        /// Holder lookup keyed by WorkbenchNotificationTracker.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityWorkbenchNotificationTracker(this World w) => w.TryGetUniqueEntity<Road.Components.WorkbenchNotificationTrackerComponent>(Bang.Entities.NeverwayComponentTypes.WorkbenchNotificationTracker);
        public static Bang.Entities.Entity GetUniqueEntityWorkbenchNotificationTracker(this World w) => w.GetUniqueEntity<Road.Components.WorkbenchNotificationTrackerComponent>(Bang.Entities.NeverwayComponentTypes.WorkbenchNotificationTracker);
        
        /// <summary>
        /// Type argument keeps the Road.Components.Effects namespace for WorldCustomPalette.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityWorldCustomPalette(this World w) => w.TryGetUniqueEntity<Road.Components.Effects.WorldCustomPaletteComponent>(Bang.Entities.NeverwayComponentTypes.WorldCustomPalette);
        public static Bang.Entities.Entity GetUniqueEntityWorldCustomPalette(this World w) => w.GetUniqueEntity<Road.Components.Effects.WorldCustomPaletteComponent>(Bang.Entities.NeverwayComponentTypes.WorldCustomPalette);
        
        /// <summary>
        /// Last entity pair, keyed by Zoom; a component added to the first block needs its matching
        /// pair here, in the same alphabetical place.
        /// </summary>
        public static Bang.Entities.Entity TryGetUniqueEntityZoom(this World w) => w.TryGetUniqueEntity<Road.Components.ZoomComponent>(Bang.Entities.NeverwayComponentTypes.Zoom);
        public static Bang.Entities.Entity GetUniqueEntityZoom(this World w) => w.GetUniqueEntity<Road.Components.ZoomComponent>(Bang.Entities.NeverwayComponentTypes.Zoom);
    }
}
