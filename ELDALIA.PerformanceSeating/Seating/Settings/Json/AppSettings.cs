/*
 * Holds the settings tree that JsonSettingsManager reads from and writes to settings.json.
 * AppSettings is the root, and each of its five properties is a plain data class for one section.
 * The classes carry only auto-properties with initial values, so a new AppSettings, as created
 * when the file is absent or unreadable, already holds every default. Enum properties are marked
 * with JsonStringEnumConverter so they appear in the file by member name rather than number,
 * matching the converter also registered in the manager's serializer options.
 */
using System.Text.Json.Serialization;

namespace ELDALIA.PerformanceSeating.Seating.Settings.Json
{
    public class AppSettings
    {
        /// <summary>
        /// Each section is created up front, and System.Text.Json runs the parameterless
        /// constructor before filling properties. A file that omits a section, for example one with
        /// no "UserDefaults" key, therefore still leaves that section non-null with its defaults.
        /// </summary>
        public RevitSystemData RevitSystem { get; set; } = new RevitSystemData();
        public RevitProjectData RevitProject { get; set; } = new RevitProjectData();
        public SystemData System { get; set; } = new SystemData();
        public ProjectDefaultsData ProjectDefaults { get; set; } = new ProjectDefaultsData();
        public UserDefaultsData UserDefaults { get; set; } = new UserDefaultsData();
    }

    /// <summary>
    /// Groups installation-wide values: licensing fields, update-check state and runtime switches.
    /// All start empty or false except the two with explicit values.
    /// </summary>
    public class RevitSystemData
    {
        // Licensing
        public string LicenseKey { get; set; } = string.Empty;
        public string InstanceId { get; set; } = string.Empty;
        public string InstallPublicKey { get; set; } = string.Empty;
        public string InstallSecretKey { get; set; } = string.Empty;
        public string InstallUid { get; set; } = string.Empty;
        public string InstallApiToken { get; set; } = string.Empty;

        // Update checker
        public string LastReportedVersion { get; set; } = string.Empty;
        /// <summary>
        /// The initial value is read from the static setting when the instance is constructed, so
        /// each new instance picks up whatever that setting holds at that moment; a value stored in
        /// the file replaces it on load.
        /// </summary>
        public string UpdateManifestUrl { get; set; } = Revit.ApplicationSettings.UpdateManifestUrl;

        // Runtime flags
        public bool VerboseLogging { get; set; } = false;
        public bool UseCustomPath { get; set; } = false;
        public bool UseFamilyInsertRotation { get; set; } = false;
        /// <summary>
        /// Starts as the text "[unlicensed]", unlike the other strings here, which start empty.
        /// </summary>
        public string License { get; set; } = "[unlicensed]";
        public string CustomPath { get; set; } = string.Empty;
        public string DismissedUpdateVersion { get; set; } = string.Empty;
    }

    /// <summary>
    /// Naming and line-style defaults applied inside a Revit project; the two colors are kept as
    /// comma-separated text and are not parsed in this class.
    /// </summary>
    public class RevitProjectData
    {
        public string DefaultView3DName { get; set; } = "SeatingView3D";
        public string DefaultLineStyleCenterDescriptor { get; set; } = "Center";
        public string DefaultLineStyleCenterColor { get; set; } = "255,128,0";
        public string DefaultLineStyleEndDescriptor { get; set; } = "End";
        public string DefaultLineStyleEndColor { get; set; } = "128,0,0";
        public int DefaultCenterLineStyleWeight { get; set; } = 2;
        public int DefaultLineStyleType { get; set; } = 1;
        public string DefaultLineStylePrefix { get; set; } = "-SeatRef-";
        public int DefaultEndLineStyleWeight { get; set; } = 2;
        public bool FamilyUpdateOn { get; set; } = true;
        public bool ProjectUpdateOn { get; set; } = true;
        public string ApplicationVersion { get; set; } = string.Empty;
    }

    /// <summary>
    /// Holds a single integer setting whose default is 3.
    /// </summary>
    public class SystemData
    {
        public int PlanRound { get; set; } = 3;
    }

    public class ProjectDefaultsData
    {
        // Enums serialized as strings
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public RowIdentifierSchemeType RowIdentifierSchemeType { get; set; }
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public SeatNumberSchemeType SeatNumberSchemeType { get; set; }
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public SeatNumberSequence SeatSequenceManual { get; set; }
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public SeatNumberSequence SeatSequenceOddEvenCenter { get; set; }
        public string VenueName { get; set; } = "Venue";
        public string VenueNameSeparator { get; set; } = "-";
        public string PlanAreaName { get; set; } = "Section";
        public string PlanAreaNameSeparator { get; set; } = "-";
        public string RowIdentifierExcludedCharacters { get; set; } = "IO";
        public int MaximumRowsAvailable { get; set; } = 72;
        public string FocusPointName { get; set; } = "Focus Point";
        public string FocusPointNameSeparator { get; set; } = "-";
        /// <summary>
        /// Start numbers and directions are set per numbering scheme. By default the odd sequence
        /// starts at 1 toward HouseRight and the even one at 2 toward HouseLeft, and the group
        /// scheme uses 101, 201 and 301 for house left, center and house right.
        /// </summary>
        public int SeatStartNumberManualSequential { get; set; } = 101;
        public int SeatStartNumberManualOdd { get; set; } = 1;
        public int SeatStartNumberManualEven { get; set; } = 2;
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public RowOrientation SeatNumberOrientationManualSequential { get; set; } = RowOrientation.HouseLeft;
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public RowOrientation SeatNumberOrientationManualOdd { get; set; } = RowOrientation.HouseRight;
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public RowOrientation SeatNumberOrientationManualEven { get; set; } = RowOrientation.HouseLeft;
        public int SeatStartNumberOddEvenCenter { get; set; } = 101;
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public RowOrientation SeatNumberOrientationOddEvenCenter { get; set; } = RowOrientation.HouseLeft;
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public SeatNumberSequence SeatSequenceOddEvenHL { get; set; } = SeatNumberSequence.Odd;
        public int SeatStartNumberOddEvenHL { get; set; } = 1;
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public RowOrientation SeatNumberOrientationOddEvenHL { get; set; } = RowOrientation.HouseRight;
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public SeatNumberSequence SeatSequenceOddEvenHR { get; set; } = SeatNumberSequence.Even;
        public int SeatStartNumberOddEvenHR { get; set; } = 2;
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public RowOrientation SeatNumberOrientationOddEvenHR { get; set; } = RowOrientation.HouseLeft;
        public int SeatStartNumberSequential { get; set; } = 1;
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public RowOrientation SeatNumberOrientationSequential { get; set; } = RowOrientation.HouseLeft;
        public int SeatStartNumberGroupCenter { get; set; } = 201;
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public RowOrientation SeatNumberOrientationGroupCenter { get; set; } = RowOrientation.HouseLeft;
        public int SeatStartNumberGroupHL { get; set; } = 101;
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public RowOrientation SeatNumberOrientationGroupHL { get; set; } = RowOrientation.HouseRight;
        public int SeatStartNumberGroupHR { get; set; } = 301;
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public RowOrientation SeatNumberOrientationGroupHR { get; set; } = RowOrientation.HouseLeft;
    }

    /// <summary>
    /// Per-user choices; the first three enums have no initializer and so start at Center, Closest
    /// and Left.
    /// </summary>
    public class UserDefaultsData
    {
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public RowAlignment DefaultRowAlignment { get; set; }
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public FloorPlaneDirection DefaultFloorDirection { get; set; }
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public StandardSide DefaultStandardSide { get; set; }
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public PlanCalc DefaultPlanCalc { get; set; } = PlanCalc.EvenDistribution;
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public RowElevation DefaultRowElevation { get; set; } = RowElevation.Floor;
        /// <summary>
        /// Written to the file as the name "BestFit"; the underlying value -1 only matters if the
        /// file holds a number, which the converter also accepts on read.
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public RowParity DefaultRowParity { get; set; } = RowParity.BestFit;
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public SortOrder DefaultSortOrder { get; set; } = SortOrder.LargeCenter;
        public double DefaultChairGap { get; set; } = 0.25;
        public double DefaultMaxFloorDistance { get; set; } = 8.0;
        /// <summary>
        /// Because ElevationCategory is a flags enum, a combined value such as Floors |
        /// GenericModels (3) is written as the names joined by a comma, "Floors, GenericModels",
        /// and is read back the same way.
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public ElevationCategory DefaultElevationCategories { get; set; } = ElevationCategory.Floors;
        public double DefaultMaxSeatMovement { get; set; } = 0.5;
        public bool AutoUpdateLocation { get; set; } = true;
    }
}
