/*
 * Confirms starting the simulation in the same two steps as the shutdown window: Submit records
 * the unscaled time and stops the music. Once 1.2 seconds have passed, UpdateImpl tries on every
 * frame to create the cross-simulation asset in the world. It returns WindowAction.Busy as soon as
 * creation gives a non-null result.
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

public class SimulationWindow : Window
{
    /// <summary>
    /// -1 until Submit is pressed; after that it holds the Game.NowUnscaled value at confirmation.
    /// </summary>
    float _shuttingDown = -1;

    public SimulationWindow(Rectangle rectangle, Guid skin, ComputerSounds sounds) : base(rectangle, skin, sounds)
    {
        var assets = RoadGame.Resources.Computer;

        Title = assets.SimulationTitle;
    }

    protected override WindowResult UpdateImpl(World world, float deltaTime)
    {
        if (_shuttingDown < 0)
        {
            if (Game.Input.Pressed(Road.Core.Input.InputButtons.Submit))
            {
                SoundServices.Play(Sounds.Select);

                _shuttingDown = Game.NowUnscaled;

                // Confirmation also stops the music layer.
                SoundServices.Stop(Murder.Core.Sounds.SoundLayer.Music, true);
            }
        }
        else
        {
            _closed = false;

            if (Game.NowUnscaled - _shuttingDown > 1.2f)
            {
                var library = LibraryServices.GetRoadLibrary();

                // A null result falls through to the empty result, so creation is tried again on
                // the next frame.
                if (AssetServices.TryCreate(world, library.Computer.CrossSimulation) is not null)
                {
                    return new WindowResult(WindowAction.Busy);
                }
            }
        }

        return new WindowResult();
    }

    protected override void DrawImpl(Batch2D batch)
    {
        var assets = RoadGame.Resources.Computer;

        if (_shuttingDown < 0)
        {
            // Ask the player to confirm action
            RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, assets.SimulationAreYouSureText, Rectangle.Size / 2f + new Point(-4, -10), 160, new DrawInfo(0.5f) { Origin = Murder.Utilities.Vector2Helper.Center, Color = Road.Core.Palette.Colors[(int)Road.Core.GamePalette.PlaceholderText] });

            RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, assets.SubmitText, Rectangle.Size / 2f + new Point(-4, 10), 180, new DrawInfo(0.5f) { Origin = Murder.Utilities.Vector2Helper.Center, Color = Road.Core.Palette.Colors[(int)Road.Core.GamePalette.PlaceholderText] });
        }
        else
        {
            // After confirmation only one line shows, bobbing up to 10 pixels on a sine of
            // unscaled time.
            RenderServices.DrawText(batch, (int)RoadFonts.PixelFont, assets.SimulationItsNowSafeToStartTheSimulation, Rectangle.Size / 2f + new Point(-4, -5 + 10 * (float)Math.Sin(Game.NowUnscaled * 4)), 180, new DrawInfo(0.5f) { Origin = Murder.Utilities.Vector2Helper.Center, Color = Road.Core.Palette.Colors[(int)Road.Core.GamePalette.PlaceholderText] });
        }
    }
}
