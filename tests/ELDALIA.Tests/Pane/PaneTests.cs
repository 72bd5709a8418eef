/*
 * Exercises the seating pane's view models through the session without showing any WPF: page
 * switching, when a project becomes ready, each document's seat location view model, selections
 * kept when a bound list is replaced, suggested rows and start numbers, and the section and venue
 * dialogs. EditAndOk drives a dialog: it runs the dialog's Execute in a document change, ignores
 * the WPF list's failure, and joins a ListInputViewModel of the same items to the dialog's private
 * OK handler. AddVenue and SeatRow write the storage the pane reads, and a MainPageRefresh makes
 * the pane read it again.
 */
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ELDALIA.MVVMToolkit.Dialogs;
using ELDALIA.MVVMToolkit.Dialogs.Data;
using ELDALIA.PerformanceSeating.Revit.core;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using Xunit;

namespace ELDALIA.Tests.Pane
{
    public class PaneTests
    {
        [Fact]
        public void Page4ButtonSwitchesThePageAndRefreshKeepsIt()
        {
            AddInSession.Open();
            MainPageViewModel pane = MainPageViewModel.CurrentViewModel;

            pane.Page4Command.Execute(null);
            // The refresh must leave CurrentPage as page 4.
            pane.MainPageRefresh.Execute(null);

            Assert.Equal(PageType.Page4, pane.CurrentPage);
        }

        /// <summary>
        /// A new project as a user starts one, with the pages made as MainPage makes them: its
        /// first focus point; its settings saved (OK, then the pane refreshed as the Settings
        /// command does) make it ready, with its default venue; a section; the seat properties list
        /// the focus point and the seat family's types. Another project is not ready until, after
        /// its settings, its first focus point; each document keeps its seat location.
        /// </summary>
        [Fact]
        public void ANewProjectIsReadyOnceItsSettingsAreSavedAndEachDocumentKeepsItsSeatLocation()
        {
            // Made before the model opens, but their lists are read only after the edits below, so
            // they must show the state at that point.
            var seatProperties = new SeatPropertiesPageViewModel();
            var seatTypes = new SeatTypePropertiesPageViewModel();
            Document ready = AddInSession.Open(Engine.EngineRows.ModelFile);
            // Kept so the test can check later that reactivating this document brings back the
            // same instance.
            SeatLocationPageViewModel readyLocation = SeatLocationPageViewModel.CurrentViewModel;
            Click(new CreateBlueFocusPointCommand(), new XYZ(0, 30, 0));
            // The first focus point alone does not make the project ready, because its settings
            // are not yet saved.
            Assert.False(MainPageViewModel.CurrentViewModel.ControlEnabled);

            RevitDocuments.Change(ready, () =>
            {
                // The name is edited and OK executed inside a document change, so the settings are
                // written to this document.
                MainSettingsWindowViewModel.Instance.NamingConventions.VenueDefaultName = "Hall";
                MainSettingsWindowViewModel.Instance.OkCommand.Execute(null);
            });
            // ControlEnabled is checked only after this refresh.
            MainPageViewModel.Refresh(true);

            Assert.True(MainPageViewModel.CurrentViewModel.ControlEnabled);
            Venue venue = Assert.Single(readyLocation.VenueItems);
            // The one venue begins with the saved name and a hyphen.
            Assert.StartsWith("Hall-", venue.Description);
            // The dialog lists no sections yet. The combo item picks the venue, and index -1 with
            // AddCommand adds Stalls under it.
            EditAndOk(ready, new OpenPlanAreaDialog(), "PlanAreaDialogOptionOk", Enumerable.Empty<ListItem>(), list =>
            {
                list.SelectedComboboxItem = new ListItem(venue.Description, venue.Id, false);
                Edit(list, -1, list.AddCommand, "Stalls");
            });
            Assert.Contains(readyLocation.PlanAreaItems, a => a.Description == "Stalls");
            Assert.Equal("Focus Point-1", Assert.Single(seatProperties.FocusPointItems).Name);
            // Only types whose family belongs to this document are compared, since other open
            // documents' types could be listed too.
            Assert.Equal(new[] { "Seat 18in", "Seat 20in", "Seat 22in" }, seatTypes.SeatTypeItems.Where(t => t.Family.Document == ready).Select(t => t.TypeName));

            // A second copy of the same model gets its own view model and starts not ready.
            Document other = AddInSession.Open(Engine.EngineRows.ModelFile);
            Assert.False(MainPageViewModel.CurrentViewModel.ControlEnabled);
            Assert.NotSame(readyLocation, SeatLocationPageViewModel.CurrentViewModel);
            // Settings are saved with no edits, then the first focus point is placed; the pane
            // turns on only after both.
            RevitDocuments.Change(other, () => MainSettingsWindowViewModel.Instance.OkCommand.Execute(null));
            Click(new CreateBlueFocusPointCommand(), new XYZ(0, 30, 0));
            Assert.True(MainPageViewModel.CurrentViewModel.ControlEnabled);

            AddInSession.UiApp.OpenDocument(ready);
            Assert.Same(readyLocation, SeatLocationPageViewModel.CurrentViewModel);
            // Re-initialises the shared project settings after this test's edits.
            ProjectSettings.Instance.Initialize(false);
        }

        [Fact]
        public void ARefreshKeepsTheSeatFamilyThatTheBoundListClears()
        {
            AddInSession.Open(Engine.EngineRows.ModelFile);
            var seatProperties = new SeatPropertiesPageViewModel();
            // PB_Fixed_Pair is not the list's first family, so a fallback to the first item would
            // fail the last assert.
            seatProperties.SelectedSeatFamily = seatProperties.SeatFamilyItems.Single(f => f.FamilyName == "PB_Fixed_Pair");
            Assert.NotSame(seatProperties.SelectedSeatFamily, seatProperties.SeatFamilyItems.First());
            // A ComboBox bound two-way to the selection clears it when its list is replaced.
            seatProperties.PropertyChanged += (sender, e) => { if (e.PropertyName == "SeatFamilyItems") seatProperties.SelectedSeatFamily = null; };

            // The static update replaces this instance's family list, and the handler then clears
            // the selection; the view model must restore the selection by family name.
            SeatPropertiesPageViewModel.UpdateViewModelData();

            Assert.Equal("PB_Fixed_Pair", seatProperties.SelectedSeatFamily.FamilyName);
        }

        /// <summary>
        /// The next row is one past the highest row seated in the section, back to the first once
        /// the last of the 72 rows is used.
        /// </summary>
        [Theory]
        [InlineData(2, 3)]
        [InlineData(71, 72)]
        [InlineData(72, 1)]
        public void SeatLocationListsTheVenuesAndSectionsInStorageAndSuggestsTheNextRow(int usedRow, int suggested)
        {
            Document doc = AddInSession.Open();
            // The first venue gets id 1, so Stalls is stored as section 10 and Circle as 11.
            PlanArea stalls = AddVenue(doc, "Main", "Stalls", "Circle")[0];
            // Worked: a used row of 2 suggests 3, 71 suggests 72, and 72, the last row, wraps to
            // 1.
            SeatRow(doc, stalls, usedRow);

            // Refreshed so the pane reads the venue, sections and row just stored.
            MainPageViewModel.CurrentViewModel.MainPageRefresh.Execute(null);
            SeatLocationPageViewModel location = SeatLocationPageViewModel.CurrentViewModel;
            location.SelectedPlanArea = location.PlanAreaItems.First(p => p.Description == "Stalls");

            Assert.Equal("Main", Assert.Single(location.VenueItems).Description);
            // Circle is listed before Stalls although it was stored after it, and the create-new
            // entry comes last.
            Assert.Equal(new[] { "Circle", "Stalls", "[Create New Section]" }, location.PlanAreaItems.Select(p => p.Description));
            Assert.Equal(suggested, location.SelectedRowIdentifier.Id);
        }

        [Theory]
        [InlineData("8", "8")]
        [InlineData("7", "2")]
        [InlineData("-2", "2")]
        public void ManualSeatNumbersTakeAStartNumberThatFitsTheSequence(string typed, string kept)
        {
            AddInSession.Open();
            SeatLocationPageViewModel location = SeatLocationPageViewModel.CurrentViewModel;
            Assert.Equal(new[] { "Odd-Sequential-Even", "Manual" }, location.SeatNumberSchemeItems.Select(s => s.Description));
            Assert.False(location.ManualPropertiesVisible);

            // Choosing Manual shows its fields with a start of 101; choosing the even sequence
            // then moves the start to 2.
            location.SelectedSeatNumberScheme = location.SeatNumberSchemeItems.Last();
            Assert.True(location.ManualPropertiesVisible);
            Assert.Equal("101", location.SeatNumberStart);
            location.SelectedSeatNumberSequence = location.SeatNumberSequenceItems.First(s => s.Sequence == SeatNumberSequence.Even);
            Assert.Equal("2", location.SeatNumberStart);

            // Worked: 8 is even and is kept. 7 is odd, and -2, though even, is refused too, so the
            // start stays 2.
            location.SeatNumberStart = typed;

            Assert.Equal(kept, location.SeatNumberStart);
            // The kept start also reaches the scheme's even numbering.
            Assert.Equal(int.Parse(kept), location.SelectedSeatNumberScheme.EvenScheme.StartNumber);
        }

        [Fact]
        public void ASeatNumberSequenceListReplacedUnderItsComboKeepsTheSchemesSequence()
        {
            AddInSession.Open();
            SeatLocationPageViewModel location = SeatLocationPageViewModel.CurrentViewModel;
            location.SelectedSeatNumberScheme = location.SeatNumberSchemeItems.Last();
            location.SelectedSeatNumberSequence = location.SeatNumberSequenceItems.First(s => s.Sequence == SeatNumberSequence.Even);
            // A ComboBox bound two-way to the selection clears it when its list is replaced.
            location.PropertyChanged += (sender, e) => { if (e.PropertyName == "SeatNumberSequenceItems") location.SelectedSeatNumberSequence = null; };

            // Choosing Manual again replaces the sequence list, and the handler then nulls the
            // selection. The scheme's Even sequence and its start of 2 must come back.
            location.SelectedSeatNumberScheme = location.SeatNumberSchemeItems.Last();

            Assert.Equal(SeatNumberSequence.Even, location.SelectedSeatNumberSequence.Sequence);
            Assert.Equal("2", location.SeatNumberStart);
        }

        /// <summary>
        /// Circle is deleted and Stalls renamed to Circle in the same edit: the old Circle goes. A
        /// section stored with an id below 1, which the dialog does not list, stays.
        /// </summary>
        [Fact]
        public void SectionDialogOkCreatesRenamesAndDeletesSections()
        {
            Document doc = AddInSession.Open();
            IList<PlanArea> areas = AddVenue(doc, "Main", "Stalls", "Circle");
            // Stored with id -1 under the same venue as Stalls and Circle.
            RevitDocuments.Change(doc, () => RevitPlanArea.CreateNewPlanArea("Unlisted", -1, areas[0].Venue, doc));
            MainPageViewModel.CurrentViewModel.MainPageRefresh.Execute(null);
            // The dialog lists each section as in use or not; the sample's row A is in none.
            Assert.DoesNotContain(areas, a => RevitPlanArea.IsUsed(doc, a));
            // Each row is parented to venue Main, as the dialog lists sections under their venue.
            var items = areas.Select(a => new ListItem(a.Description, a.Id, false) { Parent = new ListItem("Main", a.Venue.Id, false) });

            EditAndOk(doc, new OpenPlanAreaDialog(), "PlanAreaDialogOptionOk", items, list =>
            {
                // Circle at index 1 is deleted first, so index 0 is still Stalls when it is
                // renamed Circle; Balcony is then added to Main with no row selected.
                Edit(list, 1, list.DeleteCommand);
                Edit(list, 0, list.EditCommand, "Circle");
                list.SelectedComboboxItem = new ListItem("Main", areas[0].Venue.Id, false);
                Edit(list, -1, list.AddCommand, "Balcony");
            });

            // Worked: ordered by id, the list is Unlisted (-1), then Circle (Stalls' 10, renamed),
            // then Balcony. The old Circle (11) is gone.
            Assert.Equal(new[] { "Unlisted", "Circle", "Balcony" }, RevitPlanArea.GetPlanAreasFromDocument(doc).OrderBy(a => a.Id).Select(a => a.Description));
            Assert.Contains(SeatLocationPageViewModel.CurrentViewModel.PlanAreaItems, a => a.Description == "Balcony");
        }

        [Fact]
        public void VenueDialogOkCreatesRenamesAndDeletesVenues()
        {
            Document doc = AddInSession.Open();
            AddVenue(doc, "Main");
            // Main gets id 1 and Annex id 2, each from the count of stored venues plus one.
            AddVenue(doc, "Annex");
            MainPageViewModel.CurrentViewModel.MainPageRefresh.Execute(null);
            Assert.DoesNotContain(RevitVenue.GetVenuesFromDocument(doc), v => RevitVenue.IsUsed(doc, v));
            // Ordered by id, so index 0 is Main and index 1 is Annex.
            var items = RevitVenue.GetVenuesFromDocument(doc).OrderBy(v => v.Id).Select(v => new ListItem(v.Description, v.Id, false));

            EditAndOk(doc, new OpenVenueDialog(), "VenueDialogOptionOk", items, list =>
            {
                // Annex is deleted, Main is renamed Hall, and Studio is added with no row
                // selected.
                Edit(list, 1, list.DeleteCommand);
                Edit(list, 0, list.EditCommand, "Hall");
                Edit(list, -1, list.AddCommand, "Studio");
            });

            Assert.Equal(new[] { "Hall", "Studio" }, RevitVenue.GetVenuesFromDocument(doc).OrderBy(v => v.Id).Select(v => v.Description));
            // After OK, the pane selects the venue just added.
            Assert.Equal("Studio", SeatLocationPageViewModel.CurrentViewModel.SelectedVenue.Description);
        }

        /// <summary>
        /// Opens the dialog in its command's transaction (the list itself is WPF, which can't open
        /// here), then answers it as its OK handler is joined, on the same items the dialog lists.
        /// </summary>
        private static void EditAndOk(Document doc, object dialog, string okHandler, IEnumerable<ListItem> items, Action<ListInputViewModel> edit)
        {
            // The whole exchange runs in one document change, so the OK handler's writes land in
            // it.
            RevitDocuments.Change(doc, () =>
            {
                // Execute is reached by reflection. Record.Exception swallows the failure when the
                // WPF list tries to open.
                Record.Exception(() => dialog.GetType().GetMethod("Execute").Invoke(dialog, null));
                var list = new ListInputViewModel(new System.Collections.ObjectModel.ObservableCollection<ListItem>(items), "", "", 0);
                // Binds the dialog's private handler to this dialog instance. CreateDelegate
                // throws if the name is wrong or the handler's signature does not match
                // EventHandler.
                list.OkClicked += (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), dialog,
                    dialog.GetType().GetMethod(okHandler, BindingFlags.NonPublic | BindingFlags.Instance));
                edit(list);
                // Executing OkCommand after the edits is what reaches the bound handler.
                list.OkCommand.Execute(null);
            });
        }

        private static void Edit(ListInputViewModel list, int index, System.Windows.Input.ICommand command, string text = null)
        {
            // Index -1 selects no row, as adding needs. A null text leaves ItemText as it was, as
            // deleting needs.
            list.SelectedIndex = index;
            if (text != null) list.ItemText = text;
            command.Execute(null);
        }

        /// <summary>
        /// The picks are handed to the command; any result but Succeeded fails the test.
        /// </summary>
        private static void Click(IExternalCommand command, params XYZ[] picks) => Assert.Equal(Result.Succeeded, AddInSession.Click(command, picks));

        private static IList<PlanArea> AddVenue(Document doc, string venue, params string[] sections) => RevitDocuments.Change(doc, () =>
        {
            // The new venue's id is the count of stored venues plus one, and section i gets 10 ×
            // id + i; a second venue's sections are 20, 21 and on.
            int id = RevitVenue.GetVenuesFromDocument(doc).Count + 1;
            Venue added = RevitVenue.CreateNewVenue(venue, id, doc);
            return (IList<PlanArea>)sections.Select((s, i) => RevitPlanArea.CreateNewPlanArea(s, 10 * id + i, added, doc)).ToList();
        });

        /// <summary>
        /// The sample's row of seats A1-A4 put in the section, carrying the row.
        /// </summary>
        private static void SeatRow(Document doc, PlanArea section, int row) => RevitDocuments.Change(doc, () =>
        {
            // The sample holds exactly one row reference; Single throws otherwise.
            RowReference reference = Assert.Single(RowReference.GetRowReferences(doc));
            reference.AddPlanArea(section);
            // The identifier carries both the row number and its text, such as 72 and "72".
            reference.AddRowIdentifier(new RowIdentifier(row, row.ToString()));
        });
    }
}
