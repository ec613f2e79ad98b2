/*
 * Runs the mortgage payment screen of the in-game computer as a small state machine over Stage.
 * UpdateImpl reads input once per frame, moves the selection and, on confirmation, calls the
 * save's PayMortgage. DrawImpl lays out the same state from top to bottom, passing a running y
 * coordinate by ref through DrawMenuTrio, DrawStatsBlock and DrawPaid. The button amounts are
 * copied from the save when the window opens, while eligibility, the interest split and the
 * deadline text read the save again on every frame. _paidStartTime drives two animations: the
 * warning shake after a refused submit and the slide-in of the paid card.
 */
using Bang;
using Murder.Diagnostics;
using Murder.Core.Graphics;
using Murder.Core.Geometry;
using Road.Services;
using Murder.Utilities;
using Murder.Assets;
using Bang.Entities;
using Murder.Core.Sounds;
using System.Text.Json.Serialization;
using Road.Assets;
using System.Numerics;
using Murder.Core.Dialogs;
using Murder;
using Murder.Services;
using Road.Core.Ui;

namespace Road.StateMachines.Computer;

public class MortgageWindow : Window
{
    readonly float _timeStarted;

    /// <summary>
    /// Current screen; it starts on the main menu, and only UpdateImpl changes it.
    /// </summary>
    Stage _stage = Stage.MainMenu;

    /// <summary>
    /// Selected main-menu row, clamped to 0..2: 0 is the minimum payment, 1 the recommended payment
    /// and 2 the explanation.
    /// </summary>
    int _firstMenu = 0;
    /// <summary>
    /// Choice in the Paying stage: 0 pays and 1 is Maybe later.
    /// </summary>
    int _confirmMenu = 0;

    /// <summary>
    /// Explanation page index; page n is read from Resources[n + 1].
    /// </summary>
    int _tip = 0;
    
    int _totalTimesPassedTip = 0;

    bool _clicked = false;
    /// <summary>
    /// True when the save already recorded the payment on open, or after paying here; while true,
    /// EligibleForPayment always fails.
    /// </summary>
    bool _paid = false;

    /// <summary>
    /// Game.Now timestamp of the last refused submit or of the payment. The shake and the slide-in
    /// both measure their one-second animation from it.
    /// </summary>
    float _paidStartTime = 0;

    /// <summary>
    /// Balloon line that UpdateImpl caches each frame and DrawImpl draws at the top; an empty value
    /// hides it.
    /// </summary>
    string _balloonText = string.Empty;

    /// <summary>
    /// Amounts shown on the first two buttons, captured once in the constructor.
    /// </summary>
    public readonly int _minimumAmount;
    public readonly int _recommendedAmount;

    /// <summary>
    /// Always false once paid. Otherwise row 0 compares gold with the minimum, and any other row
    /// (row 2 included) with the recommended amount. Example: with 120 gold, a minimum of 100 and a
    /// recommended 150, row 0 gives true and rows 1 and 2 give false.
    /// </summary>
    bool EligibleForPayment(RoadSaveData save) => _paid ? false : _firstMenu == (int)Options_Y2.Minimum ? save.GoldPoints >= _minimumAmount : save.GoldPoints >= _recommendedAmount;

    public MortgageWindow(IntRectangle rectangle, Guid windowSkin, ComputerSounds sounds) : base(rectangle, windowSkin, sounds)
    {
        var assets = RoadGame.Resources.Computer;

        Title = assets.MortgageTitle;
        
        _timeStarted = Game.NowUnscaled;

        var save = SaveServices.GetOrCreateSave();

        // Save for glitch program to work.
        SaveServices.SetGameplayValue("MortgageRate", save.CurrentInterestRate);
        // These are snapshots, so a later change to the save does not update the button labels.
        _minimumAmount = save.WeeklyMortgagePayment;
        _recommendedAmount = save.RecommendedWeeklyMortgagePayment;

        // If the window opens after a payment was already made, every row is ineligible and the
        // not-enough-money warning shows.
        _paid = save.PaidLastMortgage;

        // Turns off the base window's close-on-cancel flag, because UpdateImpl handles Cancel per
        // stage and closes only from the main menu or the paid card.
        _closeOnCancel = false;

        // Resets the Mortgage_Screen gameplay value to 0 each time the window is created.
        SaveServices.SetGameplayValue("Mortgage_Screen", 0);
    }

    /// <summary>
    /// First line of the dialogue in Resources[0], or empty when the window has no resources.
    /// </summary>
    string MortyBalloonText => Resources.Length == 0 ? string.Empty : DialogueServices.FetchFirstLine(null, null, Resources[0]);

    /// <summary>
    /// Past the last resource this returns an empty array, which UpdateImpl treats as the end of
    /// the explanation. Example: with 3 resources, pages 0 and 1 read Resources[1] and [2], and
    /// page 2 is empty.
    /// </summary>
    Line[] ExplainText(int page) =>
        page + 1 >= Resources.Length
        ? Array.Empty<Line>()
        : DialogueServices.FetchAllLines(null, null, Resources[page + 1]);

    void DrawPaid(Batch2D batch, ComputerUiSkin ui, int countdown, ref IntRectangle mainArea, ref int y)
    {
        // Slide-in: the eased time goes from 0 to 1 over one second after _paidStartTime, so the
        // content starts 8 pixels lower and rises to its resting place.
        y += 8 - (int)(8 * Calculator.ClampTime(Game.Now - _paidStartTime, 1, EaseKind.ExpoIn));

        // A countdown of 1 uses the tomorrow wording; any other value is formatted into the X-days
        // text.
        RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, countdown == 1 ? RoadGame.Resources.Computer.MortgageAllSetPayAgainTomorrow : StringHelper.FormatSafe(RoadGame.Resources.Computer.MortgageAllSetPayAgainInXDays, countdown), new Vector2(mainArea.Center.X, y + 2),
            mainArea.Width - 8, new DrawInfo(Road.Core.Palette.Colors[(int)Road.Core.GamePalette.White], 0.5f) { Origin = new Vector2(0.5f, 0) }
        );

        RenderServices.DrawSprite(batch, ui.PayCardCongrats, new Vector2(mainArea.Center.X, y + 40), new DrawInfo(0.5f));

        RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, RoadGame.Resources.Computer.MortgageYouEarned, new Vector2(mainArea.Center.X, y + 57),
            mainArea.Width - 8,
            new DrawInfo(Road.Core.Palette.Colors[(int)Road.Core.GamePalette.White], 0.5f)
            {
                Origin = new Vector2(0.5f, 0),
                Outline = Road.Core.Palette.Colors[(int)Road.Core.GamePalette.Black]
            });

        // The points earned are read from the save on every draw.
        var save = SaveServices.GetOrCreateSave();

        RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, $"{save.MortgagePointsReceived}", new Vector2(mainArea.Center.X, y + 66),
            mainArea.Width - 8,
            new DrawInfo(Road.Core.Palette.Colors[(int)Road.Core.GamePalette.Pink], 0.5f)
            {
                Origin = new Vector2(0.5f, 0),
                Outline = Road.Core.Palette.Colors[(int)Road.Core.GamePalette.Deep]
            });

        RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, RoadGame.Resources.Computer.MortgageMortgagePoints, new Vector2(mainArea.Center.X, y + 74),
            mainArea.Width - 8,
            new DrawInfo(Road.Core.Palette.Colors[(int)Road.Core.GamePalette.White], 0.5f)
            {
                Origin = new Vector2(0.5f, 0),
                Outline = Road.Core.Palette.Colors[(int)Road.Core.GamePalette.Black]
            });

        // The splash sways up to 2 pixels sideways with Game.Now.
        RenderServices.DrawSprite(batch, ui.PayCardSplash, new Vector2(mainArea.Center.X + (float)Math.Sin(Game.Now) * 2, y + 70), new DrawInfo(0.75f));

        // The two pops bob one pixel, one on sine and one on cosine, so they move out of step; the
        // right pop is mirrored.
        RenderServices.DrawPortrait(batch, ui.PayCardCongratsPop, new Vector2((float)mainArea.X + 30, y + 40 + (float)Math.Sin(Game.Now * 2 + MathF.PI)), new DrawInfo(0.5f));
        RenderServices.DrawPortrait(batch, ui.PayCardCongratsPop, new Vector2((float)mainArea.Right - 22, y + 40 + (float)Math.Cos(Game.Now * 2 + MathF.PI)), new DrawInfo(0.5f) { ImageFlip = ImageFlip.Horizontal });
    }

    /// <summary>
    /// Draws the interest/principal split for the highlighted row between two rules, then the
    /// eligibility warning and the deadline. It advances y by the drawn heights, so DrawImpl can
    /// place the confirmation line below.
    /// </summary>
    void DrawStatsBlock(Batch2D batch, RoadSaveData save, IntRectangle mainArea, ref int y)
    {
        // Block stats
        RenderServices.DrawHorizontalLine(batch, mainArea.X + 3, y, mainArea.Width - 6, Road.Core.Palette.Colors[(int)Road.Core.GamePalette.White], 0.65f);

        // Get fontheight
        var fontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);

        // Rows 1 and 2 both show the recommended figures; only row 0 shows the minimum.
        var useSelected = _firstMenu != (int)Options_Y2.Minimum;
        int weeklyPayment = useSelected ? save.RecommendedWeeklyMortgagePayment : save.WeeklyMortgagePayment;
        int principal = (useSelected ? save.RecommendedWeeklyPrincipalPayment : save.WeeklyPrincipalPayment);
        // Interest is the part of the payment that is not principal; for example, a payment of 150
        // with 110 principal gives 40.
        int interest = weeklyPayment - principal;

        string interestText = $"{RoadGame.Resources.Computer.MortgageInterest} ${interest}";
        string principalText = $"{RoadGame.Resources.Computer.MortgagePrincipal} <c={Road.Core.Palette.Colors[(int)Road.Core.GamePalette.PrincipalColor]}>${principal}</c>";


        // Fonts taller than 8 pixels start the labels 2 pixels higher, and later push the lower
        // rule 4 pixels down, for a net 2 pixels of extra height.
        if (fontHeight > 8)
            y -= 2;

        // Check if the width of the localized text will cover both lines.
        if (RoadFontServices.GetLineWidth(RoadFonts.PixelFont, principalText) > 70)
        {
            RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, interestText, new Vector2(mainArea.Center.X, y + 3), new DrawInfo(Road.Core.Palette.Colors[(int)Road.Core.GamePalette.White], 0.25f) { Origin = new Vector2(0.5f, 0) });

            y += 9;

            RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, principalText, new Vector2(mainArea.Center.X, y + 3), new DrawInfo(Road.Core.Palette.Colors[(int)Road.Core.GamePalette.White], 0.25f) { Origin = new Vector2(0.5f, 0) });
        }
        else
        {
            // Narrow labels share one row: interest from the left edge, principal from just past
            // the middle.
            RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, interestText, new Vector2(mainArea.X + 12, y + 3), new DrawInfo(Road.Core.Palette.Colors[(int)Road.Core.GamePalette.White], 0.25f) { Origin = new Vector2(0, 0) });

            RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, principalText, new Vector2(mainArea.X + mainArea.Width / 2f + 5, y + 3), new DrawInfo(Road.Core.Palette.Colors[(int)Road.Core.GamePalette.White], 0.25f));
        }

        if (fontHeight > 8)
            y += 4;

        RenderServices.DrawHorizontalLine(batch, mainArea.X + 3, y + 12, mainArea.Width - 6, Road.Core.Palette.Colors[(int)Road.Core.GamePalette.White], 0.65f);

        // Anchor halfway down the space left below y, plus 4; with a height of 120 and y at 60 it
        // is 60 + 4 + 30 = 94.
        var areaY = y + 4 + Calculator.RoundToInt((float)(mainArea.Height - y) / 2f);
        {
            // Only on the main menu; the warning also shows when the mortgage is already paid,
            // because eligibility is false then.
            if (!EligibleForPayment(save) && _stage == Stage.MainMenu)
            {
                // Shake strength falls from 1 to 0 over one second after _paidStartTime, swinging
                // the warning up to 3 pixels sideways.
                var noMoneyShake = 1f - Calculator.ClampTime(Game.Now - _paidStartTime, 1, EaseKind.QuadOut);

                // Draw eligibility.
                int width = mainArea.Width - 10;

                // The warning is measured unwrapped; if it is wider than the wrap width it needs
                // two lines, and areaY moves 7 pixels down.
                var secondLineWidth = MurderFontServices.MeasureText(
                    (int)RoadFonts.PixelFont,
                    $"<wave>{RoadGame.Resources.Computer.MortgageNotEnoughMoney}</wave>", false).X > width;

                if (secondLineWidth)
                    areaY += 7;

                // With a bottom-centered origin the warning ends at areaY, and the deadline text
                // starts just below it.
                var drawEligibility = RenderServices.DrawText(batch, (int)RoadFonts.PixelFont,
                     $"<wave>{RoadGame.Resources.Computer.MortgageNotEnoughMoney}</wave>",
                    new Vector2(mainArea.X + mainArea.Width / 2f + MathF.Sin(Game.Now * 40) * 3f * noMoneyShake, areaY),
                    width,
                    new DrawInfo(Road.Core.Palette.Colors[(int)Road.Core.GamePalette.White], 0.5f)
                    {
                        Origin = new Vector2(0.5f, 1f),
                        Outline = Road.Core.Palette.Colors[(int)Road.Core.GamePalette.Deep]
                    }
                );

                y += drawEligibility.Y + 8;
            }

            // A deadline of 1 day uses the tomorrow wording; for other values the number blinks
            // between pink and white.
            var daysText = save.DaysUntilMortgageDeadline;

            var drawDays = RenderServices.DrawText(batch, (int)RoadFonts.PixelFont,
                daysText == 1
                ? $"{RoadGame.Resources.Computer.MortgageYouHaveUntilTomorrowToPay}"
                : StringHelper.FormatSafe(RoadGame.Resources.Computer.MortgageYouHaveXDaysToPay,
                    $"<c={Road.Core.Palette.Colors[(Calculator.Blink(10, false) ? (int)Road.Core.GamePalette.Pink : (int)Road.Core.GamePalette.White)]}>{daysText}</c>"),
                new Vector2(mainArea.X + (float)mainArea.Width / 2, areaY + 2), mainArea.Width - 10,
                new DrawInfo(Road.Core.Palette.Colors[(int)Road.Core.GamePalette.PlaceholderText], 0.25f) { Origin = new Vector2(0.5f, 0) }
            ); ;

            y += drawDays.Y + 4;
        }
    }
    /// <summary>
    /// Draws the three main-menu rows 13 pixels apart and leaves y 42 pixels lower. The button
    /// width grows to fit the recommended label plus 28 pixels for its amount.
    /// </summary>
    void DrawMenuTrio(Batch2D batch, Road.Assets.UiSkinAsset uiSkin, ref int y, int x, int buttonWidth)
    {
        // Buttons
        var buttonSelected = _firstMenu == (int)Options_Y1.Pay;

        // Calculate width to fit in the mortgage point description.
        var calculateWidth = Calculator.RoundToInt(RoadFontServices.GetLineWidth(RoadFonts.PixelFont, RoadGame.Resources.Computer.MortgageMenuPayRecommended)) + 28;

        if (calculateWidth > buttonWidth)
            buttonWidth = calculateWidth;

        // The hand cursor shows only on the main menu; in Paying the chosen row stays highlighted
        // without it.
        var showCursor = _stage == Stage.MainMenu;

        DrawButton(batch, uiSkin, y, x, buttonWidth, buttonSelected, RoadGame.Resources.Computer.MortgageMenuPay, showCursor);

        // The amount is right-aligned 3 pixels inside the button's right end and turns pink on the
        // selected row.
        RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, $"${_minimumAmount}", new Vector2(x + buttonWidth - 3, y + 2), new DrawInfo(Road.Core.Palette.Colors[(buttonSelected ? (int)Road.Core.GamePalette.Pink : (int)Road.Core.GamePalette.PlaceholderText)], 0.4f)
        {
            Outline = Road.Core.Palette.Colors[(int)Road.Core.GamePalette.Deep],
            Origin = new Vector2(1, 0),
            CultureInvariant = true
        });

        y += 13;

        // Row 1 is the recommended-payment button.
        buttonSelected = _firstMenu == (int)Options_Y1.Understand;

        DrawButton(batch, uiSkin, y, x, buttonWidth, buttonSelected, RoadGame.Resources.Computer.MortgageMenuPayRecommended, showCursor);

        RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, $"${_recommendedAmount}", new Vector2(x + buttonWidth - 3, y + 2), new DrawInfo(Road.Core.Palette.Colors[(buttonSelected ? (int)Road.Core.GamePalette.Pink : (int)Road.Core.GamePalette.PlaceholderText)], 0.4f)
        {
            Outline = Road.Core.Palette.Colors[(int)Road.Core.GamePalette.Deep],
            Origin = new Vector2(1, 0),
            CultureInvariant = true
        });

        y += 13;
        // Row 2, the explanation, shows no amount.
        buttonSelected = _firstMenu == 2;

        DrawButton(batch, uiSkin, y, x, buttonWidth, buttonSelected, RoadGame.Resources.Computer.MortgageMenuUnderstand, showCursor);

        y += 16;
    }

    /// <summary>
    /// Draws one rounded button 12 pixels tall. Colours invert when it is selected, and the label
    /// rises 2 pixels for fonts taller than 8.
    /// </summary>
    void DrawButton(Batch2D batch, Road.Assets.UiSkinAsset uiSkin, int y, int x, int buttonWidth, bool buttonSelected, string text, bool showCursor)
    {
        var fontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);

        RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, text, new Vector2(x + 4, y + 2 + (fontHeight > 8 ? -2 : 0)), new DrawInfo(0.4f) { Color = Road.Core.Palette.Colors[(buttonSelected ? (int)Road.Core.GamePalette.White : (int)Road.Core.GamePalette.Deep)] });

        RenderServices.Draw9Slice(batch, uiSkin.MinRounded, new Rectangle(x, y, buttonWidth, 12), new DrawInfo(0.5f) { Color = Road.Core.Palette.Colors[(buttonSelected ? (int)Road.Core.GamePalette.PrincipalColor : (int)Road.Core.GamePalette.White)] }, AnimationInfo.Default);

        if (showCursor && buttonSelected)
        {
            // The cursor bobs one pixel sideways at the button's left edge.
            RenderServices.DrawSprite(batch, uiSkin.HandCursor, new Vector2(x + (float)Math.Sin(Game.Now * 2f), y + 3), new DrawInfo(0.2f));
        }
    }

    /// <summary>
    /// The main menu picks the minimum payment, the recommended one or the explanation; a payment the
    /// player can afford is confirmed (Pay or Maybe later) and paid, which shows the paid card. Cancel
    /// steps back, and from the main menu or the paid card closes the window.
    /// </summary>
    protected override WindowResult UpdateImpl(World world, float deltaTime)
    {
        var save = SaveServices.GetOrCreateSave();
        // The balloon text is refreshed every frame for DrawImpl.
        _balloonText = MortyBalloonText;
        bool submit = Game.Input.Pressed(Murder.Core.Input.MurderInputButtons.Submit);
        bool cancel = Game.Input.Pressed(Murder.Core.Input.MurderInputButtons.Cancel);
        Point axis = Game.Input.GetAxis(Road.Core.Input.InputAxis.Ui).PressedValue;

        switch (_stage)
        {
            case Stage.MainMenu:
                if (cancel)
                {
                    return new(WindowAction.Close);
                }

                if (axis.Y != 0)
                {
                    // No wrap-around: pressing past row 0 or row 2 leaves the selection in place,
                    // though the hover sound still plays.
                    _firstMenu = Math.Clamp(_firstMenu + axis.Y, 0, 2);
                    SoundServices.Play(Sounds.Hover);
                }

                if (submit)
                {
                    SoundServices.Play(Sounds.Select);
                    // Row 2 opens the explanation at its first page.
                    if (_firstMenu == 2)
                    {
                        _stage = Stage.Understand;
                        _tip = 0;
                    }
                    else if (EligibleForPayment(save))
                    {
                        // A payment needs confirmation first, and the choice resets to Pay.
                        _stage = Stage.Paying;
                        _confirmMenu = 0;
                    }
                    else
                    {
                        // Not enough funds (or already paid): the warning shakes again.
                        _paidStartTime = Game.Now;
                    }
                }
                break;

            case Stage.Paying:
                if (axis.X != 0)
                {
                    _confirmMenu = Math.Clamp(_confirmMenu + axis.X, 0, 1);
                    SoundServices.Play(Sounds.Hover);
                }

                // Cancel and Maybe later both return to the main menu with the same row still
                // selected.
                if (cancel || (submit && _confirmMenu == 1))
                {
                    _stage = Stage.MainMenu;
                }
                else if (submit)
                {
                    SoundServices.Play(Sounds.Select);
                    // The flag is true only for row 1; row 0 pays the minimum.
                    save.PayMortgage(world, _firstMenu == (int)Options_Y2.Recommended);
                    // Marking the mortgage paid makes later eligibility checks fail, and the
                    // timestamp starts DrawPaid's slide-in.
                    _paid = true;
                    _paidStartTime = Game.Now;
                    _stage = Stage.Paid;
                    // Returns WindowAction.Update on the frame of payment instead of the default
                    // empty result.
                    return new(WindowAction.Update);
                }
                break;

            case Stage.Understand:
                if (submit)
                {
                    // Submit turns the page; if the new page is empty, the check below returns to
                    // the menu in the same frame.
                    _tip++;
                    _totalTimesPassedTip++;
                }

                if (cancel || ExplainText(_tip).Length == 0)
                {
                    _stage = Stage.MainMenu;
                }
                break;

            case Stage.Paid:
                if (submit || cancel)
                {
                    // Submit or Cancel closes the paid card.
                    return new(WindowAction.Close);
                }
                break;
        }

        // Default result, with action None.
        return new();
    }

    protected override void DrawImpl(Batch2D batch)
    {
        var skin = LibraryServices.GetUiSkin();
        var save = SaveServices.GetOrCreateSave();
        // Layout uses coordinates local to the safe area, and y is the running top of the next
        // element.
        IntRectangle mainArea = new(0, 0, SafeArea.Width, SafeArea.Height);
        int y = 2;

        if (!string.IsNullOrEmpty(_balloonText))
        {
            // The balloon pushes everything below it down by its drawn height plus 4.
            y += RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, _balloonText, new Vector2(4, y), mainArea.Width - 8,
                new DrawInfo(Road.Core.Palette.Colors[(int)Road.Core.GamePalette.White], 0.5f)).Y + 4;
        }

        switch (_stage)
        {
            case Stage.MainMenu:
            case Stage.Paying:
                // Buttons start at half the width, and DrawMenuTrio may widen them to fit the
                // recommended label.
                DrawMenuTrio(batch, skin, ref y, 4, mainArea.Width / 2);
                DrawStatsBlock(batch, save, mainArea, ref y);
                if (_stage == Stage.Paying)
                {
                    // The "> " marker shows the selected choice, and the other choice gets two
                    // spaces so the text keeps its width.
                    string confirm = $"{(_confirmMenu == 0 ? "> " : "  ")}{RoadGame.Resources.Computer.MortgagePay}   {(_confirmMenu == 1 ? "> " : "  ")}{RoadGame.Resources.Computer.MortgageMaybeLater}";
                    RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, confirm, new Vector2(mainArea.Center.X, y + 4), mainArea.Width - 8,
                        new DrawInfo(Road.Core.Palette.Colors[(int)Road.Core.GamePalette.White], 0.4f) { Origin = new Vector2(0.5f, 0) });
                }
                break;

            case Stage.Understand:
                foreach (Line line in ExplainText(_tip))
                {
                    // Only text lines are drawn; other kinds of dialogue line are skipped.
                    if (line.IsText)
                    {
                        y += RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, LocalizationServices.GetLocalizedString(line.Text!.Value), new Vector2(4, y), mainArea.Width - 8,
                            new DrawInfo(Road.Core.Palette.Colors[(int)Road.Core.GamePalette.White], 0.5f)).Y + 2;
                    }
                }
                break;

            case Stage.Paid:
                // The number of days until the next payment sets the countdown text.
                DrawPaid(batch, skin.ComputerUiSkin, save.DaysUntilPayMortgageAgain, ref mainArea, ref y);
                break;
        }
    }

    /// <summary>
    /// Names for rows 0 and 1 of _firstMenu; Options_Y2 names the same two indices, and row 2 has
    /// no name.
    /// </summary>
    enum Options_Y1
    {
        Pay = 0,
        Understand = 1,
    }

    enum Options_Y2
    {
        Minimum = 0,
        Recommended = 1,
    }
    
    
    /// <summary>
    /// MainMenu leads to Paying or Understand, Paying leads back or on to Paid, and Paid can only
    /// close the window.
    /// </summary>
    enum Stage
    {
        MainMenu = 0,

        Paying = 1,

        Understand = 2,

        Paid = 3,
    }
}
