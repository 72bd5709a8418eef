using Autodesk.Revit.UI;
using ELDALIA.PerformanceRigging.UI;
using ELDALIA.PerformanceSeating.Revit.core;
using System.IO;

namespace ELDALIA.PerformanceSeating.UI
{
    /// <summary>
    /// One shared instance per process, reached through Instance; the private constructor keeps
    /// other code from making more.
    /// </summary>
    public sealed class RibbonInterface
    {
        // ========== Auto Properties ==========
        private static RibbonInterface _instance;
        public static RibbonInterface Instance 
        {
            get 
            {
                // Instantiates the ribbon interface only if it's null.
                if (_instance == null) _instance = new RibbonInterface();

                // Initial Return value.
                return _instance; 
            }
        }
        /// <summary>
        /// Stays null until Initialize runs, and is set only after the tab is created, so a failing
        /// CreateRibbonTab leaves the earlier value.
        /// </summary>
        public string TabName { get; private set; }

        // ========== Constructors ==========
        // Preventing instantiation of the ribbon interface outside of this class.
        private RibbonInterface() { }

        // ========== Methods ==========
        // Initializes the ribbon interface for the revit author enviroment.
        public void Initialize(UIControlledApplication uiapp,string tabName, string helpFilePath)
        {

            // =============== Locally binds the Instance Variable for Creationg of the Model ===============
            RevitRibbonViewModel instance = RevitRibbonViewModel.Instance;

            // =============== Create the RevitUI Tab ===============
            uiapp.CreateRibbonTab(tabName);
            this.TabName = tabName;

            // =============== Instantiate Each of the Ribbon Pannels for Creation ===============
            SeatsRibbonPanel seatsPanel = new SeatsRibbonPanel();
            // Panels are added in this order, which sets their order on the tab; each needs the
            // tab created above.
            seatsPanel.Create(uiapp, tabName, helpFilePath);
            
            ToolsRibbonPanel toolsPanel = new ToolsRibbonPanel();
            toolsPanel.Create(uiapp, tabName, helpFilePath);

            GraphicsRibbonPanel graphicsPanel = new GraphicsRibbonPanel();
            graphicsPanel.Create(uiapp, tabName, helpFilePath);

            SettingsRibbonPanel settingsPanel = new SettingsRibbonPanel();
            settingsPanel.Create(uiapp, tabName, helpFilePath);

        }
    }
}
