/*
 * Code-behind for the settings dialog window; InitializeComponent loads its XAML layout.
 */
using ELDALIA.MVVMToolkit.DialogServices;

namespace ELDALIA.PerformanceSeating.UI;

public partial class MainSettingsWindowView : BaseDialogWindow
{
    public MainSettingsWindowView()
    {
        InitializeComponent();
    }
}
