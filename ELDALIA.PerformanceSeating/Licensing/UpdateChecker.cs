/*
 * Runs a single background fetch of a JSON manifest whose URL is read from the settings. It stores
 * the manifest's version, download URL and notes URL. It then sets CheckCompleted and raises
 * ManifestLoaded, whether the fetch succeeded or not. IsUpdateAvailable compares the fetched
 * version with the executing assembly's version. ShouldShowPrompt adds two more checks: a
 * per-session prompted flag and a dismissed version persisted in settings. Until Initialize has
 * run and its task has finished, both gates read false.
 */
using System;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using ELDALIA.PerformanceSeating.Seating.Settings.Json;
using ELDALIA.PBUtils;
using PBLogger = ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Seating.Revit;

namespace ELDALIA.PerformanceSeating.Licensing;

/// <summary>
/// Background update check against a hosted JSON manifest.
/// Tracks whether the user was already prompted this session or dismissed this exact version.
/// </summary>
public static class UpdateChecker
{
    /// <summary>
    /// One client is shared for the process lifetime, so the User-Agent header is added only once.
    /// </summary>
    private static readonly HttpClient HttpClient = CreateHttpClient();

    private static bool _promptedThisSession;
    private static readonly object PromptLock = new();

    private static HttpClient CreateHttpClient()
    {
        var client = new HttpClient();
        var version = Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "0.0.0.0";
        client.DefaultRequestHeaders.UserAgent.ParseAdd($"PerformanceSeating/{version}");
        return client;
    }

    /// <summary>
    /// Fired when the manifest fetch completes (success or failure).
    /// </summary>
    public static event EventHandler? ManifestLoaded;

    /// <summary>
    /// Also true after a failed fetch; the Latest properties then stay null.
    /// </summary>
    public static bool CheckCompleted { get; private set; }
    public static string? LatestVersion { get; private set; }
    public static string? LatestUrl { get; private set; }
    public static string? LatestNotesUrl { get; private set; }

    public static string? CurrentVersion =>
        Assembly.GetExecutingAssembly().GetName().Version?.ToString();

    public static bool IsUpdateAvailable
    {
        get
        {
            if (!CheckCompleted || string.IsNullOrWhiteSpace(LatestVersion))
                return false;

            return System.Version.TryParse(LatestVersion, out var latest)
                && System.Version.TryParse(CurrentVersion, out var current)
                && latest > current;
        }
    }

    /// <summary>
    /// True when the UI should show the update prompt. Combines all gates:
    /// manifest reports a newer version, not yet prompted this session, and the user has
    /// not dismissed this exact version already.
    /// </summary>
    public static bool ShouldShowPrompt
    {
        get
        {
            if (!IsUpdateAvailable)
                return false;

            // The lock covers only the session flag; the dismissed version is read from settings
            // outside it.
            lock (PromptLock)
            {
                if (_promptedThisSession)
                    return false;
            }

            var dismissed = JsonSettingsManager.Settings.RevitSystem.DismissedUpdateVersion;
            if (!string.IsNullOrWhiteSpace(dismissed)
                && string.Equals(dismissed, LatestVersion, StringComparison.OrdinalIgnoreCase))
                return false;

            return true;
        }
    }

    public static void Initialize()
    {
        try
        {
            // Fire-and-forget, so Initialize returns at once; failures inside the task are logged,
            // not thrown.
            _ = Task.Run(() =>
            {
                try
                {
                    FetchManifest();
                }
                catch (Exception ex)
                {
                    PBLogger.LogCommands.LogWarning($"UpdateChecker: background fetch failed - {ex.Message}");
                }
                finally
                {
                    // Set before the event is raised, so handlers that read IsUpdateAvailable or
                    // ShouldShowPrompt see the finished state.
                    CheckCompleted = true;
                    // Raised with a null sender on a thread-pool thread; an exception from a
                    // handler is logged and goes no further.
                    try { ManifestLoaded?.Invoke(null, EventArgs.Empty); }
                    catch (Exception hostEx) { PBLogger.LogCommands.LogWarning($"UpdateChecker: ManifestLoaded handler threw - {hostEx.Message}"); }
                }
            });
        }
        catch (Exception ex)
        {
            PBLogger.LogCommands.LogWarning($"UpdateChecker: could not start fetch - {ex.Message}");
            // On this path no event is raised; only the flag is set.
            CheckCompleted = true;
        }
    }

    public static void MarkPromptedThisSession()
    {
        lock (PromptLock)
        {
            _promptedThisSession = true;
        }
    }

    public static void DismissLatestVersion()
    {
        // There is nothing to dismiss until a manifest has supplied a version.
        if (string.IsNullOrWhiteSpace(LatestVersion))
            return;

        // Saving the settings makes the dismissal persist across sessions, unlike the session
        // flag.
        JsonSettingsManager.Settings.RevitSystem.DismissedUpdateVersion = LatestVersion;
        JsonSettingsManager.Save();
    }

    private static void FetchManifest()
    {
        PBLogger.LogCommands.LogInfo($"UpdateChecker: fetching {JsonSettingsManager.Settings.RevitSystem.UpdateManifestUrl}");

        // The async HTTP call is blocked on synchronously, which only stalls the background task
        // started by Initialize.
        var body = Task.Run(async () =>
        {
            var response = await HttpClient.GetAsync(JsonSettingsManager.Settings.RevitSystem.UpdateManifestUrl);
            if (!response.IsSuccessStatusCode)
            {
                PBLogger.LogCommands.LogWarning($"UpdateChecker: manifest fetch returned {(int)response.StatusCode}");
                // A non-success status gives a null body, so the Latest properties keep their
                // previous values.
                return null;
            }
            return await response.Content.ReadAsStringAsync();
        }).GetAwaiter().GetResult();

        if (string.IsNullOrWhiteSpace(body))
            return;

        // Malformed JSON throws here, and the catch in Initialize logs it.
        using var doc = JsonDocument.Parse(body);
        var root = doc.RootElement;

        // A missing or non-string property becomes null. For example, {"version":2} yields no
        // version, so no update is reported.
        LatestVersion = root.TryGetProperty("version", out var v) && v.ValueKind == JsonValueKind.String
            ? v.GetString() : null;
        LatestUrl = root.TryGetProperty("url", out var u) && u.ValueKind == JsonValueKind.String
            ? u.GetString() : null;
        LatestNotesUrl = root.TryGetProperty("notes_url", out var n) && n.ValueKind == JsonValueKind.String
            ? n.GetString() : null;

        PBLogger.LogCommands.LogInfo($"UpdateChecker: latest={LatestVersion}, current={CurrentVersion}, updateAvailable={IsUpdateAvailable}");
    }
}
