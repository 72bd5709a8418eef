/*
 * Drives the licence manager and update checker through their static state. That state is the
 * trial start date in the current user's registry, the status and message derived from it, and the
 * manifest address in the JSON settings. A test that moves this state restores it in a finally
 * block, so the next test starts in a fresh trial with no update on offer. Check serves a manifest
 * once on a free loopback port, points the address at it, and re-runs the check until
 * ManifestLoaded fires.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using ELDALIA.PerformanceSeating.Licensing;
using ELDALIA.PerformanceSeating.Revit.core;
using ELDALIA.PerformanceSeating.Seating.Settings.Json;
using Microsoft.Win32;
using Xunit;

namespace ELDALIA.Tests.Start
{
    /// <summary>
    /// The licence and the update check as the add-in starts them: runs are in the local trial and
    /// never reach the licence server; the update address is on this machine (AddInSession).
    /// </summary>
    public class LicenseTests
    {
        [Fact]
        public void TheAddInStartsInTheLocalTrial()
        {
            AddInSession.Start();
            Assert.Equal(LicenseStatus.Trial, LicenseManager.Status);
            Assert.Equal("Trial: 7 days remaining", LicenseManager.StatusMessage);
            // The first start writes today's date as the trial start, in yyyy-MM-dd form.
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), TrialKey().GetValue("TrialStart"));
            Assert.True(string.IsNullOrEmpty(JsonSettingsManager.Settings.RevitSystem.LicenseKey));
        }

        [Theory]
        [InlineData(6, LicenseStatus.Trial, "Trial: 1 day remaining")]
        [InlineData(7, LicenseStatus.Expired, "Trial expired - please enter a license key")]
        public void TheLocalTrialLastsSevenDaysAndTheSeatingToolsWithIt(int daysAgo, LicenseStatus status, string message)
        {
            AddInSession.Open();
            // Back-dating the start moves the trial: 6 days ago leaves 7 - 6 = 1 day, and 7 days
            // ago expires it.
            TrialKey().SetValue("TrialStart", DateTime.Now.AddDays(-daysAgo).ToString("yyyy-MM-dd"));
            try
            {
                LicenseManager.Initialize();

                Assert.Equal(status, LicenseManager.Status);
                Assert.Equal(message, LicenseManager.StatusMessage);
                // The seat command's availability follows the licence, allowed only while the
                // trial runs.
                Assert.Equal(status == LicenseStatus.Trial, AvailabilityTests.Available(new AvailabilitySeatCommand()));
            }
            finally
            {
                // Puts the start back to today and reloads, so later tests see a fresh trial.
                TrialKey().SetValue("TrialStart", DateTime.Now.ToString("yyyy-MM-dd"));
                LicenseManager.Initialize();
            }
        }

        [Fact]
        public void TheUpdateCheckAgainstTheLocalAddressFindsNoUpdate()
        {
            AddInSession.Start();
            Assert.True(SpinWait.SpinUntil(() => UpdateChecker.CheckCompleted, 10000));
            Assert.False(UpdateChecker.IsUpdateAvailable);
            Assert.False(UpdateChecker.ShouldShowPrompt);
        }

        [Fact]
        public void ANewerVersionInTheManifestIsOfferedUntilTheUserSkipsIt()
        {
            AddInSession.Start();
            Assert.Equal("0.3.6.0", UpdateChecker.CurrentVersion);
            string address = JsonSettingsManager.Settings.RevitSystem.UpdateManifestUrl;
            try
            {
                Check("99.0.0.0");
                Assert.True(UpdateChecker.IsUpdateAvailable);
                Assert.True(UpdateChecker.ShouldShowPrompt);

                UpdateChecker.DismissLatestVersion();
                Assert.False(UpdateChecker.ShouldShowPrompt);
            }
            finally
            {
                // Serving the current version resets LatestVersion, so no update stays on offer
                // after the test.
                Check("0.3.6.0");
                JsonSettingsManager.Settings.RevitSystem.UpdateManifestUrl = address;
                JsonSettingsManager.Settings.RevitSystem.DismissedUpdateVersion = string.Empty;
                JsonSettingsManager.Save();
            }
            Assert.False(UpdateChecker.IsUpdateAvailable);
        }

        /// <summary>
        /// Opens the trial key under the current user, creating it if absent; HelpAboutTests also
        /// uses it to clear the prompt flag.
        /// </summary>
        internal static RegistryKey TrialKey() => Registry.CurrentUser.CreateSubKey(@"SOFTWARE\MibeVan\PerformanceSeating");

        /// <summary>Runs the update check against a manifest of that version, served once on this machine.</summary>
        private static void Check(string version)
        {
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            string url = $"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/";
            // Binding to port 0 lets the system pick a free port, and stopping releases it so
            // HttpListener can take it.
            port.Stop();
            using var server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            server.GetContextAsync().ContinueWith(request =>
            {
                byte[] manifest = Encoding.UTF8.GetBytes($"{{\"version\": \"{version}\"}}");
                request.Result.Response.OutputStream.Write(manifest, 0, manifest.Length);
                request.Result.Response.Close();
            });
            // Otherwise a ManifestLoaded raised by that earlier check could set the event below
            // before this manifest arrives.
            Assert.True(SpinWait.SpinUntil(() => UpdateChecker.CheckCompleted, 10000)); // the start's check is done
            using var loaded = new ManualResetEventSlim();
            EventHandler done = (sender, e) => loaded.Set();
            UpdateChecker.ManifestLoaded += done;
            JsonSettingsManager.Settings.RevitSystem.UpdateManifestUrl = url + "latest.json";
            UpdateChecker.Initialize();
            // Fails if no manifest loads within 10 seconds. The handler is removed afterwards so
            // later checks can't trigger it.
            Assert.True(loaded.Wait(10000));
            UpdateChecker.ManifestLoaded -= done;
            Assert.Equal(version, UpdateChecker.LatestVersion);
        }
    }
}
