/*
 * Window for the trial prompt; TrialRegistrationDialog.ShowDialog creates one and shows it with
 * the dialog as its model.
 */
using ELDALIA.MVVMToolkit.DialogServices;

namespace ELDALIA.PerformanceSeating.UI;

public partial class TrialRegistrationDialogView : BaseDialogWindow
{
    public TrialRegistrationDialogView()
    {
        InitializeComponent();
    }
}
