/*
 * Confirms a shutdown in two steps. _shuttingDown stays negative until Submit is pressed and then
 * holds the unscaled time of confirmation. DrawImpl then switches from the question to a bobbing
 * message, and after 1.2 seconds UpdateImpl returns WindowAction.Shutdown. Both use unscaled time,
 * so the delay does not follow the game's time scale.
 */
using Bang;
using Bang.Interactions;
using Murder.Core.Graphics;
using Murder.Core.Geometry;
using Road.Core;
using Road.Assets;
using Murder;
using Murder.Utilities;
using Murder.Services;
using Road.Services;

namespace Road.StateMachines.Computer;

public class ShutDownWindow : Window
{
    /// <summary>
    /// -1 means not yet confirmed; otherwise it holds the Game.NowUnscaled value from when Submit
    /// was pressed.
    /// </summary>
    float _shuttingDown = -1;

    public ShutDownWindow(Rectangle rectangle, Guid skin, ComputerSounds sounds) : base(rectangle, skin, sounds)
    {
        var assets = RoadGame.Resources.Computer;

        Title = assets.ShutdownTitle;

    }

    protected override void DrawImpl(Batch2D batch)
    {
        var assets = RoadGame.Resources.Computer;

        if (_shuttingDown < 0)
        {
            // Ask the player to confirm action
            RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, assets.ShutdownAreYouSureText, Rectangle.Size / 2f + new Point(-4, -10), new DrawInfo(0.5f) { Origin = Murder.Utilities.Vector2Helper.Center, Color = Road.Core.Palette.Colors[(int)Road.Core.GamePalette.PlaceholderText] });

            RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, assets.SubmitText, Rectangle.Size / 2f + new Point(-4, 10), new DrawInfo(0.5f) { Origin = Murder.Utilities.Vector2Helper.Center, Color = Road.Core.Palette.Colors[(int)Road.Core.GamePalette.PlaceholderText] });
        }
        else
        {
            // Both lines bob together up to 10 pixels on the same sine, so they stay 10 pixels
            // apart.
            RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, assets.ShutdownItsNowSafeToTurnOff, Rectangle.Size / 2f + new Point(-4, -5 + 10 * (float)Math.Sin(Game.NowUnscaled * 4)), new DrawInfo(0.5f) { Origin = Murder.Utilities.Vector2Helper.Center, Color = Road.Core.Palette.Colors[(int)Road.Core.GamePalette.PlaceholderText] });

            RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, assets.ShutdownYourComputer, Rectangle.Size / 2f + new Point(-4, 5 + 10 * (float)Math.Sin(Game.NowUnscaled * 4)), new DrawInfo(0.5f) { Origin = Murder.Utilities.Vector2Helper.Center, Color = Road.Core.Palette.Colors[(int)Road.Core.GamePalette.PlaceholderText] });
        }
    }

    protected override WindowResult UpdateImpl(World world, float deltaTime)
    {
        if (_shuttingDown < 0)
        {
            if (Game.Input.Pressed(Road.Core.Input.InputButtons.Submit))
            {
                SoundServices.Play(Sounds.Select);

                _shuttingDown = Game.NowUnscaled;
            }
        }
        else
        {
            // Clears the base window's _closed flag on every frame of the countdown.
            _closed = false;

            // Until more than 1.2 seconds have passed since confirmation, the empty result is
            // returned.
            if (Game.NowUnscaled - _shuttingDown > 1.2f)
            {
                return new WindowResult(WindowAction.Shutdown);
            }
        }

        return new WindowResult();
    }

}
