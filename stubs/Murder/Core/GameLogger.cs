// Stand-in for the engine's logger (Murder.Diagnostics.GameLogger), written from this game's calls. Writes to the console.
using System.Diagnostics;
using System.Text;

namespace Murder.Diagnostics
{
    public static class GameLogger
    {
        private static readonly StringBuilder _log = new();
        private static string? _lastExceptionCallStack;

        private static void Write(string level, string message, string? memberName = null)
        {
            string line = memberName is null ? $"[{level}] {message}" : $"[{level}] {message} ({memberName})";
            lock (_log) { _log.AppendLine(line); }
            System.Console.WriteLine(line);
        }

        public static void Log(string message) => Write("log", message);
        public static void LogDebug(string message) => Write("debug", message);
        public static void Verbose(string message) => Write("verbose", message);
        public static void Warning(string message, string? memberName = null) => Write("warning", message, memberName);
        public static void Error(string message, string? memberName = null) => Write("error", message, memberName);

        public static void Verify(bool condition, string? message = null)
        {
            if (!condition) Fail(message ?? "Verify failed.");
        }

        public static void Fail(string message) => Write("fail", message);

        public static void SpewException(Exception ex)
        {
            _lastExceptionCallStack = ex.StackTrace;
            Write("exception", ex.ToString());
        }

        public static string? FetchLastExceptionCallStack() => _lastExceptionCallStack;

        public static string GetCurrentLog() { lock (_log) { return _log.ToString(); } }

        /// <summary>Graphs are drawn by the editor; here the value is only logged.</summary>
        public static void PlotGraph(float value, int max, string name) => Write("plot", $"{name}: {value}");
    }

    /// <summary>Times named stretches of work (the engine shows them in its debug view).</summary>
    public static class DebugSnapshot
    {
        private static readonly Stopwatch _watch = new();
        private static string? _current;
        private static readonly Dictionary<string, TimeSpan> _times = new();

        /// <summary>The last time measured for each name.</summary>
        public static IReadOnlyDictionary<string, TimeSpan> Times => _times;

        public static void StartStopwatch(string name)
        {
            EndSnapshot();
            _current = name;
            _watch.Restart();
        }

        public static void EndSnapshot()
        {
            if (_current is null) return;
            _times[_current] = _watch.Elapsed;
            _current = null;
        }
    }
}
