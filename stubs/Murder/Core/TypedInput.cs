// Stand-in for the engine's keyboard and debug console, written from this game's calls (PlayerInput, [Command]s).
// Headless, the console is the keyboard: lines of text press keys, let frames pass and run the game's commands.
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using Bang;
using Microsoft.Xna.Framework.Input;
using Murder.Diagnostics;

namespace Murder.Core.Input
{
    /// <summary>
    /// Typed input, read a line at a time at frame boundaries, each line after the frames the one before asked for:
    /// <list type="bullet">
    /// <item>key names (<see cref="Keys"/> names, <c>Mouse</c> + a <see cref="MouseButtons"/> name, <c>Pad</c> + a
    /// <see cref="Buttons"/> name; <c>+</c> joins keys pressed together) are pressed one after another, each down for
    /// a frame and up the next;</item>
    /// <item><c>hold key frames</c> keeps a key down for that many frames, then lets it up for one;</item>
    /// <item><c>down key</c> (in lower case: <c>Down Enter</c> presses the keys Down and Enter) keeps a key down through
    /// the lines that follow, until <c>up key</c>;</item>
    /// <item><c>wait frames</c> lets that many frames pass;</item>
    /// <item><c>mouse x y</c> puts the mouse cursor at that point of the screen, in game pixels;</item>
    /// <item><c>/command args</c> runs the game's command of that name on the active world and prints what it returns.</item>
    /// </list>
    /// </summary>
    internal sealed class TypedInput
    {
        private readonly BlockingCollection<string?> _lines = new();
        private readonly bool _interactive;
        private readonly Assembly _game;
        /// <summary>The frames asked for and not run yet: the keys down in them, and for how many frames.</summary>
        private readonly Queue<(InputButton[] Down, int Frames)> _frames = new();
        private int _taken;
        private InputButton[] _down = [];
        /// <summary>The keys that <c>down</c> keeps down in every frame planned until their <c>up</c>.</summary>
        private readonly HashSet<InputButton> _kept = new();
        private MethodInfo[]? _commands;

        /// <summary>Whether the input has ended (and every frame it asked for was taken).</summary>
        public bool Ended { get; private set; }

        /// <param name="interactive">Whether a person types the lines: then frames go on while nothing is typed.
        /// Otherwise each frame waits for the next line, so a script plays the same every time.</param>
        /// <param name="game">The game's assembly, whose <see cref="ICommands"/> classes hold its commands.</param>
        public TypedInput(TextReader reader, bool interactive, Assembly game)
        {
            _interactive = interactive;
            _game = game;
            new Thread(() =>
            {
                string? line;
                do { line = reader.ReadLine(); _lines.Add(line); } while (line is not null);
            }) { IsBackground = true, Name = "Typed input" }.Start();
        }

        /// <summary>
        /// Reads lines until one asks for a frame, then sets the keys of that frame. Returns false when no frame is
        /// asked for: nothing typed yet, the input <see cref="Ended"/>, or <paramref name="stop"/> came true while waiting.
        /// </summary>
        public bool NextFrame(Func<bool> stop)
        {
            while (_frames.Count == 0 && !Ended)
            {
                string? line;
                if (_interactive)
                {
                    if (!_lines.TryTake(out line)) return false;
                }
                else
                {
                    while (!_lines.TryTake(out line, 50)) if (stop()) return false;
                }

                if (line is null) Ended = true;
                else Read(line);
            }
            if (_frames.Count == 0) return false;

            (InputButton[] next, int frames) = _frames.Peek();
            if (++_taken == frames)
            {
                _frames.Dequeue();
                _taken = 0;
            }
            foreach (InputButton b in _down.Except(next)) Set(b, false);
            foreach (InputButton b in next) Set(b, true);
            _down = next;
            return true;
        }

        private void Read(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            if (words[0].StartsWith('/'))
            {
                RunCommand(words[0][1..], words[1..]);
                return;
            }

            switch (words[0].ToLowerInvariant())
            {
                case "wait" when words.Length == 2 && int.TryParse(words[1], out int frames):
                    Plan([], frames);
                    return;
                case "mouse" when words.Length == 3 && int.TryParse(words[1], out int x) && int.TryParse(words[2], out int y):
                    Game.Input.CursorPosition = new Murder.Core.Geometry.Point(x, y);
                    return;
                case "hold" when words.Length == 3 && TryChord(words[1], out InputButton[]? held) && int.TryParse(words[2], out int frames):
                    Plan(held, frames);
                    Plan([], 1);
                    return;
                case "down" when words[0] == "down" && words.Length == 2 && TryChord(words[1], out InputButton[]? kept):
                    _kept.UnionWith(kept);
                    return;
                case "up" when words[0] == "up" && words.Length == 2 && TryChord(words[1], out InputButton[]? released):
                    _kept.ExceptWith(released);
                    return;
            }

            List<InputButton[]> presses = new();
            foreach (string word in words)
            {
                if (!TryChord(word, out InputButton[]? chord))
                {
                    GameLogger.Warning($"Typed input: '{word}' is no key, nor wait/hold; skipped the line '{line}'.");
                    return;
                }
                presses.Add(chord);
            }
            foreach (InputButton[] chord in presses)
            {
                Plan(chord, 1);
                Plan([], 1);
            }
        }

        private void Plan(InputButton[] down, int frames)
        {
            if (frames > 0) _frames.Enqueue(([.. down.Union(_kept)], frames));
        }

        private static bool TryChord(string word, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out InputButton[]? chord)
        {
            List<InputButton> buttons = new();
            foreach (string name in word.Split('+'))
            {
                if (Named<Keys>(name) is Keys key) buttons.Add(new InputButton(key));
                else if (name.StartsWith("Mouse", StringComparison.OrdinalIgnoreCase) && Named<MouseButtons>(name[5..]) is MouseButtons mouse) buttons.Add(new InputButton(mouse));
                else if (name.StartsWith("Pad", StringComparison.OrdinalIgnoreCase) && Named<Buttons>(name[3..]) is Buttons pad) buttons.Add(new InputButton(pad));
                else { chord = null; return false; }
            }
            chord = [.. buttons];
            return true;
        }

        private static T? Named<T>(string name) where T : struct, Enum =>
            Enum.GetNames<T>().FirstOrDefault(n => n.Equals(name, StringComparison.OrdinalIgnoreCase)) is string n ? Enum.Parse<T>(n) : null;

        private static void Set(InputButton b, bool down)
        {
            switch (b.Source)
            {
                case InputSource.Keyboard: Game.Input.SetKey(b.Keyboard!.Value, down); break;
                case InputSource.Mouse: Game.Input.SetMouseButton(b.Mouse!.Value, down); break;
                case InputSource.Gamepad: Game.Input.SetPadButton(b.Gamepad!.Value, down); break;
            }
        }

        /// <summary>Runs the game's command <paramref name="name"/> on the active world and prints what it returns.</summary>
        private void RunCommand(string name, string[] args)
        {
            _commands ??= [.. _game.GetTypes().Where(t => typeof(ICommands).IsAssignableFrom(t))
                .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .Where(m => m.IsDefined(typeof(CommandAttribute)))];

            void Print(string answer) => System.Console.WriteLine($"[/{name}] {answer}");

            if (_commands.FirstOrDefault(m => m.Name.Equals(name, StringComparison.OrdinalIgnoreCase)) is not MethodInfo command)
            {
                Print($"No such command. Commands: {string.Join(", ", _commands.Select(m => m.Name.ToLowerInvariant()))}.");
                return;
            }
            if (Game.Instance.ActiveScene?.World is not World world)
            {
                Print("No world is running.");
                return;
            }

            ParameterInfo[] parameters = command.GetParameters();
            ParameterInfo[] typed = [.. parameters.Where(p => !p.ParameterType.IsAssignableFrom(typeof(MonoWorld)))];
            string usage = $"Usage: /{command.Name.ToLowerInvariant()}{string.Concat(typed.Select(p => $" <{p.Name}>"))}: {command.GetCustomAttribute<CommandAttribute>()!.Help}";
            // The last text argument takes the rest of the line.
            if (typed.Length > 0 && typed[^1].ParameterType == typeof(string) && args.Length > typed.Length)
                args = [.. args[..(typed.Length - 1)], string.Join(' ', args[(typed.Length - 1)..])];
            if (args.Length > typed.Length)
            {
                Print(usage);
                return;
            }

            object?[] values = new object?[parameters.Length];
            int next = 0;
            try
            {
                for (int i = 0; i < parameters.Length; i++)
                {
                    ParameterInfo p = parameters[i];
                    if (p.ParameterType.IsAssignableFrom(typeof(MonoWorld))) values[i] = world;
                    else if (next < args.Length) values[i] = Parse(args[next++], p.ParameterType);
                    else if (p.HasDefaultValue) values[i] = p.DefaultValue;
                    else throw new FormatException();
                }
            }
            catch (Exception e) when (e is FormatException or OverflowException or InvalidCastException or ArgumentException)
            {
                Print(usage);
                return;
            }

            Print(command.Invoke(null, BindingFlags.DoNotWrapExceptions, null, values, CultureInfo.InvariantCulture)?.ToString() ?? string.Empty);
        }

        private static object Parse(string text, Type type) =>
            type == typeof(Guid) ? Guid.Parse(text)
            : type.IsEnum ? Enum.Parse(type, text, ignoreCase: true)
            : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }
}
