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
        private ObservableCollection<SeatFamily> _seatFamilyItems;
        private SeatFamily _selectedSeatFamily;
        private ObservableCollection<FocusPoint> _focusPointItems;
        private FocusPoint _selectedFocusPoint;
        private string _seatTypeString;

        /// <summary>
        /// The page created last; null until the pane creates one.
        /// </summary>
        public static SeatPropertiesPageViewModel CurrentViewModel => _currentViewModel;

        public ObservableCollection<PlanCalcData> PlanCalcItems { get; } = PlanCalcData.Populate();
        public PlanCalcData SelectedPlanCalc { get; set; }
        public IList<SortOrderData> SortOrderItems { get; } = Enum.GetValues(typeof(SortOrder)).Cast<SortOrder>().Select(x => new SortOrderData { Order = x }).ToList();
        public SortOrderData SelectedSortOrder { get; set; }
        public IList<RowParityData> RowParityItems { get; } = Enum.GetValues(typeof(RowParity)).Cast<RowParity>().Select(x => new RowParityData { Parity = x }).ToList();
        public RowParityData SelectedRowParity { get; set; }
        public bool StaggerRows { get; set; }
        public ObservableCollection<RowElevationData> RowElevationItems { get; } = RowElevationData.Populate();
        public RowElevationData SelectedRowElevation { get; set; }
        public ObservableCollection<FloorDirectionData> FloorDirectionItems { get; } = FloorDirectionData.Populate();
        public FloorDirectionData SelectedFloorDirection { get; set; }
        public double AddGapLength { get; set; }

        public ObservableCollection<SeatFamily> SeatFamilyItems
        {
            get => _seatFamilyItems;
            set
            {
                _seatFamilyItems = value;
                OnPropertyChanged("SeatFamilyItems");
            }
        }

        /// <summary>
        /// The seat type page lists the types of the family selected here.
        /// </summary>
        public SeatFamily SelectedSeatFamily
        {
            get => _selectedSeatFamily;
            set
            {
                _selectedSeatFamily = value;
                SeatTypePropertiesPageViewModel.UpdateSeatTypeItems();
                OnPropertyChanged("SelectedSeatFamily");
            }
        }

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
            SelectedPlanCalc = PlanCalcData.GetDefault(PlanCalcItems);
            SelectedSortOrder = SortOrderItems.First(x => x.Order == UserSettings.Instance.DefaultSortOrder);
            SelectedRowParity = RowParityItems.First(x => x.Parity == UserSettings.Instance.DefaultRowParity);
            SelectedRowElevation = RowElevationData.GetDefault(RowElevationItems);
            SelectedFloorDirection = FloorDirectionData.GetDefault(FloorDirectionItems);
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
            // Read first: a list bound to the selection clears it when the items are replaced.
            var seatFamilyName = SelectedSeatFamily?.FamilyName;
            SeatFamilyItems = SeatFamily.GetSeatFamiliesFromDocument(RevitDocument.CurrentDocument, true);
            SelectedSeatFamily = SeatFamilyItems?.FirstOrDefault(x => x.FamilyName == seatFamilyName)
                                 ?? SeatFamilyItems?.FirstOrDefault();
            PopulateFocusPoints(SelectedFocusPoint?.Name);
            UpdateSeatTypeString();
        }

        /// <summary>
        /// Lists the focus points of the selected venue (all of them when no venue is selected),
        /// with those placed before the project had a venue, and selects the one named, else the
        /// first.
        /// </summary>
        private void PopulateFocusPoints(string name)
        {
            var venue = SeatLocationPageViewModel.CurrentViewModel.SelectedVenue;
            var items = FocusPoint.GetFocusPointsFromDocument(RevitDocument.CurrentDocument)?
                .Where(x => venue == null || x.Venue == null || x.Venue.Id == venue.Id);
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
