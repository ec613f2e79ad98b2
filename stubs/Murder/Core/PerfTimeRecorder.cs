// Stand-in for the engine's performance timer (Murder.Diagnostics.PerfTimeRecorder), written from this game's calls.
using System.Diagnostics;

namespace Murder.Diagnostics
{
    public readonly struct PerfTimeRecorderSettings
    {
        /// <summary>Seconds between two logs of the same recorder name.</summary>
        public float PrintEvery { get; init; }
    }

    /// <summary>Times the scope it guards and logs the time under its name, at most once every <see cref="PerfTimeRecorderSettings.PrintEvery"/> seconds.</summary>
    public sealed class PerfTimeRecorder : IDisposable
    {
        private static readonly Dictionary<string, long> _lastPrinted = new();

        private readonly string _name;
        private readonly PerfTimeRecorderSettings _settings;
        private readonly long _start = Stopwatch.GetTimestamp();

        public PerfTimeRecorder(string name, PerfTimeRecorderSettings settings)
        {
            _name = name;
            _settings = settings;
        }

        public void Dispose()
        {
            long now = Stopwatch.GetTimestamp();
            lock (_lastPrinted)
            {
                if (_lastPrinted.TryGetValue(_name, out long last) && Stopwatch.GetElapsedTime(last, now).TotalSeconds < _settings.PrintEvery)
                {
                    return;
                }

                _lastPrinted[_name] = now;
            }

            GameLogger.Verbose($"{_name} took {Stopwatch.GetElapsedTime(_start, now).TotalMilliseconds:0.###} ms.");
        }
    }
}
