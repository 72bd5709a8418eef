/*
 * Follows the add-in's session hooks through the shared static state:
 * RevitDocument.CurrentDocument, the current seat-location view model and ProjectValidation. Each
 * is read after the session step it follows: documents opening, activating and closing, a model
 * being tested for the tools, and the hooks being shut down and started again. Shutting down
 * removes the updaters, and starting again restores them.
 */
using Autodesk.Revit.DB;
using ELDALIA.PBRevitUtils.Families;
using ELDALIA.PBRevitUtils.Helpers;
using ELDALIA.PerformanceSeating.Revit;
using ELDALIA.PerformanceSeating.Revit.core;
using ELDALIA.PerformanceSeating.Seating.Revit;
using Xunit;

namespace ELDALIA.Tests.Start
{
    /// <summary>How the add-in follows the session: its updaters, and the documents as they open, activate and close.</summary>
    public class EventFactoryTests
    {
        [Fact]
        public void OpeningActivatingAndClosingKeepTheCurrentDocumentAndItsViewModel()
        {
            Document first = AddInSession.Open();
            SeatLocationPageViewModel firstModel = SeatLocationPageViewModel.CurrentViewModel;
            Document second = AddInSession.Open();
            Assert.Same(second, RevitDocument.CurrentDocument);
            // The current view model is tied to its document through the document's hash code.
            Assert.Equal(second.GetHashCode(), SeatLocationPageViewModel.CurrentViewModel.DocumentHashCode);

            AddInSession.UiApp.ActivateDocument(first);
            Assert.Same(first, RevitDocument.CurrentDocument);
            // Activating brings back the first document's own view model object, not a new one, so
            // a model is kept per document.
            Assert.Same(firstModel, SeatLocationPageViewModel.CurrentViewModel);

            AddInSession.UiApp.CloseDocument(first);
            Assert.Null(RevitDocument.CurrentDocument);
            // Once the current document closes, nothing is current, even though the second one is
            // still open, and the view model holds hash code 0.
            Assert.Equal(0, SeatLocationPageViewModel.CurrentViewModel.DocumentHashCode);
        }

        [Fact]
        public void AnOpenedProjectIsTestedForTheTools()
        {
            AddInSession.Open(Engine.EngineRows.ModelFile);

            Assert.True(CommandValidations.Instance.UIReady);
            Assert.False(CommandValidations.Instance.ProjectReady); // the focus point family isn't loaded yet
        }

        [Fact]
        public void ShutDownUndoesTheStartAndTheStartRegistersTheUpdatersAgain()
        {
            // The factory is found by name in the add-in's assembly, throwing if it is absent. Its
            // ShutDown and Startup are invoked as static methods.
            Type factory = typeof(RevitDocument).Assembly.GetType("ELDALIA.PerformanceSeating.Revit.EventFactory", true);
            Assert.Equal(3, ProjectValidation.UpdaterIds.Count(UpdaterRegistry.IsUpdaterEnabled));
            factory.GetMethod("ShutDown").Invoke(null, new object[] { AddInSession.UiApp });
            try
            {
                Assert.Empty(ProjectValidation.UpdaterIds);
                Assert.DoesNotContain(RevitSystemSettings.DefaultFocusPointFamilyName, ProjectValidation.FamilyNames);
                Document unfollowed = AddInSession.Open(Engine.EngineRows.ModelFile);
                Assert.NotSame(unfollowed, RevitDocument.CurrentDocument);
                // With the hooks down, the new document isn't followed, and no updater names the
                // focus point placed in it.
                Assert.Equal(string.Empty, PlaceFocusPoint(unfollowed));
            }
            finally
            {
                // Runs even if an assertion fails, since later tests rely on the registered
                // updaters and document tracking.
                factory.GetMethod("Startup").Invoke(null, new object[] { AddInSession.UiApp });
            }

            Assert.Equal(3, ProjectValidation.UpdaterIds.Count(UpdaterRegistry.IsUpdaterEnabled));
            Document followed = AddInSession.Open(Engine.EngineRows.ModelFile);
            Assert.Same(followed, RevitDocument.CurrentDocument);
            Assert.Equal("Focus Point-1", PlaceFocusPoint(followed));
        }

        /// <summary>Places a focus point; the name the focus point updater gave it.</summary>
        private static string PlaceFocusPoint(Document doc)
        {
            AddInSession.Click(new CreateBlueFocusPointCommand(), new XYZ(0, 30, 0));
            // Single throws unless exactly one Focus Point instance exists; the name is read from
            // the parameter with the focus point name GUID.
            return new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Single(fi => fi.Symbol.FamilyName == "Focus Point").GetInstanceParameter(RevitSystemSettings.FocusPointNameGuid).AsString();
        }
    }
}
