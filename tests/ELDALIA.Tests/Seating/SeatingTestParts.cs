using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Settings.Json;
using System.Runtime.CompilerServices;
using Xunit;

// The seating tests share static settings, counters and singletons: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ELDALIA.Tests.Seating
{
    /// <summary>
    /// Points settings.json at a temporary folder before the first settings call: Mono reads
    /// ApplicationData from XDG_CONFIG_HOME at the time of the call.
    /// </summary>
    internal static class TempSettings
    {
        internal static readonly string Folder = Path.Combine(Path.GetTempPath(), "eldalia-tests-" + Guid.NewGuid().ToString("N"));

        static TempSettings()
        {
            // Mono keeps the registry (the trial's dates) under the HOME it started with, which
            // tests.runsettings points at a test folder; each run starts with an empty one.
            string registry = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono", "registry");
            if (!registry.StartsWith("/tmp/eldalia-tests-home/")) { throw new InvalidOperationException("the registry is outside the test folder: run the tests with tests.runsettings"); }
            if (Directory.Exists(registry)) Directory.Delete(registry, true);
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
            Environment.SetEnvironmentVariable("HOME", Folder);
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Starts from factory defaults, with the update address on this machine, and
        /// an uninitialised project.
        /// </summary>
        internal static void Reset()
        {
            // The static constructor has run on entering here; the settings types are first met
            // in ResetFile, which Mono compiles (and so initialises their paths) only when called.
            ResetFile();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ResetFile()
        {
            if (!JsonSettingsManager.SettingsFilePath.StartsWith(Folder)) { throw new InvalidOperationException("settings.json is outside the test folder"); }
            File.Delete(JsonSettingsManager.SettingsFilePath);
            JsonSettingsManager.Load();
            JsonSettingsManager.Settings.RevitSystem.UpdateManifestUrl = "http://127.0.0.1:9/latest.json";
            JsonSettingsManager.Save();
            ProjectSettings.Instance.Initialize(false);
        }
    }

    /// <summary>
    /// A plain seat for the tests: the add-in's RevitSeat needs Revit.
    /// </summary>
    internal class TestSeat : Seat
    {
        internal TestSeat(double inches, double perc = 0, double standard = 0, double endStandard = 0, bool hasEndStandard = false, bool isSharedStandard = false)
        {
            Width = inches / 12;
            Perc = perc;
            StandardWidth = standard;
            EndStandardWidth = endStandard;
            HasEndStandard = hasEndStandard;
            IsSharedStandard = isSharedStandard;
        }

        public override Seat Clone() => (Seat)MemberwiseClone();

        internal static IList<Seat> Sizes(params double[] inches) => inches.Select(i => (Seat)new TestSeat(i)).ToList();

        internal static string Inches(IEnumerable<Seat> seats) => string.Join(",", seats.Select(s => Math.Round(s.Width * 12)));
    }

    /// <summary>
    /// A plain row for the tests, taking its defaults from the user settings as RevitRow does.
    /// </summary>
    internal class TestRow : Row
    {
        internal TestRow(double length, RowParity parity, IList<Seat> sizes, PlanCalc planCalc) : base(length, parity, sizes, planCalc) { }
        internal TestRow(double length, IList<Seat> preBuiltSeats) : base(length, preBuiltSeats) { }

        internal IList<Seat> PlannedSeats => Seats;

        protected override void SetDefaults()
        {
            SetDefaultCalc(UserSettings.Instance.DefaultPlanCalc);
            SetDefaultSort(UserSettings.Instance.DefaultSortOrder);
        }

        public override bool PlaceSeats() => throw new NotSupportedException();
    }
}
