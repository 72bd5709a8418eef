using System.Windows.Controls;
using Autodesk.Revit.UI;
using ELDALIA.PerformanceSeating.Revit.core;

namespace ELDALIA.PerformanceSeating.UI;

/// <summary>
/// The main pane: the page buttons of MainPageViewModel, the seat location of the current
/// document, which is bound afresh whenever the page is set (Refresh always sets it), and the
/// seat properties and seat types pages.
/// </summary>
public partial class MainPage : Page, IDockablePaneProvider
{
    public MainPage()
    {
        InitializeComponent();
        DataContext = MainPageViewModel.CurrentViewModel;
        SeatLocationPage.DataContext = SeatLocationPageViewModel.CurrentViewModel;
        SeatPropertiesPage.DataContext = new SeatPropertiesPageViewModel();
        SeatTypesList.DataContext = new SeatTypePropertiesPageViewModel();
        MainPageViewModel.CurrentViewModel.PropertyChanged += (sender, e) =>
            SeatLocationPage.DataContext = SeatLocationPageViewModel.CurrentViewModel;
    }

    public void SetupDockablePane(DockablePaneProviderData data)
    {
        data.FrameworkElement = this;
    }
}
