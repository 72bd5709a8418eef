/*
 * The window that DialogService finds for ListInputViewModel by dropping "Model" from its name.
 */
using ELDALIA.MVVMToolkit.DialogServices;

namespace ELDALIA.MVVMToolkit.Dialogs
{
    public partial class ListInputView : BaseDialogWindow
    {
        public ListInputView()
        {
            InitializeComponent();
        }
    }
}
