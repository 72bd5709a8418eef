/*
 * Exercises the add-in's updaters and project checks through committed transactions in the engine
 * model. Focus points placed by the Create Blue Focus Point command are named from the naming
 * settings and linked to the selected venue. A duplicate name is renumbered when its transaction
 * commits. Location values set on one seat spread to its row reference and to the row's other
 * seats. CommandValidations reports whether a document is ready and raises events when that
 * changes. Tests that change session-wide naming or project settings restore them in finally
 * blocks, so later tests see the defaults.
 */
using Autodesk.Revit.DB;
using ELDALIA.PBRevitUtils.Families;
using ELDALIA.PBRevitUtils.Helpers;
using ELDALIA.PerformanceSeating.Revit.core;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using Xunit;
using RevitProjectSettings = global::PerformanceSeating.Seating.Revit.RevitProjectSettings;

namespace ELDALIA.Tests.Engine
{
    /// <summary>
    /// The updaters the add-in's start registers, run by the stand-in's updater registry as
    /// transactions commit, and the project checks that count them.
    /// </summary>
    public class UpdaterTests
    {
        [Fact]
        public void ANewFocusPointIsNamedByTheNamingSettingsAndStoresTheSelectedVenue()
        {
            Document doc = EngineRows.Open();
            // The venue is created with id 7 inside a transaction and then selected on the
            // location page.
            Venue venue = RevitDocuments.Change(doc, () => RevitVenue.CreateNewVenue("Main Hall", 7, doc));
            SeatLocationPageViewModel.CurrentViewModel.SelectedVenue = venue;

            // This point is placed before the naming settings change; EngineRows.Open already
            // placed Focus Point-1, so it becomes Focus Point-2.
            FamilyInstance second = PlaceFocusPoint(doc, 10);
            ProjectSettings.SetDefaultFocusPointName("Stage");
            // With the name Stage and separator '_', the next point is Stage_1: numbering counts
            // each name separately.
            ProjectSettings.SetDefaultFocusPointNameSeparator('_');
            try
            {
                FamilyInstance stage = PlaceFocusPoint(doc, 20);

                Assert.Equal(["Focus Point-2", "Stage_1"], new[] { second, stage }.Select(Name));
                // Both points store the venue that was selected when they were placed, with id 7.
                Assert.Equal([7, 7], new[] { second, stage }.Select(point => new FocusPoint(point).Venue.Id));
            }
            finally
            {
                // The naming defaults are restored even when an assertion fails, because other
                // tests expect Focus Point and '-'.
                ProjectSettings.SetDefaultFocusPointName("Focus Point");
                ProjectSettings.SetDefaultFocusPointNameSeparator('-');
            }
        }

        [Fact]
        public void AFocusPointGivenAnotherOnesNameTakesTheNextNumberBeforeTheUserIsTold()
        {
            Document doc = EngineRows.Open();
            // Together with the point from Open, these are Focus Point-1, -2 and -3.
            FamilyInstance second = PlaceFocusPoint(doc, 10);
            PlaceFocusPoint(doc, 20);

            using (var transaction = new Transaction(doc, "Rename"))
            {
                transaction.Start();
                // The second point is given the first point's name, Focus Point-1.
                second.GetInstanceParameter(RevitSystemSettings.FocusPointNameGuid).Set("Focus Point-1");

                // The commit ends at the error dialog.
                Record.Exception(transaction.Commit);
                // The duplicate is renamed Focus Point-4, the number after the three already in
                // use.
                Assert.Equal("Focus Point-4", Name(second));
            }
        }

        [Fact]
        public void ASeatsNewLocationGoesToItsRowAndTheOtherSeatsOfTheRow()
        {
            Document doc = EngineRows.Open();
            RowReference row = EngineRows.PlaceRow(doc, 20, 85, "20,20,20,20");
            IList<FamilyInstance> seats = EngineRows.Seats(doc, row);
            // An earlier change to a seat of the row that leaves its location as it is.
            EngineRows.Lock(doc, seats[0]);
            // The three location parameters are set together at matching indexes in location and
            // values.
            Guid[] location = [RevitSystemSettings.VenueGuid, RevitSystemSettings.AreaNameGuid, RevitSystemSettings.RowIdentifierGuid];
            string[] values = ["Grand Hall", "Balcony", "BB"];

            RevitDocuments.Change(doc, () =>
            {
                for (int i = 0; i < 3; i++)
                {
                    // All three parameters of one seat are set within a single transaction.
                    seats[2].GetInstanceParameter(location[i]).Set(values[i]);
                }
            });

            // The row stores its plan area and row identifier; its venue only by id.
            RowReference stored = RowReference.GetRowReference(doc, row.UniqueId);
            // Only Balcony and BB are compared; Skip drops the venue name.
            Assert.Equal(values.Skip(1), [stored.PlanArea.Description, stored.RowIdentifier.Description]);
            // Every seat of the row, including the one locked earlier, carries all three new
            // values.
            Assert.All(seats, seat => Assert.Equal(values, location.Select(guid => seat.GetInstanceParameter(guid).AsString())));

            // A later edit of a seat that took the row's location goes on in turn.
            RevitDocuments.Change(doc, () => seats[0].GetInstanceParameter(RevitSystemSettings.RowIdentifierGuid).Set("CC"));
            Assert.Equal("CC", RowReference.GetRowReference(doc, row.UniqueId).RowIdentifier.Description);
            Assert.All(seats, seat => Assert.Equal("CC", seat.GetInstanceParameter(RevitSystemSettings.RowIdentifierGuid).AsString()));
        }

        [Fact]
        public void AProjectIsReadyWhenItHoldsTheFocusPointFamilyAndItsSettingsAndTheUpdatersAreOn()
        {
            // The model is opened without EngineRows.Open, so it has no focus point yet.
            Document doc = AddInSession.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Engine", "engine-model.json"));
            var seatFamilyUpdater = new UpdaterId(AddInSession.UiApp.ActiveAddInId, new Guid("30A01893-CF4D-48D3-B039-4C38A12C6822"));
            var changes = new List<bool>();
            var uiChanges = new List<bool>();
            EventHandler<bool> changed = (sender, ready) => changes.Add(ready);
            EventHandler<bool> uiChanged = (sender, ready) => uiChanges.Add(ready);
            // Handlers record every value the two events raise; they are removed in finally so
            // they do not outlive the test.
            CommandValidations.Instance.ProjectReadyChanged += changed;
            CommandValidations.Instance.UiReadyChanged += uiChanged;
            try
            {
                // Opening the model tested it.
                Assert.False(CommandValidations.Instance.ProjectReady);
                RevitDocuments.Change(doc, () => RevitProjectSettings.Instance.SaveSettingsToDocument(doc));
                // Saved settings alone do not make the project ready.
                Assert.False(CommandValidations.TestProjectReady(doc));

                AddInSession.Click(new CreateBlueFocusPointCommand(), new XYZ(0, 30, 0));
                // Once the focus point family is placed, the project passes.
                Assert.True(CommandValidations.TestProjectReady(doc));

                // A family being edited is not a project the tools work on.
                Assert.False(CommandValidations.TestProjectReady(AddInSession.Session.FamilyFiles["Focus Point.rfa"]));
                Assert.True(CommandValidations.TestProjectReady(doc));
            }
            finally
            {
                CommandValidations.Instance.ProjectReadyChanged -= changed;
                CommandValidations.Instance.UiReadyChanged -= uiChanged;
                // Saving the settings initialised the project settings the session shares.
                ProjectSettings.Instance.Initialize(false);
            }

            // The four checks return false, true, false and true; the first matches the false
            // state left after opening, so only three changes are recorded.
            Assert.Equal([true, false, true], changes);
            Assert.Equal([false, true], uiChanges);
            Assert.Contains(seatFamilyUpdater, ProjectValidation.UpdaterIds);
        }

        private static FamilyInstance PlaceFocusPoint(Document doc, double x)
        {
            AddInSession.Click(new CreateBlueFocusPointCommand(), new XYZ(x, 30, 0));
            // The point is taken to be the last FamilyInstance the collector returns after the
            // click.
            return (FamilyInstance)new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Last();
        }

        /// <summary>
        /// Reads the point's name from its FocusPointNameGuid parameter.
        /// </summary>
        private static string Name(FamilyInstance point) => point.GetInstanceParameter(RevitSystemSettings.FocusPointNameGuid).AsString();
    }
}
