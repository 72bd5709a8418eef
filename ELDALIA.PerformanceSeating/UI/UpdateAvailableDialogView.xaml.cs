/*
 * Window for the update notice; UpdateAvailableDialog.ShowDialog creates one and shows it with the
 * dialog as its model.
 */
using ELDALIA.MVVMToolkit.DialogServices;

namespace ELDALIA.PerformanceSeating.UI;

public partial class UpdateAvailableDialogView : BaseDialogWindow
{
    public UpdateAvailableDialogView()
    {
        InitializeComponent();
    }
}
