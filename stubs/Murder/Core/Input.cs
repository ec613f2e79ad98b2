// Stand-in for the engine's input (Murder.Core.Input: PlayerInput, VirtualButton, VirtualAxis...), written from this
// game's calls. No device is read: keys, pad buttons, mouse buttons and sticks are down when a caller sets them
// (SetKey, SetPadButton, SetMouseButton, SetStick), and Update() turns that into the state of the registered buttons.
using System.Collections.Immutable;
using System.Numerics;
using Microsoft.Xna.Framework.Input;
using Murder.Core.Geometry;
using Murder.Save;

namespace Murder.Core.Input
{
    public class MurderInputButtons
    {
        public const int Submit = 3, Cancel = 4, Erase = 5, OpenThirdMenu = 6, LeftClick = 9, RightClick = 17, LeftMouse = 18;
    }

    public class MurderInputAxis
    {
        public const int Movement = 0, Ui = 1;
    }

    public enum InputSource { None, Keyboard, Mouse, Gamepad, Axis }
    public enum MouseButtons { Left, Middle, Right }
    public enum GamepadAxis { LeftThumb, RightThumb, Dpad }

    /// <summary>One binding: a key, a pad button, a mouse button or a stick.</summary>
    public readonly struct InputButton : IEquatable<InputButton>
    {
        public readonly InputSource Source;
        public readonly Keys? Keyboard;
        public readonly Buttons? Gamepad;
        public readonly MouseButtons? Mouse;
        public readonly GamepadAxis? Axis;

        public InputButton(Keys key) { Source = InputSource.Keyboard; Keyboard = key; }
        public InputButton(Buttons button) { Source = InputSource.Gamepad; Gamepad = button; }
        public InputButton(MouseButtons button) { Source = InputSource.Mouse; Mouse = button; }
        public InputButton(GamepadAxis axis) { Source = InputSource.Axis; Axis = axis; }

        public bool Equals(InputButton o) => Source == o.Source && Keyboard == o.Keyboard && Gamepad == o.Gamepad && Mouse == o.Mouse && Axis == o.Axis;
        public override bool Equals(object? obj) => obj is InputButton o && Equals(o);
        public override int GetHashCode() => HashCode.Combine(Source, Keyboard, Gamepad, Mouse, Axis);
        public override string ToString() => $"{Source}:{(object?)Keyboard ?? (object?)Gamepad ?? (object?)Mouse ?? Axis}";

        /// <summary>Reads what <see cref="ToString"/> wrote, or null.</summary>
        public static InputButton? TryParse(string text)
        {
            string[] p = text.Split(':');
            if (p.Length != 2) return null;
            return p[0] switch
            {
                nameof(InputSource.Keyboard) when Enum.TryParse(p[1], out Keys k) => new InputButton(k),
                nameof(InputSource.Gamepad) when Enum.TryParse(p[1], out Buttons b) => new InputButton(b),
                nameof(InputSource.Mouse) when Enum.TryParse(p[1], out MouseButtons m) => new InputButton(m),
                nameof(InputSource.Axis) when Enum.TryParse(p[1], out GamepadAxis a) => new InputButton(a),
                _ => null
            };
        }
    }

    /// <summary>Four bindings making an axis (up, left, down, right), or a single stick.</summary>
    public readonly struct InputButtonAxis
    {
        public readonly InputButton Up, Left, Down, Right;
        public readonly InputButton? Single;
        public InputButtonAxis(InputButton up, InputButton left, InputButton down, InputButton right) { Up = up; Left = left; Down = down; Right = right; Single = null; }
        public InputButtonAxis(Keys up, Keys left, Keys down, Keys right) : this(new InputButton(up), new InputButton(left), new InputButton(down), new InputButton(right)) { }
        public InputButtonAxis(Buttons up, Buttons left, Buttons down, Buttons right) : this(new InputButton(up), new InputButton(left), new InputButton(down), new InputButton(right)) { }
        public InputButtonAxis(GamepadAxis axis) { Up = Left = Down = Right = new(axis); Single = new InputButton(axis); }
    }

    /// <summary>A key pressed while all modifiers are held.</summary>
    public readonly struct Chord
    {
        public readonly Keys Key;
        public readonly ImmutableArray<Keys> Modifiers;
        public Chord(Keys key, params Keys[] modifiers) { Key = key; Modifiers = [.. modifiers]; }
    }

    /// <summary>A game button: down when any of its bindings is down.</summary>
    public class VirtualButton
    {
        public ImmutableArray<InputButton> Buttons { get; internal set; } = ImmutableArray<InputButton>.Empty;
        public bool Down { get; private set; }
        public bool Pressed { get; private set; }
        public bool Released { get; private set; }
        public bool Consumed { get; private set; }
        public float LastPressed { get; private set; } = -1;
        public float LastReleased { get; private set; } = -1;
        /// <summary>Presses coming sooner than this after the last one are ignored.</summary>
        public float FlickerProtection { get; internal set; }
        private InputButton? _lastKeyboard, _lastPad;

        internal void Update(PlayerInput input, float now)
        {
            InputButton? down = null;
            foreach (InputButton b in Buttons) if (input.IsDown(b)) { down = b; break; }
            bool wasDown = Down;
            Down = down is not null;
            Pressed = Down && !wasDown && (LastPressed < 0 || now - LastPressed >= FlickerProtection);
            Released = !Down && wasDown;
            if (Pressed)
            {
                LastPressed = now;
                Consumed = false;
                if (down!.Value.Source is InputSource.Keyboard or InputSource.Mouse) _lastKeyboard = down; else _lastPad = down;
            }
            if (Released) LastReleased = now;
        }

        public void Consume() => Consumed = true;

        internal void Clear() { Down = Pressed = Released = Consumed = false; }

        /// <summary>The binding last used on the keyboard (or the pad), else the first one of that kind.</summary>
        public InputButton LastPressedButton(bool keyboard) =>
            (keyboard ? _lastKeyboard : _lastPad)
            ?? Buttons.FirstOrDefault(b => (b.Source is InputSource.Keyboard or InputSource.Mouse) == keyboard);
    }

    /// <summary>A game axis: the sum of its bindings, each component clamped to [-1, 1].</summary>
    public class VirtualAxis
    {
        public ImmutableArray<InputButtonAxis> ButtonAxis { get; internal set; } = ImmutableArray<InputButtonAxis>.Empty;
        public Vector2 Value { get; private set; }
        public Point IntValue => new(MathF.Sign(Value.X), MathF.Sign(Value.Y));
        public bool Down => Value != Vector2.Zero;
        /// <summary>Moved off zero this frame.</summary>
        public bool Pressed { get; private set; }
        public bool PressedX { get; private set; }
        public bool PressedY { get; private set; }
        /// <summary>The direction pressed this frame on each component, else zero.</summary>
        public Point PressedValue => new(PressedX ? MathF.Sign(Value.X) : 0, PressedY ? MathF.Sign(Value.Y) : 0);
        /// <summary>The direction (sign per component) on the press and then every <see cref="TickDelay"/> seconds while held; zero otherwise.</summary>
        public Point Tick { get; private set; }
        public float TickDelay = 0.25f;
        private float _nextTick;
        private int _lastUsed = -1;
        private bool _lastUsedKeyboard = true;

        internal void Update(PlayerInput input, float now)
        {
            Vector2 v = Vector2.Zero;
            for (int i = 0; i < ButtonAxis.Length; i++)
            {
                InputButtonAxis a = ButtonAxis[i];
                Vector2 part = a.Single is InputButton s && s.Axis is GamepadAxis g
                    ? input.Stick(g)
                    : new((input.IsDown(a.Right) ? 1 : 0) - (input.IsDown(a.Left) ? 1 : 0), (input.IsDown(a.Down) ? 1 : 0) - (input.IsDown(a.Up) ? 1 : 0));
                if (part != Vector2.Zero) { _lastUsed = i; _lastUsedKeyboard = a.Single is null && a.Up.Source != InputSource.Gamepad; }
                v += part;
            }
            v = Vector2.Clamp(v, -Vector2.One, Vector2.One);
            Vector2 old = Value;
            Value = v;
            PressedX = MathF.Sign(v.X) != 0 && MathF.Sign(v.X) != MathF.Sign(old.X);
            PressedY = MathF.Sign(v.Y) != 0 && MathF.Sign(v.Y) != MathF.Sign(old.Y);
            Pressed = PressedX || PressedY;
            bool tick = Pressed || (Down && now >= _nextTick);
            Tick = tick ? IntValue : Point.Zero;
            if (tick) _nextTick = now + TickDelay;
        }

        public InputButtonAxis LastPressedAxes(bool keyboard) =>
            _lastUsed >= 0 && _lastUsedKeyboard == keyboard ? ButtonAxis[_lastUsed]
            : ButtonAxis.FirstOrDefault(a => (a.Single is null && a.Up.Source != InputSource.Gamepad) == keyboard);
    }

    /// <summary>Keeps typed text in <see cref="PlayerInput.GetKeyboardInput"/> while it lives.</summary>
    public sealed class ListenKeyboardHelper : IDisposable
    {
        private static readonly string[] Rows = ["1234567890", "qwertyuiop", "asdfghjkl", "zxcvbnm", " "];

        private readonly Queue<char> _chars = new();

        public ListenKeyboardHelper()
        {
            Game.Input.ListenToKeyboardInput(true);
            Game.Input.CharTyped += OnCharTyped;
        }

        public void Dispose()
        {
            Game.Input.CharTyped -= OnCharTyped;
            Game.Input.ListenToKeyboardInput(false);
        }

        public static void Clamp(int length) => Game.Input.ClampKeyboardInput(length);

        /// <summary>Whether the player types on the keyboard (else they pick letters with a pad).</summary>
        public bool ListeningKeyboard => Game.Input.UsingKeyboard;

        /// <summary>Where the key of the last letter typed lies on the keyboard: its column (X) and row (Y).</summary>
        public Point Location { get; private set; }

        /// <summary>The next letter typed since this helper began listening, in order.</summary>
        public bool TryGetNextChar(out char next) => _chars.TryDequeue(out next);

        private void OnCharTyped(char c)
        {
            _chars.Enqueue(c);
            for (int row = 0; row < Rows.Length; row++)
            {
                int column = Rows[row].IndexOf(char.ToLowerInvariant(c));
                if (column >= 0) Location = new Point(column, row);
            }
        }
    }

    /// <summary>The kind of device the player used last.</summary>
    public enum InputMode { Keyboard, Gamepad, Touch }

    /// <summary>Where on the screen a touch button sits.</summary>
    public enum UINinePatchOrigin { BottomLeft, BottomCenter }

    /// <summary>The pad's buttons.</summary>
    public static class Gamepad
    {
        public static class Button
        {
            public const Buttons A = Buttons.A, B = Buttons.B,
                DPadLeft = Buttons.DPadLeft, DPadRight = Buttons.DPadRight, DPadUp = Buttons.DPadUp, DPadDown = Buttons.DPadDown;
        }
    }

    public class PlayerInput
    {
        [Flags] public enum SimpleMenuFlags { None = 0, Clamp = 1, Confirm = 2 }
        [Flags] public enum GridMenuFlags { None = 0, ClampAllDirections = 1, LoopX = 2, LoopY = 4, LoopXInternal = 8, LoopYInternal = 16 }

        private readonly Dictionary<int, VirtualButton> _buttons = new();
        private readonly Dictionary<int, VirtualAxis> _axes = new();
        private Dictionary<int, ImmutableArray<InputButton>>? _defaultButtons;
        private Dictionary<int, ImmutableArray<InputButtonAxis>>? _defaultAxes;
        private readonly HashSet<InputButton> _held = new(), _previous = new(), _current = new(), _sinceUpdate = new();
        private readonly Dictionary<GamepadAxis, Vector2> _sticks = new();

        /// <summary>
        /// The input data's default bindings of the buttons and axes that the game reads and doesn't bind itself
        /// (README lists them). They are bound when the input is made, the game's own registrations add to them,
        /// and <see cref="RestoreAllDefaults"/> goes back to them.
        /// </summary>
        private static readonly (int id, InputButton[] binds)[] DefaultButtons =
        [
            (0, [new(Keys.Q)]),                    // Pick
            (1, [new(Keys.E)]),                    // Interact
            (2, [new(Keys.F)]),                    // UseItem
            (MurderInputButtons.OpenThirdMenu, [new(Keys.T)]),
            (7, [new(Keys.LeftShift)]),            // Dash
            (8, [new(Keys.X)]),                    // Skip
            (MurderInputButtons.LeftClick, [new(MouseButtons.Left)]),
            (10, [new(Keys.C)]),                   // Sit
            (11, [new(Keys.J)]),                   // Attack
            (13, [new(Keys.G)]),                   // EquipItem
            (15, [new(Keys.Left)]),                // LeftFlipper
            (16, [new(Keys.Right)]),               // RightFlipper
            (MurderInputButtons.RightClick, [new(MouseButtons.Right)]),
            (MurderInputButtons.LeftMouse, [new(MouseButtons.Left)]),
            (19, [new(Keys.LeftControl)]),         // LookAt
            (20, [new(Keys.I)]),                   // Interface
            (21, [new(Keys.N)]),                   // UI_World
            (22, [new(Keys.M)]),                   // UI_Map
            (105, [new(Keys.Space), new(Keys.Enter)]),   // confirm of the board and other screens
            (106, [new(Keys.Escape), new(Keys.Back)]),   // cancel of the board and other screens
            (107, [new(Keys.P), new(Keys.Tab)]),         // pause / menu of the board and other screens
        ];

        private static readonly InputButtonAxis Arrows = new(Keys.Up, Keys.Left, Keys.Down, Keys.Right), Wasd = new(Keys.W, Keys.A, Keys.S, Keys.D),
            DPad = new(Buttons.DPadUp, Buttons.DPadLeft, Buttons.DPadDown, Buttons.DPadRight);

        private static readonly (int id, InputButtonAxis[] axes)[] DefaultAxes =
        [
            (MurderInputAxis.Ui, [Arrows, Wasd, DPad, new(GamepadAxis.LeftThumb)]),
            (10, [Arrows, Wasd, new(GamepadAxis.LeftThumb)]),                 // Fishing
            (11, [new(Keys.I, Keys.J, Keys.K, Keys.L), new(GamepadAxis.RightThumb)]),   // Pointer
            // ChangeTabs, on keys no other menu reads: each key goes one way (Up and Left the previous tab, Down and Right the next)
            (12, [new(Keys.PageUp, Keys.PageUp, Keys.PageDown, Keys.PageDown),
                  new(Buttons.LeftShoulder, Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.RightShoulder)]),
            (100, [Arrows, Wasd, DPad, new(GamepadAxis.LeftThumb)]),          // movement of the board and the player's skills
            (101, [Arrows, Wasd, DPad]),                                      // two-row choice
            (102, [Arrows, Wasd, DPad]),                                      // a location in the sell and feeder grids
        ];

        public PlayerInput()
        {
            foreach (var (id, binds) in DefaultButtons) Register(id, binds);
            foreach (var (id, axes) in DefaultAxes) RegisterAxes(id, axes);
        }

        /// <summary>Whether the last device used was the keyboard or mouse (else a pad).</summary>
        public bool UsingKeyboard { get; private set; } = true;
        public bool Enabled { get; private set; } = true;
        public Point CursorPosition { get; set; }

        // What a caller sets (there is no device).
        public void SetKey(Keys key, bool down) => Set(new InputButton(key), down);
        public void SetPadButton(Buttons button, bool down) => Set(new InputButton(button), down);
        public void SetMouseButton(MouseButtons button, bool down) => Set(new InputButton(button), down);
        public void SetStick(GamepadAxis axis, Vector2 value) { _sticks[axis] = value; if (value != Vector2.Zero) SetUsingKeyboard(false); }

        private void Set(InputButton b, bool down)
        {
            if (down)
            {
                if (b.Keyboard is Keys key && !_held.Contains(b))
                {
                    LastKeyboardUsed = key;
                    if (_listeners > 0 && KeyChar(key) is char c && c != '\0')
                    {
                        bool shift = _held.Contains(new InputButton(Keys.LeftShift)) || _held.Contains(new InputButton(Keys.RightShift));
                        c = shift ? char.ToUpperInvariant(c) : c;
                        Type(c.ToString());
                        CharTyped?.Invoke(c);
                    }
                    else if (key == Keys.Back) Type("\b");
                }
                _held.Add(b); _sinceUpdate.Add(b);
                SetUsingKeyboard(b.Source is InputSource.Keyboard or InputSource.Mouse);
            }
            else _held.Remove(b);
        }

        private void SetUsingKeyboard(bool keyboard)
        {
            if (UsingKeyboard != keyboard) ControlChange = Game.Instance is null ? 0 : Game.NowUnscaled;
            UsingKeyboard = keyboard;
        }

        /// <summary>When the player last switched between the keyboard and a pad.</summary>
        public float ControlChange { get; private set; }

        /// <summary>The keyboard key last pressed (a caller may set it).</summary>
        public Keys LastKeyboardUsed { get; set; }

        /// <summary>The key after <see cref="LastKeyboardUsed"/>, in the order of <see cref="Keys"/>.</summary>
        public Keys NextKeyboard()
        {
            Keys[] keys = Enum.GetValues<Keys>();
            return keys[(Array.IndexOf(keys, LastKeyboardUsed) + 1) % keys.Length];
        }

        /// <summary>The device the player used last: there is no touch screen here.</summary>
        public InputMode GetLastUsedInput() => UsingKeyboard ? InputMode.Keyboard : InputMode.Gamepad;

        /// <summary>A touch on the screen this frame and where; there is no touch screen here, so never.</summary>
        public bool Touch(out Vector2 position)
        {
            position = Vector2.Zero;
            return false;
        }

        /// <summary>Whether <paramref name="position"/> (window pixels) lies in the bottom third of the window, in the third across that <paramref name="origin"/> names.</summary>
        public bool PressedUi(UINinePatchOrigin origin, Vector2 position)
        {
            Microsoft.Xna.Framework.Point size = Game.Instance.GetWindowSize();
            int column = origin == UINinePatchOrigin.BottomLeft ? 0 : 1;
            return position.Y >= size.Y * 2 / 3f && position.X >= size.X * column / 3f && position.X < size.X * (column + 1) / 3f;
        }

        /// <summary>Letters typed while someone listens, each as its key goes down.</summary>
        internal event Action<char>? CharTyped;

        private readonly Dictionary<InputButton, float> _downSince = new();

        /// <summary><paramref name="key"/> pressed this frame, or held past <paramref name="delay"/> and repeating each <paramref name="interval"/>.</summary>
        public bool PressedRepeat(Keys key, float delay = 0.4f, float interval = 0.1f)
        {
            InputButton b = new(key);
            if (RawPressed(b)) return true;
            if (!IsDown(b) || !_downSince.TryGetValue(b, out float since)) return false;
            float held = Game.NowUnscaled - since - delay;
            return held >= 0 && MathF.Floor(held / interval) != MathF.Floor((held - Game.UnscaledDeltaTime) / interval);
        }

        /// <summary>The pad <paramref name="button"/> pressed this frame (there are no input layers here to pass through).</summary>
        public bool PressedLayered(Buttons button) => Pressed(button);

        internal bool IsDown(InputButton b) => Enabled && (b.Source == InputSource.Axis ? b.Axis is GamepadAxis a && Stick(a) != Vector2.Zero : _held.Contains(b) || _sinceUpdate.Contains(b));
        internal Vector2 Stick(GamepadAxis a) => _sticks.GetValueOrDefault(a);
        private bool RawPressed(InputButton b) => IsDown(b) && !_previous.Contains(b);

        /// <summary>Reads the state set since the last frame; the game calls it once per frame.</summary>
        public void Update()
        {
            float now = Game.Instance is null ? 0 : Game.NowUnscaled;
            foreach (VirtualButton b in _buttons.Values) b.Update(this, now);
            foreach (VirtualAxis a in _axes.Values) a.Update(this, now);
            _previous.Clear();
            _previous.UnionWith(_current);
            _current.Clear();
            _current.UnionWith(_held.Concat(_sinceUpdate));
            _sinceUpdate.Clear();
            foreach (InputButton b in _current) if (!_previous.Contains(b)) _downSince[b] = now;
        }

        public void Enable() => Enabled = true;
        public void Disable() => Enabled = false;

        // Registration
        public VirtualButton GetOrCreateButton(int id) => _buttons.TryGetValue(id, out VirtualButton? b) ? b : _buttons[id] = new();
        public VirtualAxis GetOrCreateAxis(int id) => _axes.TryGetValue(id, out VirtualAxis? a) ? a : _axes[id] = new();
        public VirtualAxis GetAxis(int id) => GetOrCreateAxis(id);

        private void Register(int id, IEnumerable<InputButton> buttons)
        {
            VirtualButton b = GetOrCreateButton(id);
            b.Buttons = b.Buttons.AddRange(buttons.Where(x => !b.Buttons.Contains(x)));
        }

        public void RegisterButton(int id, params Keys[] keys) => Register(id, keys.Select(k => new InputButton(k)));
        public void RegisterButton(int id, params Buttons[] buttons) => Register(id, buttons.Select(k => new InputButton(k)));
        public void RegisterButton(int id, params MouseButtons[] buttons) => Register(id, buttons.Select(k => new InputButton(k)));

        public void RegisterAxes(int id, params InputButtonAxis[] axes)
        {
            VirtualAxis a = GetOrCreateAxis(id);
            a.ButtonAxis = a.ButtonAxis.AddRange(axes);
        }

        public void RegisterFlickerProtection(int id, float seconds) => GetOrCreateButton(id).FlickerProtection = seconds;

        public void ClearBinds(int id) => GetOrCreateButton(id).Buttons = ImmutableArray<InputButton>.Empty;
        public void ClearAxisBinds(int id) => GetOrCreateAxis(id).ButtonAxis = ImmutableArray<InputButtonAxis>.Empty;
        public void ClearButton(int id) => GetOrCreateButton(id).Clear();

        /// <summary>Removes <paramref name="key"/> or <paramref name="button"/> from the bindings of <paramref name="id"/>.</summary>
        public void ClearBindsForButtonWith(int id, Keys? key, Buttons? button)
        {
            VirtualButton b = GetOrCreateButton(id);
            b.Buttons = b.Buttons.RemoveAll(x => (key is not null && x.Keyboard == key) || (button is not null && x.Gamepad == button));
        }

        /// <summary>Writes the current button bindings to the preferences.</summary>
        public void SaveBindings()
        {
            Game.Preferences.SetBindings(_buttons.ToDictionary(kv => kv.Key, kv => kv.Value.Buttons.Select(b => b.ToString()).ToArray()));
        }

        /// <summary>Keeps the bindings registered so far as the defaults, then applies the bindings saved in <paramref name="preferences"/>.</summary>
        public void LoadFromPreferences(GamePreferences preferences)
        {
            if (_defaultButtons is null)
            {
                _defaultButtons = _buttons.ToDictionary(kv => kv.Key, kv => kv.Value.Buttons);
                _defaultAxes = _axes.ToDictionary(kv => kv.Key, kv => kv.Value.ButtonAxis);
            }
            foreach (var (id, saved) in preferences.Bindings)
                GetOrCreateButton(id).Buttons = [.. saved.Select(InputButton.TryParse).OfType<InputButton>()];
        }

        public void RestoreDefaults(int id)
        {
            if (_defaultButtons?.TryGetValue(id, out var b) == true) GetOrCreateButton(id).Buttons = b;
        }

        public void RestoreAxisDefaults(int id)
        {
            if (_defaultAxes?.TryGetValue(id, out var a) == true) GetOrCreateAxis(id).ButtonAxis = a;
        }

        public void RestoreAllDefaults()
        {
            foreach (int id in _buttons.Keys.ToArray()) RestoreDefaults(id);
            foreach (int id in _axes.Keys.ToArray()) RestoreAxisDefaults(id);
        }

        /// <summary>Puts every binding back to the game's defaults.</summary>
        public void ResetBindings() => RestoreAllDefaults();

        // Game buttons
        public bool Down(int id, bool ignoreConsumed = false) => _buttons.TryGetValue(id, out VirtualButton? b) && b.Down && (ignoreConsumed || !b.Consumed);
        public bool Pressed(int id, bool ignoreConsumed = false) => _buttons.TryGetValue(id, out VirtualButton? b) && b.Pressed && (ignoreConsumed || !b.Consumed);
        /// <summary>True on the press, then every <paramref name="interval"/> seconds once held for <paramref name="delay"/> seconds.</summary>
        public bool RepeatedPressed(int id, float delay = 0.4f, float interval = 0.1f)
        {
            if (!_buttons.TryGetValue(id, out VirtualButton? b) || b.Consumed) return false;
            if (b.Pressed) return true;
            if (!b.Down) return false;
            float held = Game.NowUnscaled - b.LastPressed - delay;
            return held >= 0 && MathF.Floor(held / interval) != MathF.Floor((held - Game.UnscaledDeltaTime) / interval);
        }

        public bool Released(int id) => _buttons.TryGetValue(id, out VirtualButton? b) && b.Released;

        public bool PressedAndConsume(int id)
        {
            if (!Pressed(id)) return false;
            Consume(id);
            return true;
        }

        public void Consume(int id) { if (_buttons.TryGetValue(id, out VirtualButton? b)) b.Consume(); }
        public void ConsumeAll() { foreach (VirtualButton b in _buttons.Values) b.Consume(); }

        // Raw keys and pad buttons
        public bool Down(Keys key) => IsDown(new InputButton(key));
        public bool Down(Buttons button) => IsDown(new InputButton(button));
        public bool Pressed(Keys key) => RawPressed(new InputButton(key));
        public bool Pressed(Buttons button) => RawPressed(new InputButton(button));
        public bool PressedButton(Keys key) => Pressed(key);
        public bool PressedButton(Buttons button) => Pressed(button);
        public bool ReleasedButton(Buttons button) => !IsDown(new InputButton(button)) && _previous.Contains(new InputButton(button));

        public bool Shortcut(Keys key, params Keys[] modifiers) => Pressed(key) && modifiers.All(Down);
        public bool Shortcut(Chord chord) => Shortcut(chord.Key, chord.Modifiers.ToArray());

        /// <summary>Whether <paramref name="key"/> (any key, when null) was pressed this frame; <paramref name="read"/> is its letter or digit.</summary>
        public bool AnyKeyboardKey(out char read, Keys? key = null)
        {
            read = '\0';
            foreach (InputButton b in _held.Concat(_sinceUpdate))
            {
                if (b.Keyboard is not Keys k || (key is not null && k != key) || !RawPressed(b)) continue;
                read = KeyChar(k);
                return true;
            }
            return false;
        }

        /// <summary>The letter, digit or space a key types; '\0' for other keys.</summary>
        private static char KeyChar(Keys k) =>
            k is >= Keys.A and <= Keys.Z ? (char)('a' + (k - Keys.A))
            : k is >= Keys.D0 and <= Keys.D9 ? (char)('0' + (k - Keys.D0))
            : k == Keys.Space ? ' ' : '\0';

        private readonly System.Text.StringBuilder _typed = new();
        private int _listeners;

        /// <summary>Starts (clearing the text) or stops keeping typed text.</summary>
        public void ListenToKeyboardInput(bool listen)
        {
            if (listen && _listeners++ == 0) _typed.Clear();
            else if (!listen && _listeners > 0) _listeners--;
        }

        /// <summary>Cuts the typed text to <paramref name="length"/> characters.</summary>
        public void ClampKeyboardInput(int length) { if (_typed.Length > length) _typed.Length = System.Math.Max(0, length); }

        /// <summary>Text typed by a caller while someone listens; a backspace character removes the last letter.</summary>
        public void Type(string text)
        {
            if (_listeners == 0) return;
            foreach (char c in text)
                if (c == '\b') { if (_typed.Length > 0) _typed.Length--; }
                else _typed.Append(c);
        }

        /// <summary>Whether someone listens for typed text.</summary>
        public bool ListeningToKeyboardInput => _listeners > 0;

        /// <summary>The text typed so far.</summary>
        public string GetKeyboardInput() => _typed.ToString();

        /// <summary>The cursor position in the world's camera.</summary>
        public Vector2 GetMouseWorldPosition(Bang.World world) =>
            world is MonoWorld m ? m.Camera.ScreenToWorldPosition(CursorPosition.ToVector2()) : CursorPosition.ToVector2();

        /// <summary>The keys held now, as the device would report them.</summary>
        public KeyboardState CurrentKeyboardState => new(_held.Concat(_sinceUpdate).Where(b => b.Keyboard is not null).Select(b => b.Keyboard!.Value).Distinct().ToArray());

        /// <summary>A pad button pressed this frame, if any.</summary>
        public Buttons? GetAnyGamepadButton() => _held.Concat(_sinceUpdate).Where(b => b.Gamepad is not null && RawPressed(b)).Select(b => b.Gamepad).FirstOrDefault();

        /// <summary>A mouse button pressed this frame, if any.</summary>
        public MouseButtons? GetAnyMouseButton() => _held.Concat(_sinceUpdate).Where(b => b.Mouse is not null && RawPressed(b)).Select(b => b.Mouse).FirstOrDefault();

        public bool AnyInputPressed() => _held.Concat(_sinceUpdate).Any(RawPressed);

        /// <summary>Rumble; there is no pad here.</summary>
        public void ShakeController(int slot, float intensity, float time) { }

        // Menus: the Ui axis moves the selection, Submit presses it, Cancel cancels. Neither press is consumed:
        // the game reads them after the menu.
        public bool VerticalMenu(ref MenuInfo info, SimpleMenuFlags flags = SimpleMenuFlags.None) => SimpleMenu(ref info, GetAxis(MurderInputAxis.Ui).PressedValue.Y, flags);
        public bool HorizontalMenu(ref MenuInfo info, SimpleMenuFlags flags = SimpleMenuFlags.None) => SimpleMenu(ref info, GetAxis(MurderInputAxis.Ui).PressedValue.X, flags);
        public bool VerticalMenu<T>(ref GenericMenuInfo<T> info, SimpleMenuFlags flags = SimpleMenuFlags.None) => SimpleMenu(ref info, GetAxis(MurderInputAxis.Ui).PressedValue.Y, flags);
        public bool HorizontalMenu<T>(ref GenericMenuInfo<T> info, SimpleMenuFlags flags = SimpleMenuFlags.None) => SimpleMenu(ref info, GetAxis(MurderInputAxis.Ui).PressedValue.X, flags);

        private static int Step(int selection, int move, int length, bool clamp) =>
            length == 0 ? 0 : clamp ? System.Math.Clamp(selection + move, 0, length - 1) : ((selection + move) % length + length) % length;

        private bool SimpleMenu(ref MenuInfo info, int move, SimpleMenuFlags flags)
        {
            if (info.Disabled) return false;
            if (move != 0)
            {
                // Steps over disabled options; stays put when every option in that direction is disabled.
                int next = info.Selection;
                for (int i = 0; i < info.Length; i++)
                {
                    next = Step(next, move, info.Length, flags.HasFlag(SimpleMenuFlags.Clamp));
                    if (info.IsEnabled(next)) { info.Select(next, Game.NowUnscaled); break; }
                }
            }
            if (Pressed(MurderInputButtons.Cancel)) info.Cancel();
            if (!info.IsSelectable || !Pressed(MurderInputButtons.Submit)) return false;
            info.Press(Game.NowUnscaled);
            return true;
        }

        private bool SimpleMenu<T>(ref GenericMenuInfo<T> info, int move, SimpleMenuFlags flags)
        {
            if (info.Disabled) return false;
            if (move != 0) info.Select(Step(info.Selection, move, info.Length, flags.HasFlag(SimpleMenuFlags.Clamp)), Game.NowUnscaled);
            if (Pressed(MurderInputButtons.Cancel)) info.Cancel();
            if (!info.IsSelectable || !Pressed(MurderInputButtons.Submit)) return false;
            info.Press(Game.NowUnscaled);
            return true;
        }

        public bool GridMenu(ref MenuInfo info, int width, int size, GridMenuFlags flags = GridMenuFlags.None) =>
            GridMenu(ref info, width, 0, size, flags);

        /// <summary>Moves through <paramref name="size"/> options laid out <paramref name="width"/> per row.</summary>
        public bool GridMenu(ref MenuInfo info, int width, int height, int size, GridMenuFlags flags = GridMenuFlags.None)
        {
            if (info.Disabled || size <= 0 || width <= 0) return false;
            if (GridMove(info.Selection, width, height, size, flags) is int next) info.Select(next, Game.NowUnscaled);
            if (Pressed(MurderInputButtons.Cancel)) info.Cancel();
            if (!info.IsSelectable || !Pressed(MurderInputButtons.Submit)) return false;
            info.Press(Game.NowUnscaled);
            return true;
        }

        public bool GridMenu<T>(ref GenericMenuInfo<T> info, int width, int size, GridMenuFlags flags = GridMenuFlags.None) =>
            GridMenu(ref info, width, 0, size, flags);

        public bool GridMenu<T>(ref GenericMenuInfo<T> info, int width, int height, int size, GridMenuFlags flags = GridMenuFlags.None)
        {
            if (info.Disabled || size <= 0 || width <= 0) return false;
            if (GridMove(info.Selection, width, height, size, flags) is int next) info.Select(next, Game.NowUnscaled);
            if (Pressed(MurderInputButtons.Cancel)) info.Cancel();
            if (!info.IsSelectable || !Pressed(MurderInputButtons.Submit)) return false;
            info.Press(Game.NowUnscaled);
            return true;
        }

        /// <summary>The selection after this frame's move on the Ui axis, or null when it didn't move.</summary>
        private int? GridMove(int selection, int width, int height, int size, GridMenuFlags flags)
        {
            Point move = GetAxis(MurderInputAxis.Ui).PressedValue;
            if (move.X == 0 && move.Y == 0) return null;
            int rows = height > 0 ? height : (size + width - 1) / width;
            int x = selection % width, y = selection / width;
            bool clamp = flags.HasFlag(GridMenuFlags.ClampAllDirections);
            x = clamp || !flags.HasFlag(GridMenuFlags.LoopX) ? System.Math.Clamp(x + move.X, 0, width - 1) : ((x + move.X) % width + width) % width;
            y = clamp || !flags.HasFlag(GridMenuFlags.LoopY) ? System.Math.Clamp(y + move.Y, 0, rows - 1) : ((y + move.Y) % rows + rows) % rows;
            return System.Math.Min(y * width + x, size - 1);
        }
    }
}
