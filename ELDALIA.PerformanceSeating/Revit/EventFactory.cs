/*
 * Startup and ShutDown are mirror images. Startup registers three updaters, each with its
 * triggers, and records their ids, the focus point family name and the settings schema GUID in
 * ProjectValidation. It then subscribes four static handlers. Opening a document, or activating a
 * view of a document that is not current, both go through SetCurrentDocument. That method loads
 * the document's settings, picks the view model keyed by the document's hash code, refreshes the
 * pages and tests readiness. RevitDocument.CurrentDocument is the state these handlers share.
 * ShutDown removes the handlers, then undoes each registration and record.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using ELDALIA.PBRevitUtils.Helpers;
using ELDALIA.PBUtils.PBLogger;
using ELDALIA.PerformanceSeating.Revit.core;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using ELDALIA.PerformanceSeating.UI;
using RevitProjectSettings = global::PerformanceSeating.Seating.Revit.RevitProjectSettings;

namespace ELDALIA.PerformanceSeating.Revit
{
    /// <summary>
    /// Joins the add-in to the session: registers its updaters, names what a project needs for it
    /// (ProjectValidation), registers the dockable pane once Revit has started, and keeps the
    /// current document, its settings and view models, and the command checks in step as documents
    /// open, activate and close. ShutDown undoes it.
    /// </summary>
    internal static class EventFactory
    {
        /// <summary>
        /// Each updater passed to RegisterUpdater, kept so ShutDown can unregister it and remove
        /// its id from ProjectValidation.
        /// </summary>
        private static readonly List<IUpdater> Updaters = new List<IUpdater>();

        public static void Startup(UIControlledApplication uiApp)
        {
            AddInId addInId = uiApp.ActiveAddInId;
            // One FamilyInstance filter serves both instance updaters: the focus point updater
            // fires on addition, any change and deletion, the seat location updater on any change.
            var instances = new ElementClassFilter(typeof(FamilyInstance));
            RegisterUpdater(new FocusPointUpdater(addInId), instances,
                Element.GetChangeTypeElementAddition(), Element.GetChangeTypeAny(), Element.GetChangeTypeElementDeletion());
            RegisterUpdater(new SeatLocationUpdater(addInId), instances, Element.GetChangeTypeAny());
            // Family elements, not instances, trigger the seat family updater, on any change or on
            // deletion.
            RegisterUpdater(new SeatFamilyUpdater(addInId), new ElementClassFilter(typeof(Family)),
                Element.GetChangeTypeAny(), Element.GetChangeTypeElementDeletion());

            ProjectValidation.FamilyNames.Add(RevitSystemSettings.DefaultFocusPointFamilyName);
            // The GUID comes from the schema built for the current ProjectSettings.Instance;
            // ShutDown sets it back to Guid.Empty.
            ProjectValidation.ProjectSchemaGuid = ProjectSettingsSchema.CreateSchema(ProjectSettings.Instance).Schema.GUID;

            // Each subscription has a matching removal in ShutDown; the handlers are static
            // methods, so -= finds the same delegates.
            uiApp.ControlledApplication.ApplicationInitialized += OnApplicationInitialized;
            uiApp.ControlledApplication.DocumentOpened += OnDocumentOpened;
            uiApp.ControlledApplication.DocumentClosing += OnDocumentClosing;
            uiApp.ViewActivated += OnViewActivated;
        }

        public static void ShutDown(UIControlledApplication uiApp)
        {
            uiApp.ControlledApplication.ApplicationInitialized -= OnApplicationInitialized;
            uiApp.ControlledApplication.DocumentOpened -= OnDocumentOpened;
            uiApp.ControlledApplication.DocumentClosing -= OnDocumentClosing;
            uiApp.ViewActivated -= OnViewActivated;

            // The same id leaves both the Revit registry and ProjectValidation, and the list is
            // cleared so it holds no unregistered updater.
            foreach (IUpdater updater in Updaters)
            {
                UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
                ProjectValidation.UpdaterIds.Remove(updater.GetUpdaterId());
            }
            Updaters.Clear();
            ProjectValidation.FamilyNames.Remove(RevitSystemSettings.DefaultFocusPointFamilyName);
            ProjectValidation.ProjectSchemaGuid = Guid.Empty;
        }

        private static void RegisterUpdater(IUpdater updater, ElementFilter filter, params ChangeType[] changes)
        {
            // The updater is registered before AddTrigger uses its id; each change type gets its
            // own trigger with the same filter, so the focus point updater gets three.
            UpdaterRegistry.RegisterUpdater(updater);
            foreach (ChangeType change in changes)
            {
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, change);
            }
            ProjectValidation.UpdaterIds.Add(updater.GetUpdaterId());
            Updaters.Add(updater);
        }

        private static void OnApplicationInitialized(object sender, ApplicationInitializedEventArgs e)
        {
            // The pane is registered only once Revit has finished starting; the sender is the
            // Application, wrapped in a UIApplication for the command.
            new RegisterMainPageCommand().Execute(new UIApplication((Application)sender));
        }

        private static void OnDocumentOpened(object sender, DocumentOpenedEventArgs e)
        {
            // The document's hash code identifies it in the log, and SetCurrentDocument uses it as
            // the view model key.
            LogCommands.LogRevitDocumentStartup(e.Document.Title, e.Document.GetHashCode().ToString());
            SetCurrentDocument(e.Document);
        }

        private static void OnViewActivated(object sender, ViewActivatedEventArgs e)
        {
            // Views of the current document change nothing here; a view of another one makes it current.
            if (e.Document == RevitDocument.CurrentDocument)
            {
                return;
            }
            // For example, activating a view in a second open document logs the change and makes
            // that document current.
            LogCommands.LogRevitDocumentChange(e.Document.Title, e.Document.GetHashCode().ToString());
            SetCurrentDocument(e.Document);
        }

        private static void OnDocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            // The pages go back to the empty view model (hash code 0) until another document is activated.
            if (e.Document == RevitDocument.CurrentDocument)
            {
                // Closing a document that is not current leaves the current one and its view model
                // untouched.
                RevitDocument.CurrentDocument = null;
                SeatLocationPageViewModel.SetCurrentViewModel(0);
            }
        }

        private static void SetCurrentDocument(Document doc)
        {
            // The order matters: the document is set first, then its settings are read, then the
            // view model for its hash code is chosen.
            RevitDocument.CurrentDocument = doc;
            RevitProjectSettings.Instance.GetSettingsFromDocument(doc);
            SeatLocationPageViewModel.SetCurrentViewModel(doc.GetHashCode());
            // The pages exist (and follow ProjectReadyChanged) before the project is tested.
            MainPageViewModel.Refresh(true);
            CommandValidations.TestProjectReady(doc);
        }
    }
}
