/*
 * Holds per-project seating settings as one shared object whose public properties are serialized
 * to JSON in a fixed order. Each property getter chooses between the project's own stored value
 * and an application-wide default read from JsonSettingsManager.Settings.ProjectDefaults. The
 * static _initialized flag drives that choice. While it is false, every Get method returns the
 * default. After Initialize(true), each one returns its backing field unless the field holds that
 * type's unset marker: an empty string, '\0', 0 or null. The static SetDefault methods edit the
 * defaults and save them at once, and ResetToDefaults rewrites all of them and clears the flag
 * again.
 */
using ELDALIA.PerformanceSeating.Seating.Settings.Json;
using ELDALIA.PBUtils.PBLogger;
using System.Text.Json.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace ELDALIA.PerformanceSeating.Seating
{
    public class ProjectSettings
    {
        /// <summary>
        /// Project names start as string.Empty, which the getters treat as unset, so a new instance
        /// reports the default names even after initialization until a non-empty name is assigned.
        /// </summary>
        private string _venueName = string.Empty;
        private string _planAreaName = string.Empty;
        private string _focusPointName = string.Empty;

        /// <summary>
        /// Shared single instance. The constructor also stores itself here, so whichever
        /// ProjectSettings was constructed last is the one Instance and Initialize return.
        /// </summary>
        private static ProjectSettings _instance;
        /// <summary>
        /// Static, so calling Initialize on any instance switches the fallback for every property
        /// getter at once. While false, each Get method ignores the backing fields completely.
        /// </summary>
        private static bool _initialized = false;

        // We use backing storage fields here instead of the preset defaults when
        // settings are uninitialized,  because we do not want to stomp on the 
        // defaults when JSON deserialization occurs.

        // Venue
        private char _venueNameSeparator;

        // Plan Area
        private char _planAreaNameSeparator;

        // Focus Point
        private char _focusPointNameSeparator;

        // Rows
        private RowIdentifierSchemeType _rowIdentifierSchemeType;
        /// <summary>
        /// Null means unset for this field. An empty array counts as a real value and is returned
        /// as it is once initialized.
        /// </summary>
        private char[] _rowIdentifierExcludedCharacters;
        /// <summary>
        /// Zero means unset, so a project can never keep 0 here: the getter replaces it with the
        /// default.
        /// </summary>
        private int _maximumRowsAvailable;
        
        // Seats
        private SeatNumberSchemeType _seatNumberSchemeType;
        // Manual
        private SeatNumberSequence _seatNumberManualSequence;
        /// <summary>
        /// The start-number fields here and below share one rule: 0 is treated as unset, so an
        /// explicit start number of 0 reads back as the default value.
        /// </summary>
        private int _seatStartNumberManualSequential;
        private int _seatStartNumberManualOdd;
        private int _seatStartNumberManualEven;
        /// <summary>
        /// Orientation and sequence fields are enums with no unset marker. Once initialized, their
        /// stored value is returned even when it is just the enum's zero value left in a field that
        /// was never assigned.
        /// </summary>
        private RowOrientation _SeatNumberOrientationManualSequential;
        private RowOrientation _SeatNumberOrientationManualOdd;
        private RowOrientation _SeatNumberOrientationManualEven;
        // OddEven
        private SeatNumberSequence _seatSequenceOddEvenCenter;
        private int _seatStartNumberOddEvenCenter;
        private SeatNumberSequence _seatSequenceOddEvenHL;
        private int _seatStartNumberOddEvenHL;
        private SeatNumberSequence _seatSequenceOddEvenHR;
        private int _seatStartNumberOddEvenHR;
        private RowOrientation _seatNumberOrientationOddEvenCenter;
        private RowOrientation _SeatNumberOrientationOddEvenHL;
        private RowOrientation _seatNumberOrientationOddEvenHR;
        // Group
        private int _seatStartNumberSequential;
        private RowOrientation _SeatNumberOrientationSequential;
        private int _seatStartNumberGroupCenter;
        private int _seatStartNumberGroupHL;
        private int _seatStartNumberGroupHR;
        private RowOrientation _SeatNumberOrientationGroupCenter;
        private RowOrientation _SeatNumberOrientationGroupHL;
        private RowOrientation _SeatNumberOrientationGroupHR;


        /// <summary>
        /// Creates the shared instance on first read, and later reads return that same object. It
        /// is only replaced if another instance is constructed, because the constructor overwrites
        /// _instance.
        /// </summary>
        public static ProjectSettings Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ProjectSettings();
                }

                return _instance;
            }
        }

        /// <summary>
        /// True after SetSchemaInvalid and false after SetSchemaValid, and false for a new
        /// instance. It has a public getter and no JsonIgnore, so it is part of the serialized
        /// property set.
        /// </summary>
        public bool SchemaInvalid { get; private set; }

        // Venue
        [JsonPropertyOrder(1)]
        public string VenueName
        {
            // Every settings property follows this pattern: the getter goes through a Get method
            // that may substitute a default, while the setter writes straight to the backing
            // field. So a value read back is not always the value written; for example, after
            // VenueName = "" a read returns Defaults.VenueName.
            get => GetVenueName(); 
            set => _venueName = value; 
        }
        [JsonPropertyOrder(2)]
        public char VenueNameSeparator
        { 
            get => GetVenueNameSeparator(); 
            set => _venueNameSeparator = value; 
        }

        // Plan Area
        [JsonPropertyOrder(3)]
        public string PlanAreaName
        {
            get => GetPlanAreaName(); 
            set => _planAreaName = value; 
        }

        [JsonPropertyOrder(4)]
        public char PlanAreaNameSeparator
        { 
            get => GetPlanAreaNameSeparator(); 
            set => _planAreaNameSeparator = value; 
        }

        // Focus Point
        [JsonPropertyOrder(5)]
        public string FocusPointName
        { 
            get => GetFocusPointName(); 
            set => _focusPointName = value; 
        }

        [JsonPropertyOrder(6)]
        public char FocusPointNameSeparator
        { 
            get => GetFocusPointNameSeparator(); 
            set => _focusPointNameSeparator = value; 
        }

        // Rows
        [JsonPropertyOrder(7)]
        public RowIdentifierSchemeType RowIdentifierSchemeType 
        { 
            get => GetRowIdentifierSchemeType(); 
            set => _rowIdentifierSchemeType = value; 
        }

        /// <summary>
        /// Not backed by a field or a default. It is filled once in the constructor and its setter
        /// is private.
        /// </summary>
        [JsonPropertyOrder(8)]
        public RowIdentifierScheme DefaultRowIdentifierScheme { get; private set; }

        [JsonPropertyOrder(9)]
        [JsonConverter(typeof(CharArrayJsonConverter))]
        public char[] RowIdentifierExcludedCharacters 
        { 
            // Assigning null brings back the fallback to the defaults string even after
            // initialization; assigning an empty array does not.
            get => GetRowIdentifierExcludedCharacters(); 
            set => _rowIdentifierExcludedCharacters = value; 
        }

        [JsonPropertyOrder(10)]
        public int MaximumRowsAvailable
        {
            get => GetMaximumRowsAvailable();
            set => _maximumRowsAvailable = value;
        }

        // Seats
        [JsonPropertyOrder(11)]
        public SeatNumberSchemeType SeatNumberSchemeType 
        { 
            // Assigning through this setter has no visible effect until Initialize(true), because
            // the getter ignores the field while uninitialized.
            get => GetSeatNumberSchemeType(); 
            set => _seatNumberSchemeType = value; 
        }

        /// <summary>
        /// Computed on every read from the effective SeatNumberSchemeType, so it follows the same
        /// default fallback. JsonIgnore keeps it out of the project JSON.
        /// </summary>
        [JsonIgnore]
        public SeatNumberScheme CurrentSeatNumberScheme => GetCurrentSeatNumberScheme();

        // Manual
        [JsonPropertyOrder(12)]
        public SeatNumberSequence SeatNumberManualSequence
        {
            get => GetSeatNumberManualSequence();
            set => _seatNumberManualSequence = value;
        }

        [JsonPropertyOrder(13)]
        public int SeatStartNumberManualSequential
        {
            get => GetSeatStartNumberManualSequential();
            set => _seatStartNumberManualSequential = value;
        }

        [JsonPropertyOrder(14)]
        public int SeatStartNumberManualOdd
        {
            get => GetSeatStartNumberManualOdd();
            set => _seatStartNumberManualOdd = value;
        }

        [JsonPropertyOrder(15)]
        public int SeatStartNumberManualEven
        {
            get => GetSeatStartNumberManualEven();
            set => _seatStartNumberManualEven = value;
        }

        [JsonPropertyOrder(16)]
        public RowOrientation SeatNumberOrientationManualSequential
        {
            get => GetSeatNumberOrientationManualSequential();
            set => _SeatNumberOrientationManualSequential = value;
        }

        [JsonPropertyOrder(17)]
        public RowOrientation SeatNumberOrientationManualOdd
        {
            get => GetSeatNumberOrientationManualOdd();
            set => _SeatNumberOrientationManualOdd = value;
        }

        [JsonPropertyOrder(18)]
        public RowOrientation SeatNumberOrientationManualEven
        {
            get => GetSeatNumberOrientationManualEven();
            set => _SeatNumberOrientationManualEven = value;
        }

        // OddEven
        [JsonPropertyOrder(19)]
        public SeatNumberSequence SeatSequenceOddEvenCenter
        {
            get => GetSeatSequenceOddEvenCenter();
            set => _seatSequenceOddEvenCenter = value;
        }

        [JsonPropertyOrder(20)]
        public int SeatStartNumberOddEvenCenter
        {
            get => GetSeatStartNumberOddEvenCenter();
            set => _seatStartNumberOddEvenCenter = value;
        }

        [JsonPropertyOrder(21)]
        public SeatNumberSequence SeatSequenceOddEvenHL
        {
            get => GetSeatSequenceOddEvenHL();
            set => _seatSequenceOddEvenHL = value;
        }
        [JsonPropertyOrder(22)]
        public int SeatStartNumberOddEvenHL
        {
            get => GetSeatStartNumberOddEvenHL();
            set => _seatStartNumberOddEvenHL = value;
        }

        [JsonPropertyOrder(23)]
        public SeatNumberSequence SeatSequenceOddEvenHR
        {
            get => GetSeatSequenceOddEvenHR();
            set => _seatSequenceOddEvenHR = value;
        }

        [JsonPropertyOrder(24)]
        public int SeatStartNumberOddEvenHR
        {
            get => GetSeatStartNumberOddEvenHR();
            set => _seatStartNumberOddEvenHR = value;
        }

        [JsonPropertyOrder(25)]
        public RowOrientation SeatNumberOrientationOddEvenCenter
        {
            get => GetSeatNumberOrientationOddEvenCenter();
            set => _seatNumberOrientationOddEvenCenter = value;
        }

        [JsonPropertyOrder(26)]
        public RowOrientation SeatNumberOrientationOddEvenHL
        {
            get => GetSeatNumberOrientationOddEvenHL();
            set => _SeatNumberOrientationOddEvenHL = value;
        }

        [JsonPropertyOrder(27)]
        public RowOrientation SeatNumberOrientationOddEvenHR
        {
            get => GetSeatNumberOrientationOddEvenHR();
            set => _seatNumberOrientationOddEvenHR = value;
        }

        // Group
        [JsonPropertyOrder(28)]
        public int SeatStartNumberSequential
        {
            get => GetSeatStartNumberSequential();
            set => _seatStartNumberSequential = value;
        }

        [JsonPropertyOrder(29)]
        public RowOrientation SeatNumberOrientationSequential
        {
            get => GetSeatNumberOrientationSequential();
            set => _SeatNumberOrientationSequential = value;
        }

        [JsonPropertyOrder(30)]
        public int SeatStartNumberGroupCenter
        {
            get => GetSeatStartNumberGroupCenter(); 
            set => _seatStartNumberGroupCenter = value; 
        }

        [JsonPropertyOrder(31)]
        public int SeatStartNumberGroupHL
        {
            get => GetSeatStartNumberGroupHL();
            set => _seatStartNumberGroupHL = value;
        }

        [JsonPropertyOrder(32)]
        public int SeatStartNumberGroupHR
        {
            get => GetSeatStartNumberGroupHR();
            set => _seatStartNumberGroupHR = value; 
        }

        [JsonPropertyOrder(33)]
        public RowOrientation SeatNumberOrientationGroupCenter
        {
            get => GetSeatNumberOrientationGroupCenter(); 
            set => _SeatNumberOrientationGroupCenter = value; 
        }

        [JsonPropertyOrder(34)]
        public RowOrientation SeatNumberOrientationGroupHL
        {
            get => GetSeatNumberOrientationGroupHL(); 
            set => _SeatNumberOrientationGroupHL = value; 
        }

        [JsonPropertyOrder(35)]
        public RowOrientation SeatNumberOrientationGroupHR
        {
            get => GetSeatNumberOrientationGroupHR();
            set => _SeatNumberOrientationGroupHR = value;
        }

        /// <summary>
        /// Private constructor: code outside this class gets the object through Instance.
        /// </summary>
        private ProjectSettings()
        {
            _instance = this;
            // Computed once per instance; later changes to RowIdentifierSchemeType do not refresh
            // this property.
            DefaultRowIdentifierScheme = RowIdentifierScheme.GetDefaultRowIdentifierScheme();
        }

        /// <summary>
        /// Every fallback reads this object and every SetDefault method writes it. A default change
        /// is therefore seen at once by uninitialized getters and by getters whose field holds its
        /// unset marker.
        /// </summary>
        private static ProjectDefaultsData Defaults => JsonSettingsManager.Settings.ProjectDefaults;
    
        /// <summary>
        /// Converts string to char, if the string is empty, return `-`
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private static char ToChar(string s) => !string.IsNullOrEmpty(s) ? s[0] : '-';

        #region Property Getters

        //============================
        // Venue
        //============================

        private string GetVenueName()
        {
            // Once initialized, only the exact empty string triggers the fallback; any other
            // value, including whitespace, is returned unchanged.
            if (!_initialized || _venueName == string.Empty)
            {
                return Defaults.VenueName;
            }

            return _venueName;
        }

        private char GetVenueNameSeparator()
        {
            // A separator field of '\0' counts as unset. The default is stored as a string, and
            // ToChar keeps only its first character, or '-' when that string is null or empty. For
            // example, a default of "::" yields ':'.
            if (!_initialized || _venueNameSeparator == 0)
            {
                return ToChar(Defaults.VenueNameSeparator);
            }

            return _venueNameSeparator;
        }

        //============================
        // Plan Area
        //============================

        private string GetPlanAreaName()
        {
            if (!_initialized || _planAreaName == string.Empty)
            {
                return Defaults.PlanAreaName;
            }

            return _planAreaName;
        }

        private char GetPlanAreaNameSeparator()
        {
            if (!_initialized || _planAreaNameSeparator == 0)
            {
                return ToChar(Defaults.PlanAreaNameSeparator);
            }

            return _planAreaNameSeparator;
        }

        //============================
        // Focus Point
        //============================

        private string GetFocusPointName()
        {
            if (!_initialized || _focusPointName == string.Empty)
            {
                return Defaults.FocusPointName;
            }

            return _focusPointName;
        }

        private char GetFocusPointNameSeparator()
        {
            if (!_initialized || _focusPointNameSeparator == 0)
            {
                return ToChar(Defaults.FocusPointNameSeparator);
            }

            return _focusPointNameSeparator;
        }

        //============================
        // Row
        //============================

        private RowIdentifierSchemeType GetRowIdentifierSchemeType()
        {
            // Enum getters like this one fall back only while uninitialized. Afterwards the stored
            // field wins, including its zero value if nothing ever assigned it.
            if (!_initialized)
            {
                return Defaults.RowIdentifierSchemeType;
            }

            return _rowIdentifierSchemeType;
        }

        private char[] GetRowIdentifierExcludedCharacters()
        {
            // The defaults keep excluded characters as one string, so this fallback converts it on
            // every call and returns a new array each time. For example, "I, O" becomes ['I',
            // 'O'].
            if (!_initialized || _rowIdentifierExcludedCharacters == null)
            {
                return ConvertStringToCharArray(Defaults.RowIdentifierExcludedCharacters);
            }

            return _rowIdentifierExcludedCharacters;
        }

        private int GetMaximumRowsAvailable()
        {
            // Falls back on 0 as well as when uninitialized. A project JSON without this property
            // leaves the field at 0, so the getter returns the default, which is 72 after
            // ResetToDefaults.
            if (!_initialized || _maximumRowsAvailable == 0)
            {
                return Defaults.MaximumRowsAvailable;
            }
            return _maximumRowsAvailable;
        }

        //============================
        // Seat
        //============================

        private SeatNumberSchemeType GetSeatNumberSchemeType()
        {
            // Before initialization this result, and so CurrentSeatNumberScheme, always follows
            // Defaults.SeatNumberSchemeType, whatever was assigned to the property.
            if (!_initialized)
            {
                return Defaults.SeatNumberSchemeType;
            }

            return _seatNumberSchemeType;
        }

        //============================
        // Seat - Manual
        //============================

        private SeatNumberSequence GetSeatNumberManualSequence()
        {
            // The defaults call this value SeatSequenceManual, while the property is
            // SeatNumberManualSequence; both refer to the same setting.
            if (!_initialized)
            {
                return Defaults.SeatSequenceManual;
            }

            return _seatNumberManualSequence;
        }
 
        private int GetSeatStartNumberManualSequential()
        {
            // Both 0 and the uninitialized state yield the manual sequential default, which is 101
            // after ResetToDefaults.
            if (!_initialized || _seatStartNumberManualSequential == 0)
            {
                return Defaults.SeatStartNumberManualSequential;
            }

            return _seatStartNumberManualSequential;
        }

        private int GetSeatStartNumberManualOdd()
        {
            if (!_initialized || _seatStartNumberManualOdd == 0)
            {
                return Defaults.SeatStartNumberManualOdd;
            }

            return _seatStartNumberManualOdd;
        }

        private int GetSeatStartNumberManualEven()
        {
            if (!_initialized || _seatStartNumberManualEven == 0)
            {
                return Defaults.SeatStartNumberManualEven;
            }

            return _seatStartNumberManualEven;
        }

        //============================
        // Seat - Odd/Even
        //============================

        private SeatNumberSequence GetSeatSequenceOddEvenCenter()
        {
            // Sequence values are enums, so unlike the start number beside them they have no unset
            // marker once initialized.
            if (!_initialized)
            {
                return Defaults.SeatSequenceOddEvenCenter;
            }
            return _seatSequenceOddEvenCenter;
        }

        private int GetSeatStartNumberOddEvenCenter()
        {
            if (!_initialized || _seatStartNumberOddEvenCenter == 0)
            {
                return Defaults.SeatStartNumberOddEvenCenter;
            }

            return _seatStartNumberOddEvenCenter;
        }

        private SeatNumberSequence GetSeatSequenceOddEvenHL()
        {
            if (!_initialized)
            {
                return Defaults.SeatSequenceOddEvenHL;
            }

            return _seatSequenceOddEvenHL;
        }

        private int GetSeatStartNumberOddEvenHL()
        {
            if (!_initialized || _seatStartNumberOddEvenHL == 0)
            {
                return Defaults.SeatStartNumberOddEvenHL;
            }

            return _seatStartNumberOddEvenHL;
        }

        private SeatNumberSequence GetSeatSequenceOddEvenHR()
        {
            if (!_initialized)
            {
                return Defaults.SeatSequenceOddEvenHR;
            }

            return _seatSequenceOddEvenHR;
        }

        private int GetSeatStartNumberOddEvenHR()
        {
            if (!_initialized || _seatStartNumberOddEvenHR == 0)
            {
                return Defaults.SeatStartNumberOddEvenHR;
            }

            return _seatStartNumberOddEvenHR;
        }

        private RowOrientation GetSeatNumberOrientationOddEvenCenter()
        {
            if (!_initialized)
            {
                return Defaults.SeatNumberOrientationOddEvenCenter;
            }

            return _seatNumberOrientationOddEvenCenter;
        }

        private RowOrientation GetSeatNumberOrientationOddEvenHL()
        {
            if (!_initialized)
            {
                return Defaults.SeatNumberOrientationOddEvenHL;
            }

            return _SeatNumberOrientationOddEvenHL;
        }

        private RowOrientation GetSeatNumberOrientationOddEvenHR()
        {
            if (!_initialized)
            {
                return Defaults.SeatNumberOrientationOddEvenHR;
            }

            return _seatNumberOrientationOddEvenHR;
        }

        //============================
        // Seat - Manual
        //============================

        private RowOrientation GetSeatNumberOrientationManualSequential()
        {
            // These manual orientation getters sit after the odd/even ones here, but they back the
            // properties with JsonPropertyOrder 16 to 18.
            if (!_initialized)
            {
                return Defaults.SeatNumberOrientationManualSequential;
            }

            return _SeatNumberOrientationManualSequential;
        }

        private RowOrientation GetSeatNumberOrientationManualOdd()
        {
            if (!_initialized)
            {
                return Defaults.SeatNumberOrientationManualOdd;
            }

            return _SeatNumberOrientationManualOdd;
        }

        private RowOrientation GetSeatNumberOrientationManualEven()
        {
            if (!_initialized)
            {
                return Defaults.SeatNumberOrientationManualEven;
            }

            return _SeatNumberOrientationManualEven;
        }

        //============================
        // Seat - Sequential
        //============================

        private int GetSeatStartNumberSequential()
        {
            // After ResetToDefaults the default here is 1, unlike the 101 used by the manual
            // sequential and odd/even center start numbers.
            if (!_initialized || _seatStartNumberSequential == 0)
            {
                return Defaults.SeatStartNumberSequential;
            }

            return _seatStartNumberSequential;
        }

        private RowOrientation GetSeatNumberOrientationSequential()
        {
            if (!_initialized)
            {
                return Defaults.SeatNumberOrientationSequential;
            }

            return _SeatNumberOrientationSequential;
        }

        //============================
        // Seat - Group
        //============================

        private int GetSeatStartNumberGroupCenter()
        {
            // After ResetToDefaults the group start numbers default to 101 for HL, 201 for center
            // and 301 for HR. Each falls back on its own, so setting only one of them keeps the
            // other two at their defaults.
            if (!_initialized || _seatStartNumberGroupCenter == 0)
            {
                return Defaults.SeatStartNumberGroupCenter;
            }

            return _seatStartNumberGroupCenter;
        }

        private int GetSeatStartNumberGroupHL()
        {
            if (!_initialized || _seatStartNumberGroupHL == 0)
            {
                return Defaults.SeatStartNumberGroupHL;
            }

            return _seatStartNumberGroupHL;
        }

        private int GetSeatStartNumberGroupHR()
        {
            if (!_initialized || _seatStartNumberGroupHR == 0)
            {
                return Defaults.SeatStartNumberGroupHR;
            }

            return _seatStartNumberGroupHR;
        }

        private RowOrientation GetSeatNumberOrientationGroupCenter()
        {
            if (!_initialized)
            {
                return Defaults.SeatNumberOrientationGroupCenter;
            }

            return _SeatNumberOrientationGroupCenter;
        }

        private RowOrientation GetSeatNumberOrientationGroupHL()
        {
            if (!_initialized)
            {
                return Defaults.SeatNumberOrientationGroupHL;
            }

            return _SeatNumberOrientationGroupHL;
        }

        private RowOrientation GetSeatNumberOrientationGroupHR()
        {
            if (!_initialized)
            {
                return Defaults.SeatNumberOrientationGroupHR;
            }

            return _SeatNumberOrientationGroupHR;
        }
        #endregion Property Getters

        /// <summary>
        /// Reads SeatNumberSchemeType through the public property rather than the field, so it gets
        /// the same fallback as any other caller.
        /// </summary>
        private SeatNumberScheme GetCurrentSeatNumberScheme()
        {
            return SeatNumberScheme.GetSeatNumberScheme(SeatNumberSchemeType);
        }

        #region Schema
        // SchemaInvalid will be set to TRUE when ProjectSettings are deserialized.
        
        // When SchemaInvalid is TRUE, it means that we have just loaded data from 
        // a JSONverion 8+ project file (old format).
        // Now is the time to upgrade the settings to version 9 (new format) because
        // of the structural change. Just re-save to upgrade.
        
        // When SchemaInvalid is FALSE, it means that we have just loaded data from  
        // a JSONversion 9+ project file (new format). 
        // Now is the time to initialize project settings, because we know
        // everything will work correctly because of the consistent structure.

        public void SetSchemaValid()
        {
            // Only clears the flag and logs at verbose level; nothing here re-saves or converts
            // any setting.
            SchemaInvalid = false;
            LogCommands.LogVerbose("ProjectSettingsSchema - Schema Valid Reset");
        }
        /// <summary>
        /// Raises the flag and logs; the reaction to it lies with whoever reads SchemaInvalid.
        /// </summary>
        public void SetSchemaInvalid()
        {
            SchemaInvalid = true;
            LogCommands.LogVerbose("ProjectSettingsSchema - Invalid Schema");
        }
        #endregion Schema

        /// <summary>
        /// Sets the static flag that every Get method checks, then returns the shared instance
        /// rather than this. Because construction stores each new object in _instance, the two are
        /// the same object unless another instance was created after this one.
        /// </summary>
        public ProjectSettings Initialize(bool value)
        {
            _initialized = value;
            return _instance;
        }

        /// <summary>
        /// Writes a fixed set of factory values into the defaults store, then clears _initialized,
        /// so every getter reports these values until Initialize(true) is called again. Each
        /// SetDefault call saves on its own, so JsonSettingsManager.Save runs once per value, 34
        /// times in all.
        /// </summary>
        public static void ResetToDefaults()
        {
            SetDefaultVenueName("Venue");
            SetDefaultVenueNameSeparator('-');
            SetDefaultPlanAreaName("Section");
            SetDefaultPlanAreaNameSeparator('-');
            SetDefaultFocusPointName("Focus Point");
            SetDefaultFocusPointNameSeparator('-');
            SetDefaultRowIdentifierSchemeType(RowIdentifierSchemeType.TraditionalLetters);
            // Stored as the string "IO" by SetDefaultRowIdentifierExcludedCharacters and turned
            // back into ['I', 'O'] by the getter.
            SetDefaultRowIdentifierExcludedCharacters(new char[] { 'I', 'O' });
            SetDefaultMaximumRowsAvailable(72);
            SetDefaultSeatNumberSchemeType(SeatNumberSchemeType.NumericalEvenOdd);
            SetDefaultSeatNumberManualSequence(SeatNumberSequence.Sequential);
            SetDefaultSeatStartNumberManualSequential(101);
            SetDefaultSeatStartNumberManualEven(2);
            SetDefaultSeatStartNumberManualOdd(1);
            SetDefaultSeatSequenceOddEvenCenter(SeatNumberSequence.Sequential);
            SetDefaultSeatStartNumberOddEvenCenter(101);
            SetDefaultSeatSequenceOddEvenHL(SeatNumberSequence.Odd);
            SetDefaultSeatStartNumberOddEvenHL(1);
            SetDefaultSequenceOddEvenHR(SeatNumberSequence.Even);
            SetDefaultSeatStartNumberOddEvenHR(2);
            SetDefaultSeatNumberOrientationOddEvenCenter(RowOrientation.HouseLeft);
            SetDefaultSeatNumberOrientationOddEvenHL(RowOrientation.HouseRight);
            SetDefaultSeatNumberOrientationOddEvenHR(RowOrientation.HouseLeft);
            SetDefaultSeatNumberOrientationManualSequential(RowOrientation.HouseLeft);
            SetDefaultSeatNumberOrientationManualOdd(RowOrientation.HouseRight);
            SetDefaultSeatNumberOrientationManualEven(RowOrientation.HouseLeft);
            SetDefaultSeatStartNumberSequential(1);
            SetDefaultSeatNumberOrientationSequential(RowOrientation.HouseLeft);
            SetDefaultSeatStartNumberGroupCenter(201);
            SetDefaultSeatStartNumberGroupHL(101);
            SetDefaultSeatStartNumberGroupHR(301);
            SetDefaultSeatNumberOrientationGroupCenter(RowOrientation.HouseLeft);
            SetDefaultSeatNumberOrientationGroupHL(RowOrientation.HouseRight);
            SetDefaultSeatNumberOrientationGroupHR(RowOrientation.HouseLeft);
            // Cleared last so that getters now read the defaults just written. The backing fields
            // are not cleared, so their project values come back as soon as Initialize(true) is
            // called.
            _initialized = false;
        }

        #region Default Setters
        //============================
        // Venue
        //============================
        public static void SetDefaultVenueName(string value) 
        {
            // Each SetDefault method writes one value into the shared defaults object and saves
            // the whole settings file immediately. The value is stored exactly as given, so an
            // empty name becomes the default that empty project names fall back to.
            Defaults.VenueName = value;
            JsonSettingsManager.Save();
        }
        public static void SetDefaultVenueNameSeparator(char value) 
        {   
            // Separators are stored as one-character strings: '-' becomes "-", and ToChar turns it
            // back into '-' on read.
            Defaults.VenueNameSeparator = value.ToString();
            JsonSettingsManager.Save();
        }

        //============================
        // Plan Area
        //============================
        public static void SetDefaultPlanAreaName(string value) 
        { 
            Defaults.PlanAreaName = value;
            JsonSettingsManager.Save();
        }
        public static void SetDefaultPlanAreaNameSeparator(char value)
        { 
            Defaults.PlanAreaNameSeparator = value.ToString();
            JsonSettingsManager.Save();
        }

        //============================
        // Focus Point
        //============================
        public static void SetDefaultFocusPointName(string value)
        { 
            Defaults.FocusPointName = value;
            JsonSettingsManager.Save();
        }
        public static void SetDefaultFocusPointNameSeparator(char value)
        {            
            Defaults.FocusPointNameSeparator = value.ToString();
            JsonSettingsManager.Save();
        }

        //============================
        // Rows
        //============================
        public static void SetDefaultRowIdentifierSchemeType(RowIdentifierSchemeType value)
        {
            Defaults.RowIdentifierSchemeType = value;
            JsonSettingsManager.Save();
        }
        public static void SetDefaultRowIdentifierExcludedCharacters(char[] characters)
        {
            // Joins the array into one string with no separator, so {'I', 'O'} becomes "IO";
            // ConvertStringToCharArray reverses this on read.
            Defaults.RowIdentifierExcludedCharacters = new string(characters);
            JsonSettingsManager.Save();
        }
        public static void SetDefaultMaximumRowsAvailable(int value) 
        {
            Defaults.MaximumRowsAvailable = value;
            JsonSettingsManager.Save();
        }

        //============================
        // Seats
        //============================
        public static void SetDefaultSeatNumberSchemeType(SeatNumberSchemeType value)
        { 
            // Also changes CurrentSeatNumberScheme for any uninitialized project, since that
            // scheme is looked up from this type on every read.
            Defaults.SeatNumberSchemeType = value;
            JsonSettingsManager.Save();
        }

        //============================
        // Manual
        //============================
        public static void SetDefaultSeatNumberManualSequence(SeatNumberSequence value)
        {
            Defaults.SeatSequenceManual = value;
            JsonSettingsManager.Save();
        }
        public static void SetDefaultSeatStartNumberManualSequential(int value)
        { 
            Defaults.SeatStartNumberManualSequential = value;
            JsonSettingsManager.Save();
        }
        public static void SetDefaultSeatStartNumberManualOdd(int value) 
        { 
            Defaults.SeatStartNumberManualOdd = value;
            JsonSettingsManager.Save();
        }
        public static void SetDefaultSeatStartNumberManualEven(int value) 
        { 
            Defaults.SeatStartNumberManualEven = value;
            JsonSettingsManager.Save();
        }

        //============================
        // Odd/Even
        //============================

        /// OE-Hor
        public static void SetDefaultSeatSequenceOddEvenCenter(SeatNumberSequence value) 
        { 
            Defaults.SeatSequenceOddEvenCenter = value;
            JsonSettingsManager.Save();
        }
        public static void SetDefaultSeatStartNumberOddEvenCenter(int value) 
        { 
            Defaults.SeatStartNumberOddEvenCenter = value;
            JsonSettingsManager.Save();
        }

        /// OE-HL
        public static void SetDefaultSeatSequenceOddEvenHL(SeatNumberSequence value) 
        { 
            Defaults.SeatSequenceOddEvenHL = value;
            JsonSettingsManager.Save();
        }
        public static void SetDefaultSeatStartNumberOddEvenHL(int value) 
        { 
            Defaults.SeatStartNumberOddEvenHL = value;
            JsonSettingsManager.Save();
        }
    
        /// OE-HR
        public static void SetDefaultSequenceOddEvenHR(SeatNumberSequence value) 
        {  
            Defaults.SeatSequenceOddEvenHR = value;
            JsonSettingsManager.Save();
        }
        public static void SetDefaultSeatStartNumberOddEvenHR(int value) 
        {  
            Defaults.SeatStartNumberOddEvenHR = value;
            JsonSettingsManager.Save();
        }

        /// OE-COMMON
        public static void SetDefaultSeatNumberOrientationOddEvenCenter(RowOrientation value) 
        {  
            Defaults.SeatNumberOrientationOddEvenCenter = value;
            JsonSettingsManager.Save();
        }
        public static void SetDefaultSeatNumberOrientationOddEvenHL(RowOrientation value) 
        { 
            Defaults.SeatNumberOrientationOddEvenHL = value;
            JsonSettingsManager.Save();
        }
        public static void SetDefaultSeatNumberOrientationOddEvenHR(RowOrientation value) 
        { 
            Defaults.SeatNumberOrientationOddEvenHR = value;
            JsonSettingsManager.Save();
        }

        //============================
        // Manual
        //============================
        public static void SetDefaultSeatNumberOrientationManualSequential(RowOrientation value) 
        {  
            Defaults.SeatNumberOrientationManualSequential = value;
            JsonSettingsManager.Save();
        }
        public static void SetDefaultSeatNumberOrientationManualOdd(RowOrientation value) 
        { 
            Defaults.SeatNumberOrientationManualOdd = value;
            JsonSettingsManager.Save();
        }
        public static void SetDefaultSeatNumberOrientationManualEven(RowOrientation value)
        {  
            Defaults.SeatNumberOrientationManualEven = value;
            JsonSettingsManager.Save();
        }

        //============================
        // Sequential
        //============================
        public static void SetDefaultSeatStartNumberSequential(int value)
        { 
            Defaults.SeatStartNumberSequential = value;
            JsonSettingsManager.Save();
        }
        public static void SetDefaultSeatNumberOrientationSequential(RowOrientation value)
        { 
            Defaults.SeatNumberOrientationSequential = value;
            JsonSettingsManager.Save();
        }

        //============================
        // Group
        //============================
        public static void SetDefaultSeatStartNumberGroupCenter(int value) 
        { 
            Defaults.SeatStartNumberGroupCenter = value;
            JsonSettingsManager.Save();
        }
        public static void SetDefaultSeatStartNumberGroupHL(int value)
        { 
            Defaults.SeatStartNumberGroupHL = value;
            JsonSettingsManager.Save();
        }
        public static void SetDefaultSeatStartNumberGroupHR(int value) 
        { 
            Defaults.SeatStartNumberGroupHR = value;
            JsonSettingsManager.Save();
        }
        public static void SetDefaultSeatNumberOrientationGroupCenter(RowOrientation value)
        { 
            Defaults.SeatNumberOrientationGroupCenter = value;
            JsonSettingsManager.Save();
        }
        public static void SetDefaultSeatNumberOrientationGroupHL(RowOrientation value) 
        { 
            Defaults.SeatNumberOrientationGroupHL = value;
            JsonSettingsManager.Save();
        }
        public static void SetDefaultSeatNumberOrientationGroupHR(RowOrientation value) 
        { 
            Defaults.SeatNumberOrientationGroupHR = value;
            JsonSettingsManager.Save();
        }
        #endregion Default Setters

        /// <summary>
        /// Used only for the excluded-characters fallback. Commas and spaces are removed before the
        /// string is split, so both "IO" and "I, O" give ['I', 'O'], and a comma or space stored in
        /// the defaults never comes back as an excluded character. A null string throws
        /// NullReferenceException at the first Replace.
        /// </summary>
        private char[] ConvertStringToCharArray(string value)
        {
            value = value.Replace(",", string.Empty);
            value = value.Replace(" ", string.Empty);
            // Characters keep their original order and duplicates stay, so "IOI" gives ['I', 'O',
            // 'I'].
            return value.ToCharArray();
        }
    }
}
