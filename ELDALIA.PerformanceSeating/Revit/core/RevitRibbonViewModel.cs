using Autodesk.Revit.UI;

namespace ELDALIA.PerformanceSeating.Revit.core
{
    /// <summary>
    /// What the ribbon shares with the commands: the buttons it publishes and the last values of
    /// its text and combo boxes. One instance per session.
    /// </summary>
    public class RevitRibbonViewModel
    {
        private static RevitRibbonViewModel _instance;

        private RevitRibbonViewModel()
        {
        }

        public static RevitRibbonViewModel Instance => _instance ??= new RevitRibbonViewModel();

        public PushButton ShowPagePushButton { get; set; }
        public string RibbonComboBox { get; set; }
        public string RibbonTextBox { get; set; }
    }
}
