/*
 * Builds diagnostic reports of a game session and either sends them through a feedback service or
 * writes them to a folder on the desktop. Both report paths first persist the world and wait for
 * the save's pending operation, then write the log and build a plain-text description with
 * CreateSessionDescription. The description always lists OS, CPU architecture, audio and language
 * preferences and native resolution. With DumpRender it also adds viewport data, entity count,
 * cached textures and shader parameter values formatted by GetShaderParameterDescription. After a
 * send, a temporary entity runs the ShowMessageToUser coroutine to fade a result message on screen
 * and then destroys itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Microsoft.Xna.Framework.Graphics;
using Murder;
using Murder.Components;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;

namespace Road.Services;
/// <summary>
/// Report errors, bugs and more.
/// </summary>
internal static class ReportServices
{
    /// <summary>
    /// Create a report, save the log to local disk and send the report.
    /// </summary>
    /// <param name="world"></param>
    public static async ValueTask SaveLogAndReport(World world)
    {
        // The log lands in the process's current working directory, and this path is shown to the
        // player if delivery fails.
        string logRoute = Path.Join(Environment.CurrentDirectory, "neverway.log");

        var save = SaveServices.GetOrCreateSave();

        // Persisting first and then awaiting the save's pending operation lets the save data
        // settle before the report is built from it.
        SaveServices.PersistWorld(world);
        if (save.PendingOperation != null)
        {
            await save.PendingOperation;
        }

        DebugServices.SaveLogAsync(logRoute);

        string sessionDescription = CreateSessionDescription(save, world, SessionDescriptionFlags.DumpRender);

        // The awaited result is treated as a success flag, and it chooses which message the player
        // sees.
        var state = await FeedbackServices.SendSaveDataFeedbackAsync(
            new FeedbackServices.FeedbackData()
            {
                Name = save.SaveName,
                Description = sessionDescription,
                MachineId = RoadGame.Preferences.GetMachineId(),
                Screenshots = new FeedbackServices.ScreenshotFeedbackData?[]{
                    FeedbackServices.TryGetScreenshot(save.SaveName),
                    FeedbackServices.TryGetGameplayScreenshot(save.SaveName)
                },
                Version = RoadGame.VERSION
            });

        // The entity exists only to host the message coroutine and its custom draw.
        // ShowMessageToUser destroys it when done, and its components are named so it is neither
        // paused nor persisted on save.
        var entity = world.AddEntity(new DoNotPauseComponent(), new DoNotPersistEntityOnSaveComponent());
        if (state)
        {
            CoroutineServices.RunCoroutine(entity, ShowMessageToUser(entity, "Save file report successfully delivered!"));
        }
        else
        {
            CoroutineServices.RunCoroutine(entity, ShowMessageToUser(entity, $"Save report delivery failed! Log saved to {logRoute}"));
        }
    }

    /// <summary>
    /// Create a string that describes the current session.
    /// </summary>
    /// <param name="save"></param>
    /// <param name="world"></param>
    /// <param name="flags"></param>
    /// <returns></returns>
    public static string CreateSessionDescription(RoadSaveData? save, World? world, SessionDescriptionFlags flags)
    {
        StringBuilder description = new StringBuilder();

        description.Append($"\nDate: {DateTime.Now}");

        // OS
        description.Append($"\nOS: {Environment.OSVersion}");

        // CPU
        description.Append($"\nCPU: {RuntimeInformation.ProcessArchitecture}");

        // Without a save, the whole INFO section (day, slot, playtime) is left out rather than
        // filled with placeholders.
        if (save != null)
        {
            description.Append($"\n# INFO");
            // The day of week is stored as a number and cast to DayOfWeek, so it prints as a name,
            // for example 3 prints as Wednesday.
            description.Append($"\nDay: {save.Time.Day}({(DayOfWeek)save.Time.DayOfWeek})");
            description.Append($"\nSlot: {save.Time.Slot}");
            description.Append($"\nTotal playtime: {save.UnscaledPlaytime}");
        }

        description.Append($"\n# OPTIONS");
        // preferences
        description.Append($"\nSound Volume: {Game.Preferences.SoundVolume}");
        description.Append($"\nMusic Volume: {Game.Preferences.MusicVolume}");
        description.Append($"\nLanguage: {Game.Preferences.Language}");

        description.Append($"\n\n# VIDEO");

        // Graphics
        var graphics = Game.GraphicsDevice;
        // Without a graphics device, the display and resolution lines are skipped.
        if (graphics != null)
        {
            description.Append($"\nDisplay: {graphics.Adapter.Description}");
            description.Append($"\nResolution: [{graphics.Adapter.CurrentDisplayMode.Width}px, {graphics.Adapter.CurrentDisplayMode.Height}px]");
        }

        // Rendering
        var render = Game.Instance.ActiveScene?.RenderContext as RoadRenderContext;
        // "???" is printed when the active scene has no render context or its context is not a
        // RoadRenderContext. In that case the render dump below is skipped as well, even if
        // DumpRender is set.
        string resolution = render == null ? "???" : $"[{render.Viewport.NativeResolution.X}px, {render.Viewport.NativeResolution.Y}px]";
        description.Append($"\nNative Resolution: {resolution}");

        if (flags.HasFlag(SessionDescriptionFlags.DumpRender) && render != null)
        {
            description.Append("\n\n# Viewport");
            description.Append($"\n- Fullscreen? {Game.Instance.Fullscreen}");
            description.Append($"\n- Output Rect: {render.Viewport.OutputRectangle}");
            description.Append($"\n- Size: {render.Viewport.Size}");
            description.Append($"\n- Original Scale: {render.Viewport.OriginalScale}");
            description.Append($"\n- Snapped Scale: {render.Viewport.Scale}");

            if (world != null)
            {
                description.Append($"\n\n# ECS");
                description.Append($"\nEntities: {world.EntityCount}");
            }

            description.Append("\n\n## Cached Textures");
            // Texture sizes come from each texture's bounds, so the dump shows dimensions only,
            // not pixel contents.
            foreach (var (key, texture) in render.CachedTextTextures)
            {
                description.Append($"\n- {key} [{texture.Bounds.Size()}]");
            }

            foreach (var (key, texture) in Game.Data.CachedUniqueTextures)
            {
                description.Append($"\n- {key} [{texture.Bounds.Size()}]");
            }

            description.Append("\n\n## Shader Info");
            // Null slots in the shader array are skipped. Each remaining shader prints its name,
            // followed by one indented line per parameter.
            for (int i = 0; i < Game.Data.CustomGameShaders.Length; i++)
            {
                var p = Game.Data.CustomGameShaders[i];
                if (p != null)
                {
                    description.Append($"\n- {p.Name}");

                    foreach (var parameter in p.Parameters)
                    {
                        string value = GetShaderParameterDescription(parameter);

                        description.Append($"\n  - {parameter.Name} [{parameter.ParameterType}]: {value}");
                    }
                }
            }
        }

        return description.ToString();
    }

    /// <summary>
    /// Turns one effect parameter into readable text by choosing a getter from its type and class.
    /// Any exception from a getter is caught and reported as a cast failure, so one bad parameter
    /// cannot abort the whole description.
    /// </summary>
    private static string GetShaderParameterDescription(EffectParameter p)
    {
        string value;
        try
        {
            // Check the Parameter Class and Type to cast safely
            switch (p.ParameterType)
            {
                case EffectParameterType.Bool:
                    value = p.GetValueBoolean().ToString();
                    break;

                case EffectParameterType.Int32:
                    value = p.GetValueInt32().ToString();
                    break;

                // Single-typed parameters are further split by class, because floats can be
                // scalars, vectors or matrices.
                case EffectParameterType.Single:
                    switch (p.ParameterClass)
                    {
                        case EffectParameterClass.Vector:
                            // An Elements count of zero means a single vector, which is read by
                            // its column count, for example 3 columns reads as a Vector3. A null
                            // Elements collection makes this comparison false, so it takes the
                            // array branch.
                            if (p.Elements?.Count == 0) // Single vector
                            {
                                if (p.ColumnCount == 2) // Vector2
                                {
                                    var v2 = p.GetValueVector2();
                                    value = v2.ToString();
                                }
                                else if (p.ColumnCount == 3)
                                {
                                    var v3 = p.GetValueVector3();
                                    value = v3.ToString();
                                }
                                else if (p.ColumnCount == 4)
                                {
                                    var v4 = p.GetValueVector4();
                                    value = v4.ToString();
                                }
                                else
                                {
                                    // Fallback for weird vectors
                                    value = p.GetValueSingle().ToString();
                                }
                            }
                            else // Array of vectors
                            {
                                // Arrays are summarised by a count instead of having their values
                                // read.
                                value = $"Array of {p.RowCount} values.";
                            }
                            break;

                        case EffectParameterClass.Matrix:
                            value = p.GetValueMatrix().ToString();
                            break;

                        default:
                            value = p.GetValueSingle().ToString();
                            break;
                    }
                    break;

                case EffectParameterType.String:
                    value = p.GetValueString();
                    break;

                // Textures are only labelled, not read.
                case EffectParameterType.Texture:
                case EffectParameterType.Texture1D:
                case EffectParameterType.Texture2D:
                case EffectParameterType.Texture3D:
                    value = "Texture";
                    break;

                default:
                    value = "Unknown Type";
                    break;
            }
        }
        catch
        {
            value = "Error (Cast failed)";
        }
        return value;
    }

    /// <summary>
    /// Marked as Flags so options can be combined with bitwise OR and tested with HasFlag.
    /// </summary>
    [Flags]
    public enum SessionDescriptionFlags
    {
        None = 0,
        DumpRender = 1 << 0,
    }

    /// <summary>
    /// Lists the system type behind each counter id, looked up through IdToSystem. Inactive systems
    /// are wrapped in ~~ so they render as struck through in Markdown.
    /// </summary>
    private static void AppendDescription(string title, StringBuilder description, MonoWorld monoWorld, Dictionary<int, PerfSmoothCounter> counters)
    {
        description.Append($"\n\n### {title}:");

        foreach (var (id, _) in counters)
        {
            var system = monoWorld.IdToSystem[id];
            var t = system.GetType();
            if (monoWorld.IsSystemActive(t))
            {
                description.Append($"\n- {t}");
            }
            else
            {
                description.Append($"\n- ~~{t}~~");
            }
        }
    }

    /// <summary>
    /// The message fades in, holds for 3 seconds in total from start, then fades out during a final
    /// 0.75 seconds, after which the host entity is destroyed.
    /// </summary>
    public static IEnumerator<Wait> ShowMessageToUser(Entity e, string message)
    {
        float startTime = Game.NowUnscaled;
        bool exit = false;

        e.SetCustomDraw((render) =>
        {
            // t scales the text colour, so it drives the alpha. On exit, the same clamp is
            // mirrored as 1 minus the value, which turns the fade-in curve into a fade-out
            // measured from the reset startTime.
            float t = exit ? 1 - Calculator.ClampTime(Game.NowUnscaled - startTime, 0.5f) : Calculator.ClampTime(Game.NowUnscaled - startTime, 0.5f);

            RenderServices.DrawText(render.UiBatch, 11, message, new Vector2(render.Camera.Width / 2f, 100f), 200,
                new DrawInfo(0)
                {
                    Origin = Vector2Helper.Center,
                    Color = Palette.Colors[5] * t,
                    Outline = Palette.Colors[2]
                });
        });

        yield return Wait.ForSeconds(3f);

        // The draw closure captures these locals, so changing them here switches the
        // already-registered draw to its fade-out.
        exit = true;
        startTime = Game.NowUnscaled;

        yield return Wait.ForSeconds(0.75f);

        e.Destroy();
    }

    private static string CreateLocalDirectory()
    {
        // Both local reports and the newsletter file share this "nw" folder on the user's desktop.
        string path = Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "nw");

        // The path is passed by ref, so the returned value is whatever GetOrCreateDirectory leaves
        // in it.
        FileManager.GetOrCreateDirectory(ref path);

        return path;
    }

    /// <summary>
    /// Saves the game log locally.
    /// </summary>
    /// <remarks>This method is async, your call should await this task.</remarks>
    /// <param name="world"></param>
    /// <returns></returns>
    public static async Task SaveGameLogLocally(World world)
    {
        string localDirectory = CreateLocalDirectory();

        var save = SaveServices.GetOrCreateSave();

        SaveServices.PersistWorld(world);
        if (save.PendingOperation != null)
        {
            await save.PendingOperation;
        }

        // Save me the file
        DateTime time = DateTime.Now;

        // The folder name joins month, day, hour and minute without padding, so 14:07 on March 5
        // gives "nw_35147". Calls in the same minute share one folder.
        string directory = Path.Join(localDirectory, $"nw_{time.Date.Month}{time.Date.Day}{time.Hour}{time.Minute}");
        FileManager.GetOrCreateDirectory(ref directory);

        // Create a zip (snapshot) of the save file as it is in the session
        var file = await FeedbackServices.CreateTemporarySaveAndZipAsync();
        // A failed snapshot is logged, but the log and description are still written. Only the
        // save.zip step is skipped.
        if (file == null)
        {
            GameLogger.Error("Unable to save current data.");
        }

        // Create log to describe session
        await DebugServices.SaveLogAsync(Path.Join(directory, "neverway.log"));

        if (file != null)
        {
            // WriteAllBytesAsync replaces any save.zip already in the folder.
            await File.WriteAllBytesAsync(Path.Join(directory, "save.zip"), file.Value.Bytes);
        }

        // create description
        string description = CreateSessionDescription(save, world, SessionDescriptionFlags.DumpRender);

        // Save description
        await File.AppendAllTextAsync(Path.Join(directory, "description.txt"), description);
    }

    /// <summary>
    /// Appends the email to the newsletter file in the local folder "nw/" on the desktop.
    /// </summary>
    public static void SaveEmailLocally(string email)
    {
        try
        {
            // The email is appended with a trailing newline, so the file holds one address per
            // line.
            _ = File.AppendAllTextAsync(Path.Combine(CreateLocalDirectory(), "NeverwayNewsletter.txt"), email + Environment.NewLine);
        }
        catch (Exception e)
        {
            // This catch sees exceptions thrown while getting the directory or starting the write.
            // The write's task itself is discarded, so it is not awaited here.
            Console.Error.WriteLine($"Failed to save email: {e.Message}");
        }
    }
}
