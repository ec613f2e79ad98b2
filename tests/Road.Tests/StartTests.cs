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
}
