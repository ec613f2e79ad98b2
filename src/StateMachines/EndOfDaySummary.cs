/*
 * Runs the timed end-of-day summary screen and draws it each frame. The coroutine stages the
 * sequence: the day header, a calendar, an experience sheet on the left and a printed money
 * receipt on the right. It then waits for input and crosses the calendar over to the next day. It
 * records timestamps in fields, and `Draw` turns those into animation progress every frame.
 * `ShowLeftSide` and `ShowRightSide` copy save data into lists, and they must run before
 * `DrawExperience` and `DrawMoney` read them. `DrawMoney` in turn sets `_rightSideDone`, which the
 * coroutine polls before moving on.
 */
using Bang.StateMachines;
using Murder;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Core;
using Road.Services;
using System.Collections.Immutable;
using System.Numerics;
using Bang.Entities;
using Road.Core.Blackboards;

namespace Road.StateMachines;

[RuntimeOnlyAttribute]
public class EndOfDaySummary : StateMachine
{
    /// <summary>
    /// Once true, `Draw` treats the displayed day as one past the saved day, so the "today" mark
    /// and the weekday name move forward.
    /// </summary>
    private bool _advancedDay = false;
    private float _leftStart;
    private float _rightStart;


    /// <summary>
    /// Null means no "press any key" prompt yet. A positive value is the time the prompt appeared
    /// and it slides up; a negative value is the negated time it was dismissed and it slides down.
    /// </summary>
    private float? _waitingForInput = null;
    /// <summary>
    /// Set by `DrawMoney` once every receipt line has printed, and polled by the coroutine so the
    /// sequence can continue.
    /// </summary>
    private bool _rightSideDone = false;

    private EndOfDaySounds _sounds = default!;

    /// <summary>
    /// Filled by `ShowLeftSide`; stays null when the story has not progressed, and `DrawExperience`
    /// is then never reached.
    /// </summary>
    List<(TraceAsset, RoadSaveData.LevelInformation)>? _experience;
    /// <summary>
    /// `float.MaxValue` marks an animation that has not started: `NowUnscaled - MaxValue` is hugely
    /// negative, so its clamped progress stays at zero.
    /// </summary>
    private float _startTime = float.MaxValue;
    private float _advanceDayStartTime = float.MaxValue;
    private float _advancedDayStartTime = float.MaxValue;
    private float _endTime = float.MaxValue;

    /// <summary>
    /// Sum of amount × price over the sold items, added to the displayed bank balance.
    /// </summary>
    private int _amountFromSellingItems;

    private List<(ItemAsset, RoadSaveData.ItemBuyOrSellInformation)>? _itemsBought;
    private List<(ItemAsset, RoadSaveData.ItemBuyOrSellInformation)>? _itemsSold;

    /// <summary>
    /// Indexed by day of month: slot 0 is never read, and `Draw` reads slots 1 through 3 ×
    /// `TotalDaysOfWeek`.
    /// </summary>
    private List<CalendarEvent>[] _calendarInfo = new List<CalendarEvent>[RoadSaveData.TotalDaysOfWeek * 3 + 1];

    /// <summary>
    /// Off-screen 148×380 target that the receipt is drawn into; `DrawMoney` then draws it as one
    /// texture, so rows outside it do not appear.
    /// </summary>
    private readonly Murder.Core.Mask2D _printerPaper = new(148, 380);

    private int _previousStep = 0;

    public EndOfDaySummary()
    {
        // Registers the summary coroutine as this state machine's only state.
        State(DoEndOfDaySummary);
    }

    public IEnumerator<Wait> DoEndOfDaySummary()
    {
        _sounds = LibraryServices.GetUiSoundDatabase().EndOfDaySounds;

        // Fills `_calendarInfo` with the events for each day before `Draw` first indexes it.
        TimeServices.BuildCalendar(ref _calendarInfo);

        Entity.SetSkipDrawingCinematicBorder();

        // Both sides start hidden; `Draw` only calls the side helpers once these hold a real
        // timestamp.
        _rightStart = float.MaxValue;
        _leftStart = float.MaxValue;

        _startTime = Game.NowUnscaled;
        SoundServices.Play(_sounds.Open);

        Entity.SetShowEndOfDaySummary();
        
        var sounds = LibraryServices.GetSoundDatabase();

        SaveServices.SetSoundValue("MusicArrangement", 1);
        SaveServices.SetSoundValue("MusicAct", 1);
        SoundServices.Play(sounds.Music.EndOfDay, SoundLayer.Music);

        yield return Wait.ForSeconds(0.75f);

        // Begin experience wait for input:
        SoundServices.Play(_sounds.Calendar);
        // `Draw` is attached only after the opening delay, so the calendar fade, timed from
        // `_startTime`, is already 0.75 s along when first seen.
        Entity.SetCustomDraw(Draw);

        yield return Wait.ForSeconds(0.5f);

        const float minTimeout = 1.5f;

        var timeout = minTimeout;
        // Holds for up to 1.5 s of unscaled time, ending early on any press.
        while ((timeout -= Game.UnscaledDeltaTime) > 0f && !RoadInputServices.PressedAnything())
        {   
            yield return Wait.NextFrame;
        }

        // With zero story progression both side panels are skipped and the flow goes straight to
        // waiting for input.
        if (SaveServices.GetOrCreateSave().GameplayBlackboard.StoryProgression != 0)
        {
        
            SoundServices.Play(_sounds.Experience);

            // Setting the start to 0 makes the header fade count as finished, so it shows at full
            // opacity at once.
            _startTime = 0;
            ShowLeftSide();


            yield return Wait.ForSeconds(0.5f);
            
            const float minTimeoutTwo = 2f;

            timeout = minTimeoutTwo;

            while ((timeout -= Game.UnscaledDeltaTime) > 0f && !RoadInputServices.PressedAnything())
            {   
                yield return Wait.NextFrame;
            }

            // Forcing the start to 0 completes the left slide-in even if a press cut it short.
            _leftStart = 0f;
            yield return Wait.ForSeconds(0.5f);
            
            ShowRightSide();
            yield return Wait.ForSeconds(0.25f);

            // `_rightSideDone` is set from inside `DrawMoney`, so this loop only ends by itself
            // while `Draw` keeps running.
            while (!_rightSideDone && !RoadInputServices.PressedAnything()) // Wait for the other side to finish.
            {
                yield return Wait.NextFrame;
            }

            // Wait on remaining info.
            yield return Wait.ForSeconds(0.5f);
            
            // With start 0, `DrawMoney` gets a start time of 0.5, so every line counts as printed
            // and the paper sits at its final position.
            _rightStart = 0f;
        }
        
        var timeoutTwo = 1f;
        
        // The loop runs until a press. After one second of `Game.DeltaTime`, it stamps
        // `_waitingForInput` so the prompt slides in.
        while (!RoadInputServices.PressedAnything())
        {
            if(_waitingForInput == null)
            {
                timeoutTwo -= Game.DeltaTime;
                if(timeoutTwo <= 0f)
                {
                    _waitingForInput = Game.NowUnscaled;
                }
            }

            yield return Wait.NextFrame;
        }

        if(_waitingForInput != null)
        {
            // Negating the timestamp tells `Draw` to play the prompt's exit animation from this
            // moment; if no prompt appeared, nothing changes.
            _waitingForInput = -Game.NowUnscaled;
        }
        SoundServices.Play(_sounds.Close);

        yield return Wait.ForSeconds(1f);

        SoundServices.Play(_sounds.DateLine);
        // Starts `calendarAnim`, which fades both side panels and the old day mark and fades in
        // the scratch on the current day.
        _advanceDayStartTime = Game.NowUnscaled;

        yield return Wait.ForSeconds(1.5f);

        SaveServices.SetSoundValue("MusicAct", 2);
        SoundServices.Play(_sounds.DateCircle);
        // From here `Draw` marks the next day, and `_advancedDayStartTime` fades that mark in over
        // 0.8 s.
        _advancedDay = true;
        _advancedDayStartTime = Game.NowUnscaled;

        yield return Wait.ForSeconds(2.5f);

        // Starts the 0.8 s fade-out of the whole screen, which the final 1.5 s wait covers.
        _endTime = Game.NowUnscaled;

        yield return Wait.ForSeconds(1.5f);
        
        Entity.Destroy();
        // The paper target is released only after the entity is destroyed, at the very end of the
        // sequence.
        _printerPaper.Dispose();

        yield return Wait.Stop;
    }

    private void ShowLeftSide()
    {
        // Entries whose trace asset cannot be found are dropped, not shown.
        var save = SaveServices.GetOrCreateSave();

        _experience = new();

        foreach (var (assetGuid, information) in save.ExperienceOnDay)
        {
            var trace = Game.Data.TryGetAsset<TraceAsset>(assetGuid);
            if (trace is not null)
            {
                _experience.Add((trace, information));
            }
        }

        _leftStart = Game.NowUnscaled;
    }

    private void ShowRightSide()
    {
        var save = SaveServices.GetOrCreateSave();

        // Each item key is resolved with `GetAsset`, without the null filtering used for traces.
        _itemsSold = save.AmountItemsSoldOnDay.Select((kv) => {
            return (Game.Data.GetAsset<ItemAsset>(kv.Key), kv.Value);
        }).ToList();
        _itemsBought = save.AmountItemsBoughtOnDay.Select((kv) => {
            return (Game.Data.GetAsset<ItemAsset>(kv.Key), kv.Value);
        }).ToList();

        _rightStart = Game.NowUnscaled;
        // Recomputed each call from the snapshot just taken. Example: 2 sold at 15 plus 1 sold at
        // 40 gives 70.
        _amountFromSellingItems = 0;
        foreach ((_, RoadSaveData.ItemBuyOrSellInformation info) in _itemsSold)
        {
            _amountFromSellingItems += info.Amount * info.Price;
        }
    }

    public void Draw(RenderContext render)
    {
        var save = SaveServices.GetOrCreateSave();

        var uiSkin = LibraryServices.GetUiSkin();
        
        // Draw day of week
        int timeFontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);
        const int ContentStart = 49;
        const int ContentPadding = 10;

        // `goAwayDay` fades in over 1.5 s from `_startTime`, and `goAwayBar` fades out over 0.8 s
        // from `_endTime`.
        float goAwayDay = Calculator.ClampTime(Game.NowUnscaled - _startTime, 1.5f);
        float goAwayBar = Calculator.ClampTime(Game.NowUnscaled - _endTime, 0.8f);

        // Until the fade-in reaches exactly 1 it drives opacity; after that opacity is 1 minus the
        // fade-out, so the two never overlap.
        float opacity = goAwayDay == 1f ? 1f - goAwayBar : goAwayDay;

        if (_waitingForInput is float startTime)
        {
            float n;
            if(startTime < 0f)
            {
                startTime = -startTime;
                // Exit: n runs from 1 down to 0 over 0.5 s, with a back-in ease.
                n = 1f - Ease.BackIn(Calculator.ClampTime(Game.NowUnscaled - startTime, 0.5f));
            }
            else
            {
                n = Ease.BackOut(Calculator.ClampTime(Game.NowUnscaled - startTime, 0.5f));
            }
            string str = Game.Input.UsingKeyboard ? RoadGame.Resources.Tutorial.PressAnyKeyboardKey : RoadGame.Resources.Tutorial.PressAnyControllerKey;
            // The text sits at Height + 12 − 32n, so as n goes from 0 to 1 it rises 32 px from
            // just below the screen edge.
            var value = RenderServices.DrawText(render.UiBatch, 11, str, new System.Numerics.Vector2(render.Camera.Width / 2f, render.Camera.Height + 12 - 32f * n), new DrawInfo(0.04f)
            {
                Origin = new System.Numerics.Vector2(0.5f, 0.5f),
                Color = Palette.Colors[4],
                Outline = Palette.Colors[1]
            });
            // The banner behind the text is the measured text width plus 40 px and 26 px tall, and
            // moves with the same n.
            var value2 = new Point(value.X + 40, 26);
            RenderServices.Draw9Slice(render.UiBatch, uiSkin.ScrollHorizontalTitle, new Rectangle(new System.Numerics.Vector2(render.Camera.Width / 2f - value2.X / 2f, render.Camera.Height - 32f * n), value2), new DrawInfo(0.1f));
        }

        int dayOfMonth = save.DayOnMonth;

        // Only the displayed value changes; `save.DayOnMonth` itself is left alone.
        if (_advancedDay)
        {
            ++dayOfMonth;
        }

        // Example with a seven-day week: day 9 gives index 2 into `DaysOfWeekNames`.
        int day = dayOfMonth % RoadSaveData.TotalDaysOfWeek;
        RenderServices.DrawText(render.UiBatch, 12, RoadSaveData.DaysOfWeekNames[day], new System.Numerics.Vector2(render.Camera.Width / 2f, ContentStart + ContentPadding + (timeFontHeight > 8 ? 1 : 0)), new DrawInfo(0.4f)
        {
            Origin = new System.Numerics.Vector2(0.5f, 0.5f),
            Color = Palette.Colors[7] * opacity,
            Outline = Palette.Colors[1] * opacity,
            Shadow = Palette.Colors[1] * opacity
        });

        // With no story progression a fixed year is shown instead of the saved year.
        int year = save.GameplayBlackboard.StoryProgression == 0 ? 77 : save.Time.Year;

        string timeString = StringHelper.FormatSafe(RoadGame.Resources.Time.DayXOfY, dayOfMonth,  $"<c=#{Palette.Colors[5]}>{save.Month}</c>", $"<c=#{Palette.Colors[5]}>{year}</c>");
        RenderServices.DrawText(render.UiBatch, 11, timeString, new System.Numerics.Vector2(render.Camera.Width / 2f, ContentStart + ContentPadding + (timeFontHeight > 8 ? 16 : 17)), new DrawInfo(0.4f)
        {
            Origin = new System.Numerics.Vector2(0.5f, 0.5f),
            Color = Palette.Colors[4] * opacity,
            Outline = Palette.Colors[1] * opacity,
            Shadow = Palette.Colors[1] * opacity
        });
        
        // Calendar render
        float calendarAnim = Calculator.ClampTime(Game.NowUnscaled - _advanceDayStartTime, 0.8f);

        const int cellSize = 20;
        const int wickedPadding = 15;

        // Anchor for the calendar sprite, horizontally centred, with the day grid hung below it.
        var weekDayAnchor = new Point(render.Camera.Width / 2f, wickedPadding * 2 + ContentPadding);

        // The grid starts three cells left of centre, so seven 20 px columns centre on the anchor.
        var calendarStart = new Point(weekDayAnchor.X - 3 * cellSize, weekDayAnchor.Y + (56) + ContentPadding);

        for (int i = 1 /* offset */; i <= RoadSaveData.FirstLetterDaysOfWeekNames.Length; i++)
        {
            var pos = new Point(calendarStart.X + (i - 1) * cellSize, calendarStart.Y);

            // The header starts at index 1 and wraps to index 0 in the last column. Indices 0 and
            // 6 get the accent colour.
            int offsetDays = i % 7;

            RenderServices.DrawText(render.UiBatch, 11,
                RoadSaveData.FirstLetterDaysOfWeekNames[offsetDays],
                pos - new Point(0, wickedPadding + (timeFontHeight > 8 ? 2 : 0)), new DrawInfo(0.4f)
                {
                    Origin = new System.Numerics.Vector2(0.5f, 0.5f),
                    Color = (offsetDays is 0 or 6 ? Palette.Colors[8] : Palette.Colors[3]) * opacity,
                }
            );
        }

        for (int i = 1; i <= 3 * RoadSaveData.TotalDaysOfWeek; i++)
        {
            var events = _calendarInfo[i];

            // Column is (i − 1) mod 7 and row is (i − 1) / 7. Example: day 9 sits in column 1, row
            // 1, at 20 px per column and 15 px per row.
            int y = (i - 1) % 7;
            int x = Calculator.FloorToInt((i - 1) / 7);
            var pos = new Point(calendarStart.X + y * cellSize, calendarStart.Y + x * wickedPadding);

            // Before the advance, the mark fades out as `calendarAnim` rises; once the advance has
            // begun, `ten` replaces that with a 0.8 s fade-in.
            float op = opacity * (1f - calendarAnim);

            float ten = Calculator.ClampTime(Game.NowUnscaled - _advancedDayStartTime, 0.8f);

            if (ten > 0f)
            {
                op = opacity * ten;
            }

            bool skipNumber = false;

            // Only the first event with a small portrait icon is drawn, and it replaces the day
            // number.
            foreach (var ev in events)
            {
                if (ev.SmallCalendarIcon is Portrait portrait)
                {
                    RenderServices.DrawPortrait(render.UiBatch, portrait,
                        pos,
                        new DrawInfo(0.41f)
                        {
                            Origin = new System.Numerics.Vector2(0, 0),
                            Color = Palette.Colors[4] * opacity,
                        }
                    );
                    skipNumber = true;
                    break;
                }
            }

            // The mark follows `dayOfMonth`, so after the advance it moves to the next cell.
            if (i == dayOfMonth)
            {
                RenderServices.DrawSprite(render.UiBatch, uiSkin.EndofDaySummary.Mark,
                        pos, new DrawInfo(0.4f)
                        {
                            Origin = new System.Numerics.Vector2(0f, 0),
                            Color = Color.White * op
                        }
                );
            }
            
            if(!skipNumber)
            {
                RenderServices.DrawText(render.UiBatch, 11, $"{i:0}", pos, new DrawInfo(0.49f)
                {
                    Origin = new System.Numerics.Vector2(0.5f, 0.5f),
                    Color = Palette.Colors[i == dayOfMonth ? 6 : 2] * opacity,
                    CultureInvariant = true
                });
            }

            // The saved day's scratch fades in with `calendarAnim`, while earlier days are drawn
            // already scratched.
            if (i == save.DayOnMonth)
            {
                RenderServices.DrawSprite(render.UiBatch, uiSkin.EndofDaySummary.Scratch,
                        pos, new DrawInfo(0.38f)
                        {
                            Origin = new System.Numerics.Vector2(0f, 0),
                            Color = Palette.Colors[8] * calendarAnim * opacity
                        }
                );
            }
            else if (i < save.DayOnMonth)
            {
                RenderServices.DrawSprite(render.UiBatch, uiSkin.EndofDaySummary.Scratch,
                        pos, new DrawInfo(0.38f)
                        {
                            Origin = new System.Numerics.Vector2(0f, 0),
                            Color = Palette.Colors[2] * opacity,
                        }
                );
            }
        }

        RenderServices.DrawSprite(render.UiBatch, uiSkin.EndofDaySummary.Calendar, weekDayAnchor, new DrawInfo(0.5f)
        {
            Origin = new System.Numerics.Vector2(0.5f, 0f),
            Color = Color.White * opacity,
        });

        const float slide = 40;

        // Each panel slides in for 0.5 s from its start time. Once fully in, it fades out again as
        // `calendarAnim` runs.
        float leftSlide = Calculator.ClampTime(Game.NowUnscaled - _leftStart, 0.5f);

        if(leftSlide > 0f)
        {
            float goAwayLeft = leftSlide == 1f ? 1f - calendarAnim : leftSlide;
            DrawExperience(slide, goAwayLeft, render);
        }

        float rightSlide = Calculator.ClampTime(Game.NowUnscaled - _rightStart, 0.5f);
        
        if (rightSlide > 0f)
        {
            float goAwayRight = rightSlide == 1f ? 1f - calendarAnim : rightSlide;
            // The receipt's print timing starts 0.5 s after the right side opens, matching the
            // coroutine's 0.5 s pause.
            DrawMoney(slide, _rightStart + 0.5f, goAwayRight, render);
        }
    }

    private int GetExperienceLength()
    {
        GameLogger.Verify(_experience is not null);

        // One more than the entry count; `DrawExperience` caps it with `Min`, so every entry is
        // drawn.
        return _experience.Count + 1;
    }

    private bool HasFinishedDrawingExperience()
    {
        GameLogger.Verify(_experience is not null);

        // Compares the same length against the count plus one, so the total row is drawn whenever
        // `_experience` is set.
        return GetExperienceLength() >= _experience.Count + 1;
    }

    public void DrawExperience(float topPadding, float fade, RenderContext render)
    {
        GameLogger.Verify(_experience is not null);

        int stepsToDraw = Math.Min(GetExperienceLength(), _experience.Count);
        
        var uiSkin = LibraryServices.GetUiSkin();
        
        var anchor = new System.Numerics.Vector2(80f, 130f + topPadding);

        const int rightPadding = 6;
        const int width = 130;

        int xp = 0;

        // Rows start 9 px below the anchor and each moves down by its measured text height plus 2
        // px.
        float step = anchor.Y + 9f;
        for (int i = 0; i < stepsToDraw; i++)
        {
            var (asset, level) = _experience[i];

            string value = $"{level.Experience} xp";

            // Highlighted when the trace changed level during the day.
            bool makeBold = level.InitialLevel != level.LastLevel;

            string levelString;
            // A last level of 0 shows a blank instead of a number.
            if (level.LastLevel != 0)
            {
                levelString = $"{level.LastLevel}";
            }
            else
            {
                levelString = " ";
            }

            RenderServices.DrawText(render.UiBatch, 11, levelString,
                new System.Numerics.Vector2(anchor.X + 9f, step),
                new DrawInfo(0.41f)
                {
                    Color = (makeBold ? Palette.Colors[5] : Palette.Colors[4]) * fade,
                    Outline = Palette.Colors[1] * fade
                });

            string traceName = asset.LocalizedAttributeName;

            RenderServices.DrawText(render.UiBatch, 11, traceName,
                new System.Numerics.Vector2(anchor.X + 18f, step),
                new DrawInfo(0.41f)
                {
                    Color = Palette.Colors[4] * fade,
                    Outline = Palette.Colors[1] * fade
                });

            var size = RenderServices.DrawText(render.UiBatch, 11, value,
                new System.Numerics.Vector2(anchor.X + width - rightPadding, step),
                new DrawInfo(0.41f)
                {
                    Origin = new System.Numerics.Vector2(1f, 0f),
                    Color = Palette.Colors[5] * fade,
                    Outline = Palette.Colors[1] * fade
                });

            step += size.Y + 2f;

            // Running sum shown in the Total row.
            xp += level.Experience;
        }

        if(HasFinishedDrawingExperience())
        {
            // The separator and its 3 px gap appear only when there is at least one entry above
            // the total.
            if(_experience.Count > 0)
            {
                // Draw separator
                RenderServices.DrawRectangle(render.UiBatch, new(anchor.X + 8f, step - 1, width - 12, 1), Palette.Colors[4] * fade, 0.42f);

                step += 3;
            }

            string value = "Total";
            RenderServices.DrawText(render.UiBatch, 11, value,
                new System.Numerics.Vector2(anchor.X + 9f, step),
                new DrawInfo(0.41f)
                {
                    Color = Palette.Colors[4] * fade,
                    Outline = Palette.Colors[1] * fade
                });
            
            RenderServices.DrawText(render.UiBatch, 11, $"{xp} xp",
                new System.Numerics.Vector2(anchor.X + width - rightPadding, step),
                new DrawInfo(0.41f)
                {
                    Origin = new System.Numerics.Vector2(1f, 0f),
                    Color = Palette.Colors[8] * fade,
                    Outline = Palette.Colors[1] * fade
                });
        }

        // The paper grows with the rows but is never shorter than at step 200. Example: no entries
        // and top padding 40 give anchor.Y 170, step 179, height 200 − 170 + 70 = 100.
        RenderServices.Draw9Slice(render.UiBatch, uiSkin.EndofDaySummary.ExperiencePaper,
            new Rectangle(anchor - new System.Numerics.Vector2(45, 52),
            new System.Numerics.Vector2(width + 54, Math.Max(step, 200) - anchor.Y + 70)), new(Color.White * fade, 0.42f));
    }

    public void DrawMoney(float topPadding, float startTime, float fade, RenderContext render)
    {
        GameLogger.Verify(_itemsSold is not null);
        GameLogger.Verify(_itemsBought is not null);

        var uiSkin = LibraryServices.GetUiSkin();

        var anchor = new System.Numerics.Vector2(render.Camera.Width - 200, 100f + topPadding);

        var save = SaveServices.GetOrCreateSave();

        int daysToMortgageDeadline = save.DaysUntilMortgageDeadline;

        bool unlockedMortgague = save.GameplayBlackboard.UnlockedMortgage;
        bool hasPaidForMortgageToday = unlockedMortgague && save.LastDayPaidForMortgage == save.Time.Day;
        // The weekly-due line needs the mortgage unlocked, no payment after the last deadline, and
        // a deadline 1 to 3 days away.
        bool mortgageDueThisWeek = unlockedMortgague && save.LastDayPaidForMortgage <= save.LastMortgageDeadlineDay && daysToMortgageDeadline <= 3 && daysToMortgageDeadline > 0;
        bool isMortgageDue = save.IsMortgageDue;

        float width = _printerPaper.Size.X;
        // Count steps
        int linesToDraw = 1 + _itemsSold.Count + _itemsBought.Count;

        // The line count starts at 1 for the bank balance, adds one per bought and sold item, and
        // adds one for each mortgage line that applies.
        if (mortgageDueThisWeek || isMortgageDue)
        {
            ++linesToDraw;
        }

        if(hasPaidForMortgageToday)
        {
            ++linesToDraw;
        }

        if(save.MortgageOwned > 0)
        {
            ++linesToDraw;
        }

        // Paper height is 14 px per line plus 14. Example: 2 sold and 1 bought with no mortgage
        // lines give 4 lines and 70 px.
        float startLines = 14 * linesToDraw + 14;

        float step = 0;

        float duration = 0.4f; // time of each line
        int lineToDraw = Calculator.FloorToInt(
            (Game.NowUnscaled - startTime) / duration);

        // Once the index passes the last line, the coroutine is released to continue.
        if (lineToDraw > linesToDraw - 1)
        {
            _rightSideDone = true;
        }

        // We are dragging the animation by 13f.
        float lineType = Ease.BackOutSm((Game.NowUnscaled - startTime) / duration - lineToDraw);
        // The eased fraction of the current line smooths the feed. Each line lifts the paper 13 px
        // from startLines + 20 down to a floor of 20. In the 4-line example, the paper starts at
        // 90 and reaches 20 at about 5.4 lines.
        float y = MathF.Max(20f, startLines + 20f - (lineToDraw + lineType) * 13f);

        // The sound plays once per new line index, and only while the paper is still moving above
        // its floor.
        if(y > 20f && lineToDraw != _previousStep)
        {
            // Print sound.
            SoundServices.Play(_sounds.PrintLine);
            _previousStep = lineToDraw;
        }

        // Everything up to `End` is drawn into the paper target, not the UI batch.
        var x = _printerPaper.Begin();

        // Rows are placed at Size.Y − 40 + y − step, so each increase of step moves the next row
        // up the paper.
        if (_itemsSold.Count > 0 || _itemsBought.Count > 0)
        {
            // Draw separator
            RenderServices.DrawRectangle(x, new(anchor.X + 8f, step - 3, width - 12, 1), Palette.Colors[4], 0.42f);

            step += 3;
        }
        if (mortgageDueThisWeek)
        {
            // Reads "tomorrow" at 1 day and a day count at 2 or 3.
            string dayOrDays = daysToMortgageDeadline == 1 ? "(Due tomorrow)" : $"(Due in {daysToMortgageDeadline} days)";

            RenderServices.DrawText(x, 11,
                dayOrDays,
                new System.Numerics.Vector2(9f, _printerPaper.Size.Y - 40 + y - step),
                new DrawInfo(0.41f)
                {
                    Color = Palette.Colors[4] * fade,
                    Outline = Palette.Colors[1] * fade
                });

            RenderServices.DrawText(x, 11,
                $"${save.WeeklyMortgagePayment}",
                new System.Numerics.Vector2(width - 8, _printerPaper.Size.Y - 40 + y - step),
                new DrawInfo(0.41f)
                {
                    Origin = new System.Numerics.Vector2(1f, 0f),
                    Color = Palette.Colors[8] * fade,
                    Outline = Palette.Colors[1] * fade
                });

            step += 13;
        }

        if (save.MortgageOwned > 0)
        {
            RenderServices.DrawText(x, 11,
            "Debt",
            new System.Numerics.Vector2(9f, _printerPaper.Size.Y - 40 + y - step),
            new DrawInfo(0.41f)
            {
                Color = Palette.Colors[4] * fade,
                Outline = Palette.Colors[1] * fade
            });

            RenderServices.DrawText(x, 11,
                $"-${save.MortgageOwned}",
                new System.Numerics.Vector2(width - 8, _printerPaper.Size.Y - 40 + y - step),
                new DrawInfo(0.41f)
                {
                    Origin = new System.Numerics.Vector2(1f, 0f),
                    Color = Palette.Colors[8] * fade,
                    Outline = Palette.Colors[1] * fade
                });

            step += 13;
        }

        // Gold
        RenderServices.DrawText(x, 11,
            "Bank Account",
            new System.Numerics.Vector2(9f, _printerPaper.Size.Y - 40 + y - step),
            new DrawInfo(0.41f)
            {
                Color = Palette.Colors[4] * fade,
                Outline = Palette.Colors[1] * fade
            });

        // The balance shown includes the day's sales, which `GoldPoints` is not assumed to contain
        // yet.
        RenderServices.DrawText(x, 11,
            $"${save.GoldPoints + _amountFromSellingItems}",
            new System.Numerics.Vector2(width - 8, _printerPaper.Size.Y - 40 + y - step),
            new DrawInfo(0.41f)
            {
                Origin = new System.Numerics.Vector2(1f, 0f),
                Color = Palette.Colors[5] * fade,
                Outline = Palette.Colors[1] * fade
            });
        // The bank row leaves a wider 17 px gap than the 13 px used by other rows.
        step += 17;

        if (hasPaidForMortgageToday)
        {
            string priceTranslation = $"-${ save.TotalAmountPaidForMortgage }";
            RenderServices.DrawText(x, 11,
                "Mortgage",
                new System.Numerics.Vector2(9f, _printerPaper.Size.Y - 40 + y - step),
                new DrawInfo(0.41f)
                {
                    Color = Palette.Colors[4] * fade,
                    Outline = Palette.Colors[2] * fade
                });
            RenderServices.DrawText(x, 11,
                priceTranslation,
                new System.Numerics.Vector2(width - 8, _printerPaper.Size.Y - 40 + y - step),
                new DrawInfo(0.41f)
                {
                    Origin = new System.Numerics.Vector2(1f, 0f),
                    Color = Palette.Colors[4] * fade,
                    Outline = Palette.Colors[2] * fade
                });
            
            step += 13;
        }

        foreach (var (asset, information) in _itemsBought)
        {
            // Bought items are priced with the save's current buy price times the amount, not a
            // stored price.
            string priceTranslation = $"-${save.GetItemBuyPrice(asset.Guid, asset.Item) * information.Amount}";

            RenderServices.DrawText(x, 11,
                $"{information.Amount}x {asset.ItemName}",
                new System.Numerics.Vector2(9f, _printerPaper.Size.Y - 40 + y - step),
                new DrawInfo(0.41f)
                {
                    Color = Palette.Colors[4] * fade,
                    Outline = Palette.Colors[2] * fade
                });

            RenderServices.DrawText(x, 11,
                priceTranslation,
                new System.Numerics.Vector2(width - 8, _printerPaper.Size.Y - 40 + y - step),
                new DrawInfo(0.41f)
                {
                    Origin = new System.Numerics.Vector2(1f, 0f),
                    Color = Palette.Colors[4] * fade,
                    Outline = Palette.Colors[2] * fade
                });

            step += 13;
        }

        
        foreach (var (asset, information) in _itemsSold)
        {
            // Sold items use the price stored with the sale.
            string priceTranslation = $"+${information.Price * information.Amount}";

            RenderServices.DrawText(x, 11,
                $"{information.Amount}x {asset.ItemName}",
                new System.Numerics.Vector2(9f, _printerPaper.Size.Y - 40 + y - step),
                new DrawInfo(0.41f)
                {
                    Color = Palette.Colors[4] * fade,
                    Outline = Palette.Colors[2] * fade
                });

            RenderServices.DrawText(x, 11,
                priceTranslation,
                new System.Numerics.Vector2(width - 8, _printerPaper.Size.Y - 40 + y - step),
                new DrawInfo(0.41f)
                {
                    Origin = new System.Numerics.Vector2(1f, 0f),
                    Color = Palette.Colors[4] * fade,
                    Outline = Palette.Colors[2] * fade
                });

            step += 13;
        }

        // The paper background's top follows y, so it rises in step with the text as lines print.
        RenderServices.Draw9Slice(x, uiSkin.EndofDaySummary.PrinterPaper, new Rectangle(0, _printerPaper.Size.Y - startLines + y + (- 35), width, startLines + 14), NineSliceStyle.Tile,
            new DrawInfo(0.45f).WithColor(Color.White * fade), new AnimationInfo());

        x.End();

        float mainY = anchor.Y + 90;

        // The finished target is placed so that its bottom sits 4 px below the printer base at
        // `mainY`, so the paper appears to come out of the printer.
        RenderServices.DrawTexture(render.UiBatch, _printerPaper.RenderTarget, new System.Numerics.Vector2(anchor.X - 10f, mainY - _printerPaper.Size.Y + 4),
            new DrawInfo(0.42f).WithColor(Color.White * fade));

        RenderServices.DrawSprite(render.UiBatch, uiSkin.EndofDaySummary.PrinterBase, new System.Numerics.Vector2(anchor.X - 10f, mainY),
            new DrawInfo(0.42f).WithColor(Color.White * fade));
    }
}
