using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ELDALIA.MVVMToolkit.BaseClass;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// The seat type page of the main pane: the types of the seat family selected on the seat
    /// properties page (in the current document), each with its check box.
    /// </summary>
    public class SeatTypePropertiesPageViewModel : BaseViewModel
    {
        private static SeatTypePropertiesPageViewModel _currentViewModel;
        private ObservableCollection<SeatFamilyTypeData> _seatTypeItems;

        /// <summary>
        /// The page created last; null until the pane creates one.
        /// </summary>
        public static SeatTypePropertiesPageViewModel CurrentViewModel => _currentViewModel;

        public ObservableCollection<SeatFamilyTypeData> SeatTypeItems
        {
            get => _seatTypeItems;
            set
            {
                _seatTypeItems = value;
                OnPropertyChanged("SeatTypeItems");
            }
        }

        /// <summary>
        /// The checked types; null when none is checked.
        /// </summary>
        public IList<SeatFamilyTypeData> SelectedSeatTypes
        {
            get
            {
                var selected = SeatTypeItems?.Where(x => x.IsSelected).ToList();
                return selected is { Count: > 0 } ? selected : null;
            }
        }

        public SeatTypePropertiesPageViewModel()
        {
            _currentViewModel = this;
            UpdateSeatTypeItems();
        }

        public static void UpdateSeatTypeItems()
        {
            if (_currentViewModel == null)
                return;
            _currentViewModel.SeatTypeItems = SeatFamilyTypeData.GetSeatTypes(SeatPropertiesPageViewModel.CurrentViewModel?.SelectedSeatFamily);
            SeatPropertiesPageViewModel.UpdateSeatTypeString();
        }
    }
}
