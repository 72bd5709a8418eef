namespace ELDALIA.MVVMToolkit.Dialogs
{
    /// <summary>
    /// A modal message with an OK button.
    /// </summary>
    public static class DialogOk
    {
        public static DialogResult Show(string message, string title, DialogImage image)
        {
            return new MessageDialogViewModel(message, title, image, false).Show();
        }
    }
}
