namespace ELDALIA.MVVMToolkit.Dialogs
{
    /// <summary>
    /// The logging state the About dialog shows: where the log is written, whether logging is on,
    /// and whether it is verbose.
    /// </summary>
    public class AboutLogSettings
    {
        public string LogFilePath { get; set; }
        public bool LoggingEnabled { get; set; }
        public bool VerboseLoggingEnabled { get; set; }
    }
}
