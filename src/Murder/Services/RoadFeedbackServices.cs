/*
 * Builds a crash report from an exception, the session description, the last logged call stack and
 * the current log, and posts it to the feedback endpoint's crash route, returning whether it was
 * sent.
 */
using Murder;
using Murder.Diagnostics;
using Road.Core;
using Road.Data;
using Road.Services;
using System.Threading.Tasks;
using static Murder.Services.FeedbackServices;
using Road;

namespace Murder.Services;

public static class RoadFeedbackServices
{

    /// <summary>
    /// Send a crash report
    /// </summary>
    /// <param name="ex">The exception</param>
    /// <returns>Wether it sent the report</returns>
    public static async Task<bool> SendCrashReportAsync(Exception ex, RoadGamePreferences preferences)
    {
        // Any exception while building or sending the report is swallowed and reported as false,
        // so a crash handler calling this cannot throw again.
        try
        {
            var machineId = preferences.GetMachineId();
            _ = GenerateFunnyName(machineId);

            var description = ReportServices.CreateSessionDescription(null, null, ReportServices.SessionDescriptionFlags.None);
            description += "\n\n# EXCEPTION MESSAGE:\n" + ex.Message;

            // Type.FullName can be null, so the plain type name serves as the fallback title.
            string title = ex.GetType().FullName ?? ex.GetType().Name;
            string callstack = GameLogger.FetchLastExceptionCallStack() ?? string.Empty;
            var crashReport = new RawFeedbackData(Game.FeedbackUrl + "crash")
            {
                Title = title,
                Callstack = callstack,
                Description = description,
                CrashLog = GameLogger.GetCurrentLog(),
                Version = RoadGame.VERSION,
            };
            return await SendFeedbackAsync(crashReport);
        }
        catch
        {
            return false;
        }
    }
}
