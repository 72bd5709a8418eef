/*
 * Builds seat-numbering schemes from project settings, each pairing a SeatNumberSchemeType with
 * the SeatNumberSchemeData parts that type uses. Both Populate overloads and GetSeatNumberScheme
 * go through the private Initialize methods, which read ProjectSettings.Instance at call time and
 * return new objects, so no two callers share a scheme. GetManualStartingNumber then reads the
 * start number of whichever manual part ManualSequence selects.
 */
using ELDALIA.PBUtils;
using System.Collections.ObjectModel;
using ELDALIA.PerformanceSeating;

namespace ELDALIA.PerformanceSeating.Seating
{
    /// <summary>
    /// Only the parts that belong to SchemeType are filled in; the other SeatNumberSchemeData
    /// properties stay null.
    /// </summary>
    public class SeatNumberScheme : BaseModelData
    {
        #region Properties
        /// <summary>
        /// Backing field for Description, whose setter calls OnPropertyChanged; the other
        /// properties are auto-properties with no such call.
        /// </summary>
        private string _description;
        public SeatNumberSchemeType SchemeType { get; set; }
        /// <summary>
        /// CenterScheme, HLScheme and HRScheme are filled by the even-odd and sequential-groups
        /// types.
        /// </summary>
        public SeatNumberSchemeData CenterScheme { get; set; }
        public SeatNumberSchemeData HLScheme { get; set; }
        public SeatNumberSchemeData HRScheme { get; set; }
        /// <summary>
        /// SequentialScheme is filled by the sequential and manual types; OddScheme and EvenScheme
        /// are filled only by the manual type.
        /// </summary>
        public SeatNumberSchemeData SequentialScheme { get; set; }
        public SeatNumberSchemeData OddScheme { get; set; }
        public SeatNumberSchemeData EvenScheme { get; set; }
        /// <summary>
        /// Set only by the manual initialiser; elsewhere it keeps the enum's default value, and
        /// GetManualStartingNumber reads it without checking SchemeType.
        /// </summary>
        public SeatNumberSequence ManualSequence { get; set; }
        /// <summary>
        /// Each initialiser sets this to a fixed label; the parameterless constructor leaves it
        /// null.
        /// </summary>
        public string Description { get => _description; set { _description = value; OnPropertyChanged(nameof(Description)); } }
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves every part null and SchemeType at its default value until an initialiser or
        /// caller sets them.
        /// </summary>
        public SeatNumberScheme() { }
        #endregion

        #region Static Functions
        /// <summary>
        /// Returns all four schemes in a fixed order (even-odd, sequential, sequential groups, then
        /// manual), each freshly built from current settings.
        /// </summary>
        public static ObservableCollection<SeatNumberScheme> Populate()
        {
            return new ObservableCollection<SeatNumberScheme>()
            {
                InitializeNumericalEvenOddScheme(),
                InitializeNumericalSequentialScheme(),
                InitializeNumericalSequentialGroupScheme(),
                InitializeManualScheme()
            };
        }
        /// <summary>
        /// The manual scheme is always added after the chosen one, so the list holds two items for
        /// a known type and only the manual one otherwise.
        /// </summary>
        public static ObservableCollection<SeatNumberScheme> Populate(SeatNumberSchemeType schemeType)
        {
            ObservableCollection<SeatNumberScheme> list = new ObservableCollection<SeatNumberScheme>();
            // No case handles Manual, so passing Manual adds nothing here and the result holds a
            // single manual scheme, not two.
            switch (schemeType)
            {
                case SeatNumberSchemeType.NumericalEvenOdd:
                    list.Add(InitializeNumericalEvenOddScheme());
                    break;
                case SeatNumberSchemeType.NumericalSequential:
                    list.Add(InitializeNumericalSequentialScheme());
                    break;
                case SeatNumberSchemeType.NumericalSequentialGroups:
                    list.Add(InitializeNumericalSequentialGroupScheme());
                    break;
            }
            // Index 0 is therefore the chosen scheme only when the type matched one of the cases
            // above.
            list.Add(InitializeManualScheme());
            return list;
        }
        /// <summary>
        /// Settings are read when this is called, so each call reflects the current project
        /// settings.
        /// </summary>
        private static SeatNumberScheme InitializeNumericalEvenOddScheme()
        {
            // Each part's sequence comes from project settings, whereas the group and sequential
            // types fix their sequences to Sequential.
            return new SeatNumberScheme
            {
                SchemeType = SeatNumberSchemeType.NumericalEvenOdd,
                Description = "Odd-Sequential-Even",
                CenterScheme = new SeatNumberSchemeData(ProjectSettings.Instance.SeatSequenceOddEvenCenter, 
                                                        ProjectSettings.Instance.SeatStartNumberOddEvenCenter, 
                                                        ProjectSettings.Instance.SeatNumberOrientationOddEvenCenter),
                HLScheme = new SeatNumberSchemeData(ProjectSettings.Instance.SeatSequenceOddEvenHL, 
                                                    ProjectSettings.Instance.SeatStartNumberOddEvenHL, 
                                                    ProjectSettings.Instance.SeatNumberOrientationOddEvenHL),
                HRScheme = new SeatNumberSchemeData(ProjectSettings.Instance.SeatSequenceOddEvenHR, 
                                                    ProjectSettings.Instance.SeatStartNumberOddEvenHR,
                                                    ProjectSettings.Instance.SeatNumberOrientationOddEvenHR),
            };
        }
        /// <summary>
        /// Only SequentialScheme is set; its sequence is fixed to Sequential, and its start number
        /// and orientation come from settings.
        /// </summary>
        private static SeatNumberScheme InitializeNumericalSequentialScheme()
        {
            return new SeatNumberScheme
            {
                SchemeType = SeatNumberSchemeType.NumericalSequential,
                Description = "Sequential",
                SequentialScheme = new SeatNumberSchemeData(SeatNumberSequence.Sequential, 
                                                            ProjectSettings.Instance.SeatStartNumberSequential, 
                                                            ProjectSettings.Instance.SeatNumberOrientationSequential),
            };
        }
        /// <summary>
        /// Fills the same three parts as the even-odd type, but every sequence is fixed to
        /// Sequential, so only start numbers and orientations follow settings.
        /// </summary>
        private static SeatNumberScheme InitializeNumericalSequentialGroupScheme()
        {
            return new SeatNumberScheme
            {
                SchemeType = SeatNumberSchemeType.NumericalSequentialGroups,
                Description = "Sequential Groups",
                CenterScheme = new SeatNumberSchemeData(SeatNumberSequence.Sequential, 
                                                        ProjectSettings.Instance.SeatStartNumberGroupCenter,
                                                        ProjectSettings.Instance.SeatNumberOrientationGroupCenter),
                HLScheme = new SeatNumberSchemeData(SeatNumberSequence.Sequential, 
                                                    ProjectSettings.Instance.SeatStartNumberGroupHL, 
                                                    ProjectSettings.Instance.SeatNumberOrientationGroupHL),
                HRScheme = new SeatNumberSchemeData(SeatNumberSequence.Sequential,
                                                    ProjectSettings.Instance.SeatStartNumberGroupHR, 
                                                    ProjectSettings.Instance.SeatNumberOrientationGroupHR),
            };
        }
        /// <summary>
        /// Fills all three manual parts, each with the sequence matching its name, and copies
        /// ManualSequence from settings so GetManualStartingNumber knows which part applies.
        /// </summary>
        private static SeatNumberScheme InitializeManualScheme()
        {
            return new SeatNumberScheme
            {
                SchemeType = SeatNumberSchemeType.Manual,
                Description = "Manual",
                SequentialScheme = new SeatNumberSchemeData(SeatNumberSequence.Sequential, 
                                                            ProjectSettings.Instance.SeatStartNumberManualSequential,
                                                            ProjectSettings.Instance.SeatNumberOrientationManualSequential),
                OddScheme = new SeatNumberSchemeData(SeatNumberSequence.Odd, 
                                                     ProjectSettings.Instance.SeatStartNumberManualOdd, 
                                                     ProjectSettings.Instance.SeatNumberOrientationManualOdd),
                EvenScheme = new SeatNumberSchemeData(SeatNumberSequence.Even, 
                                                      ProjectSettings.Instance.SeatStartNumberManualEven,
                                                      ProjectSettings.Instance.SeatNumberOrientationManualEven),
                ManualSequence = ProjectSettings.Instance.SeatNumberManualSequence,
            };
        }

        /// <summary>
        /// Returns 0 when the part the sequence needs is missing or the sequence is unknown.
        /// </summary>
        public static int GetManualStartingNumber(SeatNumberScheme scheme)
        {
            // Reading scheme.ManualSequence directly means a null scheme throws; only the parts
            // are null-checked.
            switch (scheme.ManualSequence)
            {
                case SeatNumberSequence.Sequential:
                    // Example: a manual scheme whose settings give a sequential start of 101
                    // returns 101 here.
                    return scheme.SequentialScheme?.StartNumber ?? 0;
                case SeatNumberSequence.Even:
                    // The null-conditional plus ?? 0 covers schemes from the non-manual
                    // initialisers, whose EvenScheme and OddScheme are null.
                    return scheme.EvenScheme?.StartNumber ?? 0;
                case SeatNumberSequence.Odd:
                    return scheme.OddScheme?.StartNumber ?? 0;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// An unknown type returns an empty scheme with every part null, not null itself.
        /// </summary>
        public static SeatNumberScheme GetSeatNumberScheme(SeatNumberSchemeType schemeType)
        {
            // Each matching case replaces this placeholder with a freshly built scheme.
            SeatNumberScheme result = new SeatNumberScheme();
            switch (schemeType)
            {
                case SeatNumberSchemeType.NumericalEvenOdd:
                    // Each call rebuilds from ProjectSettings, so two calls with the same type
                    // give distinct objects, whose values differ if the settings changed between
                    // the calls.
                    result = InitializeNumericalEvenOddScheme();
                    break;
                case SeatNumberSchemeType.NumericalSequential:
                    result = InitializeNumericalSequentialScheme();
                    break;
                case SeatNumberSchemeType.NumericalSequentialGroups:
                    result = InitializeNumericalSequentialGroupScheme();
                    break;
                // Unlike Populate(schemeType), this switch has a Manual case, so Manual yields the
                // manual scheme alone.
                case SeatNumberSchemeType.Manual:
                    result = InitializeManualScheme();
                    break;
            }
            return result;
        }
        #endregion
    }
}
