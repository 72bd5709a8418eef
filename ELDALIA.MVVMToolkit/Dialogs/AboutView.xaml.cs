/*
 * The window that About.Show opens modally, bound to the About instance.
 */
using ELDALIA.MVVMToolkit.DialogServices;

namespace ELDALIA.MVVMToolkit.Dialogs
{
    public partial class AboutView : BaseDialogWindow
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
