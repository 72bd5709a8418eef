using System.Collections.ObjectModel;
using System.Linq;
using ELDALIA.MVVMToolkit.BaseClass;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// The seat properties page of the main pane: the choices rows are calculated with (starting
    /// from the user's defaults), the seat family, the focus points of the venue selected on the
    /// location page, and a summary of the seat types checked on the seat type page.
    /// </summary>
    public class SeatPropertiesPageViewModel : BaseViewModel
    {
        private static SeatPropertiesPageViewModel _currentViewModel;
        private ObservableCollection<FocusPoint> _focusPointItems;
        private FocusPoint _selectedFocusPoint;
        private string _seatTypeString;

        /// <summary>
        /// The page created last; null until the pane creates one.
        /// </summary>
        public static SeatPropertiesPageViewModel CurrentViewModel => _currentViewModel;

        public PlanCalcData SelectedPlanCalc { get; set; }
        public SortOrderData SelectedSortOrder { get; set; }
        public RowParityData SelectedRowParity { get; set; }
        public bool StaggerRows { get; set; }
        public RowElevationData SelectedRowElevation { get; set; }
        public FloorDirectionData SelectedFloorDirection { get; set; }
        public SeatFamily SelectedSeatFamily { get; set; }
        public double AddGapLength { get; set; }

        public ObservableCollection<FocusPoint> FocusPointItems
        {
            get => _focusPointItems;
            set
            {
                _focusPointItems = value;
                OnPropertyChanged("FocusPointItems");
            }
        }

        public FocusPoint SelectedFocusPoint
        {
            get => _selectedFocusPoint;
            set
            {
                _selectedFocusPoint = value;
                OnPropertyChanged("SelectedFocusPoint");
            }
        }

        public string SeatTypeString
        {
            get => _seatTypeString;
            set
            {
                _seatTypeString = value;
                OnPropertyChanged("SeatTypeString");
            }
        }

        public SeatPropertiesPageViewModel()
        {
            _currentViewModel = this;
            PopulateProperties();
        }

        private void PopulateProperties()
        {
            SelectedPlanCalc = PlanCalcData.GetDefault(PlanCalcData.Populate());
            SelectedSortOrder = new SortOrderData { Order = UserSettings.Instance.DefaultSortOrder };
            SelectedRowParity = new RowParityData { Parity = UserSettings.Instance.DefaultRowParity };
            SelectedRowElevation = RowElevationData.GetDefault(RowElevationData.Populate());
            SelectedFloorDirection = FloorDirectionData.GetDefault(FloorDirectionData.Populate());
            AddGapLength = UserSettings.Instance.DefaultChairGap;
            PopulateDocumentData();
            // An empty name tells a bound view that every property changed.
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Keeps the selected seat family and focus point when the document still has them.
        /// </summary>
        private void PopulateDocumentData()
        {
            var families = SeatFamily.GetSeatFamiliesFromDocument(RevitDocument.CurrentDocument, true);
            SelectedSeatFamily = families?.FirstOrDefault(x => x.FamilyName == SelectedSeatFamily?.FamilyName)
                                 ?? families?.FirstOrDefault();
            PopulateFocusPoints(SelectedFocusPoint?.Name);
            UpdateSeatTypeString();
        }

        /// <summary>
        /// Lists the focus points of the selected venue (all of them when no venue is selected)
        /// and selects the one named, else the first.
        /// </summary>
        private void PopulateFocusPoints(string name)
        {
            var venue = SeatLocationPageViewModel.CurrentViewModel.SelectedVenue;
            var items = FocusPoint.GetFocusPointsFromDocument(RevitDocument.CurrentDocument)?
                .Where(x => venue == null || x.Venue?.Id == venue.Id);
            FocusPointItems = new ObservableCollection<FocusPoint>(items ?? Enumerable.Empty<FocusPoint>());
            SelectedFocusPoint = FocusPointItems.FirstOrDefault(x => x.Name == name) ?? FocusPointItems.FirstOrDefault();
        }

        /// <summary>
        /// Forced, it also puts the calculation choices back to the user's defaults.
        /// </summary>
        public static void UpdateViewModelData(bool forceRefresh = false)
        {
            if (forceRefresh)
                _currentViewModel?.PopulateProperties();
            else
                _currentViewModel?.PopulateDocumentData();
        }

        public static void UpdateFocusPointItems()
        {
            _currentViewModel?.PopulateFocusPoints(_currentViewModel.SelectedFocusPoint?.Name);
        }

        public static void UpdateFocusPointItems(string name)
        {
            _currentViewModel?.PopulateFocusPoints(name);
        }

        public static void UpdateSeatTypeString()
        {
            if (_currentViewModel == null)
                return;
            var seatTypes = SeatTypePropertiesPageViewModel.CurrentViewModel?.SelectedSeatTypes;
            _currentViewModel.SeatTypeString = seatTypes == null ? string.Empty : string.Join(", ", seatTypes.Select(x => x.TypeName));
        }
    }
}
