/*
 * Describes crafting recipes as assets: what a recipe needs (item stacks plus optional level,
 * health, stamina, money, clothing, mortgage or NPC requirements), when it appears in the list,
 * and what it produces through RecipeOutput. The output bundles result items, gems, interactions
 * added at start or on completion, recipes to unlock, optional wait-for-interaction properties and
 * a CraftingInfo with timing, stamina cost, icon, animation and experience.
 */
using System.Collections.Immutable;
using System.Numerics;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Core;
using Murder.Utilities;
using Road.Components;
using Road.Core;
using Road.Core.Inventory;
using Murder.Core.Smart;
using Murder.Interactions;

namespace Road.Assets.Inventory;

/// <summary>
/// Each requirement is nullable and left null by the parameterless constructor, so only the values
/// an asset sets are present.
/// </summary>
public readonly struct OtherRequirements
{
    [Tooltip("Whether this requires health to be completed")] 
    public readonly int? Health;

    [Tooltip("Whether this requires a minimum stamina")] 
    public readonly int? Stamina;

    [Tooltip("Whether this requires Fiona wearing specific clothes")]
    public readonly ClothesRequirement? Clothes;

    [Tooltip("Whether this requires mortgage points")]
    public readonly int? MortgagePoints;

    [Tooltip("Npcs required for this activity")]
    public readonly ImmutableArray<NpcId>? Npcs;

    [Tooltip("Whether this requires money")]
    public readonly int? Money = null;

    public OtherRequirements() { }
}

public readonly struct AnimationOverloadInfo
{
    [GameAssetId<SpriteAsset>]
    public readonly Guid Sprite;

    public readonly string Prefix = string.Empty;

    [Tooltip("Animate when a message is fired from the interactor...")]
    public readonly string? PlayAnimationOnMessage = null;
    
    public readonly SupportedDirections? SupportedFacing = null;

    public AnimationOverloadInfo() { }
}

public readonly struct CraftingInfo
{
    public readonly CraftingOutputKind Kind;

    [Tooltip("Icon will be displayed in the interaction")]
    [Default("\uF576")]
    public readonly Portrait? Icon = null;

    /// <summary>
    /// Name is an init-only property defaulting to null; the null-forgiving operator only silences
    /// the nullable warning.
    /// </summary>
    [Default("Add interaction label")]
    public string? Name { get; init; } = null!;

    /// <summary>
    /// Seconds defaults to 0 rather than null, unlike the slot count below.
    /// </summary>
    [Tooltip("How long does it take to harvest this resource, in seconds")]
    public readonly float? ProcessingTimeInSeconds = 0;
    [Tooltip("How long does it take to harvest this resource, each day has 3 slots.")]
    public readonly int? ProcessingTimeInSlots = null;

    public readonly SmartFloat TotalStaminaCost = new();

    public readonly AnimationOverloadInfo? AnimationOverload = null;

    [Tooltip("Applicable if Output.WaitForInteractionProperties is not used")]
    [Default("Add experience")]
    public readonly ExperienceInfo? Experience = null;

    public CraftingInfo() { }

    /// <summary>
    /// Returns the slot count clamped to at least 1: null becomes 1, 0 or -2 become 1, and 3 stays
    /// 3.
    /// </summary>
    public int GetProcessingTimeInSlots()
    {
        return Math.Max(ProcessingTimeInSlots ?? 1, 1);
    }
}


/// <summary>
/// Handles the information of a crafting recipe in the game.
/// </summary>
public class CraftingRecipeAsset : GameAsset
{
    public readonly WorkbenchKind Kind;

    [Default("Add minimum required level")]
    public readonly LevelRequirement? LevelRequired = null;

    /// <summary>
    /// The time it takes Aurora to learn this recipe.
    /// </summary>
    [Tooltip("If Aurora learns this, how much time it takes her to complete studying it")]
    [Default("Add time for a job")]
    public DayTime? JobTime = null;

    [Tooltip("When this recipe will show on the list")]
    public ShowRecipeWhen ShowRecipeWhen = ShowRecipeWhen.WorkbenchCraftsAndRequirements;

    [Tooltip("Whether this requires other things that are not items")]
    public OtherRequirements? OtherRequirements = null;

    /// <summary>
    /// HasFlag tests only the Building bit, so a kind combining Building with other flags still
    /// counts as a building.
    /// </summary>
    public bool IsBuilding => Kind.HasFlag(WorkbenchKind.Building);

    public override char Icon => '\uF6E3';

    public override string EditorFolder => "#\uF6E3Crafting";

    public LocalizedString LocalizedRecipeName = new();

    [Multiline]
    public LocalizedString LocalizedDescription = new();

    public Portrait RecipeIcon = new();

    public Portrait GetRecipeIcon() => RecipeIcon;

    /// <summary>
    /// Built with new(), so RecipeOutput's explicit constructor runs and its field initializers
    /// apply, including a CraftingInfo whose own initializers set ProcessingTimeInSeconds to 0.
    /// </summary>
    public RecipeOutput Output = new();

    /// <summary>
    /// Input item stacks; initialized to Empty so the array is not a default ImmutableArray unless
    /// reassigned.
    /// </summary>
    public ImmutableArray<ItemStack> Requirements = ImmutableArray<ItemStack>.Empty;
    
    public readonly struct RecipeOutput
    {
        [Default("Add items Output")]
        public readonly ImmutableArray<ItemStack>? Items = null;

        [Default("Add gems Output")]
        public readonly int? Gems = null;

        [Default("Add interaction on start")]
        public readonly InteractionCollection? AddInteractionOnStart = null;

        [Tooltip("Immediately called if processing time is zero (immediate)")]
        [Default("Add interaction on complete")]
        public readonly InteractionCollection? AddInteractionOnComplete = null;
        
        [Default("Add recipes to unlock")]
        public readonly ImmutableArray<AssetRef<CraftingRecipeAsset>>? UnlockRecipes = null;

        [Default("Interact when done...")]
        [Tooltip("Specifies interaction properties once the automatic processing is completed")]
        public readonly HarvestProperties? WaitForInteractionProperties = null;
        

        public readonly CraftingInfo Info = new();
        

        /// <summary>
        /// Needed so new RecipeOutput() runs the field initializers; default(RecipeOutput) would
        /// leave Info with zeroed fields instead.
        /// </summary>
        public RecipeOutput() { }
    }
}
