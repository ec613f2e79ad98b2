/*
 * Tests that drive a game instance one frame at a time, setting keys, pad buttons and mouse
 * buttons through the static Game.Input and stepping to see how buttons, axes and fullscreen
 * react. Each test gets its own game, begun in the constructor and closed and disposed afterwards.
 * The "Game" collection stops xUnit from running these tests in parallel with others that share
 * the static input and game instance.
 */
using System.Numerics;
using Microsoft.Xna.Framework.Input;
using Murder;
using Murder.Assets.Input;
using Murder.Core.Input;
using Road.Core.Input;
using Road.Services;
using Xunit;
using Pad = Microsoft.Xna.Framework.Input.Buttons;

namespace Road.Tests;

[Collection("Game")]
public class InputTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test starts from a freshly constructed
    /// game.
    /// </summary>
    private readonly Game _game = new(new RoadGame());

    public InputTests() => _game.Begin();

    public void Dispose()
    {
        _game.Close();
        _game.Dispose();
    }

    /// <summary>Holds <paramref name="down"/> for one frame of the game, then lets go and runs an empty frame.</summary>
    private bool Tap(Action<bool> down, int button)
    {
        down(true);
        _game.Step();
        bool pressed = Game.Input.Pressed(button);
        down(false);
        _game.Step();
        return pressed;
    }

    [Fact]
    public void F11AndAltEnterToggleFullscreenAndAltEnterIsNotAlsoSubmit()
    {
        // Fullscreen flips from whatever it was, so the asserts compare against this starting
        // value.
        bool start = _game.Fullscreen;

        Game.Input.SetKey(Keys.F11, true);
        _game.Step();
        Assert.Equal(!start, _game.Fullscreen);
        Game.Input.SetKey(Keys.F11, false);
        _game.Step();

        Game.Input.SetKey(Keys.LeftAlt, true);
        Game.Input.SetKey(Keys.Enter, true);
        _game.Step();
        // The second toggle brings it back to the start. The same Enter must not also count as
        // Submit.
        Assert.Equal(start, _game.Fullscreen);
        Assert.False(Game.Input.Pressed(InputButtons.Submit));
        Game.Input.SetKey(Keys.LeftAlt, false);
        Game.Input.SetKey(Keys.Enter, false);
        _game.Step();

        // Enter alone is only Submit.
        Assert.True(Tap(d => Game.Input.SetKey(Keys.Enter, d), InputButtons.Submit));
        Assert.Equal(start, _game.Fullscreen);
    }

    [Fact]
    public void SubmitAndCancelFollowSwapAndMouseChoiceAndAxisFollowsTemplate()
    {
        RoadInputServices.RegisterSubmitAndCancel(swapSubmit: false, useMouseSubmit: true);
        Assert.True(Tap(d => Game.Input.SetPadButton(Pad.B, d), InputButtons.Submit));
        Assert.True(Tap(d => Game.Input.SetPadButton(Pad.A, d), InputButtons.Cancel));
        Assert.True(Tap(d => Game.Input.SetMouseButton(MouseButtons.Left, d), InputButtons.Submit));

        // Rebinding starts over: B and left click no longer submit.
        RoadInputServices.RegisterSubmitAndCancel(swapSubmit: true, useMouseSubmit: false);
        Assert.True(Tap(d => Game.Input.SetPadButton(Pad.A, d), InputButtons.Submit));
        Assert.False(Tap(d => Game.Input.SetPadButton(Pad.B, d), InputButtons.Submit));
        Assert.False(Tap(d => Game.Input.SetMouseButton(MouseButtons.Left, d), InputButtons.Submit));
        Assert.False(Tap(d => Game.Input.SetMouseButton(MouseButtons.Right, d), InputButtons.Submit));
        Assert.True(Tap(d => Game.Input.SetKey(Keys.Space, d), InputButtons.Submit));

        // AZERTY moves with Z Q S D in place of W A S D.
        RoadInputServices.RegisterAxis(KeyboardTemplate.AZERTY);
        // Under AZERTY, W does not move and Q is left, so the axis is (-1, 0). Adding Z gives up,
        // making it (-1, -1).
        Game.Input.SetKey(Keys.W, true);
        Game.Input.SetKey(Keys.Q, true);
        _game.Step();
        Assert.Equal(new Vector2(-1, 0), Game.Input.GetAxis(InputAxis.Movement).Value);
        Game.Input.SetKey(Keys.Z, true);
        _game.Step();
        Assert.Equal(new Vector2(-1, -1), Game.Input.GetAxis(InputAxis.Movement).Value);
    }

    [Fact]
    public void CancelIgnoresASecondPressWithinAFifthOfASecondAndXAlsoSkips()
    {
        Assert.True(Tap(d => Game.Input.SetKey(Keys.Escape, d), InputButtons.Cancel));
        // This press comes two frames after the first, inside the cooldown, so it is ignored.
        Assert.False(Tap(d => Game.Input.SetKey(Keys.Escape, d), InputButtons.Cancel));
        // Twelve extra frames put the next press past the window named in the test.
        for (int i = 0; i < 12; i++) _game.Step();
        Assert.True(Tap(d => Game.Input.SetKey(Keys.Escape, d), InputButtons.Cancel));

        // On the pad, X maps to Skip.
        Assert.True(Tap(d => Game.Input.SetPadButton(Pad.X, d), InputButtons.Skip));
    }
}
