/*
 * Shows a fixed two-line error message in the middle of a computer window titled Warning. It
 * overrides only drawing, so input is left to the base Window.
 */
using Murder.Core.Dialogs;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Services;
using Road.Assets;
using Road.Services;

namespace Road.StateMachines.Computer;

public class OutOfOrderWindow : Window
{
    public OutOfOrderWindow(Rectangle rectangle, Guid skin, ComputerSounds sounds) : base(rectangle, skin, sounds)
    {
        Title = "Warning";
    }

    protected override void DrawImpl(Batch2D batch)
    {
        // Both lines are centered on the window's middle, with the first 10 pixels above the
        // second.
        RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, "There was an error loading your OS.", Rectangle.Size / 2f + new Point(0, -10), new DrawInfo(0.5f) { Origin = Murder.Utilities.Vector2Helper.Center, Color = Road.Core.Palette.Colors[(int)Road.Core.GamePalette.PlaceholderText] });

        RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, "Format, reinstall LunaOS and try again.", Rectangle.Size / 2f + new Point(0, 0), new DrawInfo(0.5f) { Origin = Murder.Utilities.Vector2Helper.Center, Color = Road.Core.Palette.Colors[(int)Road.Core.GamePalette.PlaceholderText] });
    }
}
