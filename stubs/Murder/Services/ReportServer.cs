// Stand-in for the engine's feedback sending (Murder.Services.FeedbackServices) and for the report server
// behind Game.FeedbackUrl, written from this game's calls.
// The setting ROAD_REPORTS points the feedback URL at this machine: an http(s) URL is a report server to post
// to; a folder starts the stand-in report server on loopback, which writes each report it receives there.
// Unset, no report is sent anywhere.
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using Murder.Diagnostics;

namespace Murder.Services
{
    internal static class FeedbackPost
    {
        public const string Setting = "ROAD_REPORTS";

        private static readonly HttpClient _client = new() { Timeout = TimeSpan.FromSeconds(20) };
        private static readonly object _lock = new();
        private static ReportServer? _server;

        /// <summary>
        /// Posts <paramref name="report"/> as JSON to <paramref name="url"/> (a route of Game.FeedbackUrl) on the server
        /// that the setting names. True when the server replies that it kept the report.
        /// </summary>
        public static async Task<bool> PostAsync(string url, object report)
        {
            if (ResolveBase() is not string baseUrl)
            {
                GameLogger.Warning($"No report server is set ({Setting}): the report is not sent.");
                return false;
            }

            string route = url.StartsWith(Game.FeedbackUrl, StringComparison.Ordinal) ? url[Game.FeedbackUrl.Length..] : new Uri(url).AbsolutePath.TrimStart('/');
            try
            {
                using HttpResponseMessage response = await _client.PostAsJsonAsync(baseUrl + route, report);
                string reply = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    GameLogger.Warning($"The report server refused the report: {(int)response.StatusCode} {reply}");
                    return false;
                }

                string? kept = JsonDocument.Parse(reply).RootElement.TryGetProperty("file", out JsonElement file) ? file.GetString() : null;
                GameLogger.Log($"Report delivered to {baseUrl + route}: {kept ?? reply}");
                return !string.IsNullOrEmpty(kept);
            }
            catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or JsonException)
            {
                GameLogger.Warning($"Unable to send the report to {baseUrl + route}: {ex.Message}");
                return false;
            }
        }

        /// <summary>The server the setting names, ending in '/'; starts the stand-in server for a folder.</summary>
        private static string? ResolveBase()
        {
            string? setting = Environment.GetEnvironmentVariable(Setting);
            if (string.IsNullOrWhiteSpace(setting))
            {
                return null;
            }

            if (Uri.TryCreate(setting, UriKind.Absolute, out Uri? uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                return setting.EndsWith('/') ? setting : setting + "/";
            }

            lock (_lock)
            {
                _server ??= ReportServer.Start(setting);
                return _server.Url;
            }
        }
    }

    /// <summary>
    /// The stand-in report server: listens on loopback and writes the body of each report it receives to a file
    /// of its folder, named by the time and the route; replies with the file's name.
    /// </summary>
    public sealed class ReportServer : IDisposable
    {
        private readonly HttpListener _listener = new();
        private readonly string _folder;
        private int _count;

        public string Url { get; }

        private ReportServer(string folder, int port)
        {
            _folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(_folder);
            Url = $"http://localhost:{port}/";
            _listener.Prefixes.Add(Url);
        }

        /// <summary>Starts a server on a free loopback port that writes reports to <paramref name="folder"/>.</summary>
        public static ReportServer Start(string folder)
        {
            TcpListener probe = new(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            ReportServer server = new(folder, port);
            server._listener.Start();
            _ = Task.Run(server.ServeAsync);
            GameLogger.Log($"Report server listening at {server.Url}, writing reports to {server._folder}");
            return server;
        }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception ex) when (ex is HttpListenerException or ObjectDisposedException)
                {
                    return;
                }

                Receive(context);
            }
        }

        private void Receive(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            string reply;
            if (context.Request.HttpMethod != "POST")
            {
                response.StatusCode = (int)HttpStatusCode.MethodNotAllowed;
                reply = JsonSerializer.Serialize(new { error = "reports are posted" });
            }
            else
            {
                string route = string.Concat(context.Request.Url!.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => new string(s.Where(char.IsLetterOrDigit).ToArray())));
                string name = $"{DateTime.UtcNow:yyyyMMdd-HHmmss-fff}-{Interlocked.Increment(ref _count)}-{(route.Length > 0 ? route : "report")}.json";

                using (FileStream file = File.Create(Path.Join(_folder, name)))
                {
                    context.Request.InputStream.CopyTo(file);
                }

                reply = JsonSerializer.Serialize(new { file = name });
            }

            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            response.ContentType = "application/json";
            response.OutputStream.Write(bytes);
            response.Close();
        }

        public void Dispose() => _listener.Close();
    }
}
