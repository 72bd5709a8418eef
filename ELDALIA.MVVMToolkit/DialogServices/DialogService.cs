using System;
using System.Linq;

namespace ELDALIA.MVVMToolkit.DialogServices
{
    /// <summary>
    /// Shows the view of a dialog view model modally. The view of XxxViewModel is the
    /// BaseDialogWindow named XxxView in the view model's assembly.
    /// </summary>
    public class DialogService
    {
        public void ShowDialog<TViewModel>(TViewModel viewModel) where TViewModel : BaseDialogViewModel
        {
            Type viewModelType = viewModel.GetType();
            string viewName = viewModelType.Name.Substring(0, viewModelType.Name.Length - "Model".Length);
            Type viewType = viewModelType.Assembly.GetTypes()
                .First(t => t.Name == viewName && typeof(BaseDialogWindow).IsAssignableFrom(t));
            ((BaseDialogWindow)Activator.CreateInstance(viewType)).ShowDialog(viewModel);
        }
    }
}
