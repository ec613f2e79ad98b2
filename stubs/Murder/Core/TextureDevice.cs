// Stand-in for the engine's graphics device start, written from this game's calls: MonoGame's own device, made once a
// process on SDL's window-less `offscreen` video driver (Mesa's software renderer through EGL), so the textures that the
// game data ships are real and their pixels can be read. Nothing is drawn with it. Beside it, the display that the game
// reads its modes from (through the SDL2 binding) is SDL's window-less `dummy` driver, on a copy of SDL's library of its own.
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Graphics;
using Murder.Diagnostics;

namespace Murder.Core.Graphics
{
    internal static class TextureDevice
    {
        private static readonly Lazy<GraphicsDevice?> _device = new(Start);

        /// <summary>The process's graphics device; null when none can be made here.</summary>
        public static GraphicsDevice? Device => _device.Value;

        /// <summary>
        /// MonoGame's game runs on a thread of its own, the device's: MonoGame hands every texture call made on another
        /// thread to it, and its loop runs them.
        /// </summary>
        private static GraphicsDevice? Start()
        {
            setenv("SDL_VIDEODRIVER", "offscreen", 1);
            GraphicsDevice? device = null;
            ManualResetEventSlim ready = new();
            Thread thread = new(() =>
            {
                try
                {
                    new DeviceGame(d => { device = d; ready.Set(); }).Run();
                }
                catch (Exception ex)
                {
                    GameLogger.Warning($"No graphics device: {ex.Message}");
                }
                finally
                {
                    ready.Set();
                }
            }) { IsBackground = true, Name = "Graphics device" };
            thread.Start();
            ready.Wait();
            return device;
        }

        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        private sealed class DeviceGame : Microsoft.Xna.Framework.Game
        {
            private readonly Action<GraphicsDevice> _ready;

            public DeviceGame(Action<GraphicsDevice> ready)
            {
                _ready = ready;
                _ = new Microsoft.Xna.Framework.GraphicsDeviceManager(this);
                IsFixedTimeStep = false;
                InactiveSleepTime = TimeSpan.Zero;
            }

            protected override void Initialize()
            {
                base.Initialize();
                _ready(GraphicsDevice);
            }

            /// <summary>Draws nothing; waits a millisecond before the loop runs the texture calls handed over since.</summary>
            protected override void Update(Microsoft.Xna.Framework.GameTime gameTime)
            {
                SuppressDraw();
                Thread.Sleep(1);
            }
        }
    }

    /// <summary>
    /// The display that the game reads (the SDL2 binding: the Display tab's modes). One SDL library runs one video driver,
    /// and the device's (offscreen) lists no mode size; so once the device has loaded SDL's library, the binding loads a
    /// copy of that file (a library file loaded twice is one library) and starts it on its dummy driver.
    /// </summary>
    internal static class DisplaySdl
    {
        private static bool _started;

        /// <summary>Starts SDL's video for the display, the first time it is called.</summary>
        public static void Start()
        {
            if (_started) return;
            _started = true;
            string? loaded = TextureDevice.Device is null ? null : File.ReadLines("/proc/self/maps")
                .Select(line => line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(5).FirstOrDefault())
                .FirstOrDefault(path => path is not null && Path.GetFileName(path).StartsWith("libSDL2-2.0.so"));
            if (loaded is not null)
            {
                string copy = Path.Join(Path.GetTempPath(), $"road-display-{Environment.ProcessId}-libSDL2.so");
                File.Copy(loaded, copy, overwrite: true);
                IntPtr library = NativeLibrary.Load(copy);
                File.Delete(copy);
                NativeLibrary.SetDllImportResolver(typeof(SDL2.SDL).Assembly, (_, _, _) => library);
            }
            SDL2.SDL.SDL_SetHintWithPriority("SDL_VIDEODRIVER", "dummy", SDL2.SDL.SDL_HintPriority.SDL_HINT_OVERRIDE);
            if (SDL2.SDL.SDL_Init(SDL2.SDL.SDL_INIT_VIDEO) < 0)
                GameLogger.Warning($"No display: {SDL2.SDL.SDL_GetError()}");
        }
    }
}
