using System;
using System.ComponentModel;
using System.Windows;

namespace ELDALIA.MVVMToolkit.DialogServices
{
    /// <summary>
    /// The window that a dialog view derives from. It closes when its view model raises OkClicked
    /// or CancelClicked; closing it any other way counts as Cancel.
    /// </summary>
    public class BaseDialogWindow : Window
    {
        private BaseDialogViewModel _viewModel;
        private bool _answered;

        public void ShowDialog(BaseDialogViewModel viewModel)
        {
            _viewModel = viewModel;
            DataContext = viewModel;
            viewModel.OkClicked += OnAnswered;
            viewModel.CancelClicked += OnAnswered;
            try
            {
                ShowDialog();
            }
            finally
            {
                viewModel.OkClicked -= OnAnswered;
                viewModel.CancelClicked -= OnAnswered;
            }
        }

        private void OnAnswered(object sender, EventArgs e)
        {
            if (_answered) return;
            _answered = true;
            Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (_answered) return;
            _answered = true;
            _viewModel?.CancelCommand.Execute(null);
        }
    }
}
