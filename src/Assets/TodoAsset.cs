/*
 * Asset describing a to-do entry: display texts, an optional required crafting recipe, the other
 * to-dos that unlock it, criteria for when it is added and when it completes on its own, and the
 * item stacks it needs. FetchFormattedText passes the localized text through the blackboard
 * formatter to produce the string to show. The description can be a fixed localized text or a
 * situation-driven one.
 */
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core.Dialogs;
using Murder.Core.Graphics;
using Murder.Data;
using Murder.Components;
using Murder.Save;
using System.Collections.Immutable;
using System.Numerics;
using Murder.Utilities;
using Road.Assets.Inventory;
using Road.Components;
using Road.Core.Inventory;

namespace Road.Assets
{
    public class TodoAsset : GameAsset
    {
        [Tooltip("Shown when active during quest.")]
        [ShowFirstLine]public SituationComponent? DynamicDescription = null;
        
        [Multiline]
        [Tooltip("Shown when active during quest.")]
        public LocalizedString? Description = null;

        public LocalizedString LocalizedText = new();

        /// <summary>
        /// The Guid is nullable, so null means no recipe is required.
        /// </summary>
        [GameAssetId<CraftingRecipeAsset>]
        public readonly Guid? RecipeRequired = null;

        [Tooltip("Unlocks this todo when the following other TODOs have completd")]
        [GameAssetId<TodoAsset>]
        public readonly ImmutableArray<Guid> UnlocksWith = ImmutableArray<Guid>.Empty;

        [Tooltip("Only gets added if the requirements are true")]
        public readonly ImmutableArray<CriterionNode> Requirements = ImmutableArray<CriterionNode>.Empty;

        [Tooltip("Automatically complete this todo on...")]
        public readonly ImmutableArray<CriterionNode> CompleteOn = ImmutableArray<CriterionNode>.Empty;

        [GameAssetId<ItemAsset>]
        public readonly ImmutableArray<ItemStack> ItemsRequired = ImmutableArray<ItemStack>.Empty;

        public readonly TodoProperties Properties;

        public override char Icon => '\xF46D';
        public override System.Numerics.Vector4 EditorColor => new System.Numerics.Vector4(0.23f, 0.9f, 0.4f, 1f);
        public override string EditorFolder => "#\xF46DTodo";

        public string FetchFormattedText()
        {
            // The formatted string comes back through the out parameter, and that is what this
            // method returns.
            BlackboardHelpers.FormatText(LocalizedText, out var formattedText);
            return formattedText;
        }
    }
}
