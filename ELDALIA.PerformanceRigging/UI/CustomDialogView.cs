/*
 * Dialog window view built on BaseDialogWindow whose only setup is loading its component layout.
 */
using ELDALIA.MVVMToolkit.DialogServices;
using System.Windows.Controls;

namespace ELDALIA.PerformanceRigging.UI {
    public partial class CustomDialogView : BaseDialogWindow {

        public CustomDialogView() {
            InitializeComponent();
        }
    }
}
