using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ELDALIA.PerformanceSeating.Seating.Revit;
using ELDALIA.Tests.Seating;
using RevitHost;

namespace ELDALIA.Tests
{
    /// <summary>
    /// The add-in started once for the test run, the way Revit (the host stand-in) starts it:
    /// settings.json in the test folder with the update address on this machine,
    /// App.OnStartup, then the session's initialised event (whose pane registration stops at
    /// WPF under Mono). Each test opens its own copy of the host's sample model.
    /// </summary>
    internal static class AddInSession
    {
        internal static readonly Application Session = new Application { VersionBuild = "tests" };
        internal static readonly UIControlledApplication UiApp = new UIControlledApplication(Session, new AddInId(Guid.NewGuid()));
        private static readonly string AddInFolder = Path.Combine(TempSettings.Folder, "Addins");
        private static readonly string SampleModel = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-model.json");

        static AddInSession()
        {
            Directory.CreateDirectory(AddInFolder);
            UiApp.ControlledApplication.CurrentUserAddinsLocation = AddInFolder;
            UiApp.ControlledApplication.AllUsersAddinsLocation = AddInFolder;
            UiApp.ControlledApplication.CurrentUsersAddinsDataFolderPath = AddInFolder;
            TempSettings.Reset();
            // Revit makes the add-in's application from the class its manifest names.
            var app = (IExternalApplication)Activator.CreateInstance(typeof(RevitSystemSettings).Assembly.GetType("ELDALIA.PerformanceSeating.App", true));
            app.OnStartup(UiApp);
            try
            {
                UiApp.RaiseApplicationInitialized();
            }
            catch (Exception e) when (e is TypeLoadException || e is FileNotFoundException)
            {
                // The dockable pane is a WPF page, which Mono doesn't have.
            }
        }

        /// <summary>Makes sure the add-in has started.</summary>
        internal static void Start() { }

        /// <summary>
        /// Opens a fresh copy of the sample model (or another model file) as the active document,
        /// with its family files available to load.
        /// </summary>
        internal static Document Open(string modelFile = null)
        {
            Model model = Model.Read(modelFile ?? SampleModel);
            model.MakeFamilyFiles(Session, AddInFolder);
            Document doc = model.Build(Session);
            UiApp.OpenDocument(doc);
            return doc;
        }

        /// <summary>The active document's UI, where picks are queued and elements preselected.</summary>
        internal static UIDocument UiDoc => new UIApplication(Session).ActiveUIDocument;

        /// <summary>Runs the command as the host runs a click, the points queued as its picks.</summary>
        internal static Result Click(IExternalCommand command, params XYZ[] picks)
        {
            foreach (XYZ pick in picks)
            {
                UiDoc.Selection.QueuePoint(pick);
            }
            string message = string.Empty;
            return command.Execute(new ExternalCommandData(new UIApplication(Session)), ref message, new ElementSet());
        }
    }
}
