using System;
using System.Windows.Input;
using ELDALIA.MVVMToolkit.BaseClass;

namespace ELDALIA.MVVMToolkit.DialogServices
{
    /// <summary>
    /// Base of the view models that a dialog shows. The OK and Cancel buttons of its view run
    /// OkCommand and CancelCommand, which raise OkClicked and CancelClicked; either closes the
    /// dialog.
    /// </summary>
    public abstract class BaseDialogViewModel : BaseViewModel
    {
        public event EventHandler OkClicked = delegate { };
        public event EventHandler CancelClicked = delegate { };

        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }

        protected BaseDialogViewModel()
        {
            OkCommand = new RelayCommand(parameter => OkClicked(this, EventArgs.Empty));
            CancelCommand = new RelayCommand(parameter => CancelClicked(this, EventArgs.Empty));
        }
    }
}
