using System.Windows;
using ELDALIA.MVVMToolkit.DialogServices;

namespace ELDALIA.PerformanceSeating.UI
{
    /// <summary>
    /// A dialog bound to its view model: ShowDialog returns true when the view model answers OK,
    /// and false when it answers Cancel or the window is closed.
    /// </summary>
    public class DialogWindow : Window
    {
        protected DialogWindow(BaseDialogViewModel viewModel)
        {
            DataContext = viewModel;
            viewModel.OkClicked += (sender, e) => DialogResult = true;
            viewModel.CancelClicked += (sender, e) => DialogResult = false;
        }
    }
}
