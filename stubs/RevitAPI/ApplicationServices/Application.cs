// Stand-in for the Revit API, written from this project's calls and not recalled from the maker's.
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    /// <summary>
    /// The running Revit session that documents belong to, with its options, the document the user
    /// has open and the ribbon and panes add-ins have made.
    /// </summary>
    public class Application
    {
        /// <summary>The shared-parameter file the user chose; an add-in may choose it too. The host chooses none.</summary>
        public string SharedParametersFilename { get; set; }

        /// <summary>Host only: the build of Revit the host stands for.</summary>
        public string VersionBuild { get; set; }

        /// <summary>
        /// Host only: the family files Document.LoadFamily can load, by file name. Each is the
        /// family document the file holds.
        /// </summary>
        public IDictionary<string, Document> FamilyFiles { get; } = new Dictionary<string, Document>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The document the user works in; set as the host opens and closes documents.</summary>
        internal Document ActiveDocument { get; set; }

        /// <summary>The ribbon: each tab's panels, in the order they were made.</summary>
        internal Dictionary<string, List<UI.RibbonPanel>> Ribbon { get; } = new Dictionary<string, List<UI.RibbonPanel>>();

        /// <summary>The ids of the dockable panes add-ins registered.</summary>
        internal HashSet<Guid> DockablePanes { get; } = new HashSet<Guid>();

        /// <summary>The chosen shared-parameter file, read; null when none is chosen or it does not exist.</summary>
        public DefinitionFile OpenSharedParameterFile()
        {
            return File.Exists(SharedParametersFilename) ? DefinitionFile.Read(SharedParametersFilename) : null;
        }
    }

    /// <summary>
    /// The session as an add-in sees it while it starts: its folders and version, and the
    /// application and document events it can subscribe to, which the host raises.
    /// </summary>
    public class ControlledApplication
    {
        internal ControlledApplication(Application application)
        {
            Application = application;
        }

        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized;

        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;

        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;

        /// <summary>Host only: the folder of the current user's add-in manifests.</summary>
        public string CurrentUserAddinsLocation { get; set; } = string.Empty;

        /// <summary>Host only: the folder of every user's add-in manifests.</summary>
        public string AllUsersAddinsLocation { get; set; } = string.Empty;

        /// <summary>Host only: the folder where add-ins keep the current user's data.</summary>
        public string CurrentUsersAddinsDataFolderPath { get; set; } = string.Empty;

        public string VersionBuild => Application.VersionBuild;

        internal Application Application { get; }

        internal void RaiseApplicationInitialized() => ApplicationInitialized?.Invoke(Application, new ApplicationInitializedEventArgs());

        internal void RaiseDocumentOpened(Document document) => DocumentOpened?.Invoke(Application, new DocumentOpenedEventArgs(document));

        internal void RaiseDocumentClosing(Document document) => DocumentClosing?.Invoke(Application, new DocumentClosingEventArgs(document));
    }
}
