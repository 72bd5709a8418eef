using ELDALIA.MVVMToolkit.DialogServices;

namespace ELDALIA.MVVMToolkit.Dialogs
{
    public partial class MessageDialogView : BaseDialogWindow
    {
        public MessageDialogView()
        {
            InitializeComponent();
        }
    }
}
