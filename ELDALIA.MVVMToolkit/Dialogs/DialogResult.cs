namespace ELDALIA.MVVMToolkit.Dialogs
{
    /// <summary>
    /// The button that closed a message dialog; closing it any other way gives Cancel.
    /// </summary>
    public enum DialogResult
    {
        OK,
        Cancel
    }
}
