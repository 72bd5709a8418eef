/*
 * Drives the seat-location page by keeping one view model per document hash code in a shared
 * static list, plus a static current instance that the page and the static update methods use.
 * Choosing a venue reloads its plan areas, and choosing a plan area reloads the row identifiers
 * and preselects the next free row. Each reload restores the previous selection by Id when that
 * item still exists. Seat-number schemes, sequences and the manual starting number reload only
 * during a complete refresh, and a typed manual start number is validated and then stored in the
 * sub-scheme for the chosen sequence. The venue and plan-area dialogs open by raising a command
 * through ProjectEventWrapper.
 */
using ELDALIA.MVVMToolkit.Dialogs;
using ELDALIA.MVVMToolkit.BaseClass;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using ELDALIA.MVVMToolkit.DialogServices;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using UserControl = System.Windows.Controls.UserControl;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// Instances come only from the private constructor, which CurrentViewModel and
    /// SetCurrentViewModel(int) call, so every instance ends up in ViewModels.
    /// </summary>
    public class SeatLocationPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Shared by all documents; the CurrentViewModel getter creates it lazily, or the instance
        /// SetCurrentViewModel assigns it.
        /// </summary>
        private static SeatLocationPageViewModel? _currentViewModel;
        /// <summary>
        /// The first constructor call creates this list, and each later instance appends itself.
        /// Nothing here removes entries, so SetCurrentViewModel(int) can find an instance again by
        /// DocumentHashCode.
        /// </summary>
        private static IList<SeatLocationPageViewModel>? _viewModels;
        /// <summary>
        /// Becomes true only after the first PopulateProperties in InitializeViewModel. Until then
        /// StartingNumberChanged rejects every new value, and instances with hash code 0 never set
        /// it.
        /// </summary>
        private bool _initialized   = false;
        /// <summary>
        /// Static, so it applies to whichever instance is populated while UpdateViewModelData(true)
        /// runs; it is reset straight after.
        /// </summary>
        private static bool _completeRefresh = false;

        /// <summary>
        /// Key that ties an instance to its document. The value 0 is what the lazy CurrentViewModel
        /// getter uses, and Initialize skips population for it.
        /// </summary>
        private int _documentHashCode;
        private string _documentData;

        //Venues
        private ObservableCollection<Venue> _venueItems;
        private Venue _selectedVenue;

        //Plan Area
        private ObservableCollection<PlanArea> _planAreaItems;
        private PlanArea? _selectedPlanArea;

        //Row Identifiers
        private ObservableCollection<RowIdentifier> _rowIdentifierItems;
        private RowIdentifier? _selectedRowIdentifier;

        //Seat Numbering
        private ObservableCollection<SeatNumberSequenceData> _seatNumberSequenceItems;
        private SeatNumberSequenceData _selectedSeatNumberSequence;
        private ObservableCollection<SeatNumberScheme> _seatNumberSchemeItems;
        private SeatNumberScheme _selectedSeatNumberScheme;
        private string _seatNumberStart;
        private bool _manualPropertiesVisible;

        //Commands
        private ICommand? _openVenueDialogCommand;
        private ICommand? _openPlanAreaDialogCommand;
    #region Properties
        //Basic
        public static SeatLocationPageViewModel CurrentViewModel
        {
            get
            {
                {
                    // A lazily created instance has hash code 0, so it is added to ViewModels but
                    // its combos stay unpopulated until a later PopulateProperties call.
                    if (_currentViewModel == null)
                        _currentViewModel = new SeatLocationPageViewModel(0);
                }
                return _currentViewModel;
            }
        }
        /// <summary>
        /// Display text of the form "Document Hashcode: N", set once in the constructor.
        /// </summary>
        public string DocumentData
        {
            get { return this._documentData; }
            set
            {
                this._documentData = value;
                OnPropertyChanged("DocumentData");
            }
        }
        public int DocumentHashCode
        {
            get{return this._documentHashCode;}
            set { this._documentHashCode = value; OnPropertyChanged("DocumentHashCode"); }
        }
        public static IList<SeatLocationPageViewModel>? ViewModels
        {
            get { return _viewModels;}
        }
        //Upper Level Controls
        public bool ControlEnabled => MainPageViewModel.CurrentViewModel.ControlEnabled;
        //Venue Combo
        public ObservableCollection<Venue> VenueItems
        {
            get => _venueItems;
            set
            {
                _venueItems = value;
                OnPropertyChanged("VenueItems");
            }
        }
        public Venue SelectedVenue
        {
            get => _selectedVenue;
            set
            {
                _selectedVenue = value;
                // Runs before the change notification, so by the time bindings hear of the new
                // venue its plan areas and row identifiers have already been reloaded.
                VenueSelectionChanged();
                OnPropertyChanged("SelectedVenue");
            }
        }
        //Plan Area Combo
        public ObservableCollection<PlanArea> PlanAreaItems
        {
            get => _planAreaItems;
            set
            {
                _planAreaItems = value;
                OnPropertyChanged("PlanAreaItems");
            }
        }
        public PlanArea? SelectedPlanArea
        {
            get => _selectedPlanArea;
            set
            {
                _selectedPlanArea = value;
                // Reloading here also reselects the next free row for the new plan area, so any
                // row the user picked earlier is replaced.
                PopulateRowIdentifiers();
                OnPropertyChanged("SelectedPlanArea");
            }
        }
        //Row Identifier Combo
        public ObservableCollection<RowIdentifier> RowIdentifierItems
        {
            get => _rowIdentifierItems;
            set
            {
                _rowIdentifierItems = value;
                OnPropertyChanged("RowIdentifierItems");
            }
        }
        public RowIdentifier? SelectedRowIdentifier
        {
            get => _selectedRowIdentifier;
            set
            {
                _selectedRowIdentifier = value;
                OnPropertyChanged("SelectedRowIdentifier");
            }
        }
        //Seat Number Scheme Combo
        public ObservableCollection<SeatNumberScheme> SeatNumberSchemeItems
        {
            get => _seatNumberSchemeItems;
            set
            {
                _seatNumberSchemeItems = value;
                OnPropertyChanged("SeatNumberSchemeItems");
            }
        }

        public SeatNumberScheme SelectedSeatNumberScheme
        {
            get => _selectedSeatNumberScheme;
            set
            {
                _selectedSeatNumberScheme = value;
                // When the new scheme is Manual, this also reloads the sequence list and the
                // starting number through PopulateManualProperties.
                SetManualVisibility();
                OnPropertyChanged("SelectedSeatNumberScheme");
            }
        }
        //Seat Number Sequence Combo
        public ObservableCollection<SeatNumberSequenceData> SeatNumberSequenceItems
        {
            get => _seatNumberSequenceItems;
            set
            {
                _seatNumberSequenceItems = value;
                OnPropertyChanged("SeatNumberSequenceItems");
            }
        }

        public SeatNumberSequenceData SelectedSeatNumberSequence
        {
            get => _selectedSeatNumberSequence;
            set
            {
                _selectedSeatNumberSequence = value;
                // This writes the chosen sequence into the selected scheme before the starting
                // number is reloaded, so the reload reads the start number that belongs to the new
                // sequence. No selection (the combo cleared, or no item matched) keeps the scheme's.
                SelectedSeatNumberScheme.ManualSequence = _selectedSeatNumberSequence?.Sequence ?? SelectedSeatNumberScheme.ManualSequence;
                TestProperty(value);
                // Reassigns SeatNumberStart, so the new start number passes through
                // StartingNumberChanged validation and is written back into the scheme.
                PopulateManualStartingNumber();
                OnPropertyChanged("SelectedSeatNumberSequence");
            }
        }

        public string SeatNumberStart
        {
            get => _seatNumberStart;
            set
            {
                // The sequence comes from the selected sequence item, or from the scheme's
                // ManualSequence when no item is selected. A rejected entry keeps the previous
                // text, so the field reverts.
                _seatNumberStart = StartingNumberChanged(SelectedSeatNumberSequence?.Sequence ?? SelectedSeatNumberScheme.ManualSequence, _seatNumberStart, value);
                // Writes whichever value survived, accepted or reverted, into the sub-scheme for
                // the current manual sequence.
                SetManualStartingNumber(SelectedSeatNumberScheme, _seatNumberStart);
                OnPropertyChanged("SeatNumberStart");
            }
        }
        public bool ManualPropertiesVisible
        {
            get => _manualPropertiesVisible;
            set
            {
                _manualPropertiesVisible = value;
                OnPropertyChanged("ManualPropertiesVisible");
            }
        }
        //Commands
        public ICommand? OpenVenueDialogCommand
        {
            get => _openVenueDialogCommand;
            set => _openVenueDialogCommand = value;
        }
        public ICommand? OpenPlanAreaDialogCommand
        {
            get => _openPlanAreaDialogCommand;
            set => _openPlanAreaDialogCommand = value;
        }
    #endregion
        #region Constructors
        /// <summary>
        /// The order matters. DocumentHashCode must be set before Initialize reads it, and the
        /// instance joins ViewModels only after it has been populated.
        /// </summary>
        private SeatLocationPageViewModel(int documentHashCode)
        {
            DocumentData = "Document Hashcode: " + documentHashCode.ToString();
            DocumentHashCode = documentHashCode;
            _openVenueDialogCommand = new RelayCommand(OnOpenVenueDialog);
            _openPlanAreaDialogCommand = new RelayCommand(OnOpenPlanAreaDialog);
            Initialize();
            if (_viewModels == null)
                _viewModels = new List<SeatLocationPageViewModel>();
            _viewModels.Add(this);
        }
        private void Initialize()
        {
            if(DocumentHashCode != 0)
                InitializeViewModel();
        }
        #endregion
        #region Common Methods
        private void InitializeViewModel()
        {
            PopulateProperties();
            _initialized = true;
        }
        private void SetCurrentViewModel()
        {
            _currentViewModel = this;
        }
        private void PopulateProperties()
        {
            // Venues reload only when the document's list differs, because reassigning
            // SelectedVenue cascades into plan areas, row identifiers and focus-point items.
            if (HasVenueItemsChanged())
            {
                PopulateVenues();
            }
            // These run even when the venue cascade has just done the same work, so plan areas and
            // rows still refresh when the venues are unchanged.
            PopulatePlanAreas();
            PopulateRowIdentifiers();
            // Seat-numbering data reloads only under UpdateViewModelData(true), which leaves an
            // ordinary refresh with the user's scheme choices intact.
            if( _completeRefresh)
                PopulateSeatNumberProperties();
        }
        #endregion Common Methods
        #region Venue
        private void OnOpenVenueDialog(object parameter)
        {
            var command = new VenueDialogCommand();
            // The dialog is not shown here. The command's method is handed to
            // ProjectEventWrapper.Command.Raise, which runs it.
            ProjectEventWrapper.Command.Raise(command.GetMethod());
        }
        private void VenueSelectionChanged()
        {
            // Focus-point items in the seat-properties page depend on the venue, so they are
            // refreshed before the plan areas.
            SeatPropertiesPageViewModel.UpdateFocusPointItems();
            PopulatePlanAreas();
        }
        private void PopulateVenues()
        {
            // With no previous selection the lookup Id is 0, so a venue whose Id is 0 would be
            // treated as the previous choice.
            int previousVenueId = 0;
            if (SelectedVenue != null)
                previousVenueId = SelectedVenue.Id;
            VenueItems = RevitVenue.Populate(RevitDocument.CurrentDocument);
            var previousSelection = VenueItems.FirstOrDefault(x => x.Id == previousVenueId);

            // When the old venue is gone, the first venue is chosen. First needs at least one
            // item, so the reload must return a non-empty list here.
            if (VenueItems != null && previousSelection == null)
                SelectedVenue = VenueItems.First();
            else
                SelectedVenue = previousSelection;

        }
        /// <summary>
        /// Reports a change when there are no cached venues, when the counts differ, or when any Id
        /// or Description differs after both lists are sorted by Id. For example, cached [3 "A", 1
        /// "B"] against current [1 "B", 3 "A"] gives false, because reordering alone is not a
        /// change.
        /// </summary>
        private bool HasVenueItemsChanged()
        {
            if(VenueItems is null || VenueItems.Count == 0)
                return true;
            var orderedExistingVenues = VenueItems.OrderBy(o => o.Id).ToList();
            var orderedCurrentVenues =
                RevitVenue.Populate(RevitDocument.CurrentDocument).OrderBy(o => o.Id).ToList();
            if(orderedExistingVenues.Count != orderedCurrentVenues.Count)
                return true;
            for (var i = 0; i < orderedExistingVenues.Count; i++)
            {
                if (orderedExistingVenues[i].Id != orderedCurrentVenues[i].Id)
                    return true;
                if (orderedExistingVenues[i].Description != orderedCurrentVenues[i].Description)
                    return true;
            }
            return false;
        }
        #endregion Venue
        #region Plan Area
        private void OnOpenPlanAreaDialog(object parameter)
        {
            var command = new PlanAreaDialogCommand();
            ProjectEventWrapper.Command.Raise(command.GetMethod());
        }
        /// <summary>
        /// Internal so other code can ask for a reload; it keeps the previous plan area when its Id
        /// is still in the new list.
        /// </summary>
        internal void PopulatePlanAreas()
        {
            int previousPlanAreaId = 0;
            if (SelectedPlanArea != null)
                previousPlanAreaId = SelectedPlanArea.Id;
            PlanAreaItems = GetPlanAreasByVenue();
            var previousSelection = PlanAreaItems.FirstOrDefault(x => x.Id == previousPlanAreaId);
            // With no match, the last item whose Id is non-zero is chosen; if every Id is zero,
            // the final item is used.
            if (PlanAreaItems != null && previousSelection == null)
            {
                var lastRealArea = PlanAreaItems.LastOrDefault(x => x.Id != 0);
                SelectedPlanArea = lastRealArea ?? PlanAreaItems.Last();
            }
            else
                SelectedPlanArea = previousSelection;
        }
        /// <summary>
        /// For a valid venue, this returns the document's plan areas for that venue ordered by
        /// description, with a temporary plan area appended last. A missing or invalid venue yields
        /// a single invalid plan area instead.
        /// </summary>
        private ObservableCollection<PlanArea> GetPlanAreasByVenue()
        {
            var documentPlanAreas = RevitPlanArea.GetPlanAreasFromDocument(RevitDocument.CurrentDocument);
            if (SelectedVenue != null && SelectedVenue.IsValidVenue())
            {
                List<PlanArea> planAreas = new List<PlanArea>();
                // If the document gives no plan areas, the list still gets the temporary entry.
                if (documentPlanAreas != null)
                    planAreas =
                        documentPlanAreas.Where(o => o.Venue.Id == SelectedVenue.Id).OrderBy(x => x.Description).ToList();
                planAreas.Add(PlanArea.CreateTemporaryPlanArea());
                return new ObservableCollection<PlanArea>(planAreas);

            }

            return new ObservableCollection<PlanArea>([PlanArea.CreateInvalidPlanArea()]);
        }
        #endregion Plan Area
        #region Row Identifier
        /// <summary>
        /// Only a venue that exists and is invalid takes the invalid-row path; a null venue gets
        /// the full list.
        /// </summary>
        private void PopulateRowIdentifiers()
        {
            if (SelectedVenue != null && !SelectedVenue.IsValidVenue())
            {
                RowIdentifierItems = new ObservableCollection<RowIdentifier>([RowIdentifier.CreateInvalidRowIdentifier()]);
                SelectedRowIdentifier = RowIdentifierItems[0];
                return;
            }
            RowIdentifierItems = RowIdentifier.PopulateRowIdentifiers();
            SelectedRowIdentifier = ReturnNextRowIdentifierInPlanArea();
        }
        private RowIdentifier? ReturnNextRowIdentifierInPlanArea()
        {
            // With no earlier rows in a valid plan area, the next row is item Id 1; otherwise it
            // is one past the highest used Id. It wraps back to 1 once that passes the item
            // count, e.g. 10 items with max used Id 9 gives 10, and max used Id 10 wraps to 1.
            if (RowIdentifierItems == null)
                return null;
            // ID of the first selectable Row - setting to 1, then check if model is not empty
            int newRowIdentifierId = 1;
            // A missing or invalid plan area leaves the first row, Id 1, as the suggestion.
            if (SelectedPlanArea != null && SelectedPlanArea.IsValidPlanArea())
            {
                // Reads the rows already placed in this plan area from the current document; only
                // their highest Id is used.
                var rowsInPlanArea = global::PerformanceSeating.Seating.Revit.RevitRowIdentifier.PopulateByPlanArea(RevitDocument.CurrentDocument, SelectedPlanArea);
                if (rowsInPlanArea != null && rowsInPlanArea.Count != 0)
                {
                    newRowIdentifierId = rowsInPlanArea.Max(x => x.Id) + 1;
                    if (newRowIdentifierId > RowIdentifierItems.Count)
                        newRowIdentifierId = 1;
                }
            }
            // First throws if no item has the computed Id, so RowIdentifier.PopulateRowIdentifiers
            // must always contain Id 1 and every Id up to the item count.
            return RowIdentifierItems.First(x => x.Id == newRowIdentifierId);
        }
        #endregion Row Identifier
        #region Seat Numbering
        private void PopulateSeatNumberProperties()
        {
            // Selecting the first scheme can already reload the manual properties through
            // SetManualVisibility, and the next call reloads them again for the final state.
            PopulateSeatNumberSchemes();
            PopulateManualProperties();
        }
        private void PopulateSeatNumberSchemes()
        {
            // The scheme list follows the project setting's scheme type, and selecting its first
            // item triggers SetManualVisibility.
            SeatNumberSchemeItems = SeatNumberScheme.Populate(ProjectSettings.Instance.SeatNumberSchemeType);
            SelectedSeatNumberScheme = SeatNumberSchemeItems.FirstOrDefault();
        }
        private void PopulateManualProperties()
        {
            PopulateManualSchemeSequence();
            PopulateManualStartingNumber();
        }
        private void PopulateManualSchemeSequence()
        {
            SeatNumberSequenceItems = SeatNumberSequenceData.Populate();
            // Preselects the sequence stored on the first Manual scheme in the list. Assigning it
            // runs the SelectedSeatNumberSequence setter, which writes the sequence back and
            // reloads the start number.
            SelectedSeatNumberSequence = SeatNumberSequenceItems.FirstOrDefault(x =>
                x.Sequence == GetManualSeatNumberScheme(SeatNumberSchemeItems).ManualSequence);
        }
        private void PopulateManualStartingNumber()
        {
            // The start number is read from the first Manual scheme in the list, not from the
            // selected scheme; without a Manual scheme, SeatNumberStart is left unchanged.
            var scheme = GetManualSeatNumberScheme(SeatNumberSchemeItems);
            if (scheme != null)
            {
                SeatNumberStart = SeatNumberScheme.GetManualStartingNumber(scheme).ToString();
            }
        }
        private SeatNumberScheme? GetManualSeatNumberScheme(ObservableCollection<SeatNumberScheme> schemes)
        {
            // Returns null when the list is null or holds no Manual scheme.
            if(schemes != null)
                return schemes.FirstOrDefault(x => x.SchemeType == SeatNumberSchemeType.Manual);
            return null;
        }
        /// <summary>
        /// True when no schemes are loaded, or when the first scheme's type no longer matches
        /// ProjectSettings.Instance.SeatNumberSchemeType.
        /// </summary>
        private bool HasSeatNumberSchemeSettingChanged()
        {
            if (SeatNumberSchemeItems == null||
                SeatNumberSchemeItems.FirstOrDefault() == null ||
                SeatNumberSchemeItems.FirstOrDefault().SchemeType != ProjectSettings.Instance.SeatNumberSchemeType)
                return true;
            return false;
        }
        private void SetManualVisibility()
        {
            // The manual fields show only for a Manual scheme, and only then are the sequence and
            // start number reloaded.
            if (SelectedSeatNumberScheme != null && SelectedSeatNumberScheme.SchemeType == SeatNumberSchemeType.Manual)
            {
                ManualPropertiesVisible = true;
                PopulateManualProperties();
            }
            else 
                ManualPropertiesVisible = false;
        }
        /// <summary>
        /// Returns the new text only when the view model is initialized, the selected scheme is
        /// Manual, the text is a positive integer and it fits the sequence's parity; otherwise it
        /// returns the original. For example, with Even, "7" keeps the old value, "8" is accepted
        /// and "abc" shows an error and keeps the old value.
        /// </summary>
        private string StartingNumberChanged(SeatNumberSequence sequence, string originalValue, string newValue)
        {
            string returnVal = newValue;
            // Before initialization finishes, or for non-Manual schemes, every assignment is
            // rejected, so values set while loading keep the previous text.
            if (_initialized && SelectedSeatNumberScheme.SchemeType == SeatNumberSchemeType.Manual)
            {
                if (TextValidation.ValidateInteger(newValue, out var numericValue))
                {
                    // A non-positive integer is rejected without a message, unlike non-numeric
                    // text below.
                    if (!TextValidation.ValidatePositiveValue(numericValue))
                        return originalValue;
                }
                else
                {
                    DialogOk.Show("Seat numbers must be positive integers", "Error", DialogImage.Alert);
                    return originalValue;
                }
                // Sequential accepts any positive integer; Even and Odd also need a matching
                // parity.
                if (sequence != SeatNumberSequence.Sequential)
                {
                    if (!ValidateOddEvenSequence(sequence, newValue))
                        returnVal = originalValue;
                }
            }
            else
                return originalValue;
            return returnVal;
        }
        /// <summary>
        /// True only for Even with an even integer or Odd with an odd integer; any other sequence
        /// returns false.
        /// </summary>
        private bool ValidateOddEvenSequence(SeatNumberSequence sequence, string value)
        {
            if (sequence == SeatNumberSequence.Even && TextValidation.ValidateInteger(value, out var evenValue) &&
                TextValidation.ValidateEvenValue(evenValue))
                return true;
            if (sequence == SeatNumberSequence.Odd && TextValidation.ValidateInteger(value, out var oddValue) &&
                TextValidation.ValidateOddValue(oddValue))
                return true;
            return false;
        }
        /// <summary>
        /// Stores the parsed start number in the sub-scheme that matches the scheme's
        /// ManualSequence. For example, ManualSequence Even with "8" sets EvenScheme.StartNumber to
        /// 8.
        /// </summary>
        public void SetManualStartingNumber(SeatNumberScheme? scheme, string valueString)
        {
            // The gate checks the selected scheme's type, while the write goes to the scheme
            // passed in. Text that does not parse as an integer changes nothing.
            if (SelectedSeatNumberScheme.SchemeType == SeatNumberSchemeType.Manual &&
                TextValidation.ValidateInteger(valueString, out var value))
            {
                // A sequence value outside these three cases leaves every sub-scheme unchanged.
                switch (scheme.ManualSequence)
                {
                    case SeatNumberSequence.Sequential:
                        scheme.SequentialScheme.StartNumber = value;
                        break;
                    case SeatNumberSequence.Even:
                        scheme.EvenScheme.StartNumber = value;
                        break;
                    case SeatNumberSequence.Odd:
                        scheme.OddScheme.StartNumber = value;
                        break;
                }
            }
        }
        #endregion Seat Numbering
        #region static methods
        /// <summary>
        /// Selects the instance whose DocumentHashCode matches, creating and populating one for a
        /// new hash code.
        /// </summary>
        public static void SetCurrentViewModel(int hashCode)
        {
            if (_viewModels == null)
                new SeatLocationPageViewModel(-1);
            var item = _viewModels.FirstOrDefault(x => x.DocumentHashCode == hashCode);
            if(item == null)
                item = new SeatLocationPageViewModel(hashCode);
            item.SetCurrentViewModel();
        }
        /// <summary>
        /// Refreshes the current instance; passing true also reloads the seat-numbering schemes and
        /// manual settings for that one call.
        /// </summary>
        public static void UpdateViewModelData(bool complete = false)
        {
            if (complete)
            {
                _completeRefresh = true;
            }
            CurrentViewModel?.PopulateProperties();
            // The flag is reset at once, so later constructions and ordinary refreshes do not
            // reload seat numbering.
            _completeRefresh = false;
        }

        public void UpdateVenueCombo()
        {
            PopulateVenues();
            // Overrides the restored selection with the last venue in the reloaded list; Last
            // needs that list to be non-empty.
            SelectedVenue = VenueItems.Last();
        }

        public void UpdatePlanAreaCombo()
        {
            // Unlike UpdateVenueCombo, this keeps the previous plan area when its Id is still
            // present.
            PopulatePlanAreas();
        }

        #endregion static methods

        #region work
        private void TestProperty(object property)
        {
        }
        #endregion work
    }
}
