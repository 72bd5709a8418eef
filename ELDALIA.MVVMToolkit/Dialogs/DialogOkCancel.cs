namespace ELDALIA.MVVMToolkit.Dialogs
{
    /// <summary>
    /// A modal message with OK and Cancel buttons; gives OK only when OK is clicked.
    /// </summary>
    public static class DialogOkCancel
    {
        public static DialogResult Show(string message, string title, DialogImage image)
        {
            return new MessageDialogViewModel(message, title, image, true).Show();
        }
    }
}
