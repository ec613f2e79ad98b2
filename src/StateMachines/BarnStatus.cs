/*
 * Runs the barn screen as a state machine. It idles until the entity gets an interact message,
 * then opens a panel with up to six pet cards and a grid of produce taken from the produce chest.
 * While the panel is open, a separate do-not-pause coroutine reads the grid input. That coroutine
 * moves chosen produce into the player's inventory, rebuilds the list, and sends the close message
 * that ends the open state. Drawing happens in a custom draw callback that animates the panel from
 * the _open and _close timestamps.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Core;
using Road.Core.Inventory;
using Road.Services;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Numerics;
using Road.Messages;
using Road.Core.Input;
using static Murder.Core.Geometry.IntRectangle;

namespace Road.StateMachines;

[EventMessages(EventMessageAttributeFlags.Timestamp, "open", "close", "acquire")]
public class BarnStatus : StateMachine
{
    /// <summary>
    /// Font ids for DrawText: RoguelikeFont is used for body text and the out-of-order note, and
    /// TitleFont for the Produce heading.
    /// </summary>
    private const int RoguelikeFont = 11;
    private const int TitleFont = 12;

    /// <summary>
    /// Input button ids. CloseButton is polled in ReadInput. Both ids appear in the button hints
    /// that Initialize builds.
    /// </summary>
    private const int AcceptButton = 105;
    private const int CloseButton = 106;

    /// <summary>
    /// Unscaled timestamps that drive the slide and fade in Draw. _close starts at float.MaxValue,
    /// so until the screen closes, Game.NowUnscaled - _close is hugely negative and no closing pull
    /// is added.
    /// </summary>
    private float _open;
    private float _close = float.MaxValue;
    /// <summary>
    /// Produce shown in the grid, refilled from the chest by Initialize. The selection in
    /// _produceMenu indexes into this list.
    /// </summary>
    private readonly List<RuntimeItem> _produceItems = new();
    private MenuInfo _produceMenu;
    /// <summary>
    /// Hints drawn at the bottom of the screen. Initialize rebuilds them to match whether any
    /// produce is left.
    /// </summary>
    private ImmutableArray<ButtonTutorialInfo> _buttons;

    public BarnStatus()
    {
        State(WaitUntilInteract);
    }

    public IEnumerator<Wait> WaitUntilInteract()
    {
        Entity.SetDoNotPause();

        yield return Wait.ForMessage<InteractMessage>();
        yield return GoTo(Open);
    }

    public IEnumerator<Wait> Open()
    {
        var save = SaveServices.GetOrCreateSave();
        var lib = LibraryServices.GetUiSkin();

        // These three disposables live until Open finishes, including the final 0.1 s wait. So the
        // freeze, the cinematic border and the muted gameplay input stay on until the very end.
        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.ForcePlayerCollider);
        using var _ = new CinematicBorder(World);
        using var input = GameplayStateServices.MuteInput();

        // _open is set before the draw callback is installed because Draw computes the opening
        // animation from it.
        _open = Game.NowUnscaled;
        Entity.SetCustomDraw(Draw);

        // Loads the produce, menu and hints before the first draw.
        Initialize();

        var sound = SoundDatabaseAsset.TryGetUiSoundInfo(UiSoundDatabaseAsset.Confirm, 0.4f);
        sound?.Play();

        // Input runs as its own do-not-pause coroutine. This state only waits for the CloseMessage
        // that ReadInput sends.
        World.RunCoroutine(ReadInput(), CoroutineFlags.DoNotPause);
        yield return Wait.ForMessage<CloseMessage>();

        // Stamps the close time and detaches the draw callback. The short wait that follows keeps
        // the using-scoped freeze and muted input active a moment longer.
        _close = Game.NowUnscaled;
        Entity.RemoveCustomDraw();

        sound = SoundDatabaseAsset.TryGetUiSoundInfo(UiSoundDatabaseAsset.Close);
        sound?.Play();

        yield return Wait.ForSeconds(0.1f);
    }

    /// <summary>
    /// While the screen is open: submitting takes the selected produce into the inventory, and
    /// cancelling or the close button sends the screen its close message.
    /// </summary>
    private IEnumerator<Wait> ReadInput()
    {
        while (true)
        {
            yield return Wait.NextFrame;

            // GridMenu updates _produceMenu with 9 columns and returns true on a submit. The Count
            // check ignores a selection that has no item behind it.
            if (Game.Input.GridMenu(ref _produceMenu, 9, _produceMenu.Length) && _produceMenu.Selection < _produceItems.Count)
            {
                RuntimeItem item = _produceItems[_produceMenu.Selection];
                // The chest is debited only when the inventory accepted the item, so a refused add
                // leaves both the chest and the grid unchanged.
                if (SaveServices.GetOrCreateSave().AddItemToInventoryAndNotify(World, new ItemServices.AcquiredItemInformation(item.AssetGuid)
                {
                    Quantity = item.Quantity,
                    Target = World.TryGetUniqueEntityPlayer()
                }))
                {
                    ItemServices.RemoveChestItem(LibraryServices.GetRoadLibrary().Pets.ProduceChest, item.AssetGuid, item.Quantity);
                    Entity.SendAnimationEventMessage("acquire");
                    // Reinitializing reloads the chest so the taken item leaves the grid, and it
                    // recreates the menu for the new count. Once the chest is empty, it disables
                    // the menu and drops the Get Item hint.
                    Initialize();
                }
            }

            // Checked after the submit on every frame. Closing only sends the message, and the
            // Open state does the teardown.
            if (_produceMenu.Canceled || Game.Input.Pressed(CloseButton) || Game.Input.Pressed(InputButtons.Cancel))
            {
                Entity.SendCloseMessage();
                yield break;
            }
        }
    }

    /// <summary>
    /// The layout is rebuilt from scratch every frame. It uses a 280x280 panel centred on the
    /// camera and shifted down by pull. The top 234 px of the panel hold the pet cards, and the
    /// produce strip sits 6 px below them.
    /// </summary>
    private void Draw(RenderContext render)
    {
        // open and close are derived from their timestamps over spans of 0.5 s and 0.1 s. The
        // background fade uses open * (1 - close).
        float close = _close.ClampTime(Game.NowUnscaled, 0.1f);
        float open = _open.ClampTime(Game.NowUnscaled, 0.5f);

        UiServices.DrawUiBackgroundFade(render, open * (1-close), true);
        // pull = 25 - 25 * BackOut(open), so while opening, the panel sits up to 25 px lower and
        // reaches 0 once the eased value is 1. During the first second after closing, close * 25
        // is added to slide it down again.
        float pull = 25 - open.BackOut() * 25;
        if (Game.NowUnscaled - _close < 1)
        {
            pull += close * 25f;
        }


        var lib = LibraryServices.GetUiSkin();
        var save = SaveServices.GetOrCreateSave();

        var fontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);

        var size = new Murder.Core.Geometry.Point(280, 280);
        var bounds =
            new Murder.Core.Geometry.IntRectangle(
            (render.Camera.Width / 2f) - size.X / 2, (render.Camera.Height / 2f) - size.Y / 2 + pull,
                size.X, size.Y
            );
        var padding = 6;
        float catWidth = 261;
        float catHeight = 44;
        // While the barn is not fixed, the strip shrinks from 261x44 to 130x35 because it then
        // only holds the out-of-order text.
        if (!save.GameplayBlackboard.FixedBarn)
        {
            catWidth = 130;
            catHeight = 35;
        }
        var fullArea = new Murder.Core.Geometry.Rectangle(bounds.X, bounds.Y, bounds.Width, 234);
        var catArea = new Murder.Core.Geometry.Rectangle(render.Camera.Width / 2 - catWidth / 2,
            bounds.Y + fullArea.Height + padding + pull, catWidth, catHeight);

        // Produce
        if (!save.GameplayBlackboard.FixedBarn)
        {
            render.UiBatch.DrawText(RoguelikeFont, (string)RoadGame.Resources.Farm.BarnOutOfOrder, catArea.Center + new Murder.Core.Geometry.Point(0, -3),
                new DrawInfo(0.88f) { Origin = new Vector2(0.5f, 0), Color = Road.Core.Palette.Colors[4], Outline = Road.Core.Palette.Colors[1] });
        }
        else
        {
            const int Rows = 1;
            const int Columns = 9;
            ViewFlags flags = ViewFlags.DrawItemName;
            UiServices.DrawGridView(render, catArea.AddPadding(3, -6, 0, 0), Rows + 1, Columns, save.InventoryLimit, 9, _produceItems, _produceMenu, flags);
        }



        float itemWidth = 72;
        // Pets!
        for (int j = 0; j < 3; j++)
        {
            for (int i = 0; i < 2; i++)
            {
                // offset runs over six pet slots row by row, left then right. For example, j = 1
                // and i = 1 gives slot 3.
                int offset = (j * 2) + i;
                bool isLeft = i == 0;

                PetInformation pet = save.GetPetAt(offset);
                var petResource = new UiSkinAsset.PetUiResource();
                // A slot shows details only when it is occupied and the skin has a resource for
                // that pet kind. Otherwise only the Empty background is drawn.
                bool hasResource = pet.IsOccupied && lib.Barn.Pets.TryGetValue(pet.Kind, out petResource);

                var petBg = hasResource ? petResource.Bg : lib.Barn.Empty;

                float pl = 4f;
                // With the 280 px panel, left portraits start at 140 - 72 - 4 - 2 = 62 px from the
                // panel's left edge and right ones at 140 + 4 - 2 = 142 px. Rows are 73 px apart.
                var posA = fullArea.TopLeft + new Vector2((isLeft ? bounds.Width / 2 - itemWidth - pl : bounds.Width / 2 + pl) - 2, j * 73);
                render.UiBatch.DrawPortrait(petBg, posA, new DrawInfo(0.85f + 0.005f * offset));

                if (hasResource)
                {
                    render.UiBatch.DrawPortrait(petResource.IdlePreview, posA + new Vector2(40, 39), new DrawInfo(0.84f + 0.005f * offset));

                    // The card narrows by pull while the panel slides, and each text wrap width
                    // below adds pull back. So text always wraps at 110 - 10 = 100 px. Left cards
                    // extend leftward from the portrait, and right cards start 64 px to its right.
                    float detailWidth = (110- pull);
                    var infoArea = new Murder.Core.Geometry.Rectangle(posA + new Vector2(isLeft ? -detailWidth + 14 : 64, 0), new(detailWidth, 47));

                    render.UiBatch.DrawRectangle(new(infoArea.X + 2, infoArea.Y + 2, infoArea.Width - 4, 10), Palette.Colors[3], 0.88f);

                    render.UiBatch.DrawText(RoguelikeFont, pet.Name.ToUpperInvariant(), infoArea.TopCenter + new Murder.Core.Geometry.Point(0,3), new DrawInfo(0.87f) { Origin = new Vector2(0.5f, 0), Outline = Palette.Colors[1] });

                    var happiness = DrawFriendshipBar(render.UiBatch, pet, lib, new(infoArea.X + (isLeft ? 6 : 11), infoArea.Y + 19, infoArea.Width - 20, 12), 0.7f);

                    string food;
                    // HasFoodToday is tested before HasGoodFoodToday, so when both are set, the
                    // plain food line is shown.
                    if (pet.HasFoodToday)
                    {
                        food = "- Food nearby";
                    }
                    else if (pet.HasGoodFoodToday)
                    {
                        food = "- Good food nearby";
                    }
                    else
                    {
                        food = "- No food";
                    }

                    var height = 34;

                    var heightFood = render.UiBatch.DrawText(RoguelikeFont, food, infoArea.TopLeft + new Murder.Core.Geometry.Point(5, height),
                        Calculator.RoundToInt(infoArea.Width + pull) - 10, new DrawInfo(0.87f) { Color = Palette.Colors[3] });

                    // Each drawn line grows the card by the returned text height and moves the
                    // next line down by the same amount. The paper background is drawn after all
                    // lines so that it uses the final height.
                    infoArea.Height = infoArea.Height + heightFood.Y - 8;
                    height += heightFood.Y;

                    if (pet.WasHeldToday)
                    {
                        var heightEmpty = render.UiBatch.DrawText(RoguelikeFont, "+ Held today", infoArea.TopLeft + new Murder.Core.Geometry.Point(5, height),
                            Calculator.RoundToInt(infoArea.Width + pull) - 10, new DrawInfo(0.87f) { Color = Palette.Colors[3] });

                        infoArea.Height = infoArea.Height + heightEmpty.Y;
                        height += heightEmpty.Y;
                    }

                    if (pet.WasOutsideToday)
                    {
                        var heightEmpty = render.UiBatch.DrawText(RoguelikeFont, "+ Went outside", infoArea.TopLeft + new Murder.Core.Geometry.Point(5, height),
                            Calculator.RoundToInt(infoArea.Width + pull) - 10, new DrawInfo(0.87f) { Color = Palette.Colors[3] });

                        infoArea.Height = infoArea.Height + heightEmpty.Y;
                        height += heightEmpty.Y;
                    }
                    if (pet.WasOutsideTodayWhileRaining)
                    {
                        var heightEmpty = render.UiBatch.DrawText(RoguelikeFont, "- Got rain", infoArea.TopLeft + new Murder.Core.Geometry.Point(5, height),
                            Calculator.RoundToInt(infoArea.Width + pull) - 10, new DrawInfo(0.87f) { Color = Palette.Colors[3] });

                        infoArea.Height = infoArea.Height + heightEmpty.Y;
                        height += heightEmpty.Y;
                    }

                    // Background
                    render.UiBatch.Draw9Slice(lib.Paper, infoArea, new DrawInfo(0.89f) { Origin = new(0, 0)});

                }
            }
        }

        // The Produce heading and its scroll are drawn only when the grid is shown. The scroll is
        // the text size plus 50 x 11 px, centred on the strip's top edge.
        if (save.GameplayBlackboard.FixedBarn)
        {
            var produceSize = render.UiBatch.DrawText(TitleFont, "Produce", catArea.TopCenter - new Murder.Core.Geometry.Point(0, 7),
                new DrawInfo(0.88f) { Origin = new Vector2(0.5f, 0), Color = Road.Core.Palette.Colors[4], Outline = Road.Core.Palette.Colors[1] });

            var title = catArea.TopCenter - new Vector2(0, 10);
            var titleSize = produceSize + new Murder.Core.Geometry.Point(50, 11);
            render.UiBatch.Draw9Slice(lib.ScrollHorizontalTitle, new Murder.Core.Geometry.Rectangle(
                title,
                titleSize), new DrawInfo(0.89f) { Origin = new(0.5f, 0) });
        }

        // The ornate frame is drawn around the strip in both of its sizes.
        render.UiBatch.Draw9Slice(lib.Box.Ornate, catArea, new DrawInfo(0.9f));

        // Render inputs
        UiServices.DrawButtonsTutorial(render, _buttons, open.BackOut());

    }

    /// <summary>
    /// Draws a friendship bar in several parts. These are a frame, a fill of Happiness times the
    /// inset width, and a blinking 1 px marker at the fill's end when Happiness is above zero. It
    /// also draws one divider icon per level checkpoint and a heart at the right end.
    /// </summary>
    private static int DrawFriendshipBar(Batch2D batch, PetInformation info, UiSkinAsset skin, Murder.Core.Geometry.IntRectangle progressBar, float sort)
    {
        float value = info.Happiness;
        int length = info.LevelCheckpoints.Length;

        // We hate this we hate this so much.
        var expanded = progressBar.Expand(-4);

        batch.Draw9Slice(skin.Box.Simple, progressBar, new DrawInfo(sort + 0.15f));
        // Happiness is used as a fraction of the inset width. For example, 0.5 on an 80 px inset
        // fills 40 px.
        batch.DrawRectangle(new(expanded.X, expanded.Y, (int)(expanded.Width * value), expanded.Height - 1), Palette.Colors[4], sort + 0.1f);

        if (value > 0)
        {
            batch.DrawRectangle(new((int)(expanded.X + expanded.Width * value) - 1, expanded.Y - 1, 1, expanded.Height - 1 + 2), Palette.Colors[7] * Calculator.Wave(10), sort - 0.09f);
        }

        Portrait icon;
        int unlocked = 0;
        for (int i = 0; i < length; i++)
        {
            float checkpoint = info.LevelCheckpoints[i];

            var lit = value >= checkpoint;
            float layer = sort + 0.09f;
            if (lit)
            {
                icon = skin.Icons.DividerComplete;
                layer = sort + 0.08f;
            }
            else if (value > checkpoint)
            {
                unlocked++;
                icon = skin.Icons.DividerUnlocked;
            }
            else
            {
                icon = skin.Icons.DividerLocked;
            }


            // A divider's x is the checkpoint lerped between the inset's left edge and its right
            // edge minus 2, then minus 5 px. For example, checkpoint 0.5 with X = 10 and Right =
            // 90 gives 49 - 5 = 44.
            batch.DrawPortrait(icon, new Vector2(Calculator.Lerp(expanded.X, expanded.Right - 2, checkpoint) - 5, expanded.Y - 14), new DrawInfo(layer));
        }

        // Value for the heart icon
        icon = value >= 1 ? skin.Icons.FullPointHeart : skin.Icons.EmptyPointHeart;
        // The heart is full only once Happiness reaches 1, and it sits at the inset's right edge.
        batch.DrawPortrait(icon, new Vector2(expanded.Right, expanded.Y), new DrawInfo(sort + 0.09f));

        return unlocked;
    }

    /// <summary>
    /// Rebuilds the produce state from the save. It applies food status, replaces the list with the
    /// chest's items, creates a fresh menu sized to them and picks the hints. It runs on open and
    /// after each acquired item.
    /// </summary>
    private void Initialize()
    {
        var data = SaveServices.GetOrCreateSave();
        var lib = LibraryServices.GetRoadLibrary();

        data.ApplyFoodStatus();


        _produceItems.Clear();
        _produceItems.AddRange(data.FetchAndInitializeChestItems(lib.Pets.ProduceChest));

        _produceMenu = MenuServices.CreateMenuInfo(_produceItems.Count);
        // With no produce, the menu is disabled and only the Close hint is offered.
        if (_produceItems.Count == 0)
        {
            _produceMenu.Disable();

            _buttons = [
                        new ButtonTutorialInfo(CloseButton, (string)RoadGame.Resources.Buttons.Close)
                    ];
        }
        else
        {
            _buttons = [
                        new ButtonTutorialInfo(AcceptButton, "Get Item"),
                        new ButtonTutorialInfo(CloseButton, (string)RoadGame.Resources.Buttons.Close)
                        ];
        }
    }
}
