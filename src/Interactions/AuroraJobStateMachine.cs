/*
 * Runs a menu-and-dialogue job interaction for an NPC. It stays idle until a StartMessage arrives,
 * then builds the list of eligible book recipes and opens a full-screen menu drawn through a
 * CustomDrawComponent. If the player picks a recipe, its required items are taken from the linked
 * chest's inventory, a gameplay value is added and the job starts through the save; cancelling
 * skips all of that. On either path the UI scenario is popped, the menu entity is destroyed, the
 * submit or dismiss dialogue plays inside cinematic borders, close messages go out and the machine
 * returns to Idle. A JobCompleteMessage in any state stores its target guid and switches to
 * Complete.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Diagnostics;
using Murder.Interactions;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Core;
using Road.Messages;
using Road.Services;
using Road.StateMachines;
using System.Collections.Immutable;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Road.Interactions;

/// <summary>
/// Simple Aurora interaction with a choice tree at the beginning
/// </summary>
public partial class AuroraJobStateMachine : CutsceneStateMachine
{
    /// <summary>
    /// Chest that availability checks look at and that requirements are removed from, passed as
    /// InventoryInformation.Chest.
    /// </summary>
    [GameAssetId<ChestAsset>]
    [Serialize]
    private readonly Guid _linkedChest = Guid.Empty;

    /// <summary>
    /// Aurora responses once a job has been started
    /// </summary>
    [Serialize]
    private readonly SituationComponent _onSubmit = new();

    /// <summary>
    /// Aurora responses that exit the interaction
    /// </summary>
    [Serialize]
    private readonly SituationComponent _onDismiss = new();

    [Serialize]
    private readonly AssetRef<SpriteAsset> _spriteAsset;

    [Serialize]
    private readonly LocalizedString _localizedName = new();

    [Serialize]
    private readonly Portrait _booksBg = new();

    /// <summary>
    /// Eligible recipes paired with a flag that RefreshRecipes always sets to true. The length sets
    /// the menu size, and an empty array makes the draw callback show the no-books message instead
    /// of the list.
    /// </summary>
    private ImmutableArray<(bool, Guid)> _recipeList = ImmutableArray<(bool, Guid)>.Empty;

    private Guid _resultRecipe = Guid.Empty;

    /// <summary>
    /// Unscaled time at which ChooseBook was entered, used as the base for every fade and slide in
    /// the draw callback.
    /// </summary>
    private float _start;

    public AuroraJobStateMachine()
    {
        State(Idle);
    }

    private IEnumerator<Wait> Idle()
    {
        // Recipes are rebuilt on each StartMessage, so the menu reflects the current save and
        // chest contents.
        yield return Wait.ForMessage<StartMessage>();
        RefreshRecipes();
        yield return GoTo(ChooseBook);
    }

    private void RefreshRecipes()
    {
        var save = SaveServices.GetOrCreateSave();

        // A recipe is kept only if its category is Aurora or Study, the save has not made it yet,
        // it has at least one requirement, and the item of its first requirement is held. For
        // example, a Study recipe that was already made is dropped even if its book is held.
        var recipes = Game.Data.FilterAllAssets(typeof(BreakActivityAsset))
            .Select(c => (BreakActivityAsset)c.Value)
            .Where(c =>
                {
                    // only Aurora or study recipes
                    if (c.Category != BreakActivityCategory.Aurora && c.Category != BreakActivityCategory.Study)
                    {
                        return false;
                    }

                    // and we don't know the asset
                    if (save.MadeRecipe(c.Guid))
                    {
                        return false;
                    }

                    // Requirements[0] is read below, so a recipe with no requirements is logged
                    // and excluded rather than indexed.
                    if (c.Requirements.Length == 0)
                    {
                        GameLogger.Warning("Recipe " + c.Name + " has no book required?");
                        return false;
                    }

                    // and the item is available
                    return ItemServices.HasItemStack(save, c.Requirements[0].Item.Guid, new ItemServices.InventoryInformation { Chest = _linkedChest });
                })
            .Select(c => (true, c.Guid));

        _recipeList = recipes.ToImmutableArray();
    }

    private IEnumerator<Wait> ChooseBook()
    {
        // Reset on every entry so the fade and open animations replay each time the menu opens.
        _start = Game.NowUnscaled;
        var sounds = LibraryServices.GetUiSoundDatabase();
        SoundServices.Play(sounds.CraftUiOpen);

        // Pushed here and popped after the input loop, on both the chosen and the cancelled path.
        SaveServices.PushScenario(GameUiState.Job);

        UiSkinAsset skin = LibraryServices.GetUiSkin();
        RoadLibraryAsset library = LibraryServices.GetRoadLibrary();
        RoadSaveData save = SaveServices.GetOrCreateSave();

        Action<RenderContext>? modal = null;
        // The draw callback captures this local, so selection changes that VerticalMenu makes
        // through ref below show up in the drawn list.
        MenuInfo menuInfo = MenuServices.CreateMenuInfo(_recipeList.Length);

        // The bar should take the entire screen
        var bar = World.AddEntity(new CustomDrawComponent((render) =>
        {
            // closeAnimation covers the first 0.45 s after _start, and openAnimation covers the
            // 0.5 s that begin 0.4 s after it, so the books background starts animating just
            // before the background fade ends.
            float closeAnimation = Calculator.ClampTime(Game.NowUnscaled - _start, 0.45f);
            float openAnimation = Calculator.ClampTime(Game.NowUnscaled - _start - 0.4f, 0.5f);

            UiServices.DrawUiBackgroundFade(render, closeAnimation, true); 

            // The layout comes from a 310 by 150 box. The title strip is 230 by 20 and centred
            // horizontally. The side panel is 55% of 310 wide and 130 tall less 32, and starts one
            // pixel above the title's bottom so the two overlap. The item column takes the rest of
            // the width to the right of the side panel.
            Point boxSize = new Point(310,150);
            Point top = new Point(boxSize.X - 80, 20);
            Point side = new Point(boxSize.X * 0.55f, boxSize.Y - top.Y);

            var topBox = new IntRectangle(render.Camera.Width / 2f - top.X / 2f,
                                         render.Camera.Height / 2f - boxSize.Y / 2f + 24,
                                         top.X, top.Y);
            var sideBox = new IntRectangle(render.Camera.Width / 2f - boxSize.X / 2, topBox.Bottom-1,
                                         side.X, side.Y-32);
            var itemsBox = new IntRectangle(sideBox.Right, sideBox.Y,
                                            boxSize.X - side.X, 16);

            // Draw the portrait
            render.UiBatch.DrawSprite(_spriteAsset.Guid, (Vector2)(sideBox.TopLeft - new Point(88, 82)),
                new DrawInfo(0.91f)
                {
                    ImageFlip = ImageFlip.Horizontal,
                    Outline = Palette.Colors[3]
                });

            var titleTopRight = topBox.TopLeft + new Point(topBox.Width / 2, -2); 
            var titleTextBottomRight = render.UiBatch.DrawText(12, (string)_localizedName, (Vector2)titleTopRight,
                new DrawInfo(0.6f) { Origin = new Vector2(0.5f, 0), Color = Palette.Colors[4], Outline = Palette.Colors[1] }); 

            render.UiBatch.Draw9Slice(skin.ScrollHorizontalTitle, new Rectangle(titleTopRight + new Point(0, -4), titleTextBottomRight + new Point(50, 14)),
                new DrawInfo(0.89f) { Origin = new Vector2(0.5f, 0) });

            // The books background rises 20 px into place with a back-out ease while fading in by
            // openAnimation.
            render.UiBatch.DrawPortrait(_booksBg, (Vector2)(titleTopRight + new Point(0, 20) * (1 - Ease.BackOut(openAnimation))), new DrawInfo(0.891f)
            {
                Color = Color.White * openAnimation
            });

            // With no eligible recipes, a message box rises 20 px into place as closeAnimation
            // completes, and a Dismiss button is drawn. Leaving this view relies on the cancel
            // checks in the input loop.
            if (_recipeList.Length == 0)
            {
                var messageBox = new IntRectangle((float)topBox.X, topBox.Bottom + 20f * (1 - closeAnimation), (float)topBox.Width, 55f);
                render.UiBatch.Draw9Slice(skin.Box.Ornate, (Rectangle)messageBox, new DrawInfo(0.66f) { Color = Color.White });
                render.UiBatch.DrawText(11, "You don't have any books", (Vector2)new Point(messageBox.X + messageBox.Width / 2f, messageBox.Top + 8),
                   new DrawInfo(0.6f) { Origin = new Vector2(0.5f, 0), Color = Palette.Colors[4], Outline = Palette.Colors[1] });

                UiServices.DrawButton(render.UiBatch, new(messageBox.BottomLeft + new Point(4, -30), new Point(messageBox.Width - 10, 20)), "Dismiss", skin.ButtonStyles.SimpleSelected, 0.45f);
            }
            else
            {
                render.UiBatch.Draw9Slice(skin.Box.Ornate, sideBox, new DrawInfo(0.66f) { Color = Color.White * Calculator.ClampTime(Game.NowUnscaled - _start, 0.45f) });

                // For the list, the side box is shifted up 5 and made 16 taller. The info box
                // slides up from 20 px lower as closeAnimation completes.
                UiServices.DrawRecipeListWithInfoBox(render, sideBox + (IntRectangle)new Rectangle(0, -5, 0, 16), (IntRectangle)(itemsBox + new Point(0, 20 * (1 - closeAnimation))), _recipeList, _linkedChest, in menuInfo, 4);
            }

            modal?.Invoke(render);
        }));

        using FreezeForCutscene cutscene = new(World, FreezeForCutsceneFlags.StopPlayer);

        // Makes sure a dialogue child exists under this entity, creating and attaching a new
        // entity if the fetch returns nothing.
        Entity? text = Entity.TryFetchChild(TalkToInteraction.DIALOGUE_CHILD);
        if (text is null)
        {
            text = World.AddEntity();
            Entity.AddChild(text.EntityId, TalkToInteraction.DIALOGUE_CHILD);
        }

        bool chose = false;

        while (true)
        {
            // An accepted selection is checked for index, asset and player before any items are
            // removed. Each failure logs and waits a frame, so a bad selection leaves the
            // inventory untouched.
            if (Game.Input.VerticalMenu(ref menuInfo))
            {
                Guid? recipe = Calculator.TryGet(_recipeList, menuInfo.Selection)?.Item2;
                if (recipe is not Guid recipeGuid)
                {
                    GameLogger.Error($"Unable to fetch recipe for selection, index {menuInfo.Selection} is out of bounds or not a valid Guid");
                    // The error path waits a frame before continuing, so the loop never spins
                    // within a single frame.
                    yield return Wait.NextFrame;
                    continue;
                }

                if (Game.Data.TryGetAsset<BreakActivityAsset>(recipeGuid) is not BreakActivityAsset asset)
                {
                    GameLogger.Error($"Unable to fetch recipe for selection, guid {recipeGuid} is not a BreakAsserGuid");
                    yield return Wait.NextFrame;
                    continue;
                }

                if (World.TryGetUniqueEntityPlayer() is null)
                {
                    GameLogger.Error("Unable to fetch player while completing a recipe.");
                    yield return Wait.NextFrame;
                    continue;
                }

                // Items are removed before StartJob, which receives the same asset whose
                // requirements were just consumed.
                ItemServices.RemoveItems(World, asset.Requirements, new ItemServices.InventoryInformation { Chest = _linkedChest });
                SoundServices.Play(sounds.CraftUiSelect);
                chose = true;

                // Add progress!
                SaveServices.AddGameplayValue("EmployedJob", 1);

                save.StartJob(World, NpcId.Aurora, asset);
                break;
            }

            // Cancelling leaves the loop with chose still false, so the dismiss dialogue plays
            // below.
            if (menuInfo.Canceled || Game.Input.PressedAndConsume(105))
            {
                break;
            }

            yield return Wait.NextFrame;
        }

        // Teardown runs after either exit, before any dialogue: the scenario pushed at entry is
        // popped and the full-screen draw entity is removed.
        SaveServices.PopScenario(GameUiState.Job);
        bar.Destroy();

        // The dialogue picked by chose runs while the cinematic border is alive, and the border is
        // disposed only after that routine finishes.
        using (CinematicBorder curtains = new(World))
        {
            Wait dialogWait;

            if (chose)
            {
                dialogWait = Wait.ForRoutine(Talk(_onSubmit));
            }
            else
            {
                dialogWait = Wait.ForRoutine(Talk(_onDismiss));
            }

            yield return dialogWait;
        }

        // Closes this interaction and its parent, if any, before returning to Idle to wait for the
        // next StartMessage.
        Entity.SendCloseMessage();
        Entity.TryFetchParent()?.SendCloseMessage();

        // let's yeet our way out of this state
        yield return GoTo(Idle);
    }

    /// <summary>
    /// The base handler runs first. A JobCompleteMessage then stores its target guid in
    /// _resultRecipe and switches to Complete, whatever state is current.
    /// </summary>
    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        if (message is JobCompleteMessage done)
        {
            _resultRecipe = done.TargetGuid;

            SwitchState(Complete);
        }
    }

    /// <summary>
    /// Returning false keeps the entity from being destroyed when dialogue has no line.
    /// </summary>
    protected override bool DestroyOnNoLine => false;
}
