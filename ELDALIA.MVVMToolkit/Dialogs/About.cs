using ELDALIA.MVVMToolkit.DialogServices;

namespace ELDALIA.MVVMToolkit.Dialogs
{
    /// <summary>
    /// A modal About dialog: product, version, copyright, licensee, two lines the product names
    /// itself, and the log settings with a verbose-logging box the caller reads back after Show.
    /// </summary>
    public class About : BaseDialogViewModel
    {
        public string Title { get; }
        public string ProductName { get; }
        public string Version { get; }
        public string Copyright { get; }
        public AboutLogSettings LogSettings { get; }

        public string Licensee { get; set; }
        public string CustomTag1 { get; set; }
        public string CustomValue1 { get; set; }
        public string CustomTag2 { get; set; }
        public string CustomValue2 { get; set; }

        /// <summary>
        /// Starts at the verbose state given; the dialog's box changes it.
        /// </summary>
        public bool VerboseLoggingChecked { get; set; }

        public About(string productName, string version, string copyright, AboutLogSettings logSettings)
        {
            Title = "About " + productName;
            ProductName = productName;
            Version = version;
            Copyright = copyright;
            LogSettings = logSettings;
            VerboseLoggingChecked = logSettings.VerboseLoggingEnabled;
        }

        public void Show()
        {
            new AboutView().ShowDialog(this);
        }
    }
}
