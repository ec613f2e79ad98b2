/*
 * Entry point: enables FNA high-DPI through its environment variable before the game is built,
 * runs it, logs and forwards any exception that escapes, then disposes the game if it was created.
 */
using Murder;
using Road;
using System;

namespace Road;

public static class Program
{
    [STAThread]
    static void Main()
    {
        Environment.SetEnvironmentVariable("FNA_GRAPHICS_ENABLE_HIGHDPI", "1");

        Game? game = null;


        try
        {
            game = new Game(new RoadGame());
            game.Run();
        }
        catch (Exception ex)
        {
            Murder.Diagnostics.GameLogger.SpewException(ex);
            Game.Instance.OnUnhandledException(ex);
        }

        game?.Dispose();
    }
}
