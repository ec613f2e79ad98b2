/*
 * Holds the runtime state of one desktop program (its asset, icon position, enabled flag and
 * notification settings) and draws its icon, label and notification badge. Disabled programs are
 * drawn in the placeholder colour.
 */
using Murder.Core.Graphics;
using Murder.Core.Geometry;
using Road.Assets;
using Murder.Utilities;
using Road.Components;
using static Road.Assets.ComputerResources;
using Road.Services;
using Murder;
using Murder.Services;

namespace Road.StateMachines.Computer;

public class RuntimeSoftware
{
    public bool Notification { get; init; }
    /// <summary>
    /// The constructor never sets this init-only count, so it can only come from an object
    /// initializer; null or 0 shows the plain badge.
    /// </summary>
    public int? NotificationNumber { get; init; }

    public SoftwareAsset Asset = null!;

    public bool Enabled = true;

    public Point IconPosition;

    public RuntimeSoftware(SoftwareAsset asset, Point iconPosition, bool notification) {

        Asset = asset;
        IconPosition = iconPosition;

        Notification = notification;
    }

    internal void Draw(Batch2D batch, bool selected)
    {
        // A disabled icon is tinted with the placeholder colour instead of white.
        RenderServices.DrawSprite(batch, Asset.SoftwareIcon.Guid, IconPosition, new DrawInfo(Road.Core.Palette.Colors[0], 0.9f) { Color = Enabled ? Color.White : Road.Core.Palette.Colors[(int)Road.Core.GamePalette.PlaceholderText] });

        // The label is centered 16 pixels right of and 34 pixels below the icon origin; cream
        // marks the selected enabled program.
        RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, Asset.LocalizedFileName, IconPosition + new Point(16, 34), new DrawInfo(0.9f) { Origin = Vector2Helper.Center, Color = Road.Core.Palette.Colors[Enabled ? (selected ? (int)Road.Core.GamePalette.Cream : (int)Road.Core.GamePalette.White) : (int)Road.Core.GamePalette.PlaceholderText], CultureInvariant = true });

        if (Notification)
        {
            var redMarks = LibraryServices.GetUiSkin();

            // A positive count draws the numbered badge even when the program is disabled, tinted
            // cream. Without a count, the plain badge is drawn only for enabled programs.
            if (NotificationNumber is not null and > 0)
            {
                //Draw Number
                RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, NotificationNumber.Value.ToString(), IconPosition + new Point(23, 25), new DrawInfo(0.88f) { Origin = Vector2Helper.Center, Color = Road.Core.Palette.Colors[(int)Road.Core.GamePalette.Black], CultureInvariant = true});

                //Draw NotificationIcon with number.
                RenderServices.DrawSprite(batch, redMarks.ComputerUiSkin.NotificationIconWithNumber, IconPosition, new DrawInfo(0.89f) { Color = Enabled ? Color.White : Road.Core.Palette.Colors[(int)Road.Core.GamePalette.Cream] });
            }
            else
            {
                //Draw NotificationIcon with out a number.
                if (Enabled)
                    RenderServices.DrawSprite(batch, redMarks.ComputerUiSkin.NotificationIcon, IconPosition, new DrawInfo(0.89f));
            }
        }
    }
}
