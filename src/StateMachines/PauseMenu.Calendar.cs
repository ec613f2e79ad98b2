/*
 * Runs and draws the calendar tab of the pause menu. UpdateCalendarScreen moves the selection over
 * a grid of 21 days, but only after DrawCalendarTab has set _initialized on its first draw. Until
 * then the update returns at once, so input starts one drawn frame late. On that first draw,
 * DrawCalendarTab builds _calendarInfo and the selection menu from the save and clears the
 * calendar notification. After that, each frame it draws the cached background mask, the weekday
 * of the selected day, a selector outline that eases toward that day, and the day's events or a
 * no-event text.
 */
using Bang;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Core.Ui;
using Road.Services;
using System.Numerics;

namespace Road.StateMachines;

public partial class PauseMenu
{
        /// <summary>
        /// Has no yield return: each call from Main runs GridMenu once and ends in the same frame.
        /// Before the first DrawCalendarTab the menu is not built, so it exits early.
        /// </summary>
        public IEnumerator<Wait> UpdateCalendarScreen()
        {
            if (!_initialized)
            {
                yield break;
            }

            // The 7 matches the seven weekday names indexed with selectedDay % 7 in the draw, and
            // 21 matches the menu built there. Clamping keeps the selection inside the grid
            // instead of wrapping at the edges.
            Game.Input.GridMenu(ref _calendarMenuInfo, 7, 4, 21, PlayerInput.GridMenuFlags.ClampAllDirections);
        }

        public void DrawCalendarTab(Murder.Core.Graphics.RenderContext render, UiSkinAsset skin, RoadSaveData save)
        {
            if (!_initialized)
            {
                TimeServices.BuildCalendar(ref _calendarInfo);
                // Opening the tab clears the flag that makes DrawBoxesMenu draw a notification
                // icon on the Calendar header.
                save.HasPendingCalendarNotification = false;
                _calendarMenuInfo = MenuServices.CreateMenuInfo(21);
                // Selection is zero-based while DayOnMonth starts at one. Day 5 selects option 4,
                // and selectedDay below adds the one back.
                _calendarMenuInfo.Select(save.DayOnMonth - 1);

                _initialized = true;
            }

            // The calendar block is centred 37 pixels above the middle of the menu area. The side
            // panel takes the full width and the height left below the block.
            UiCalendarSizes uiCalendarSizes = new UiCalendarSizes(_totalRect.Center.Point() - new Point(0, 37));
            IntRectangle calendarBounds = uiCalendarSizes.TotalArea;

            IntRectangle side = new IntRectangle(calendarBounds.X, calendarBounds.Bottom, calendarBounds.Width, _totalRect.Height - calendarBounds.Height);

            DayTime today = save.Time;
            int calendarDay = today.DayOfMonth;

            // Built once and then kept for the life of the menu, so the highlighted current day
            // stays whatever it was on the first draw. OnDestroyed disposes the mask.
            _calendarMask2d ??= UiServices.CreateCalendarBackground(uiCalendarSizes, calendarDay, _calendarInfo);

            render.UiBatch.Draw9Slice(skin.Paper, side, new DrawInfo(0.9f));
            render.UiBatch.DrawTexture(_calendarMask2d.RenderTarget, calendarBounds.TopLeft.ToVector2(), new DrawInfo(0.85f));

            int top = RoadFontServices.GetFontHeight(RoadFonts.PixelFont, false);
            // Fonts taller than 8 pixels get extra room: the selector sits 3 pixels lower instead
            // of 1, and the text rows move down 2 pixels instead of 0.
            int spaceToTip = top > 8 ? 3 : 1;
            int offSet = top > 8 ? 2 : 0;

            int selectedDay = _calendarMenuInfo.Selection + 1;

            // selectedDay % 7 picks the weekday name, so day 8 gives 1 and shares its name with
            // day 1. The returned size sets the width of the ribbon drawn at the end.
            Point sizeWeekDay = render.UiBatch.DrawText(FontAsset.MiniMouseLarge, RoadSaveData.DaysOfWeekNames[selectedDay % 7], (Vector2)side.TopLeft + new Vector2(8, 11 + offSet),
            new DrawInfo(Palette.Colors[3], 0.7f) { Outline = Palette.Colors[1], Origin = new Vector2(0, 0.5f) }
            );

            IntRectangle day = uiCalendarSizes.GetDayGridRect(selectedDay);
            day.Y += spaceToTip;
            // A zero position means no selector has been drawn yet, so it snaps straight to the
            // target instead of sliding in from the screen origin.
            if (_previousCalendarSelector == Vector2.Zero)
            {
                _previousCalendarSelector = day.TopLeft.ToVector2();
            }

            // Covers 30% of the remaining distance each frame and snaps once within 0.01, so the
            // outline glides between days.
            _previousCalendarSelector = Vector2Helper.LerpSnap(_previousCalendarSelector, day.TopLeft.ToVector2(), 0.3f, 0.01f);

            // (int)(2 * sin) truncates to a value from -2 to 2, so the outline expands by between
            // -1 and 3 pixels and pulses over time.
            render.UiBatch.DrawRectangleOutline(day.AtZero().AddPosition(_previousCalendarSelector).Expand(1 + (int)(2 * MathF.Sin(Game.NowUnscaled))), Palette.Colors[6]);

            // _calendarInfo is indexed directly by day number. A selected day past its end stops
            // the draw here, skipping the event list, the ribbon and the divider.
            if (selectedDay >= _calendarInfo.Length)
                return;

            Point yOffset = side.TopLeft + new Point(10, 31 + offSet);


            var info = _calendarInfo[selectedDay];

            // The entry for the day is used as non-null. Each event gets its own row, and the row
            // position moves down by the drawn text height plus 6.
            if (info!.Count > 0)
            {
                foreach (var event_ in info)
                {
                    // Events flagged IconIsBackground use their small calendar icon, or the main
                    // icon when none is set. All other events use the main icon.
                    Portrait icon = event_.IconIsBackground ? event_.SmallCalendarIcon ?? event_.Icon : event_.Icon;
                    render.UiBatch.DrawPortrait(icon, (Vector2)yOffset + new Vector2(4, 0), new DrawInfo(0.7f));

                    BlackboardHelpers.FormatText(event_.Description, BlackboardHelpers.FormatTextFlags.SpecialComment, out string description);
                    // Text wraps at half the panel width minus 24, so it stays in the left half
                    // beside the divider.
                    Point size = render.UiBatch.DrawText(FontAsset.MiniMouse, description,
                        (Vector2)(yOffset + new Point(15, 0)),
                        Calculator.RoundToInt(side.Width / 2f - 24),
                        new DrawInfo(Palette.Colors[4], 0.85f) { Origin = new Vector2(0, 0.5f) }
                        );

                    yOffset.Y += size.Y + 6;
                }
            }
            else
            {
                // With no events, the skin's no-event description is centred in the left half of
                // the panel, a quarter of the width in.
                BlackboardHelpers.FormatText(skin.CalendarData.NoEvent.Description, BlackboardHelpers.FormatTextFlags.SpecialComment, out string text);
                render.UiBatch.DrawText(FontAsset.MiniMouse, text, new Vector2(side.X + side.Width / 4f, side.Center.Y),
                    new DrawInfo(Palette.Colors[3], 0.85f) { Origin = new Vector2(0.5f, 0.5f) }
                    );
            }

            // The ribbon behind the weekday name is 30 pixels wider than the measured name and
            // starts 8 pixels left of the panel.
            render.UiBatch.Draw9Slice(skin.Box.RibbonSimpleEdge, new Rectangle(side.X - 8, side.Y + 2, 30 + sizeWeekDay.X, 22 + offSet), new DrawInfo(0.8f) { Origin = new Vector2(0, 0) });

            // Vertical divider down the middle of the panel, inset 2 pixels at the top and 2 at
            // the bottom.
            render.UiBatch.DrawVerticalLine(Calculator.RoundToInt(side.Center.X), side.Y + 2, side.Height - 4, Palette.Colors[3], 0.89f);
        }
}
