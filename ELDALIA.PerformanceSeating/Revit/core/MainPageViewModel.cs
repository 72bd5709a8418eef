/*
 * Tracks which page a page-switching view shows and whether its controls are enabled, and raises
 * property-change notifications for both so bindings update. One shared instance is created lazily
 * through CurrentViewModel, and every static Switch and Refresh helper acts on it. Button commands
 * set CurrentPage directly, while ControlEnabled follows the ProjectReadyChanged event from
 * CommandValidations. Refresh reloads the seat property and seat location view models, then
 * restores the page that was showing.
 */
using System.Windows.Input;
using ELDALIA.MVVMToolkit.BaseClass;
using ELDALIA.MVVMToolkit.DialogServices;
using ELDALIA.PerformanceSeating.Seating;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    public class MainPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Created on the first read of CurrentViewModel and kept for the life of the process; the
        /// public constructor can still build other instances.
        /// </summary>
        private static MainPageViewModel _currentViewModel;
        /// <summary>
        /// Static, so the settings are touched only once per process, even if several view models
        /// are constructed.
        /// </summary>
        private static bool _docInitialized = false;
        private bool _controlEnabled;

        public static MainPageViewModel CurrentViewModel
        {
            get
            {
                if (_currentViewModel == null)
                {
                    _currentViewModel = new MainPageViewModel();
                }

                return _currentViewModel;
            }
        }

        public bool ControlEnabled
        {
            get => _controlEnabled;
            set
            {
                _controlEnabled = value;
                OnPropertyChanged("ControlEnabled");
            }
        }

        private PageType _currentPage = PageType.Page1;

        public PageType CurrentPage
        {
            get => _currentPage;
            set
            {
                _currentPage = value;
                OnPropertyChanged("CurrentPage");
            }
        }

        public ICommand SeatPropertiesPageCommand { get; set; }
        public ICommand Page2Command { get; set; }
        public ICommand Page3Command { get; set; }
        public ICommand Page4Command { get; set; }
        public ICommand MainPageRefresh { get; set; }

        public MainPageViewModel()
        {
            SeatPropertiesPageCommand = new RelayCommand(SeatPropertiesPageCommandMethod);
            Page2Command = new RelayCommand(Page2CommandMethod);
            Page3Command = new RelayCommand(Page3CommandMethod);
            Page4Command = new RelayCommand(Page4CommandMethod);
            MainPageRefresh = new RelayCommand(MainPageRefreshMethod);

            // Controls start disabled until ProjectReadyChanged sets them.
            ControlEnabled = false;

            Initialize();

            CommandValidations.Instance.ProjectReadyChanged += SetControlsEnabled;
        }

        private static void Initialize()
        {
            if (!_docInitialized)
            {
                // Only the access to Instance matters here; the returned value is discarded.
                _ = UserSettings.Instance;
                _docInitialized = true;
            }
        }

        private void MainPageRefreshMethod(object parameter)
        {
            // A refresh from this command always forces the seat property data to reload.
            Refresh(true);
        }

        //Seat Properties page

        private void SeatPropertiesPageCommandMethod(object parameter)
        {
            CurrentPage = PageType.SeatProperties;
        }

        private void Page2CommandMethod(object parameter)
        {
            CurrentPage = PageType.Page2;
        }

        private void Page3CommandMethod(object parameter)
        {
            CurrentPage = PageType.Page3;
        }

        private void Page4CommandMethod(object parameter)
        {
            CurrentPage = PageType.Page4;
        }

        /// <summary>
        /// The sender is ignored; only the event's bool decides whether the controls are enabled.
        /// </summary>
        private void SetControlsEnabled(object sender, bool controlsEnabled)
        {
            ControlEnabled = controlsEnabled;
        }



        public static void Refresh(bool forceRefresh = false)
        {
            // save current page
            var savedCurrentPage = CurrentViewModel.CurrentPage;

            // forceRefresh reaches only the seat properties view model; seat location is always
            // reloaded with true.
            SeatPropertiesPageViewModel.UpdateViewModelData(forceRefresh);
            SeatLocationPageViewModel.UpdateViewModelData(true);

            // Restores the page saved above, so any page change made during either update is
            // undone and the user stays on the same page.
            CurrentViewModel.CurrentPage = savedCurrentPage;
        }

        public static void SwitchToSeatPropertiesPage()
        {
            CurrentViewModel.CurrentPage = PageType.SeatProperties;
        }

        public static void SwitchToPage1()
        {
            CurrentViewModel.CurrentPage = PageType.Page1;
        }

        public static void SwitchToPage2()
        {
            CurrentViewModel.CurrentPage = PageType.Page2;
        }

        public static void SwitchToPage3()
        {
            CurrentViewModel.CurrentPage = PageType.Page3;
        }

        public static void SwitchToPage4()
        {
            CurrentViewModel.CurrentPage = PageType.Page4;
        }

        public static void SwitchPageOffPage4()
        {
            // Does nothing unless Page4 is showing; in that case it falls back to the seat
            // properties page.
            if (CurrentViewModel.CurrentPage == PageType.Page4)
                SwitchToSeatPropertiesPage();
        }
    }
}
