// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    /// <summary>How an add-in's start, stop or command ended.</summary>
    public enum Result
    {
        Succeeded,
        Failed,
        Cancelled
    }

    /// <summary>An add-in Revit starts and stops with the session.</summary>
    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);

        Result OnShutdown(UIControlledApplication application);
    }

    /// <summary>A command Revit runs when its button is clicked.</summary>
    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    /// <summary>Tells Revit whether a command's button is enabled.</summary>
    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    /// <summary>What a command is run with: the session's user interface.</summary>
    public class ExternalCommandData
    {
        /// <summary>Host only: the data of a command the host runs.</summary>
        public ExternalCommandData(UIApplication application)
        {
            Application = application;
        }

        public UIApplication Application { get; }
    }

    /// <summary>
    /// The session as an add-in sees it while it starts: it makes ribbon tabs and panels, and
    /// subscribes to the session's events. The host makes it, then opens and closes documents
    /// and raises the events through its host-only members.
    /// </summary>
    public class UIControlledApplication
    {
        /// <summary>Host only: the session the add-in with this id starts in.</summary>
        public UIControlledApplication(Application application, AddInId activeAddInId)
        {
            ControlledApplication = new ControlledApplication(application);
            ActiveAddInId = activeAddInId;
            ExternalEvent.Session = application;
        }

        public event EventHandler<ViewActivatedEventArgs> ViewActivated;

        public ControlledApplication ControlledApplication { get; }

        /// <summary>The id of the add-in being started.</summary>
        public AddInId ActiveAddInId { get; }

        /// <summary>Host only: the names of the ribbon's tabs, in the order they were made.</summary>
        public IList<string> RibbonTabNames => Ribbon.Keys.ToList();

        private Dictionary<string, List<RibbonPanel>> Ribbon => ControlledApplication.Application.Ribbon;

        public void CreateRibbonTab(string tabName)
        {
            if (Ribbon.ContainsKey(tabName))
            {
                throw new Exceptions.ArgumentException($"The ribbon already has a tab named \"{tabName}\".");
            }

            Ribbon.Add(tabName, new List<RibbonPanel>());
        }

        /// <summary>Adds a panel to an existing tab; its name must be new on the tab.</summary>
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (!Ribbon.TryGetValue(tabName, out List<RibbonPanel> panels))
            {
                throw new Exceptions.ArgumentException($"The ribbon has no tab named \"{tabName}\".");
            }

            if (panels.Any(panel => panel.Name == panelName))
            {
                throw new Exceptions.ArgumentException($"Tab \"{tabName}\" already has a panel named \"{panelName}\".");
            }

            var created = new RibbonPanel(panelName);
            panels.Add(created);
            return created;
        }

        /// <summary>The panels of the tab, in the order they were made.</summary>
        public List<RibbonPanel> GetRibbonPanels(string tabName) =>
            Ribbon.TryGetValue(tabName, out List<RibbonPanel> panels) ? panels.ToList() : new List<RibbonPanel>();

        /// <summary>Host only: Revit has finished starting.</summary>
        public void RaiseApplicationInitialized() => ControlledApplication.RaiseApplicationInitialized();

        /// <summary>Host only: opens the document as the user's active document, and activates its active view.</summary>
        public void OpenDocument(Document document)
        {
            document.IsOpen = true;
            ControlledApplication.Application.ActiveDocument = document;
            ControlledApplication.RaiseDocumentOpened(document);
            ActivateDocument(document);
        }

        /// <summary>Host only: makes an open document the user's active document, and activates its active view.</summary>
        public void ActivateDocument(Document document)
        {
            ControlledApplication.Application.ActiveDocument = document;
            ViewActivated?.Invoke(new UIApplication(ControlledApplication.Application), new ViewActivatedEventArgs(document));
        }

        /// <summary>Host only: closes the document.</summary>
        public void CloseDocument(Document document)
        {
            ControlledApplication.RaiseDocumentClosing(document);
            if (ControlledApplication.Application.ActiveDocument == document)
            {
                ControlledApplication.Application.ActiveDocument = null;
            }
        }
    }

    /// <summary>The running session's user interface: the active document and the dockable panes.</summary>
    public class UIApplication
    {
        public UIApplication(Application application)
        {
            Application = application;
        }

        public Application Application { get; }

        /// <summary>The document the user works in; null when none is open.</summary>
        public UIDocument ActiveUIDocument => Application.ActiveDocument is Document document ? new UIDocument(document) : null;

        /// <summary>Registers a pane under its id; the provider sets the pane up at once.</summary>
        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            if (Application.DockablePanes.Contains(id.Guid))
            {
                throw new Exceptions.InvalidOperationException($"A dockable pane is already registered under {id.Guid}.");
            }

            provider.SetupDockablePane(new DockablePaneProviderData());
            Application.DockablePanes.Add(id.Guid);
        }
    }

    /// <summary>A document as the user has it open: its document and the user's selection in it.</summary>
    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
        }

        public Document Document { get; }

        public Selection.Selection Selection => UI.Selection.Selection.Of(Document);

        public View ActiveView => Document.ActiveView;
    }
}
