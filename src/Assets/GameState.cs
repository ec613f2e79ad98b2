using Bang.Components;
using System.Collections.Immutable;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Dialogs;
using Murder.Core.Geometry;
using Murder.Serialization;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using System.Numerics;
using Road.Assets.Inventory;
using Road.Components.Objects;
using Road.Core;
using Road.Core.Blackboards;
using Road.Core.Inventory;

namespace Road.Assets
{
    /// <summary>
    /// Holds one NPC's progress entry. A default(NpcGameStateInfo), such as a zeroed array slot,
    /// skips the initializers below, so Id is the default NpcId rather than necessarily NpcId.None.
    /// </summary>
    public readonly struct NpcGameStateInfo
    {
        public readonly NpcId Id = NpcId.None;

        [Tooltip("How many times the quest was progressed")]
        public readonly int ProgressQuest = 0;

        public readonly bool IsCurrentQuestStarted = false;
        public readonly bool UnlockJob = false;
        public readonly int Charm = 0;
        public readonly int ProgressAbility = 0;

        /// <summary>
        /// Both job ids are nullable, so null stands apart from every real id, including
        /// Guid.Empty.
        /// </summary>
        [GameAssetId<CraftingRecipeAsset>]
        public readonly Guid? OnGoingRecipeJob = null;

        [GameAssetId<BreakActivityAsset>]
        public readonly Guid? OnGoingBreakActivityJob = null;

        public readonly bool CompleteCurrentJob = false;

        public NpcGameStateInfo() { }
    }

    public readonly struct ModifyWorldAssetEntityInfo
    {
        public readonly WorldAssetEntityInfo Entity = new();

        /// <summary>
        /// Defaults to Delete only when the struct is built with new();
        /// default(ModifyWorldAssetEntityInfo) gets the enum's zero value instead.
        /// </summary>
        public readonly ModifyWorldAssetEntityInfoAction ActionOnEntity = ModifyWorldAssetEntityInfoAction.Delete;

        [Tooltip("Used when modifying components for the entity")]
        [TypeOf(typeof(IComponent))]
        public readonly ImmutableArray<Type>? TargetComponents = null;

        [Tooltip("Components which will be added or modified in the entity")]
        public readonly ImmutableArray<IComponent>? ModifyComponents = null;

        [Tooltip("Used when replacing an entity")]
        [GameAssetId<PrefabAsset>]
        public readonly Guid? ReplaceBy = null;

        [Tooltip("Name of the target (child, anchor)")]
        public readonly string? Name = null;

        public ModifyWorldAssetEntityInfo() { }
    }

    public readonly struct CalendarGameStateInfo
    {
        [GameAssetId<CalendarEventAsset>]
        public readonly Guid Guid = Guid.Empty;

        /// <summary>
        /// Defaults to -1 instead of 0, so an unset entry differs from one added on day 0;
        /// default(CalendarGameStateInfo) skips this initializer and yields 0.
        /// </summary>
        public readonly int AddedOnDay = -1;

        public CalendarGameStateInfo() { }
    }

    /// <summary>
    /// Every setting is a nullable int, so null marks a value that was not set, apart from an
    /// explicit 0 such as a Health of 0.
    /// </summary>
    public readonly struct SaveSettings
    {
        public readonly int? MortgageAmount = null;
        public readonly int? InventoryLimit = null;
        public readonly int? Health = null;
        public readonly int? UnlockedSoulSlots = null;

        public SaveSettings()
        {
        }
    }

    public class GameStateAsset : GameAsset
    {
        public override char Icon => '\uF7EC';
        public override Vector4 EditorColor => new(1, 0.5f, 0.7f, 1);
        public override string EditorFolder => "#\uF11BGame Modes";

        /// <summary>
        /// GameStateInfo is a class, so Info is a reference; readonly only stops the field itself
        /// from being reassigned.
        /// </summary>
        public readonly GameStateInfo Info = new();
        public readonly string Identifier = "State 1";

        [Tooltip("Whether this will show up on the main menu")]
        public readonly bool ShowOnMenu = false;
    }

    public class GameStateInfo
    {
        /// <summary>
        /// Null and an empty array are distinct values here, unlike the lists below, which start as
        /// Empty.
        /// </summary>
        [GameAssetId<GameStateAsset>]
        [Tooltip("Load state from another mode")]
        public readonly ImmutableArray<Guid>? From = null;

        /// <summary>
        /// StartAtDay and StartAtTime are nullable, so leaving them out differs from forcing day 0
        /// or time 0.
        /// </summary>
        [Tooltip("Force a day")]
        public readonly int? StartAtDay = null;

        [Tooltip("Force a time")]
        public readonly float? StartAtTime = null;

        [GameAssetId<WorldAsset>]
        public readonly Guid StartAtWorld = Guid.Empty;


        /// <summary>
        /// Items pairs with RemoveItems and uses the same entry type, as Buffs pairs with
        /// RemoveBuffs. Every list starts as Empty rather than a default ImmutableArray, so it can
        /// be enumerated without an uninitialized check.
        /// </summary>
        public readonly ImmutableArray<ChestAsset.ItemsInChest> Items = ImmutableArray<ChestAsset.ItemsInChest>.Empty;

        public readonly ImmutableArray<ChestAsset.ItemsInChest> RemoveItems = ImmutableArray<ChestAsset.ItemsInChest>.Empty;

        public readonly ImmutableArray<DialogAction> BlackboardState = ImmutableArray<DialogAction>.Empty;

        public readonly ImmutableArray<NpcGameStateInfo> NpcState = ImmutableArray<NpcGameStateInfo>.Empty;

        [Tooltip("Routines that were supposedly played at this point")]
        public readonly ImmutableArray<string> PlayedRoutines = ImmutableArray<string>.Empty;

        [GameAssetId<CraftingRecipeAsset>]
        public readonly ImmutableArray<Guid> Recipes = ImmutableArray<Guid>.Empty;

        [GameAssetId<CraftingRecipeAsset>]
        public readonly ImmutableArray<Guid> RecipesMade = ImmutableArray<Guid>.Empty;

        [GameAssetId<BuffAsset>]
        public readonly ImmutableArray<Guid> Buffs = ImmutableArray<Guid>.Empty;

        [GameAssetId<BuffAsset>]
        public readonly ImmutableArray<Guid> RemoveBuffs = ImmutableArray<Guid>.Empty;

        public readonly ImmutableArray<LevelRequirement> Levels = ImmutableArray<LevelRequirement>.Empty;

        [GameAssetId<TodoAsset>]
        public readonly ImmutableArray<Guid> PendingTodo = ImmutableArray<Guid>.Empty;

        [GameAssetId<TodoAsset>]
        public readonly ImmutableArray<Guid> CompletedTodo = ImmutableArray<Guid>.Empty;

        public readonly ImmutableArray<CalendarGameStateInfo> CalendarEvents = ImmutableArray<CalendarGameStateInfo>.Empty;

        [Tooltip("Entities that were modified according to world progression")]
        public readonly ImmutableArray<ModifyWorldAssetEntityInfo> ModifyEntities = ImmutableArray<ModifyWorldAssetEntityInfo>.Empty;

        [GameAssetId<TodoAsset>]
        public readonly ImmutableArray<Tutorial> CompletedTutorials = ImmutableArray<Tutorial>.Empty;

        [GameAssetId<SoftwareAsset>]
        public readonly ImmutableArray<Guid> InstalledSoftware = ImmutableArray<Guid>.Empty;

        public readonly ImmutableArray<PetInformation> UnlockPets = ImmutableArray<PetInformation>.Empty;

        [Folder]
        public readonly SaveSettings Settings = new();

        public readonly ImmutableArray<BuildingId> UnlockMapBuildings = ImmutableArray<BuildingId>.Empty;
    }
}
