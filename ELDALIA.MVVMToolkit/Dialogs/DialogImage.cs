namespace ELDALIA.MVVMToolkit.Dialogs
{
    /// <summary>
    /// The image a message dialog shows beside its message.
    /// </summary>
    public enum DialogImage
    {
        None,
        Information,
        InformationSingle,
        Warning,
        WarningSingle,
        Alert,
        Error,
        ErrorSingle,
        ErrorRed,
        Stop,
        StopSign,
        Checkmark,
        Question,
        Parallel
    }
}
