/*
 * Decides whether the add-in runs as licensed, in trial, expired or invalid, and publishes that
 * through the static Status, StatusMessage, TrialDaysRemaining and ExpirationDate. Initialize
 * checks a stored key and install id against the license server. When that check fails, or nothing
 * is stored, it falls back to a local trial whose start date lives under the current user's
 * registry key. ActivateLicense and DeactivateLicense change the stored credentials in the shared
 * settings object, then re-run validation or the trial check. Network calls go through small
 * helpers that block on one shared HttpClient and return null when the request throws, and every
 * status change is also written to settings through UpdateStoredLicense.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Win32;
using ELDALIA.PBUtils.PBLogger;
using PBLogger = ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Seating.Settings.Json;

namespace ELDALIA.PerformanceSeating.Licensing
{
    /// <summary>
    /// State is static and shared by the whole process, and the public methods run synchronously,
    /// blocking the caller for the length of any network call.
    /// </summary>
    public static class LicenseManager
    {
        /// <summary>
        /// One client is reused for every request; each helper wraps its call in Task.Run and waits
        /// for the result, so callers get plain string responses.
        /// </summary>
        private static readonly HttpClient HttpClient = new HttpClient();

        /// <summary>
        /// ProductId is placed in every API path and in both checkout links; TrialPlanId is used
        /// only in the two checkout links.
        /// </summary>
        private const int ProductId = 27558;
        private const int TrialPlanId = 45583;
        private const string FreemiusApiBase = "https://api.freemius.com/v1";
        private const string FreemiusCheckoutBase = "https://checkout.freemius.com/mode/dialog";

        /// <summary>
        /// Length of the local trial; CheckTrialStatus subtracts the whole days elapsed since the
        /// registry start date from it.
        /// </summary>
        private const int TrialDays = 7;
        /// <summary>
        /// The start date is written and read exactly in this format with invariant culture, so a
        /// stored value in any other shape counts as absent and a new trial is started.
        /// </summary>
        private const string DateFormat = "yyyy-MM-dd";

        /// <summary>
        /// The trial date and both flags sit under this subkey of HKEY_CURRENT_USER, so they are
        /// kept per Windows user and are untouched when the JSON credentials are cleared.
        /// </summary>
        private const string RegistryKeyPath = @"SOFTWARE\MibeVan\PerformanceSeating";
        private const string RegistryTrialStartValue = "TrialStart";
        /// <summary>
        /// Flags are stored as the string "1", and readers compare against that exact string, so
        /// any other value or value type counts as unset.
        /// </summary>
        private const string RegistryTrialRegisteredValue = "TrialRegistered";
        private const string RegistryPromptDismissedValue = "PromptDismissed";

        public static LicenseStatus Status { get; private set; } = LicenseStatus.Unlicensed;
        public static string StatusMessage { get; private set; } = "[unlicensed]";
        /// <summary>
        /// -1 means not applicable (licensed, or no trial end known); 0 means the local trial has
        /// run out.
        /// </summary>
        public static int TrialDaysRemaining { get; private set; } = -1;

        /// <summary>
        /// Set from the server's expiration or trial end and cleared to null for invalid, cancelled
        /// or deactivated licenses; the local registry trial and the offline paths leave it as it
        /// was.
        /// </summary>
        public static DateTime? ExpirationDate { get; private set; } = null;

        /// <summary>
        /// Trial covers both the local registry trial and a trial reported by the server; Expired,
        /// Invalid and Unlicensed count as inactive.
        /// </summary>
        public static bool IsActive => Status == LicenseStatus.Licensed || Status == LicenseStatus.Trial;
        public static string ManageLicenseUrl => "https://users.freemius.com";

        /// <summary>
        /// The server is only asked when both key and install id are non-blank. Because
        /// ValidateOnline returns true when offline, a false result here means an explicit server
        /// error, a cancellation or a past expiration, and it wipes all stored credentials before
        /// the trial check.
        /// </summary>
        public static void Initialize()
        {
            try
            {
                PBLogger.LogCommands.LogInfo("LicenseManager: Initializing...");

                var storedKey = S.LicenseKey;
                var storedInstanceId = S.InstanceId;

                if (!string.IsNullOrWhiteSpace(storedKey) && !string.IsNullOrWhiteSpace(storedInstanceId))
                {
                    PBLogger.LogCommands.LogInfo("LicenseManager: Found stored license, validating...");
                    if (ValidateOnline(storedKey, storedInstanceId))
                    {
                        PBLogger.LogCommands.LogInfo($"LicenseManager: License validated. Status={Status}");
                        // Only reached after a successful validation; sends the assembly version
                        // to the server when it differs from the last one recorded.
                        ReportVersionIfChanged(storedInstanceId);
                        return;
                    }

                    PBLogger.LogCommands.LogWarning("LicenseManager: Stored license validation failed. Clearing credentials.");
                    ClearStoredCredentials();
                }

                // Reached with no stored credentials or right after clearing them; this either
                // reads the registry trial or creates it.
                CheckTrialStatus();
                PBLogger.LogCommands.LogInfo($"LicenseManager: Status={Status}, Message={StatusMessage}");
            }
            catch (Exception ex)
            {
                PBLogger.LogCommands.LogError(ex);
                // An unexpected failure still leaves a defined status by falling back to the trial
                // path.
                CheckTrialStatus();
            }
        }

        /// <summary>
        /// Counts calendar days, not 24-hour spans. With a start three days before today, 7 - 3 = 4
        /// and the message reads "Trial: 4 days remaining"; a value of 1 drops the plural "s". From
        /// the seventh day after the start the count is 0 and the status becomes Expired. A missing
        /// or unreadable start date begins a new trial.
        /// </summary>
        private static void CheckTrialStatus()
        {
            var startDate = GetTrialStartDate();

            if (startDate == null)
            {
                StartTrial();
                return;
            }

            // Both dates are cut to midnight, so TotalDays is a whole number and the int cast
            // loses nothing.
            var daysSinceStart = (DateTime.Now.Date - startDate.Value.Date).TotalDays;
            // Math.Max stops the count at zero once more than seven days have passed.
            TrialDaysRemaining = Math.Max(0, TrialDays - (int)daysSinceStart);

            if (TrialDaysRemaining > 0)
            {
                Status = LicenseStatus.Trial;
                StatusMessage = $"Trial: {TrialDaysRemaining} day{(TrialDaysRemaining == 1 ? "" : "s")} remaining";
                UpdateStoredLicense(StatusMessage);
            }
            else
            {
                Status = LicenseStatus.Expired;
                StatusMessage = "Trial expired - please enter a license key";
                TrialDaysRemaining = 0;
                UpdateStoredLicense(StatusMessage);
            }
        }

        /// <summary>
        /// Returns null when the key or value is missing, when the value does not parse in
        /// DateFormat, or when the registry read throws; callers treat null as meaning no trial has
        /// started yet.
        /// </summary>
        private static DateTime? GetTrialStartDate()
        {
            try
            {
                // OpenSubKey opens the key read-only and returns null when it does not exist,
                // hence the null-conditional access below.
                using (var key = Registry.CurrentUser.OpenSubKey(RegistryKeyPath))
                {
                    var raw = key?.GetValue(RegistryTrialStartValue) as string;
                    if (!string.IsNullOrWhiteSpace(raw)
                        && DateTime.TryParseExact(raw, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                    {
                        return date;
                    }
                }
            }
            catch (Exception ex)
            {
                PBLogger.LogCommands.LogWarning($"LicenseManager: Could not read registry trial date: {ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// CreateSubKey opens the key for writing and creates it first if needed; a failure is only
        /// logged, and the caller carries on with its in-memory state.
        /// </summary>
        private static void SetTrialStartInRegistry(DateTime date)
        {
            try
            {
                using (var key = Registry.CurrentUser.CreateSubKey(RegistryKeyPath))
                {
                    key?.SetValue(RegistryTrialStartValue, date.ToString(DateFormat, CultureInfo.InvariantCulture));
                }
            }
            catch (Exception ex)
            {
                PBLogger.LogCommands.LogWarning($"LicenseManager: Could not write registry trial date: {ex.Message}");
            }
        }

        /// <summary>
        /// Records today as the start date and sets the full seven days directly, without the
        /// elapsed-day calculation.
        /// </summary>
        private static void StartTrial()
        {
            var today = DateTime.Now.Date;
            SetTrialStartInRegistry(today);

            TrialDaysRemaining = TrialDays;
            Status = LicenseStatus.Trial;
            StatusMessage = $"Trial: {TrialDays} days remaining";
            UpdateStoredLicense(StatusMessage);

            PBLogger.LogCommands.LogInfo($"LicenseManager: Trial started on {today.ToString(DateFormat, CultureInfo.InvariantCulture)}");
        }

        /// <summary>
        /// Email and name are appended only when non-blank, and are percent-escaped with
        /// Uri.EscapeDataString so characters such as &amp; or spaces cannot break the query.
        /// </summary>
        public static string GetTrialCheckoutUrl(string email = null, string name = null)
        {
            var url = $"{FreemiusCheckoutBase}/plugin/{ProductId}/plan/{TrialPlanId}/?trial=free";

            if (!string.IsNullOrWhiteSpace(email))
                url += "&user_email=" + Uri.EscapeDataString(email);

            if (!string.IsNullOrWhiteSpace(name))
                url += "&user_first=" + Uri.EscapeDataString(name);

            return url;
        }

        /// <summary>
        /// Fixed checkout link built only from the product and plan ids; no user data is added.
        /// </summary>
        public static string GetPurchaseUrl()
        {
            return $"https://checkout.freemius.com/app/{ProductId}/plan/{TrialPlanId}/licenses/2/";
        }

        /// <summary>
        /// Sets the flag that hides the registration prompt; ValidateOnline calls this whenever the
        /// server reports an active trial.
        /// </summary>
        public static void MarkTrialActivated()
        {
            try
            {
                using (var key = Registry.CurrentUser.CreateSubKey(RegistryKeyPath))
                {
                    key?.SetValue(RegistryTrialRegisteredValue, "1");
                }
            }
            catch (Exception ex)
            {
                PBLogger.LogCommands.LogWarning($"LicenseManager: Could not write trial activated flag: {ex.Message}");
            }
        }

        /// <summary>
        /// Any registry exception counts as not registered.
        /// </summary>
        public static bool IsTrialRegistered()
        {
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(RegistryKeyPath))
                {
                    return key?.GetValue(RegistryTrialRegisteredValue) as string == "1";
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Saves the user's choice not to see the registration prompt; nothing in this class clears
        /// the flag again.
        /// </summary>
        public static void DismissRegistrationPrompt()
        {
            try
            {
                using (var key = Registry.CurrentUser.CreateSubKey(RegistryKeyPath))
                {
                    key?.SetValue(RegistryPromptDismissedValue, "1");
                }
            }
            catch (Exception ex)
            {
                PBLogger.LogCommands.LogWarning($"LicenseManager: Could not write prompt dismissed flag: {ex.Message}");
            }
        }

        /// <summary>
        /// Evaluated on every access; because &amp;&amp; short-circuits, the registry is read only
        /// while Status is Trial.
        /// </summary>
        public static bool ShouldShowRegistration =>
            Status == LicenseStatus.Trial && !IsTrialRegistered() && !IsPromptDismissed();

        private static bool IsPromptDismissed()
        {
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(RegistryKeyPath))
                {
                    return key?.GetValue(RegistryPromptDismissedValue) as string == "1";
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null on success and a user-facing message otherwise. Each attempt makes a new
        /// uid and sends it with the trimmed key and install metadata. On success it saves the key,
        /// install id, uid, token and version, then validates; the validation result does not
        /// change the return value, so callers read Status afterwards.
        /// </summary>
        public static string ActivateLicense(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                return "Please enter a license key.";

            key = key.Trim();

            try
            {
                PBLogger.LogCommands.LogInfo("LicenseManager: Attempting to activate license key...");

                // Thirty-two hex digits without hyphens (format "N"). It identifies this install
                // to the server, and ValidateOnline and deactivation need it later.
                var uid = Guid.NewGuid().ToString("N");

                var url = $"{FreemiusApiBase}/products/{ProductId}/licenses/activate.json";

                var parameters = new Dictionary<string, string>
                {
                    ["license_key"] = key,
                    ["uid"] = uid
                };
                // Adds optional fields; a failure while gathering them is logged inside and does
                // not stop the activation.
                AddInstallMetadata(parameters);

                var response = PostToFreemius(url, parameters);

                // Null means the request threw, for example on a network failure or timeout; an
                // HTTP error status that has a body still arrives as a string and is handled
                // below.
                if (response == null)
                {
                    PBLogger.LogCommands.LogWarning("LicenseManager: No response from Freemius API.");
                    return "Could not connect to the license server. Please check your internet connection and try again.";
                }

                // A body that is not JSON throws here and is reported by the catch below as an
                // unexpected error.
                using var doc = JsonDocument.Parse(response);
                var root = doc.RootElement;

                if (root.TryGetProperty("error", out var error) && error.ValueKind != JsonValueKind.Null)
                {
                    var message = error.TryGetProperty("message", out var msg)
                        ? msg.GetString()
                        : "Unknown error";

                    PBLogger.LogCommands.LogWarning($"LicenseManager: Freemius activation error - {message}");

                    // Matched as a case-insensitive substring: a server message containing either
                    // phrase is treated as the key already being bound, and the stored install id
                    // and uid are reused.
                    if (message.IndexOf("already activated", StringComparison.OrdinalIgnoreCase) >= 0 ||
                        message.IndexOf("quota", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        var existingInstanceId = S.InstanceId;
                        var existingUid = S.InstallUid;

                        if (!string.IsNullOrWhiteSpace(existingInstanceId) && !string.IsNullOrWhiteSpace(existingUid))
                        {
                            PBLogger.LogCommands.LogInfo("LicenseManager: License already activated, validating stored credentials.");
                            // Only the key is replaced; the uid generated above is not stored on
                            // this path.
                            S.LicenseKey = key;
                            JsonSettingsManager.Save();
                            ValidateOnline(key, existingInstanceId);
                            return null;
                        }

                        return "License is already activated but no install ID is stored. Please deactivate from the Freemius dashboard and try again.";
                    }

                    return message;
                }

                PBLogger.LogCommands.LogInfo("LicenseManager: Activate response received.");

                var instanceId = string.Empty;
                if (root.TryGetProperty("install_id", out var idProp))
                {
                    // ToString keeps the raw value whether the server sends the id as a number or
                    // as a string.
                    instanceId = idProp.ToString();
                }

                if (string.IsNullOrWhiteSpace(instanceId))
                {
                    PBLogger.LogCommands.LogWarning("LicenseManager: No install_id in activate response.");
                    return "Activation succeeded but no install ID was returned. Please try again.";
                }

                string apiToken = null;
                // The token is optional; without it, ValidateOnline skips the trial lookup and
                // ReportVersionIfChanged does nothing.
                if (root.TryGetProperty("install_api_token", out var tokenProp) && tokenProp.ValueKind != JsonValueKind.Null)
                {
                    apiToken = tokenProp.GetString();
                }

                S.LicenseKey = key;
                S.InstanceId = instanceId;
                S.InstallUid = uid;
                S.InstallApiToken = apiToken ?? string.Empty;
                // Recording the current version here means ReportVersionIfChanged will not send it
                // again at the next start.
                S.LastReportedVersion = GetAppVersion() ?? string.Empty;
                JsonSettingsManager.Save();

                ValidateOnline(key, instanceId);

                PBLogger.LogCommands.LogInfo($"LicenseManager: License activated successfully. Status={Status}");
                return null;
            }
            catch (Exception ex)
            {
                PBLogger.LogCommands.LogError(ex);
                return "An unexpected error occurred during activation. Please try again.";
            }
        }

        /// <summary>
        /// With a stored key, asks the server to release this install and returns its error
        /// message, or a connection message, without touching local credentials. With no key, or
        /// once the server accepts, it clears credentials and rebuilds the status from the registry
        /// trial, whose existing start date is kept, so a finished trial stays expired.
        /// </summary>
        public static string DeactivateLicense()
        {
            var key = S.LicenseKey;
            var instanceId = S.InstanceId;

            if (!string.IsNullOrWhiteSpace(key))
            {
                try
                {
                    PBLogger.LogCommands.LogInfo("LicenseManager: Attempting to deactivate license online...");

                    var uid = S.InstallUid;

                    var url = $"{FreemiusApiBase}/products/{ProductId}/licenses/deactivate.json";
                    var parameters = new Dictionary<string, string>
                    {
                        ["license_key"] = key,
                        ["install_id"] = instanceId,
                        ["uid"] = uid
                    };

                    var response = PostToFreemius(url, parameters);

                    if (response == null)
                    {
                        PBLogger.LogCommands.LogWarning("LicenseManager: No response from Freemius during deactivation.");
                        return "Could not connect to the license server. Please check your internet connection and try again.";
                    }

                    using var doc = JsonDocument.Parse(response);
                    var root = doc.RootElement;

                    if (root.TryGetProperty("error", out var error) && error.ValueKind != JsonValueKind.Null)
                    {
                        var message = error.TryGetProperty("message", out var msg)
                            ? msg.GetString()
                            : "Unknown error";

                        PBLogger.LogCommands.LogWarning($"LicenseManager: Freemius deactivation error - {message}");
                        return message;
                    }
                }
                catch (Exception ex)
                {
                    PBLogger.LogCommands.LogError(ex);
                    return "An unexpected error occurred during deactivation. Please try again.";
                }
            }

            // Reached only when the key is blank or the server's reply had no error object.
            ClearStoredCredentials();
            ExpirationDate = null;
            CheckTrialStatus();

            PBLogger.LogCommands.LogInfo("LicenseManager: License deactivated.");
            return null;
        }

        // Returns true if license is valid, trial is valid, or validation is indeterminate (offline-friendly)
        private static bool ValidateOnline(string key, string instanceId)
        {
            // Checks in order: stored uid, reachability, an error object, is_cancelled, a past
            // expiration, then an optional trial lookup with the install token. The first case
            // that decides sets the status and returns.
            try
            {
                var uid = S.InstallUid;
                // Without a uid the license URL cannot be built, so the stored key is accepted as
                // Licensed without asking the server.
                if (string.IsNullOrWhiteSpace(uid))
                {
                    PBLogger.LogCommands.LogWarning("LicenseManager: No install uid stored, cannot validate online.");
                    Status = LicenseStatus.Licensed;
                    StatusMessage = "Active";
                    UpdateStoredLicense(StatusMessage);
                    TrialDaysRemaining = -1;
                    return true;
                }

                // The uid and key travel as escaped query values.
                var licenseUrl =
                    $"{FreemiusApiBase}/products/{ProductId}/installs/{instanceId}/license.json" +
                    $"?uid={Uri.EscapeDataString(uid)}&license_key={Uri.EscapeDataString(key)}";

                var response = GetFromFreemius(licenseUrl);

                // Null covers any transport failure or timeout; the status becomes Licensed with
                // an offline message, and ExpirationDate keeps whatever it held.
                if (response == null)
                {
                    PBLogger.LogCommands.LogWarning("LicenseManager: Could not reach Freemius. Allowing offline use.");
                    Status = LicenseStatus.Licensed;
                    StatusMessage = "Active (offline)";
                    UpdateStoredLicense(StatusMessage);
                    TrialDaysRemaining = -1;
                    return true;
                }

                PBLogger.LogCommands.LogInfo("LicenseManager: License response received.");

                using var doc = JsonDocument.Parse(response);
                var root = doc.RootElement;

                if (root.TryGetProperty("error", out var error) && error.ValueKind != JsonValueKind.Null)
                {
                    var message = error.TryGetProperty("message", out var msg)
                        ? msg.GetString()
                        : "Unknown error";

                    PBLogger.LogCommands.LogWarning($"LicenseManager: Freemius validation error - {message}. License is invalid.");
                    Status = LicenseStatus.Invalid;
                    StatusMessage = "License invalid";
                    ExpirationDate = null;
                    UpdateStoredLicense(StatusMessage);
                    return false;
                }

                // GetBoolean throws if is_cancelled is present but not a boolean; the outer catch
                // then takes the offline branch, because key and id are set.
                if (root.TryGetProperty("is_cancelled", out var cancelled) && cancelled.GetBoolean())
                {
                    PBLogger.LogCommands.LogInfo("LicenseManager: License is cancelled.");
                    Status = LicenseStatus.Expired;
                    StatusMessage = "License cancelled";
                    ExpirationDate = null;
                    UpdateStoredLicense(StatusMessage);
                    return false;
                }

                string expirationStr = null;
                if (root.TryGetProperty("expiration", out var expProp) && expProp.ValueKind != JsonValueKind.Null)
                {
                    expirationStr = expProp.GetString();

                    // A value that fails to parse does not expire the license here; execution
                    // continues to the checks below.
                    if (DateTime.TryParse(expirationStr, CultureInfo.InvariantCulture, DateTimeStyles.None, out var expDate) &&
                        expDate < DateTime.UtcNow)
                    {
                        Status = LicenseStatus.Expired;
                        StatusMessage = "License expired";
                        ExpirationDate = expDate;
                        UpdateStoredLicense(StatusMessage);
                        return false;
                    }
                }

                var isNewTrial = false;
                DateTime? trialEnds = null;
                var apiToken = S.InstallApiToken;

                // The install lookup needs the bearer token from activation. Without it, or when
                // the lookup fails or cannot be parsed, the license is treated as a regular
                // licensed one.
                if (!string.IsNullOrWhiteSpace(apiToken))
                {
                    var installUrl = FreemiusApiBase + "/installs/" + instanceId + ".json";
                    var installResponse = GetFromFreemiusWithBearer(installUrl, apiToken);

                    if (installResponse != null)
                    {
                        PBLogger.LogCommands.LogInfo("LicenseManager: Install response received.");

                        try
                        {
                            using var installDoc = JsonDocument.Parse(installResponse);
                            var installRoot = installDoc.RootElement;

                            // Only a trial end in the future marks a server trial; a past or null
                            // trial_ends leads to the licensed branch.
                            if (installRoot.TryGetProperty("trial_ends", out var trialEndProp)
                                && trialEndProp.ValueKind != JsonValueKind.Null
                                && DateTime.TryParse(trialEndProp.GetString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var trialEndDate)
                                && trialEndDate > DateTime.UtcNow)
                            {
                                isNewTrial = true;
                                trialEnds = trialEndDate;
                            }
                        }
                        catch (Exception ex)
                        {
                            PBLogger.LogCommands.LogWarning($"LicenseManager: Could not parse Install response: {ex.Message}");
                        }
                    }
                }

                if (isNewTrial)
                {
                    // Marking the trial as registered hides the registration prompt.
                    MarkTrialActivated();
                    Status = LicenseStatus.Trial;
                    ExpirationDate = trialEnds;
                    StatusMessage = trialEnds.HasValue
                        ? $"Trial (expires {trialEnds.Value:MMMM d, yyyy})"
                        : "Trial";
                    UpdateStoredLicense(StatusMessage);
                    // Rounded up: a trial ending 36 hours from now gives 1.5 days, reported as 2.
                    TrialDaysRemaining = trialEnds.HasValue
                        ? (int)Math.Ceiling((trialEnds.Value - DateTime.UtcNow).TotalDays)
                        : -1;
                }
                else
                {
                    // An absent or unparseable expiration gives null, which is shown as "Perpetual
                    // License".
                    var parsedExp = ParseExpirationDate(expirationStr);
                    Status = LicenseStatus.Licensed;
                    ExpirationDate = parsedExp;
                    StatusMessage = parsedExp.HasValue
                        ? $"Licensed (renews {parsedExp.Value:MMMM d, yyyy})"
                        : "Perpetual License";
                    UpdateStoredLicense(StatusMessage);
                    TrialDaysRemaining = -1;
                }

                return true;
            }
            catch (Exception ex)
            {
                PBLogger.LogCommands.LogError(ex);

                // An exception with a usable key and id is treated like being offline; the status
                // becomes Invalid only when one of them is blank.
                if (!string.IsNullOrWhiteSpace(key) && !string.IsNullOrWhiteSpace(instanceId))
                {
                    PBLogger.LogCommands.LogWarning("LicenseManager: Exception during validation. Allowing offline use.");
                    Status = LicenseStatus.Licensed;
                    StatusMessage = "Active (offline)";
                    UpdateStoredLicense(StatusMessage);
                    TrialDaysRemaining = -1;
                    return true;
                }

                Status = LicenseStatus.Invalid;
                StatusMessage = "Unable to validate license";
                UpdateStoredLicense(StatusMessage);
                return false;
            }
        }

        #region Freemius API Helpers

        /// <summary>
        /// Sends the parameters as a form-urlencoded body and returns the response body whatever
        /// the HTTP status; only an exception gives null. Task.Run moves the awaits onto the thread
        /// pool, so blocking with GetResult does not wait on a captured synchronization context.
        /// </summary>
        private static string PostToFreemius(string url, Dictionary<string, string> parameters)
        {
            try
            {
                return Task.Run(async () =>
                {
                    var content = new FormUrlEncodedContent(parameters);
                    var response = await HttpClient.PostAsync(url, content);
                    return await response.Content.ReadAsStringAsync();
                }).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                PBLogger.LogCommands.LogWarning($"LicenseManager: HTTP request failed - {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Unlike the POST helper, this sends the dictionary as a JSON object and authenticates
        /// with a bearer token header, and it also returns null when it throws.
        /// </summary>
        private static string PutToFreemius(string url, string bearerToken, Dictionary<string, string> parameters)
        {
            try
            {
                return Task.Run(async () =>
                {
                    var json = JsonSerializer.Serialize(parameters);
                    var request = new HttpRequestMessage(HttpMethod.Put, url)
                    {
                        Content = new StringContent(json, Encoding.UTF8, "application/json")
                    };
                    // TryAddWithoutValidation skips header format checks and returns false instead
                    // of throwing.
                    request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + bearerToken);

                    var response = await HttpClient.SendAsync(request);
                    return await response.Content.ReadAsStringAsync();
                }).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                PBLogger.LogCommands.LogWarning($"LicenseManager: HTTP PUT request failed - {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Used for the install lookup in ValidateOnline, where the trial end is read.
        /// </summary>
        private static string GetFromFreemiusWithBearer(string url, string bearerToken)
        {
            try
            {
                return Task.Run(async () =>
                {
                    var request = new HttpRequestMessage(HttpMethod.Get, url);
                    request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + bearerToken);

                    var response = await HttpClient.SendAsync(request);
                    return await response.Content.ReadAsStringAsync();
                }).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                PBLogger.LogCommands.LogWarning($"LicenseManager: HTTP GET (bearer) request failed - {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Sends no authentication header; the license endpoint gets uid and key in the query
        /// string instead.
        /// </summary>
        private static string GetFromFreemius(string url)
        {
            try
            {
                return Task.Run(async () =>
                {
                    var response = await HttpClient.GetAsync(url);
                    return await response.Content.ReadAsStringAsync();
                }).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                PBLogger.LogCommands.LogWarning($"LicenseManager: HTTP GET request failed - {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Fills optional install fields, any of which may be missing. The install title joins the
        /// Windows user name and machine name, and the OS version string goes in the
        /// programming_language_version field.
        /// </summary>
        private static void AddInstallMetadata(Dictionary<string, string> parameters)
        {
            try
            {
                var appVersion = GetAppVersion();
                if (!string.IsNullOrEmpty(appVersion))
                    parameters["version"] = appVersion;

                var userName = Environment.UserName;
                var machineName = Environment.MachineName;
                parameters["title"] = $"{userName} - {machineName}";

                var osVersion = Environment.OSVersion.ToString();
                parameters["programming_language_version"] = osVersion;

                try
                {
                    // RegionInfo throws for a culture name it cannot map to a region; the empty
                    // catch then just leaves country_code out.
                    var regionInfo = new RegionInfo(CultureInfo.CurrentCulture.Name);
                    parameters["country_code"] = regionInfo.TwoLetterISORegionName.ToLowerInvariant();
                }
                catch
                {
                }

                parameters["language"] = CultureInfo.CurrentUICulture.Name;
            }
            catch (Exception ex)
            {
                PBLogger.LogCommands.LogWarning($"LicenseManager: Could not collect install metadata: {ex.Message}");
            }
        }

        #endregion Freemius API Helpers

        /// <summary>
        /// Clears every credential field, including the key-pair fields this class never writes,
        /// and saves once; the registry trial data is left as it is.
        /// </summary>
        private static void ClearStoredCredentials()
        {
            S.LicenseKey = string.Empty;
            S.InstanceId = string.Empty;
            S.InstallUid = string.Empty;
            S.InstallApiToken = string.Empty;
            S.InstallPublicKey = string.Empty;
            S.InstallSecretKey = string.Empty;
            S.LastReportedVersion = string.Empty;
            JsonSettingsManager.Save();
        }

        /// <summary>
        /// Returns null when the assembly has no version; callers treat null or empty as unknown.
        /// </summary>
        private static string GetAppVersion()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString();
        }

        /// <summary>
        /// Does nothing when there is no API token or version, or when the version equals the last
        /// one recorded. The recorded version moves forward only after a reply without an error
        /// object, so if the server cannot be reached the same version is sent again at the next
        /// start.
        /// </summary>
        private static void ReportVersionIfChanged(string instanceId)
        {
            try
            {
                var apiToken = S.InstallApiToken;
                if (string.IsNullOrWhiteSpace(apiToken)) return;

                var currentVersion = GetAppVersion();
                var lastVersion = S.LastReportedVersion;

                if (string.IsNullOrWhiteSpace(currentVersion) || currentVersion == lastVersion)
                    return;

                PBLogger.LogCommands.LogInfo($"LicenseManager: Version changed ({lastVersion} -> {currentVersion}), reporting to Freemius...");

                var url = FreemiusApiBase + "/installs/" + instanceId + ".json";
                var parameters = new Dictionary<string, string>
                {
                    ["version"] = currentVersion
                };

                var response = PutToFreemius(url, apiToken, parameters);

                if (response != null)
                {
                    // A body that is not JSON throws and is logged by the catch below, leaving
                    // LastReportedVersion unchanged.
                    using var doc = JsonDocument.Parse(response);
                    if (doc.RootElement.TryGetProperty("error", out var error) && error.ValueKind != JsonValueKind.Null)
                    {
                        var message = error.TryGetProperty("message", out var msg) ? msg.GetString() : "Unknown";
                        PBLogger.LogCommands.LogWarning($"LicenseManager: Version update failed - {message}");
                        return;
                    }

                    S.LastReportedVersion = currentVersion;
                    JsonSettingsManager.Save();
                    PBLogger.LogCommands.LogInfo($"LicenseManager: Version {currentVersion} reported to Freemius.");
                }
            }
            catch (Exception ex)
            {
                PBLogger.LogCommands.LogWarning($"LicenseManager: Could not report version update: {ex.Message}");
            }
        }

        /// <summary>
        /// Parses the same way as the expiration check in ValidateOnline and returns null for blank
        /// or unparseable input.
        /// </summary>
        private static DateTime? ParseExpirationDate(string expirationStr)
        {
            if (!string.IsNullOrWhiteSpace(expirationStr) &&
                DateTime.TryParse(expirationStr, CultureInfo.InvariantCulture, DateTimeStyles.None, out var expDate))
            {
                return expDate;
            }

            return null;
        }

        /// <summary>
        /// Copies the status message into settings and saves on every call, so each status change
        /// costs a settings write.
        /// </summary>
        private static void UpdateStoredLicense(string message)
        {
            S.License = message;
            JsonSettingsManager.Save();
        }

        /// <summary>
        /// Shortcut to the settings section that holds all license fields; it is read again from
        /// JsonSettingsManager on each access.
        /// </summary>
        private static RevitSystemData S => JsonSettingsManager.Settings.RevitSystem;
    }
}
