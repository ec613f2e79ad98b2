/*
 * Computes calendar layout rectangles from a screen center: a fixed 390 by 183 panel, an inset
 * interior below a 30 pixel top band, and a grid of 7 columns by 3 rows.
 */
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Utilities;
using System.Numerics;

namespace Road.Core.Ui;

public readonly struct UiCalendarSizes
{
    public readonly IntRectangle TotalArea;
    public readonly IntRectangle InteriorArea;
    public readonly Vector2 GridSize;
    public readonly int InteriorHeaderSize = 13; 

    public UiCalendarSizes(Point center)
    {
        var defaultSize = new Point(390, 183);
        TotalArea = new(center.X - defaultSize.X/2, center.Y - defaultSize.Y/2, defaultSize.X, defaultSize.Y);
        InteriorArea = new(TotalArea.X + 6, TotalArea.Y + 24 + 6, TotalArea.Width - 12, TotalArea.Height - 30 - 6);
        GridSize = new(InteriorArea.Width / 7f, InteriorArea.Height / 3f);
    }

    public IntRectangle GetDayGridRect(int day)
    {
        // Days are 1-based: day 9 lands in column 1 of row 1, and the cell is offset by one pixel
        // at its top left and shrunk by one.
        int dayOfWeek = (day - 1) % 7;
        int week = (day - 1) / 7;

        return (IntRectangle)new Rectangle((Vector2)InteriorArea.TopLeft + (new Vector2(dayOfWeek, week) * GridSize + new Vector2(1)),
            (Vector2)(GridSize.Point() - new Point(1)));
    }
}
