/*
 * Backs a settings panel that edits the base names and separator characters for venues, plan areas
 * and focus points, plus a 3D view name, and shows a sample name built from each pair. One shared
 * instance is created on first access; its constructor wires the two edit commands and loads every
 * field from ProjectSettings and RevitProjectSettings. The owning dialog can ask whether the edits
 * differ from the current project settings, write them to those settings, or store them as
 * defaults. Refresh reloads every field from the settings, and CloseSettings drops the shared
 * instance so the next access builds and loads a fresh one.
 */
#nullable enable

using ELDALIA.MVVMToolkit;
using ELDALIA.MVVMToolkit.DialogServices;
using ELDALIA.PerformanceSeating.Seating;
using PerformanceSeating.Seating.Revit;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    public class NamingConventionSettingsSubControlViewModel : BaseDialogViewModel
    {
        #region Singleton Pattern
        /// <summary>
        /// Holds the shared instance. It is null before first access and again after CloseSettings.
        /// </summary>
        private static NamingConventionSettingsSubControlViewModel? _instance;

        public static NamingConventionSettingsSubControlViewModel Instance
        {
            get
            {
                // Lazy creation on first read. Nothing here guards against two threads creating an
                // instance at the same moment.
                _instance ??= new NamingConventionSettingsSubControlViewModel();
                return _instance;
            }
        }
        #endregion

        #region Private fields
        /// <summary>
        /// Stays false while the constructor loads values, so Validate3DName accepts the stored
        /// view name without checking it or showing a dialog. It is set true once loading has
        /// finished.
        /// </summary>
        private bool _initialized;

        private string? _venueDefaultName;
        /// <summary>
        /// One list backs all three separator pickers. Each Selected*Separator must be an entry
        /// taken from this list, because it is found by matching Character values against it.
        /// </summary>
        private ObservableCollection<SeparatorCharData>? _separators;
        private SeparatorCharData? _selectedVenueSeparator;

        private string? _planAreaDefaultName;
        private SeparatorCharData? _selectedPlanAreaSeparator;

        private string? _focusPointDefaultName;
        private SeparatorCharData? _selectedFocusPointSeparator;

        private string? _view3DName;
        #endregion

        #region Public Properties

        /// <summary>
        /// Each name or separator setter also raises a change for the matching example property.
        /// That property has no field of its own, so this is the only way a bound view learns its
        /// text has changed.
        /// </summary>
        public string? VenueDefaultName
        {
            get => _venueDefaultName;
            set
            {
                _venueDefaultName = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(VenueNameExample));
            }
        }
        public ObservableCollection<SeparatorCharData>? Separators
        {
            get => _separators;
            set
            {
                _separators = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(VenueNameExample));
            }
        }
        public SeparatorCharData? SelectedVenueSeparator
        {
            get => _selectedVenueSeparator;
            set
            {
                _selectedVenueSeparator = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(VenueNameExample));
            }
        }

        /// <summary>
        /// Computed on every read by GetVenueNameExample, so it never holds a stale value.
        /// </summary>
        public string? VenueNameExample
        {
            get => GetVenueNameExample();
        }

        public string? PlanAreaDefaultName
        {
            get => _planAreaDefaultName;
            set
            {
                _planAreaDefaultName = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(PlanAreaNameExample));
            }
        }
        public SeparatorCharData? SelectedPlanAreaSeparator
        {
            get => _selectedPlanAreaSeparator;
            set
            {
                _selectedPlanAreaSeparator = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(PlanAreaNameExample));
            }
        }

        public string? PlanAreaNameExample
        {
            get => GetPlanAreaNameExample();
        }

        public string? FocusPointDefaultName
        {
            get => _focusPointDefaultName;
            set
            {
                _focusPointDefaultName = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(FocusPointNameExample));
            }
        }
        public SeparatorCharData? SelectedFocusPointSeparator
        {
            get => _selectedFocusPointSeparator;
            set
            {
                _selectedFocusPointSeparator = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(FocusPointNameExample));
            }
        }

        public string? FocusPointNameExample
        {
            get => GetFocusPointNameExample();
        }

        public string? View3DName
        {
            get => _view3DName;
            set
            {
                // A rejected name leaves the old value in place, but the change is still raised.
                // Bindings then read the property again and get back the kept value.
                _view3DName = Validate3DName(value, _view3DName);
                OnPropertyChanged();
            }
        }
        #endregion

        #region Commands
        private ICommand? _editVenueCommand;
        public ICommand? EditVenueCommand
        {
            get => _editVenueCommand;
            set { _editVenueCommand = value; }
        }
        public event System.EventHandler EditVenueClicked = delegate { };

        private ICommand? _editPlanAreaCommand;
        public ICommand? EditPlanAreaCommand
        {
            get => _editPlanAreaCommand;
            set { _editPlanAreaCommand = value; }
        }
        public event System.EventHandler EditPlanAreaClicked = delegate { };
        #endregion

        #region Constructor
        /// <summary>
        /// Private, so instances can only come from Instance. The commands are created before
        /// PopulateProperties runs, and _initialized is set last so that loading skips view-name
        /// validation.
        /// </summary>
        private NamingConventionSettingsSubControlViewModel()
        {
            _editVenueCommand = new RelayCommand(OnEditVenueClicked);
            _editPlanAreaCommand = new RelayCommand(OnEditPlanAreaClicked);
            PopulateProperties();
            _initialized = true;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Opens the venue dialog and blocks until it returns. Nothing in this class raises
        /// EditVenueClicked.
        /// </summary>
        private void OnEditVenueClicked(object? parameter)
        {
            OpenVenueDialog openVenueDialog = new OpenVenueDialog();
            openVenueDialog.Execute();
        }

        private void OnEditPlanAreaClicked(object? parameter)
        {
            OpenPlanAreaDialog openPlanAreaDialog = new OpenPlanAreaDialog();
            openPlanAreaDialog.Execute();
        }
        #endregion

        #region Private methods
        private void PopulateProperties()
        {
            // Separators must load first. The three separator lookups below search this list, and
            // with no list loaded each selection would end up null.
            PopulateSeparators();
            PopulateVenueName();
            PopulateVenueSeparator();
            PopulatePlanAreaName();
            PopulatePlanAreaSeparator();
            PopulateFocusPointName();
            PopulateFocusPointSeparator();
            PopulateView3DName();
        }

        /// <summary>
        /// Builds a sample name as base name, then separator, then the number 1. Example: base
        /// "Venue" with a separator whose Character is "-" gives "Venue-1". A null base name adds
        /// nothing, so the result is "-1". With no separator selected the result is an empty
        /// string.
        /// </summary>
        private string GetVenueNameExample()
        {
            if (SelectedVenueSeparator != null)
            {
                return $"{VenueDefaultName}{SelectedVenueSeparator.Character}1";
            }
            return string.Empty;
        }

        private string GetPlanAreaNameExample()
        {
            if (SelectedPlanAreaSeparator != null)
            {
                return $"{PlanAreaDefaultName}{SelectedPlanAreaSeparator.Character}1";
            }
            return string.Empty;
        }

        private string GetFocusPointNameExample()
        {
            if (SelectedFocusPointSeparator != null)
            {
                return $"{FocusPointDefaultName}{SelectedFocusPointSeparator.Character}1";
            }
            return string.Empty;
        }

        private void PopulateSeparators()
        {
            Separators = SeparatorCharData.Populate();
        }

        private void PopulateVenueName()
        {
            VenueDefaultName = ProjectSettings.Instance.VenueName;
        }

        private void PopulateVenueSeparator()
        {
            // Picks the list entry whose Character equals the stored separator. If no entry
            // matches, or the list is null, the selection becomes null and the example shows
            // empty. In that case the Verify and Update methods keep the stored separator.
            SelectedVenueSeparator = Separators?.FirstOrDefault(x => x.Character == ProjectSettings.Instance.VenueNameSeparator);
        }

        private void PopulatePlanAreaName()
        {
            PlanAreaDefaultName = ProjectSettings.Instance.PlanAreaName;
        }

        private void PopulatePlanAreaSeparator()
        {
            SelectedPlanAreaSeparator = Separators?.FirstOrDefault(x => x.Character == ProjectSettings.Instance.PlanAreaNameSeparator);
        }

        private void PopulateFocusPointName()
        {
            FocusPointDefaultName = ProjectSettings.Instance.FocusPointName;
        }

        private void PopulateFocusPointSeparator()
        {
            SelectedFocusPointSeparator = Separators?.FirstOrDefault(x => x.Character == ProjectSettings.Instance.FocusPointNameSeparator);
        }

        private void PopulateView3DName()
        {
            // Goes through the View3DName setter. During construction _initialized is false, so no
            // check runs. During Refresh it is true, and a stored name that does not begin with a
            // letter shows the error and keeps the current value.
            View3DName = RevitProjectSettings.Instance.View3DName;
        }

        /// <summary>
        /// Asks TextValidation only after initialization. A failed check shows a modal error and
        /// returns originalValue, so the field keeps its last accepted name.
        /// </summary>
        private string Validate3DName(string newValue, string originalValue)
        {
            var acceptedName = newValue;
            if (_initialized && !TextValidation.ValidateStartingCharIsLetter(newValue))
            {
                global::ELDALIA.MVVMToolkit.Dialogs.DialogOk.Show("View Name Must Begin With a Letter", "Error", global::ELDALIA.MVVMToolkit.Dialogs.DialogImage.Error);
                acceptedName = originalValue;
            }
            return acceptedName;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Compares the edited values with the current project settings, not with the saved
        /// defaults. It stops at the first difference found. A separator with no selection (no
        /// list entry matched the stored one) is unchanged, and saving keeps the stored one.
        /// </summary>
        public bool VerifySettingsChanged()
        {
            if (VerifyVenueNameChanged() || VerifyVenueSeparatorChanged() || VerifyPlanAreaNameChanged()
                || VerifyPlanAreaSeparatorChanged() || VerifyFocusPointNameChanged() || VerifyFocusPointSeparatorChanged()
                || VerifyView3DNameChanged())
            {
                return true;
            }
            return false;
        }

        private bool VerifyVenueNameChanged()
        {
            // String != compares ordinally and is case-sensitive. So "Venue" against "venue"
            // counts as a change, and so does null against an empty string.
            return VenueDefaultName != ProjectSettings.Instance.VenueName;
        }

        private bool VerifyVenueSeparatorChanged()
        {
            // A null selection returns false. The separator is only reported as changed when a
            // real list entry differs from the stored character.
            return SelectedVenueSeparator != null && SelectedVenueSeparator.Character != ProjectSettings.Instance.VenueNameSeparator;
        }

        private bool VerifyPlanAreaNameChanged()
        {
            return PlanAreaDefaultName != ProjectSettings.Instance.PlanAreaName;
        }

        private bool VerifyPlanAreaSeparatorChanged()
        {
            return SelectedPlanAreaSeparator != null && SelectedPlanAreaSeparator.Character != ProjectSettings.Instance.PlanAreaNameSeparator;
        }

        private bool VerifyFocusPointNameChanged()
        {
            return FocusPointDefaultName != ProjectSettings.Instance.FocusPointName;
        }

        private bool VerifyFocusPointSeparatorChanged()
        {
            return SelectedFocusPointSeparator != null && SelectedFocusPointSeparator.Character != ProjectSettings.Instance.FocusPointNameSeparator;
        }

        private bool VerifyView3DNameChanged()
        {
            // Compares with RevitProjectSettings, not ProjectSettings, because that is where the
            // view name is loaded from and saved to.
            return View3DName != RevitProjectSettings.Instance.View3DName;
        }

        /// <summary>
        /// Writes every field into the live project settings, with no change check first. Name
        /// fields are copied as they are, including null or empty values.
        /// </summary>
        public void UpdateSettings()
        {
            UpdateVenueNameSetting();
            UpdateVenueSeparatorSetting();
            UpdatePlanAreaNameSetting();
            UpdatePlanAreaSeparatorSetting();
            UpdateFocusPointNameSetting();
            UpdateFocusPointSeparatorSetting();
            UpdateView3DName();
        }

        private void UpdateVenueNameSetting()
        {
            ProjectSettings.Instance.VenueName = VenueDefaultName;
        }

        private void UpdateVenueSeparatorSetting()
        {
            // A null selection writes the current stored separator back to itself, which leaves it
            // unchanged.
            ProjectSettings.Instance.VenueNameSeparator = SelectedVenueSeparator?.Character ?? ProjectSettings.Instance.VenueNameSeparator;
        }

        private void UpdatePlanAreaNameSetting()
        {
            ProjectSettings.Instance.PlanAreaName = PlanAreaDefaultName;
        }

        private void UpdatePlanAreaSeparatorSetting()
        {
            ProjectSettings.Instance.PlanAreaNameSeparator = SelectedPlanAreaSeparator?.Character ?? ProjectSettings.Instance.PlanAreaNameSeparator;
        }

        private void UpdateFocusPointNameSetting()
        {
            ProjectSettings.Instance.FocusPointName = FocusPointDefaultName;
        }

        private void UpdateFocusPointSeparatorSetting()
        {
            ProjectSettings.Instance.FocusPointNameSeparator = SelectedFocusPointSeparator?.Character ?? ProjectSettings.Instance.FocusPointNameSeparator;
        }

        private void UpdateView3DName()
        {
            RevitProjectSettings.Instance.View3DName = View3DName;
        }

        /// <summary>
        /// Sends the edited values to the static default setters on ProjectSettings and
        /// RevitProjectSettings. It is separate from UpdateSettings, so a caller can save to the
        /// project, to the defaults, or to both.
        /// </summary>
        public void UpdateDefaultSettings()
        {
            UpdateDefaultVenueNameSetting();
            UpdateDefaultVenueSeparatorSetting();
            UpdateDefaultPlanAreaNameSetting();
            UpdateDefaultPlanAreaSeparatorSetting();
            UpdateDefaultFocusPointNameSetting();
            UpdateDefaultFocusPointSeparatorSetting();
            UpdateDefaultView3DName();
        }

        private void UpdateDefaultVenueNameSetting()
        {
            ProjectSettings.SetDefaultVenueName(VenueDefaultName);
        }

        private void UpdateDefaultVenueSeparatorSetting()
        {
            // The fallback for a null selection is the current project separator, not the previous
            // default. Example: if the project uses "_" and nothing is selected, "_" becomes the
            // new default.
            ProjectSettings.SetDefaultVenueNameSeparator(SelectedVenueSeparator?.Character ?? ProjectSettings.Instance.VenueNameSeparator);
        }

        private void UpdateDefaultPlanAreaNameSetting()
        {
            ProjectSettings.SetDefaultPlanAreaName(PlanAreaDefaultName);
        }

        private void UpdateDefaultPlanAreaSeparatorSetting()
        {
            ProjectSettings.SetDefaultPlanAreaNameSeparator(SelectedPlanAreaSeparator?.Character ?? ProjectSettings.Instance.PlanAreaNameSeparator);
        }

        private void UpdateDefaultFocusPointNameSetting()
        {
            ProjectSettings.SetDefaultFocusPointName(FocusPointDefaultName);
        }

        private void UpdateDefaultFocusPointSeparatorSetting()
        {
            ProjectSettings.SetDefaultFocusPointNameSeparator(SelectedFocusPointSeparator?.Character ?? ProjectSettings.Instance.FocusPointNameSeparator);
        }

        private void UpdateDefaultView3DName()
        {
            RevitProjectSettings.SetDefaultView3DName(View3DName);
        }

        /// <summary>
        /// Reloads every field through its setter, so bound views get change notifications. It uses
        /// the shared instance, creating one if CloseSettings has cleared it.
        /// </summary>
        internal static void Refresh()
        {
            Instance.PopulateProperties();
        }

        internal static void CloseSettings()
        {
            // The next Instance access builds a new view model loaded from the current settings.
            // Code that still holds a reference to the old instance keeps that old object.
            _instance = null;
        }
        #endregion
    }
}
