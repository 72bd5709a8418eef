/*
 * Result starts as Cancel, and only the OkClicked handler turns it to OK, so Cancel, the close box
 * or any other way of closing gives Cancel. Show reads Result once the modal DialogService call
 * returns.
 */
using ELDALIA.MVVMToolkit.DialogServices;

namespace ELDALIA.MVVMToolkit.Dialogs
{
    /// <summary>
    /// A message with its title and image, and an OK button, with or without Cancel.
    /// </summary>
    public class MessageDialogViewModel : BaseDialogViewModel
    {
        public string Message { get; }
        public string Title { get; }
        public string Symbol { get; }
        public bool CancelVisible { get; }
        public DialogResult Result { get; private set; } = DialogResult.Cancel;

        public MessageDialogViewModel(string message, string title, DialogImage image, bool cancelVisible)
        {
            Message = message;
            Title = title;
            Symbol = GetSymbol(image);
            CancelVisible = cancelVisible;
            // Attached before ShowDialog runs, so Result is already OK when the window closes and
            // Show returns.
            OkClicked += (sender, e) => Result = DialogResult.OK;
        }

        internal DialogResult Show()
        {
            new DialogService().ShowDialog(this);
            return Result;
        }

        /// <summary>
        /// Several images share one symbol, such as Warning, WarningSingle and Alert; None and
        /// unnamed values take the default arm.
        /// </summary>
        private static string GetSymbol(DialogImage image) => image switch
        {
            DialogImage.Information or DialogImage.InformationSingle => "\u2139",
            DialogImage.Warning or DialogImage.WarningSingle or DialogImage.Alert => "\u26A0",
            DialogImage.Error or DialogImage.ErrorSingle or DialogImage.ErrorRed => "\u2716",
            DialogImage.Stop or DialogImage.StopSign => "\u26D4",
            DialogImage.Checkmark => "\u2714",
            DialogImage.Question => "?",
            DialogImage.Parallel => "\u2225",
            _ => ""
        };
    }
}
