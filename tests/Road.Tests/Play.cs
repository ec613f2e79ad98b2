using Murder;
using Xunit;

// Every test that starts a game shares Game.Instance and the console: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Road.Tests;

/// <summary>Plays the game as <c>Program.Main</c> starts it, with a typed script as its keyboard.</summary>
internal static class Play
{
    /// <summary>From the start: "Press start", Play, the first demo card (a new game), and the frames the fade takes.</summary>
    public const string NewGame = "wait 300\nEnter\nwait 60\nEnter\nwait 60\nEnter\nwait 120\n";

    /// <summary>
    /// Runs <c>new Game(new RoadGame())</c> on the shipped data until the end of <paramref name="script"/>, with its saves
    /// and preferences in <paramref name="saveFolder"/> (a new folder when null), and returns what it printed.
    /// </summary>
    public static string Run(string script, string? saveFolder = null) => Run(new StringReader(script), saveFolder);

    /// <summary>As <see cref="Run(string, string?)"/>, with the script read from <paramref name="script"/>.</summary>
    public static string Run(TextReader script, string? saveFolder = null) => Run(script, saveFolder, new StringWriter());

    /// <summary>
    /// As <see cref="Run(string, string?)"/>, with each next line asked of <paramref name="next"/> once the game waits for
    /// it, handed what was printed since (a player answering the screen); null ends the script.
    /// </summary>
    public static string Run(Func<string, string?> next, string? saveFolder = null)
    {
        StringWriter printed = new();
        return Run(new Answering(next, printed.GetStringBuilder()), saveFolder, printed);
    }

    private static string Run(TextReader script, string? saveFolder, StringWriter printed)
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", saveFolder ?? NewFolder());
        // As in a new process, the UI texts that the game keeps for the process are read anew from the shipped data.
        typeof(RoadGame).GetField("_resources", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!.SetValue(null, null);
        TextWriter console = Console.Out;
        Console.SetOut(printed);
        Game game = new(new RoadGame()) { InputReader = script };
        try
        {
            game.Run();
        }
        finally
        {
            Console.SetOut(console);
            game.Dispose();
        }
        return printed.ToString();
    }

    /// <summary>Asks each line once the game has run the frames of the lines before (or stood still a while).</summary>
    private sealed class Answering(Func<string, string?> next, System.Text.StringBuilder printed) : TextReader
    {
        private int _read;
        private long _asked;

        public override string? ReadLine()
        {
            long frame = -1;
            for (int still = 0; Game.Instance.FrameCount < _asked && still < 100; Thread.Sleep(2))
                (still, frame) = frame == Game.Instance.FrameCount ? (still + 1, frame) : (0, Game.Instance.FrameCount);
            Thread.Sleep(2);
            string since;
            lock (Console.Out) { since = printed.ToString(_read, printed.Length - _read); _read = printed.Length; }
            string? line = next(since);
            string[] words = line?.Split(' ') ?? [];
            _asked += words switch
            {
                ["wait", var n] => int.Parse(n),
                ["hold", _, var n] => int.Parse(n) + 1,
                ["down" or "up" or "mouse", ..] or [['/', ..], ..] => 0,
                _ => 2 * words.Length
            };
            return line;
        }
    }

    public static string NewFolder() => Directory.CreateTempSubdirectory("road-test-").FullName;

    /// <summary>The screens printed, each as its lines of text, in the order they were drawn.</summary>
    public static List<string[]> Screens(string printed)
    {
        List<string[]> screens = new();
        List<string>? current = null;
        foreach (string line in printed.Split('\n').Select(l => l.TrimEnd('\r')))
        {
            if (line == "[screen]") screens.Add((current = new()).ToArray());
            if (line == "[screen]") continue;
            if (line.StartsWith("[screen] ") && current is not null)
            {
                current.Add(line["[screen] ".Length..]);
                screens[^1] = current.ToArray();
            }
        }
        return screens;
    }
}
