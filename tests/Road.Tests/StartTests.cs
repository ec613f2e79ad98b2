using Microsoft.Xna.Framework.Input;
using Murder;
using Road.Data;
using Road.Core.Input;
using Xunit;

namespace Road.Tests;

[Collection("Game")]
public class StartTests
{
    [Fact]
    public async Task GameStartsTicksAndClosesOnExit()
    {
        // Program.Main's own path: a Game around RoadGame, run until the game asks to exit.
        // Typed input lets frames pass (the test's stdin is not read).
        Game game = new(new RoadGame()) { InputReader = new StringReader("wait 100000") };
        Task run = Task.Run(game.Run);

        Assert.True(SpinWait.SpinUntil(() => game.FrameCount > 5 || run.IsCompleted, TimeSpan.FromSeconds(60)));
        game.Exit();
        await run.WaitAsync(TimeSpan.FromSeconds(60));
        Assert.False(game.IsRunning);

        // Initialize and OnAfterContentLoaded ran: their bindings answer, and preferences exist.
        Assert.IsType<RoadGamePreferences>(Game.Preferences);
        Game.Input.SetPadButton(Buttons.Y, true);
        Game.Input.SetKey(Keys.Enter, true);
        Game.Input.Update();
        Assert.True(Game.Input.Pressed((int)InputButtons.Skip));
        Assert.True(Game.Input.Pressed((int)InputButtons.Submit));

        game.Dispose();
    }

    [Fact]
    public void MainMenuIsDrawnAndEnterTakesItPastTheTitle()
    {
        // The shipped data's starting world is the main menu: "Press start" fades in; Enter opens its menu under the title.
        List<string[]> screens = Play.Screens(Play.Run("wait 300\nEnter\nwait 60\n"));

        int pressStart = screens.FindIndex(s => s.Contains("Press start to continue"));
        Assert.True(pressStart >= 0);
        Assert.DoesNotContain(screens.Take(pressStart + 1), s => s.Contains("Play"));
        Assert.Equal(["Play", "Options", "Exit", "Neverway Prologue (2026)"], screens[^1].Except(["Press start to continue"]));
    }
}
