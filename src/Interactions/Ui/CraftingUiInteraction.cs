using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Components;
using Road.Core;
using Road.Core.Inventory;
using Road.Services;
using Calc = Murder.Utilities.Calculator;

namespace Road.Interactions.Ui;

[EventMessages(EventMessageAttributeFlags.Signal, "open", "close", 
    "crafting-start", "crafting-loop", "crafting-ready", 
    "auto-processing-start", "auto-processing-loop", "open-craftingmenu", "close-craftingmenu")]
[SuppressMessage("ReSharper", "RedundantNameQualifier")]
public readonly struct CraftingUiInteraction : IInteraction
{
    /// <summary>
    /// OPEN, CLOSE and SELECT are sent to the workbench as animation event messages while OpenUi
    /// runs.
    /// </summary>
    public const string OPEN = "open";
    public const string CLOSE = "close";
    public const string SELECT = "select";

    /// <summary>
    /// These identifiers name sound events on the workbench; in the manual branch of ChooseRecipe,
    /// ConvertIdentifier maps them to "pressed-start", "pressed-loop" and "pressed-ready".
    /// </summary>
    public const string CRAFTING_START = "crafting-start";
    public const string CRAFTING_LOOP = "crafting-loop"; 
    public const string CRAFTING_READY = "crafting-ready";
    
    /// <summary>
    /// Looked up on the workbench in the automatic branch of ChooseRecipe to build the processing
    /// sound components and play the start sound.
    /// </summary>
    public const string AUTO_PROCESSING_START = "auto-processing-start";
    public const string AUTO_PROCESSING_LOOP = "auto-processing-loop";
    public const string AUTO_PROCESSING_READY = "auto-processing-ready";

    [Serialize]
    private readonly LocalizedString _localizedStationName = new();

    [Serialize]
    private readonly LocalizedString _localizedDescription = new();

    [Serialize]
    private readonly Portrait _icon = new();

    /// <summary>
    /// Added after any recipes from the workbench tracker; when null, only tracker recipes are
    /// offered.
    /// </summary>
    [Serialize]
    [Default("Manually add recipes")]
    private readonly ImmutableArray<AssetRef<CraftingRecipeAsset>>? _availableRecipes;

    /// <summary>
    /// When a recipe in this list is started with Automatic or Manual output, the workbench is
    /// flagged through SetIgnoreRecipeOnComplete; FetchRecipeInfoArray hides recipes the save marks
    /// as ignored for this entity.
    /// </summary>
    [Serialize]
    [GameAssetId<CraftingRecipeAsset>]
    public readonly ImmutableArray<Guid>? _ignoreRecipesAfterCompleted;

    /// <summary>
    /// Needed for Automatic recipes: if it is null or does not resolve, ChooseRecipe falls through
    /// to its default branch and only logs a warning.
    /// </summary>
    [Serialize]
    [Default("Support automatic processing")]
    [Tooltip("Asset for when the workbench is processing a resource")]
    private readonly AssetRef<PrefabAsset>? _automaticProcessingPrefab;

    /// <summary>
    /// Needed for Manual recipes in the same way; without it a Manual recipe reaches the default
    /// branch.
    /// </summary>
    [Serialize]
    [Default("Support manual processing")]
    [Tooltip("Asset for when the workbench has a resource that requires manual work")]
    private readonly AssetRef<PrefabAsset>? _craftingPrefab;

    /// <summary>
    /// Its Guid is handed to the processing, crafting and immediate-completion paths.
    /// </summary>
    [Serialize]
    [Tooltip("This prefab asset")]
    private readonly AssetRef<PrefabAsset> _idlePrefab = default;

    /// <summary>
    /// Passed unchanged into ProcessingItemComponent for automatic processing.
    /// </summary>
    [Serialize]
    private readonly Vector2 _dropDirection = new Vector2(0, 2);

    /// <summary>
    /// Becomes InventoryInformation.Chest, the main chest consulted alongside the chests found in
    /// the blueprint area.
    /// </summary>
    [Serialize]
    [Default("Link chest")]
    [GameAssetId<ChestAsset>]
    private readonly Guid? _linkedChest;

    /// <summary>
    /// Passed into CraftingItemsComponent for manual recipes.
    /// </summary>
    [Serialize]
    [Tooltip("Whether the item should be returned when the recipe is complete")]
    private readonly bool _returnItemOnComplete;

    /// <summary>
    /// IsCurious makes the player bark on opening; ForceShowAll skips the save-based recipe filter
    /// but not the ignored-recipe filter.
    /// </summary>
    [Serialize]
    private readonly CraftingUiFlags _flags;

    public CraftingUiInteraction() { }
    
    /// <summary>
    /// Velocity is removed before the guard, so the interactor stops even when the menu does not
    /// open.
    /// </summary>
    public void Interact(World world, Entity interactor, Entity interacted)
    {
        interactor.RemoveVelocity();
        // A workbench that already has a state machine gets no second menu; OpenUi removes the
        // state machine when it finishes.
        if (interacted == null || interacted.HasStateMachine())
        {
            return;
        }

        interacted.RunCoroutine(OpenUi(world, interactor, interacted));
    }

    private IEnumerator<Wait> OpenUi(World world, Entity interactor, Entity interacted)
    {
        // Start time of the open animation, read by the draw callback each frame.
        float open = Game.NowUnscaled;
        
        // Allow the exit animation to play. We will destroy ourselves at a later time.
        float close = float.MaxValue;

        var soundDatabase = LibraryServices.GetUiSoundDatabase();
        interacted.SendAnimationEventMessage(OPEN);

        // Matched by PopScenario at the end of the coroutine; both must run for the UI state stack
        // to stay balanced.
        SaveServices.PushScenario(GameUiState.Crafting);

        var skin = LibraryServices.GetUiSkin();
        var road = LibraryServices.GetRoadLibrary();

        var icon = _icon;

        // Extra chests come from entities touching the workbench's "Blueprint Area"; both arrays
        // are null when that area or its collision cache is missing.
        var additionalChests = FetchAdditionalLinkedChests(world, interacted);
        var chestInfo = new ItemServices.InventoryInformation(world)
        {
            Chest = _linkedChest,
            LinkedChests = additionalChests.IntChests,
            LinkedChestsGuid = additionalChests.GuidChests
        };
        
        var recipes = FetchRecipeInfoArray(world, interacted, chestInfo);
        var menuInfo = MenuServices.CreateMenuInfo(recipes.Length);

        // Banner description
        string stationName = _localizedStationName;
        string description = _localizedDescription;
        int fontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);

        // Clamps the visible row count to 3..8: two recipes still give three rows, and twelve
        // recipes give eight with paging.
        int itemsPerPage = Math.Min(8, Math.Max(3, recipes.Length));
        
        
        // If we're not on a machine or we're instantiating ourselves, use a default value otherwise it won't work.
        if (!interacted.TryGetWorkbenchId().HasValue)
        {
            // Without a workbench id every recipe is shown at once, with at least one row even for
            // an empty list.
            itemsPerPage = Math.Max(1, recipes.Length);
        }

        var save = SaveServices.GetOrCreateSave();

        if (_flags.HasFlag(CraftingUiFlags.IsCurious))
        {
            PlayerServices.BarkInterestingWorkbench(save, world);
        }
        
        menuInfo.VisibleItems = itemsPerPage;
        // Panel height is 62 plus a row height per item (21 for fonts taller than 8, else 19),
        // with at least 80: eight rows at height 19 give 62 + 152 = 214.
        Point totalSize = new(340, Math.Max(80, 62 + itemsPerPage * (fontHeight > 8 ? 21 : 19)));
        // The callback captures open, close and menuInfo as variables, so the later change to
        // close and each input update to menuInfo show up on the next drawn frame.
        var renderInterface = world.AddEntity(new CustomDrawComponent(render =>
        {
            // openTime spans the first half second after opening and closeTime the tenth of a
            // second after close is set; while close is float.MaxValue the menu is treated as not
            // closing.
            float openTime = Calc.ClampTime(open, Game.NowUnscaled, 0.5f);
            float closeTime = Calc.ClampTime(close, Game.NowUnscaled, 0.1f);
            
            UiServices.DrawUiBackgroundFade(render, openTime * (1-closeTime), true);
            
            // Animation offset
            float animationOffset = 25f - Ease.BackOut(openTime) * 25f;
            // During the exit, the panel slides a further 25 pixels, scaled by closeTime.
            if (Game.NowUnscaled - close < 1)
            {
                animationOffset += closeTime * 25f;
            }

            // Banner description
            float sk = MurderFontServices.GetLineHeight(11, description, 130);

            // The banner grows from 43 to 48 pixels only when the larger font is active and the
            // wrapped description is taller than one line of that font.
            Point bannerSize = new(totalSize.X, fontHeight > 8 && sk > fontHeight ? 48 : 43);
            // The left column takes 55% of the width: 340 * 0.55 = 187, leaving 153 for the right
            // side.
            Point rightSideSize = new(totalSize.X * 0.55f, totalSize.Y - bannerSize.Y);

            // With recipes the whole 340-wide panel is centered; with none only the left column
            // is, since no right side has content.
            float x = (render.Camera.Width / 2f) - (recipes.Length > 0 ? totalSize.X / 2f : rightSideSize.X / 2f);

            var bannerSelectionRect = new IntRectangle(
                x: x,
                y: (render.Camera.Height / 2f) - totalSize.Y / 2f + animationOffset,
                width: rightSideSize.X,
                height: bannerSize.Y
            );

            var itemsRect = new IntRectangle(
                x: x,
                y: bannerSelectionRect.Bottom,
                width: rightSideSize.X,
                height: rightSideSize.Y
            );

            // This 16-tall strip to the right of the list is handed to DrawRecipeList.
            var rightSideRect = new IntRectangle(
                x: itemsRect.Right,
                y: bannerSelectionRect.Y,
                width: totalSize.X - rightSideSize.X,
                height: 16
            );

            // The description uses font 11 and wraps at 130 pixels, the same values used to
            // measure sk above, so the banner size matches the text drawn.
            RenderServices.DrawText(render.UiBatch,
                11,
                description,
                bannerSelectionRect.TopLeft + new Point(fontHeight > 8 ? 41 : 42,
                    fontHeight > 8 && sk > fontHeight ? 19 : 20),
                130,
                new DrawInfo(0.6f)
                {
                    Origin = new Vector2(0, 0),
                    Color = Road.Core.Palette.Colors[3],
                    Shadow = Road.Core.Palette.Colors[1],
                });

            RenderServices.DrawText(render.UiBatch,
                12,
                stationName,
                bannerSelectionRect.TopLeft + new Point(42, fontHeight > 8 ? 6 : 4),
                new DrawInfo(0.6f)
                {
                    Origin = new Vector2(0, 0),
                    Color = Road.Core.Palette.Colors[3+1],
                    Outline = Road.Core.Palette.Colors[1]
                });

            RenderServices.Draw9Slice(
                render.UiBatch,
                skin.Box.Simple,
                bannerSelectionRect,
                new DrawInfo(0.89f));

            RenderServices.DrawSprite(
                render.UiBatch,
                icon.Sprite,
                bannerSelectionRect.TopLeft + new Point(3,
                    fontHeight > 8 && sk > fontHeight ? 6 : 3),
                new DrawInfo(0.85f),
                new AnimationInfo(icon.AnimationId));

            RenderServices.Draw9Slice(
                render.UiBatch,
                skin.Box.Ornate,
                itemsRect,
                new DrawInfo(0.66f));
            // Locked recipes and new ones are marked here, using the CanComplete values computed
            // once when the menu opened.
            UiServices.DrawRecipeList(render, itemsRect, rightSideRect, recipes, chestInfo, in menuInfo, itemsPerPage,
                UiServices.RecipeDrawProperty.CheckForPlayerRequirements | UiServices.RecipeDrawProperty.ShowNew, 19);
        }));

        // The draw entity is in place for one frame before the player is frozen and input polling
        // starts.
        yield return Wait.ForFrames(1);

        // The freeze is disposed when the coroutine ends, releasing the player on both the chosen
        // and cancelled paths.
        using var playerFreeze = new Road.Services.FreezeForCutscene(world, FreezeForCutsceneFlags.StopPlayer);
        // Folded again in reverse order just before the scenario is popped.
        UiServices.UnfoldBuffs(world);
        UiServices.UnfoldTodo(world);

        CraftingRecipeAsset? chosenRecipe = null;
        while (true)
        {
            // VerticalMenu moves the selection and returns true on a confirm press.
            bool pressed = Game.Input.VerticalMenu(ref menuInfo);
            if (pressed)
            {
                // TryGet yields null for a selection outside the list, so an empty menu ignores
                // presses.
                if (recipes.TryGet(menuInfo.Selection) is { } recipeInfo &&
                    Game.Data.TryGetAsset<CraftingRecipeAsset>(recipeInfo.Guid) is {} recipe)
                {
                    if (recipeInfo.CanComplete)
                    {
                        // Good to go!
                        chosenRecipe = recipe;
                        break; 
                    }
                    else
                    {
                        // The error sound plays on every press on a locked recipe; the complaint
                        // bark only starts after more than two presses on the same selection.
                        if (menuInfo.AttemptedPressCurrentSelection > 2)
                        {
                            PlayerServices.ComplainCantInteractOnUi(save, world);
                        }
                        Murder.Services.SoundServices.Play(soundDatabase.OnError);
                    }
                }
            }

            // Key 105 closes the menu the same way as cancel, unless the menu took that press (105
            // shares Submit's keys): a recipe that can't be made keeps the menu open.
            if (menuInfo.Canceled || (!pressed && Game.Input.PressedAndConsume(105)))
            {
                // Setting close starts the exit animation; the 0.1 second wait matches closeTime's
                // duration so it can play before the entity is destroyed.
                close = Game.NowUnscaled;
                yield return Wait.ForSeconds(0.1f);
                break;
            }

            yield return Wait.NextFrame;
        }

        // chosenRecipe is set only by the break on a completable recipe; cancelling leaves it
        // null.
        if (chosenRecipe is not null)
        {
            interacted.SendAnimationEventMessage(SELECT);

            // Counts only recipes whose Kind includes the Craft flag.
            if (chosenRecipe.Kind.HasFlag(WorkbenchKind.Craft))
            {
                SaveServices.AddGameplayValue("CraftedRecipes", 1);
            }

            ChooseRecipe(world, interactor, interacted, chosenRecipe, chestInfo);
        }

        interacted.SendAnimationEventMessage(CLOSE);
        interacted.SendCloseMessage();
        UiServices.FoldTodo(world);
        UiServices.FoldBuffs(world);
        SaveServices.PopScenario(GameUiState.Crafting);
        // Destroying the draw entity ends the menu rendering; the draw callback keeps running
        // until this point.
        renderInterface.Destroy();

        // The menu is over: dropping its state machine lets the workbench open it again.
        interacted.RemoveStateMachine();
        yield return Wait.Stop;
    }

    private void ChooseRecipe(World world, Entity interactor, Entity workbench, CraftingRecipeAsset recipe,
        ItemServices.InventoryInformation chestInfo)
    {
        // Identifiers other than the three crafting ones pass through unchanged.
        string ConvertIdentifier(string id) => id switch
        {
            CRAFTING_START => "pressed-start",
            CRAFTING_LOOP => "pressed-loop",
            CRAFTING_READY => "pressed-ready",
            _ => id
        };
        
        var save = SaveServices.GetOrCreateSave();
        // MadeRecipe later hides Study recipes already made, through the filter in
        // FetchRecipeInfoArray.
        save.MakeRecipe(recipe.Guid);
        
        // Ingredients are spent before the output kind is checked, so when the default branch is
        // hit they are still consumed and nothing is started. A building is paid for by its
        // blueprint, once it is placed.
        if (!recipe.IsBuilding)
        {
            ItemServices.SpendRecipe(world, recipe, chestInfo);
        }
        // Read before any prefab replacement below and written back afterwards, merged with
        // whatever listener the workbench has by then.
        var customSounds = workbench.TryGetEventListener()?.Events;
        var outputInfo = recipe.Output.Info;
        switch (outputInfo.Kind)
        {
            // Immediate output completes at once and returns the workbench to its idle prefab.
            case CraftingOutputKind.Immediate:
                CompleteRecipeInteraction.Complete(world, interactor, workbench, recipe.Guid, _idlePrefab.Guid);
                break;

            case CraftingOutputKind.Automatic when _automaticProcessingPrefab?.TryAsset is {} automatic:
                
                var loopSound = Murder.Services.SoundServices.TryGetSoundForEvent(workbench, AUTO_PROCESSING_LOOP);
                var readySound = Murder.Services.SoundServices.TryGetSoundForEvent(workbench, AUTO_PROCESSING_READY);
                var startingSound = Murder.Services.SoundServices.TryGetSoundForEvent(workbench, AUTO_PROCESSING_START);
                // A missing item list becomes empty; the start time is the save's current time in
                // slots, and the duration comes from the output info.
                automatic.Replace(
                    world,
                    workbench,
                    new ProcessingItemComponent(
                        recipe.Output.Items ?? ImmutableArray<ItemStack>.Empty,
                        save.TimeInSlots,
                        outputInfo.GetProcessingTimeInSlots(),
                        recipe.Output.WaitForInteractionProperties,
                        _idlePrefab,
                        _dropDirection,
                        outputInfo.Experience ?? new  ExperienceInfo(),
                        recipe.Output.AddInteractionOnComplete),
                    new ProcessingItemSoundsComponent(readySound, loopSound),
                    new InteractiveComponent<ItemProcessingCompleteInteraction>());
                
                // Plays only when the workbench defines an auto-processing-start sound.
                if (startingSound is {} automaticBeginSoundEvent)
                {
                    Murder.Services.SoundServices.Play(automaticBeginSoundEvent, workbench);
                }

                if (_ignoreRecipesAfterCompleted is not null && _ignoreRecipesAfterCompleted.Value.Contains(recipe.Guid))
                {
                    workbench.SetIgnoreRecipeOnComplete(recipe.Guid);
                }

                // The workbench shows the recipe icon only when that icon has an image.
                var recipeIcon = recipe.GetRecipeIcon();
                if (recipeIcon.HasImage)
                {
                    workbench.SetHasIcon(recipeIcon);
                }
                
                break;

            case CraftingOutputKind.Manual when _craftingPrefab?.TryAsset is {} manual:

                // The output's own icon wins over the recipe icon.
                var icon = outputInfo.Icon ?? recipe.GetRecipeIcon();
                var craftingLoopSound = Murder.Services.SoundServices.TryGetSoundForEvent(workbench, CRAFTING_LOOP);
                // Manual recipes must set ProcessingTimeInSeconds; casting a null value here
                // throws.
                var processingTime = (float)recipe.Output.Info.ProcessingTimeInSeconds!;
                manual.Replace(
                    world,
                    workbench,
                    new PartialWorkComponent(),
                    new InteractOnButtonPressComponent(1,
                        new InteractionInfo(recipe.LocalizedRecipeName, processingTime,
                            recipe.Output.Info.TotalStaminaCost.Float, recipe.Output.Info.Experience ?? new ExperienceInfo()),
                        true,
                        !icon.HasImage,
                        Road.Components.Interactions.InteractOnRangeProperties.None),
                    new InteractiveComponent<CompleteRecipeInteraction>(new CompleteRecipeInteraction(recipe.Guid)),
                    new CraftingItemsComponent(recipe.Requirements, _idlePrefab.Guid, _returnItemOnComplete));

                if (customSounds is not null)
                {
                    // The workbench's sounds are renamed to the pressed-* identifiers before being
                    // merged back below.
                    customSounds = Murder.Services.SoundServices.ReplaceIdentifiers(customSounds, ConvertIdentifier);
                }

                if (icon.HasImage)
                {
                    workbench.SetHasIcon(icon, HasIconKind.None);
                }
                
                if (_ignoreRecipesAfterCompleted is not null && _ignoreRecipesAfterCompleted.Value.Contains(recipe.Guid))
                {
                    workbench.SetIgnoreRecipeOnComplete(recipe.Guid);
                }
                
                break;
            
            default:
                GameLogger.Warning("Asset of workbench not set!");
                break;
        }
                
        
        if (recipe.Kind == WorkbenchKind.Study)
        {
            var road = LibraryServices.GetRoadLibrary();
            ToDoServices.CompleteTodo(world, road.Todo.LearnManual);
        }

        // Merging keeps the listener the new prefab may have added, instead of overwriting it.
        if (customSounds is not null)
        {
            if (workbench.TryGetEventListener() is { } e)
            {
                workbench.SetEventListener(e.Merge(customSounds));
            }
            else
            {
                workbench.SetEventListener(customSounds);
            }
        }
                
        // Experience from the output info is granted to the interactor as soon as the recipe is
        // chosen.
        if (outputInfo.Experience is { } exp)
        {
            interactor.IncreaseExperience(world, exp, out _);
        }
        
        recipe.Output.AddInteractionOnStart?.Interact(world, interactor, workbench);
    }

    /// <summary>
    /// Appends the tracker's recipes for this workbench id to result; it returns false, and adds
    /// nothing, when the tracker asset is missing or has no entry for the id.
    /// </summary>
    public static bool FetchRecipesFromTracker(WorkbenchId id, ref List<AssetRef<CraftingRecipeAsset>> result)
    {
        var tracker = LibraryServices.GetRoadLibrary().WorkbenchTracker.TryAsset;
        if (tracker == null)
        {
            GameLogger.Error("Please spcify the workbench tracker. How is this not set?");
            return false;
        }

        if (tracker.TryGetInfo(id) is not { } res)
        {
            return false;
        }

        foreach (var r in res.Recipes)
        {
            result.Add(new AssetRef<CraftingRecipeAsset>(r.Guid));
        }

        return true;
    }
    
    
    /// <summary>
    /// Builds the menu rows from tracker recipes followed by the asset's own list, filters them,
    /// orders them, and works out CanComplete for each.
    /// </summary>
    private ImmutableArray<RecipeInfo> FetchRecipeInfoArray(World world, Entity target, ItemServices.InventoryInformation info)
    {
        var recipesToShow = new List<AssetRef<CraftingRecipeAsset>>();

        // Fetch from workbench tracker
        if (target.TryGetWorkbenchId()?.Id is {} workbenchId)
        {
            FetchRecipesFromTracker(workbenchId, ref recipesToShow);
        }

        var save = SaveServices.GetOrCreateSave();

        // get the recipes from the asset
        if (_availableRecipes is not null)
        {
            recipesToShow.AddRange(_availableRecipes);
        }

        IEnumerable<AssetRef<CraftingRecipeAsset>> showingUniqueRecipes = recipesToShow;
        // Under the filter, a recipe with a missing asset is dropped and logged, a Study recipe
        // already made is dropped, and ShowRecipeWhen decides the rest; unknown modes show the
        // recipe.
        if (!_flags.HasFlag(CraftingUiFlags.ForceShowAll))
        {
            // Filter by save data
            showingUniqueRecipes = showingUniqueRecipes.Where(item =>
            {
                var itemRecipe = item.TryAsset;
                if (itemRecipe == null)
                {
                    GameLogger.Error($"Could not find asset for crafting recipe {item.Guid}");
                    return false;
                }

                if (itemRecipe.Kind.HasFlag(WorkbenchKind.Study) && save.MadeRecipe(itemRecipe.Guid))
                {
                    return false;
                }

                return itemRecipe.ShowRecipeWhen switch
                {
                    ShowRecipeWhen.AfterLearning => save.HasRecipe(item.Guid),
                    ShowRecipeWhen.HasItemRequirements =>
                        ItemServices.HasRequirements(itemRecipe, info) && true ,
                    ShowRecipeWhen.HasAtLeastOneRequirement => ItemServices.HasAtLeastOneRequirement(itemRecipe, info) && true,
                    _ => true,
                };
            });
        }

        // Ignored recipes are removed for this world and entity even when ForceShowAll is set.
        showingUniqueRecipes = showingUniqueRecipes.Where(item =>
            !save.IsRecipeIgnored(new RoadSaveData.WorldEntityInfo(world.Guid(), target.EntityId), item.Guid));

        // Buildings come first, then Manual outputs, then the rest; OrderBy is stable, so each
        // group keeps its source order.
        return showingUniqueRecipes.OrderBy(static a => a.Asset.Kind.HasFlag(WorkbenchKind.Building) ? 0 :
                a.Asset.Output.Info.Kind == CraftingOutputKind.Manual ? 1 : 2)
            .Select((item) =>
            {
                bool hasRequirement = true;
                var itemRecipe = Game.Data.TryGetAsset<CraftingRecipeAsset>(item.Guid);
                if (itemRecipe == null)
                {
                    // A row whose asset cannot be loaded is still listed, but can never be
                    // completed.
                    return new RecipeInfo(item.Guid, false);
                }

                // A recipe is completable only when the chests hold its requirements and, if it
                // has one, the save's level for its trace reaches the required level.
                hasRequirement = ItemServices.HasRequirements(itemRecipe, info);
                if (hasRequirement)
                {
                    if (itemRecipe.LevelRequired is { } levelRequirement)
                    {
                        hasRequirement = save.GetLevelForTrace(itemRecipe.LevelRequired.Value.Trace) >= itemRecipe.LevelRequired.Value.Level;
                    }
                }
                
                return new RecipeInfo(item.Guid, hasRequirement) { Name = itemRecipe.LocalizedRecipeName };
            }).ToImmutableArray();
    }

    /// <summary>
    /// Collects chests touching the workbench's "Blueprint Area", keyed by asset Guid when the
    /// chest has one and by runtime entity id otherwise.
    /// </summary>
    public static (int[]? IntChests, Guid[]? GuidChests) FetchAdditionalLinkedChests(World world, Entity target)
    {
        if (target.FetchTarget(world, "Blueprint Area") is not {} cache ||
            cache.TryGetCollisionCache() is not {} collisionCache)
        {
            return (null,null);
        }
        
        // Add chest components from the workbench collision cache.
        var collidingWith = new HashSet<Guid>();
        var collidingWithIntChest = new HashSet<int>();

        foreach (var e in collisionCache.CollidingWith)
        {
            if (world.TryGetEntity(e) is not {} collidingEntity)
            {
                continue;
            }

            // Don't accept colliders that are not a part of this chest, to avoid double counted chests in situations like
            // bottling machines. (i.e. The main chest is interacting with a bottle filler who is ALSO accepting it's own
            // additional chest)
            var chest = collidingEntity.TryGetChest();
            // A collider without a chest stands in for its parent, so a chest's child colliders
            // count as that chest.
            if (chest is null && collidingEntity.TryFetchParent() is {} parent)
            {
                collidingEntity = parent;
                chest = parent.TryGetChest();
            }

            if (chest is null)
            {
                continue;
            }
            
            // Both sets remove duplicates, so a chest touched by several colliders is listed once.
            if (chest.Value.ChestGuid is { } guidAsset)
                collidingWith.Add(chest.Value.ChestGuid!.Value);
            else
                collidingWithIntChest.Add(collidingEntity.EntityId);
        }

        // Both arrays are returned even when empty; null is returned only when the area or its
        // cache is missing.
        return (collidingWithIntChest.ToArray(), collidingWith.ToArray());
    }
}
