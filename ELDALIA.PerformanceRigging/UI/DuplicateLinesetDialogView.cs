/*
 * Dialog window view on BaseDialogWindow that adds no behavior beyond loading its component
 * layout.
 */
using ELDALIA.MVVMToolkit.DialogServices;

namespace ELDALIA.PerformanceRigging.UI {
    public partial class DuplicateLinesetDialogView : BaseDialogWindow {

        public DuplicateLinesetDialogView() {
            InitializeComponent();
        }
    }
}
