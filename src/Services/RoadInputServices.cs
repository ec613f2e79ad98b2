/*
 * Wraps Game.Input with game-specific checks for confirm, cancel and movement. It also maps
 * physical bindings to icons and labels from the profile's InputGraphicsAsset, and rebinds Submit,
 * Cancel and the movement axis from player preferences. Graphic lookups use four dictionaries,
 * keyed by keyboard key, mouse button, gamepad button and gamepad axis. BuildGraphicsCache fills
 * them from the asset's Graphics array on the first GetGraphicsFor call, and ClearCache drops them
 * so the next call rebuilds. Reset writes default preferences and then calls RegisterAxis and
 * RegisterSubmitAndCancel, so the live binds match what is stored.
 */
using System;
using Bang;
using Microsoft.Xna.Framework.Input;
using System.Collections.Immutable;
using System.Numerics;
using Murder;
using Murder.Assets;
using Murder.Assets.Input;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Core.Input;
using Buttons = Road.Core.Input.InputButtons;
using Axis = Road.Core.Input.InputAxis;

namespace Road.Services;

public static partial class RoadInputServices
{
    /// <summary>
    /// True while any of the five main buttons is held or the default axis is off zero.
    /// Buttons.Erase is not checked here, unlike PressedAnything.
    /// </summary>
    public static bool HasAnyInput() => Game.Input.Down(Buttons.Submit) || Game.Input.Down(Buttons.Cancel) || Game.Input.Down(Buttons.Interact) || Game.Input.Down(Buttons.Dash) || Game.Input.Down(Buttons.Pick) || Game.Input.GetAxis(Axis.Movement).Value != Vector2.Zero;

    /// <summary>
    /// Only the movement axis is read, so holding a button alone gives false.
    /// </summary>
    public static bool HasTriedToMove() => Game.Input.GetAxis(Axis.Movement).Value != Vector2.Zero;

    /// <summary>
    /// Checks only the press edge, not held state, and includes Erase but leaves out Dash and Pick,
    /// which HasAnyInput does check.
    /// </summary>
    public static bool PressedAnything() => Game.Input.Pressed(Buttons.Submit) || Game.Input.Pressed(Buttons.Cancel) || Game.Input.Pressed(Buttons.Interact) || Game.Input.Pressed(Buttons.Erase);

    /// <summary>
    /// Because || short-circuits, a Cancel press returns before Erase is evaluated, so Erase is
    /// left unconsumed for later callers in the same frame.
    /// </summary>
    public static bool PressedExit() => Game.Input.PressedAndConsume(Buttons.Cancel) || Game.Input.PressedAndConsume(Buttons.Erase);

    /// <summary>
    /// Only the first pressed button, in the order Submit, Cancel, Interact, Erase, is consumed;
    /// any other button pressed in the same frame keeps its press for later callers.
    /// </summary>
    public static bool PressedAnythingAndConsume() => Game.Input.PressedAndConsume(Buttons.Submit) || Game.Input.PressedAndConsume(Buttons.Cancel) || Game.Input.PressedAndConsume(Buttons.Interact) || Game.Input.PressedAndConsume(Buttons.Erase);

    /// <summary>
    /// On keyboard, Interact or Submit confirms; on any other device only Submit does. With any
    /// set, the alternate buttons are added on top regardless of device: a gamepad player pressing
    /// Interact gets false with any=false and true with any=true.
    /// </summary>
    public static bool PressedForward(bool any = false)
    {
        bool forward;
        if (Game.Input.UsingKeyboard)
        {
            forward = Game.Input.Pressed(Buttons.Interact) || Game.Input.Pressed(Buttons.Submit);
        }
        else
        {
            forward = Game.Input.Pressed(Buttons.Submit);
        }
        if (any)
        {
            forward |= PressedAlternateForward();
        }
        return forward;
    }

    /// <summary>
    /// OpenThirdMenu and Pick count as forward only when PressedForward is called with any set to true.
    /// </summary>
    public static bool PressedAlternateForward() => Game.Input.Pressed(Buttons.Interact) || Game.Input.Pressed(Buttons.OpenThirdMenu) || Game.Input.Pressed(Buttons.Pick);

    /// <summary>
    /// Uses held state and accepts Interact on every device, unlike PressedForward, which accepts
    /// Interact only on keyboard.
    /// </summary>
    public static bool DownForward() => Game.Input.Down(Buttons.Interact) || Game.Input.Down(Buttons.Submit);

    /// <summary>
    /// Short-circuits like PressedExit: if Interact was pressed, Submit is not consumed by this
    /// call.
    /// </summary>
    public static bool PressedForwardAndConsume() => Game.Input.PressedAndConsume(Buttons.Interact) || Game.Input.PressedAndConsume(Buttons.Submit);

    /// <summary>
    /// Consumes both buttons whether or not either was pressed, so no later check in the frame sees
    /// them.
    /// </summary>
    public static void ConsumeForward()
    {
        Game.Input.Consume(Buttons.Interact);
        Game.Input.Consume(Buttons.Submit);
    }

    /// <summary>
    /// Consumes every button that confirms (see PressedForward).
    /// </summary>
    public static void ConsumeAccept()
    {
        Game.Input.Consume(Buttons.Submit);
        Game.Input.Consume(Buttons.Interact);
    }

    /// <summary>
    /// Same pair as PressedForward on keyboard, but Interact counts here on every device.
    /// </summary>
    public static bool PressedForwardWhileMoving() => Game.Input.Pressed(Buttons.Interact) || Game.Input.Pressed(Buttons.Submit);

    public static void ConsumeForwardWhileMoving()
    {
        Game.Input.Consume(Buttons.Interact);
        Game.Input.Consume(Buttons.Submit);
    }

    /// <summary>
    /// Compares how long the button has been held against time, in the same units as
    /// Game.NowUnscaled, with a strict greater-than. Interact counts only while the keyboard is in
    /// use; Submit counts on any device. A consumed button never counts. Example: with time 0.5 and
    /// Submit pressed at 10.0 and still down at 10.6, the held time is 0.6, which is above 0.5, so
    /// the result is true; at exactly 10.5 it is false.
    /// </summary>
    public static bool IsHoldingForwardForMoreThan(float time)
    {
        var button = Game.Input.GetOrCreateButton(Buttons.Interact);
        if (Game.Input.UsingKeyboard && button.Down && Game.NowUnscaled - button.LastPressed > time && !button.Consumed)
        {
            return true;
        }
        button = Game.Input.GetOrCreateButton(Buttons.Submit);
        if (button.Down && !button.Consumed && Game.NowUnscaled - button.LastPressed > time)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Each cache maps an input to its index in InputGraphicsAsset.Graphics. All four are assigned
    /// together by BuildGraphicsCache and cleared together by ClearCache, so GetGraphicsFor tests
    /// only this one for null.
    /// </summary>
    private static ImmutableDictionary<Keys, int>? _graphicsCacheKeys = null;
    private static ImmutableDictionary<Microsoft.Xna.Framework.Input.Buttons, int>? _graphicsCacheButtons = null;
    private static ImmutableDictionary<MouseButtons, int>? _graphicsCacheMouseButtons = null;
    private static ImmutableDictionary<GamepadAxis, int>? _graphicsCacheGamepadAxis = null;

    /// <summary>
    /// Fetches the profile's InputGraphicsAsset on every call; if it is missing, logs an error and
    /// returns (null, null). For a mapped input, it returns the entry's icon, or the source's
    /// default icon when the entry's icon has no image, plus the text from GetTextForInput. For an
    /// unmapped input, it returns the source's default icon and the input's enum name as text.
    /// </summary>
    public static (Portrait? icon, string? text) GetGraphicsFor(InputButton key)
    {
        InputGraphicsAsset? graphics = Game.Data.TryGetAsset<InputGraphicsAsset>(Game.Profile.InputGraphics);
        if (graphics == null)
        {
            GameLogger.Error($"Input information not set in the GameProfile asset!");
            return (null, null);
        }

        // The cache reflects whichever asset was current on the first call; after the asset
        // changes, ClearCache is needed for the next call to rebuild it.
        if (_graphicsCacheKeys is null)
        {
            BuildGraphicsCache(graphics);
        }

        switch (key.Source)
        {
            case InputSource.Keyboard:
                if (key.Keyboard is Keys k && _graphicsCacheKeys!.TryGetValue(k, out var graphicsIdx))
                {
                    InputGraphicsAsset.ButtonGraphics g = graphics.Graphics[graphicsIdx];
                    return (g.Icon.HasImage ? g.Icon : graphics.KeyboardDefault, GetTextForInput(g));
                }
                return (graphics.KeyboardDefault, key.Keyboard!.ToString());
            case InputSource.Mouse:
                if (key.Mouse is MouseButtons m && _graphicsCacheMouseButtons!.TryGetValue(m, out var graphicsIdx2))
                {
                    InputGraphicsAsset.ButtonGraphics g = graphics.Graphics[graphicsIdx2];
                    return (g.Icon.HasImage ? g.Icon : graphics.MouseDefault, GetTextForInput(g));
                }
                return (graphics.MouseDefault, key.Mouse.ToString());
            case InputSource.Gamepad:
                if (key.Gamepad is Microsoft.Xna.Framework.Input.Buttons b && _graphicsCacheButtons!.TryGetValue(b, out var graphicsIdx3))
                {
                    InputGraphicsAsset.ButtonGraphics g = graphics.Graphics[graphicsIdx3];
                    return (g.Icon.HasImage ? g.Icon : graphics.GamepadDefault, GetTextForInput(g));
                }
                return (graphics.GamepadDefault, key.Gamepad!.ToString());
            case InputSource.Axis:
                if (key.Axis is GamepadAxis a && _graphicsCacheGamepadAxis!.TryGetValue(a, out var graphicsIdx4))
                {
                    InputGraphicsAsset.ButtonGraphics g = graphics.Graphics[graphicsIdx4];
                    return (g.Icon.HasImage ? g.Icon : graphics.GamepadAxisDefault, GetTextForInput(g));
                }
                return (graphics.GamepadAxisDefault, key.Axis.ToString());

            // InputSource.None and any unlisted source end here with a warning instead of an
            // error.
            default:
                GameLogger.Warning($"Input button source for {key} is invalid");
                return (null, null);
        }
    }

    /// <summary>
    /// Scans Graphics once and files each entry's index under its source. An entry with source
    /// None, or whose source field does not hold a value of the matching type, is logged and
    /// skipped. The four builders are published only after the loop, so the fields never hold a
    /// half-built cache.
    /// </summary>
    private static void BuildGraphicsCache(InputGraphicsAsset asset)
    {
        // Naive implementation of InputButton mapping

        var cacheKeys = ImmutableDictionary.CreateBuilder<Keys, int>();
        var cacheButtons = ImmutableDictionary.CreateBuilder<Microsoft.Xna.Framework.Input.Buttons, int>();
        var cacheMouseButtons = ImmutableDictionary.CreateBuilder<MouseButtons, int>();
        var cacheGamepadAxis = ImmutableDictionary.CreateBuilder<GamepadAxis, int>();

        for (int i = 0; i < asset.Graphics.Length; i++)
        {
            InputGraphicsAsset.ButtonGraphics g = asset.Graphics[i];

            switch (g.InputButton.Source)
            {
                case InputSource.None:
                    GameLogger.Error($"Input button source is None for {g.InputButton}");
                    break;
                case InputSource.Keyboard:
                    if (g.InputButton.Keyboard is Keys k)
                    {
                        if (cacheKeys.ContainsKey(k))
                        {
                            GameLogger.Warning($"{k} added twice!");
                        }
                        // The indexer overwrites, so the later entry wins on duplicates: if
                        // Graphics[2] and Graphics[5] both map the same key, the cache holds 5 and
                        // only a warning is logged.
                        cacheKeys[k] = i;
                    }
                    else
                    {
                        GameLogger.Error($"Input source/button mismatch is not a keyboard key for {g.InputButton}");
                    }
                    break;

                case InputSource.Mouse:
                    if (g.InputButton.Mouse is MouseButtons m)
                    {
                        if (cacheMouseButtons.ContainsKey(m))
                        {
                            GameLogger.Warning($"{m} added twice!");
                        }
                        cacheMouseButtons[m] = i;
                    }
                    else
                    {
                        GameLogger.Error($"Input source/button mismatch is not a mouse button for {g.InputButton}");
                    }
                    break;

                case InputSource.Gamepad:
                    if (g.InputButton.Gamepad is Microsoft.Xna.Framework.Input.Buttons b)
                    {
                        if (cacheButtons.ContainsKey(b))
                        {
                            GameLogger.Warning($"{b} added twice!");
                        }
                        cacheButtons[b] = i;
                    }
                    else
                    {
                        GameLogger.Error($"Input source/button mismatch is not a gamepad button for {g.InputButton}");
                    }
                    break;

                case InputSource.Axis:
                    if (g.InputButton.Axis is GamepadAxis a)
                    {
                        if (cacheGamepadAxis.ContainsKey(a))
                        {
                            GameLogger.Warning($"{a} added twice!");
                        }
                        cacheGamepadAxis[a] = i;
                    }
                    else
                    {
                        GameLogger.Error($"Input source/button mismatch is not a gamepad axis for {g.InputButton}");
                    }
                    break;
            }
        }

        _graphicsCacheKeys = cacheKeys.ToImmutable();
        _graphicsCacheButtons = cacheButtons.ToImmutable();
        _graphicsCacheMouseButtons = cacheMouseButtons.ToImmutable();
        _graphicsCacheGamepadAxis = cacheGamepadAxis.ToImmutable();
    }

    /// <summary>
    /// The next GetGraphicsFor call sees null and rebuilds all four caches from the asset current
    /// at that time.
    /// </summary>
    public static void ClearCache()
    {
        _graphicsCacheButtons = null;
        _graphicsCacheKeys = null;
        _graphicsCacheMouseButtons = null;
        _graphicsCacheGamepadAxis = null;
    }

    /// <summary>
    /// Walks OverrideOnPlatforms in order and returns the text of the first entry whose Platform is
    /// Linux, OSX or Windows and matches the running OS; entries for any other platform value never
    /// match. Falls back to graphics.Text when there are no overrides or none match. Example: with
    /// overrides [Windows:"X", Linux:"Y"] on Linux, the first entry is skipped and "Y" is returned.
    /// </summary>
    public static string? GetTextForInput(this InputGraphicsAsset.ButtonGraphics graphics)
    {
            if (graphics.OverrideOnPlatforms is not null)
            {
                for (int i = 0; i < graphics.OverrideOnPlatforms.Value.Length; i++)
                {
                    var overridePlatform = graphics.OverrideOnPlatforms.Value[i];
                    if (overridePlatform.Platform == Murder.Core.Platforms.Linux && OperatingSystem.IsLinux())
                    {
                        return overridePlatform.Text;
                    }
                    if (overridePlatform.Platform == Murder.Core.Platforms.OSX && OperatingSystem.IsMacOS())
                    {
                        return overridePlatform.Text;
                    }
                    if (overridePlatform.Platform == Murder.Core.Platforms.Windows && OperatingSystem.IsWindows())
                    {
                        return overridePlatform.Text;
                    }
                }
            }

        return graphics.Text;
    }

    /// <summary>
    /// The register calls run after RestoreAllDefaults and read back the preferences just written,
    /// so the live binds become WASD movement, unswapped Submit/Cancel and no mouse submit.
    /// </summary>
    public static void Reset()
    {
        Game.Input.RestoreAllDefaults();

        RoadGame.Preferences.SetSwapSubmit(false);
        RoadGame.Preferences.SetUseMouseSubmit(false);
        RoadGame.Preferences.SetKeyboardTemplate(Murder.Assets.Input.KeyboardTemplate.WASD);

        RegisterAxis(RoadGame.Preferences.KeyboardTemplate);
        RegisterSubmitAndCancel(RoadGame.Preferences.SwapSubmit, RoadGame.Preferences.UseMouseSubmit);
    }

    /// <summary>
    /// Clears binds and button state for Submit and Cancel first, so each call starts from no binds
    /// for them. Keyboard binds are the same in every case. Unswapped, gamepad B submits and A
    /// cancels; swapSubmit flips this to A and B. Mouse binds are added only when useMouseSubmit is
    /// set, and they follow the same swap: unswapped, Left submits and Right cancels; swapped,
    /// Right submits and Left cancels.
    /// </summary>
    public static void RegisterSubmitAndCancel(bool swapSubmit, bool useMouseSubmit)
    {
        Game.Input.ClearBinds(Buttons.Submit);
        Game.Input.ClearBinds(Buttons.Cancel);

        Game.Input.ClearButton(Buttons.Submit);
        Game.Input.ClearButton(Buttons.Cancel);

        Game.Input.RegisterButton(Buttons.Submit, Keys.Space, Keys.Enter);
		Game.Input.RegisterButton(Buttons.Submit, Keys.Space, Keys.Enter);
        Game.Input.RegisterButton(Buttons.Cancel, Keys.Escape, Keys.Delete, Keys.Back, Keys.Tab);

        if (swapSubmit)
        {
            Game.Input.RegisterButton(Buttons.Submit, Microsoft.Xna.Framework.Input.Buttons.A);
            Game.Input.RegisterButton(Buttons.Cancel, Microsoft.Xna.Framework.Input.Buttons.B);

            if (useMouseSubmit)
            {
                Game.Input.RegisterButton(Buttons.Submit, MouseButtons.Right);
                Game.Input.RegisterButton(Buttons.Cancel, MouseButtons.Left);
            }
        }
        else
        {
            Game.Input.RegisterButton(Buttons.Submit, Microsoft.Xna.Framework.Input.Buttons.B);
            Game.Input.RegisterButton(Buttons.Cancel, Microsoft.Xna.Framework.Input.Buttons.A);

            if (useMouseSubmit)
            {
                Game.Input.RegisterButton(Buttons.Submit, MouseButtons.Left);
                Game.Input.RegisterButton(Buttons.Cancel, MouseButtons.Right);
            }
        }
    }

    /// <summary>
    /// Binds the movement axis to the first four keys (up, left, down, right) of the template's row
    /// in KeyboardTemplateKeys, replacing its old binds.
    /// </summary>
    public static void RegisterAxis(KeyboardTemplate template)
    {
        // (int)template picks the row, so the rows must stay in the same order as
        // KeyboardTemplate's values; a value at or beyond the row count makes the indexer throw.
        ImmutableArray<Keys> keys = KeyboardTemplateKeys[(int)template];

        // Clearing first means switching templates leaves no keys from the previous row bound to
        // the axis.
        Game.Input.ClearAxisBinds(Axis.Movement);
        Game.Input.RegisterAxes(Axis.Movement, new InputButtonAxis(keys[0], keys[1], keys[2], keys[3]));
    }

    /// <summary>
    /// Five rows of six keys each, one row per keyboard layout; RegisterAxis reads only the first
    /// four keys of a row.
    /// </summary>
    public static readonly ImmutableArray<ImmutableArray<Keys>> KeyboardTemplateKeys = ImmutableArray.Create(
        ImmutableArray.Create(new Keys[] { Keys.W, Keys.A, Keys.S, Keys.D, Keys.Q, Keys.E }),
        ImmutableArray.Create(new Keys[] { Keys.Z, Keys.Q, Keys.S, Keys.D, Keys.A, Keys.E }),
        ImmutableArray.Create(new Keys[] { Keys.W, Keys.A, Keys.R, Keys.S, Keys.Q, Keys.F }),
        ImmutableArray.Create(new Keys[] { Keys.OemComma, Keys.A, Keys.O, Keys.E, Keys.OemQuotes, Keys.OemPeriod }),
        ImmutableArray.Create(new Keys[] { Keys.I, Keys.J, Keys.K, Keys.L, Keys.U, Keys.O })
    );
}
