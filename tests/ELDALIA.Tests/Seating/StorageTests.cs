/*
 * Tests the seating domain's extensible storage on documents opened through AddInSession. Each
 * test builds venues, sections, focus points, reference lines and rows on one document through the
 * add-in's Revit classes, then reads them back through the same classes. Writes go inside
 * RevitDocuments.Change, whose return value also carries created objects out of the lambda; reads
 * run outside it. The private helpers at the end build the shared pieces in a fixed order: a venue
 * first, then a focus point, a reference line, and finally a section and row identifier attached
 * to a RowReference. Dispose restores the process-wide settings singletons, so test order does not
 * matter.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using ELDALIA.PBRevitUtils.ExtensibleStorage;
using ELDALIA.PBRevitUtils.Families;
using ELDALIA.PerformanceSeating.Revit.core;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using PerformanceSeating.Seating.Revit;
using Xunit;

namespace ELDALIA.Tests.Seating
{
    /// <summary>
    /// What the seating domain keeps in a document's extensible storage, written and read back
    /// through the add-in's own classes on a copy of the host's sample model, and the rows laid
    /// out from it.
    /// </summary>
    public class StorageTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test and helper here works on its
        /// own freshly opened document.
        /// </summary>
        private readonly Document _doc = AddInSession.Open();

        public void Dispose()
        {
            // The settings singletons are shared by the run: their values go back to the
            // settings.json defaults, by way of a document saved with them, and a new document
            // leaves them unused.
            ProjectSettings.Instance.Initialize(false);
            Document defaults = AddInSession.Open();
            // The save runs inside Change and the read outside it, the same split as in the tests.
            // Reading the defaults back through a document leaves both settings singletons holding
            // them.
            RevitDocuments.Change(defaults, () => RevitProjectSettings.Instance.SaveSettingsToDocument(defaults));
            RevitProjectSettings.Instance.GetSettingsFromDocument(defaults);
            ProjectSettings.Instance.Initialize(false);
            AddInSession.Open();
        }

        /// <summary>
        /// Initialize gives the document its first venue. Then 2001 and 2002 are created in one
        /// change, and 2001 is renamed and 2002 removed in a second, so the listing holds only the
        /// first venue and "Upper Balcony".
        /// </summary>
        [Fact]
        public void VenuesAreCreatedRenamedRemovedAndListed()
        {
            Venue first = InitializeVenue();
            RevitDocuments.Change(_doc, () =>
            {
                RevitVenue.CreateNewVenue("Balcony", 2001, _doc);
                RevitVenue.CreateNewVenue("Studio", 2002, _doc);
            });
            RevitDocuments.Change(_doc, () =>
            {
                RevitVenue.ModifyVenueInDocument(RevitVenue.GetVenueFromVenueId(_doc, 2001), "Upper Balcony", _doc);
                RevitVenue.RemoveVenueFromDocument(RevitVenue.GetVenueFromVenueId(_doc, 2002), _doc);
            });

            // Only the listing is sorted by id; the expected pairs are not. This check therefore
            // relies on the venue made by Initialize having an id below 2001.
            Assert.Equal(new[] { (first.Id, first.Description), (2001, "Upper Balcony") },
                RevitVenue.GetVenuesFromDocument(_doc).Select(v => (v.Id, v.Description)).OrderBy(v => v.Id));
        }

        // A venue the document doesn't hold is added when renamed and leaves the map as it is
        // when removed; a section it doesn't hold is not removed.
        [Fact]
        public void AVenueOrSectionNotStoredIsAddedWhenRenamedAndLeavesTheRestWhenRemoved()
        {
            Venue first = InitializeVenue();
            PlanArea stalls = RevitDocuments.Change(_doc, () => RevitPlanArea.CreateNewPlanArea(first, _doc));
            RevitDocuments.Change(_doc, () =>
            {
                // Neither 2002 nor 2001 was ever stored, yet both calls return true; the rename is
                // the call that adds 2001.
                Assert.True(RevitVenue.RemoveVenueFromDocument(new RevitVenue(2002, "Studio"), _doc));
                Assert.True(RevitVenue.ModifyVenueInDocument(new RevitVenue(2001, "Balcony"), "Upper Balcony", _doc));
                // new PlanArea(3009, ...) only builds an object with that id; it is not in the
                // document, so removal returns false.
                Assert.False(RevitPlanArea.RemovePlanAreaFromDocument(new PlanArea(3009, "Box", first), _doc));
            });

            // Here the expected pairs are sorted as well, so the check holds whatever id
            // Initialize gave the first venue.
            Assert.Equal(new[] { (first.Id, first.Description), (2001, "Upper Balcony") }.OrderBy(v => v.Item1),
                RevitVenue.GetVenuesFromDocument(_doc).Select(v => (v.Id, v.Description)).OrderBy(v => v.Id));
            // The stalls section created before the failed removal is still the document's only
            // section.
            Assert.Equal(stalls.Id, Assert.Single(RevitPlanArea.GetPlanAreasFromDocument(_doc)).Id);
        }

        [Fact]
        public void SectionsAreCreatedRenamedRemovedAndListedWithTheirVenue()
        {
            Venue venue = InitializeVenue();
            PlanArea stalls = null;
            RevitDocuments.Change(_doc, () =>
            {
                stalls = RevitPlanArea.CreateNewPlanArea(venue, _doc);
                // The explicit id 3001 lets the second change find this section by id, while
                // stalls takes an auto-numbered one.
                RevitPlanArea.CreateNewPlanArea("Box", 3001, venue, _doc);
            });
            RevitDocuments.Change(_doc, () =>
            {
                RevitPlanArea.ModifyPlanAreaInDocument(stalls, "Stalls", _doc);
                RevitPlanArea.RemovePlanAreaFromDocument(RevitPlanArea.GetPlanAreaFromPlanAreaId(_doc, 3001), _doc);
            });

            PlanArea read = Assert.Single(RevitPlanArea.GetPlanAreasFromDocument(_doc));
            // Comparing tuples checks id, name and the venue's id and description in a single
            // assertion.
            Assert.Equal((stalls.Id, "Stalls", venue.Id, venue.Description), (read.Id, read.Description, read.Venue.Id, read.Venue.Description));
        }

        // The document's sections are read in the order stored, not by id; a new auto-numbered
        // one takes an id after all of them.
        [Fact]
        public void ANewSectionTakesAnIdAfterThoseRead()
        {
            Venue venue = InitializeVenue();
            RevitDocuments.Change(_doc, () =>
            {
                RevitPlanArea.CreateNewPlanArea("Circle", 3002, venue, _doc);
                RevitPlanArea.CreateNewPlanArea("Box", 3001, venue, _doc);
            });
            Assert.Equal(new[] { 3002, 3001 }, RevitPlanArea.GetPlanAreasFromDocument(_doc).Select(a => a.Id));
            RevitDocuments.Change(_doc, () => Assert.NotNull(RevitPlanArea.CreateNewPlanArea(venue, _doc)));

            // Three distinct ids show the auto-numbered section reused neither 3001 nor 3002. Its
            // exact value is not checked.
            Assert.Equal(3, RevitPlanArea.GetPlanAreasFromDocument(_doc).Select(a => a.Id).Distinct().Count());
        }

        [Fact]
        public void ARowReferenceKeepsItsFocusPointSectionAndRowOnItsLine()
        {
            Venue venue = InitializeVenue();
            FocusPoint focusPoint = PlaceFocusPoint(new XYZ(0, 30, 0));
            ModelCurve line = PlaceReference(true, new XYZ(-6, 20, 0), new XYZ(6, 20, 0));
            PlanArea area = null;
            RowIdentifier rowId = null;
            RevitDocuments.Change(_doc, () =>
            {
                area = RevitPlanArea.CreateNewPlanArea(venue, _doc);
                // The line is selected on AddInSession.UiDoc before UserSelectRowReferences is
                // called. Assert.Single expects exactly one RowReference back, for that line.
                AddInSession.UiDoc.Selection.SetElementIds(new List<ElementId> { line.Id });
                RowReference row = Assert.Single(RowReference.UserSelectRowReferences(AddInSession.UiDoc, focusPoint));
                row.AddPlanArea(area);
                rowId = RevitRowIdentifier.CreateNewRowIdentifier(_doc);
                row.AddRowIdentifier(rowId);
            });

            // The row is read back fresh and picked by the line's UniqueId. Its focus point,
            // section with venue, and row identifier must therefore come from storage, not from
            // the object built above.
            RowReference read = RowReference.GetRowReferences(_doc).Single(r => r.UniqueId == line.UniqueId);
            Assert.Equal(focusPoint.UniqueId, read.FocusPoint.UniqueId);
            Assert.Equal((area.Id, area.Description, venue.Id), (read.PlanArea.Id, read.PlanArea.Description, read.PlanArea.Venue.Id));
            Assert.Equal((rowId.Id, rowId.Description), (read.RowIdentifier.Id, read.RowIdentifier.Description));
        }

        [Fact]
        public void RowsAreFoundByTheirRowIdentifier()
        {
            FocusPoint focusPoint = PlaceFocusPoint(new XYZ(0, 30, 0));
            ModelCurve front = PlaceReference(true, new XYZ(-6, 20, 0), new XYZ(6, 20, 0));
            ModelCurve back = PlaceReference(true, new XYZ(-6, 17, 0), new XYZ(6, 17, 0));
            RowIdentifier backId = null;
            RevitDocuments.Change(_doc, () =>
            {
                // The front line gets its own identifier, so the lookup by backId has another
                // identified row it must skip.
                new RowReference(front, focusPoint).AddRowIdentifier(RevitRowIdentifier.CreateNewRowIdentifier(_doc));
                backId = RevitRowIdentifier.CreateNewRowIdentifier(_doc);
                new RowReference(back, focusPoint).AddRowIdentifier(backId);
            });

            // GetRowReferences with an identifier returns only the rows carrying it: here the back
            // line alone.
            RowReference read = Assert.Single(RowReference.GetRowReferences(_doc, backId));
            Assert.Equal((back.UniqueId, backId.Description), (read.UniqueId, read.RowIdentifier.Description));
        }

        [Fact]
        public void SeatsPlacedAlongARowAreReadBackWithTheirRowSectionAndNumber()
        {
            RowReference row = PrepareRow(true, new XYZ(-4, 20, 0), new XYZ(4, 20, 0), out PlanArea area);
            // The 8 ft line from x = -4 to 4 is filled with the single seat type from Seats. The
            // row is numbered and placed inside one change, numbering first.
            var revitRow = new RevitRow(row, RowParity.Even, Seats("Seat 22in"));
            RevitDocuments.Change(_doc, () =>
            {
                revitRow.NumberSeats();
                Assert.True(revitRow.PlaceSeats());
            });

            // The sample model already holds seat family instances (the venue test deletes them),
            // so the read-back seats are filtered to this row's UniqueId.
            IList<SeatFamilyElement> seats = SeatFamilyElement.GetSeatFamilyElementsFromDocument(_doc).Where(s => s.RowReference.UniqueId == row.UniqueId).ToList();
            // The read-back seats must come in the same order, and with the same numbers, as the
            // row's planned seats.
            Assert.Equal(revitRow.Seats.Select(s => s.SeatNumber.Description), seats.Select(s => s.SeatNumber.Description));
            Assert.All(seats, seat => Assert.Equal((row.UniqueId, area.Id), (seat.RowReference.UniqueId, seat.PlanArea.Id)));
            FamilyInstance first = seats.First().FamilyInstance;
            // The first placed instance's parameters, looked up by the system GUIDs, hold in turn
            // the venue, section, row identifier and seat number descriptions.
            Assert.Equal(new[] { area.Venue.Description, area.Description, row.RowIdentifier.Description, seats.First().SeatNumber.Description },
                new[] { RevitSystemSettings.VenueGuid, RevitSystemSettings.AreaNameGuid, RevitSystemSettings.RowIdentifierGuid, RevitSystemSettings.SeatNumberGuid }
                    .Select(guid => first.GetInstanceParameter(guid).AsString()));
        }

        [Fact]
        public void AFocusPointKeepsTheVenueSelectedWhenItWasPlaced()
        {
            Venue venue = InitializeVenue();
            // The view model's venue list is refreshed after the venue exists. The focus point
            // placed next is expected to take that venue.
            SeatLocationPageViewModel.CurrentViewModel.UpdateVenueCombo();

            FocusPoint placed = PlaceFocusPoint(new XYZ(0, 30, 0));

            Assert.Equal((venue.Id, venue.Description), (placed.Venue.Id, placed.Venue.Description));
        }

        // Each document keeps its own settings: reading one brings back what was saved in it.
        [Fact]
        public void ProjectSettingsAreSavedToAndReadFromTheDocument()
        {
            SaveSettings(_doc, "Hall", '_', "IOQ", SeatNumberSchemeType.NumericalSequentialGroups, 501, "-Row-");
            // A second document saved with other values makes sure that reading _doc restores
            // "Hall" rather than keeping the values set last.
            SaveSettings(AddInSession.Open(), "Studio", '.', "I", SeatNumberSchemeType.Manual, 301, "-Line-");

            Assert.True(RevitProjectSettings.Instance.GetSettingsFromDocument(_doc));

            ProjectSettings project = ProjectSettings.Instance;
            Assert.Equal(("Hall", '_', "IOQ", SeatNumberSchemeType.NumericalSequentialGroups, 501),
                (project.VenueName, project.PlanAreaNameSeparator, new string(project.RowIdentifierExcludedCharacters), project.SeatNumberSchemeType, project.SeatStartNumberGroupHL));
            // LineStyleCenterName is the saved line prefix "-Row-" followed by "Center".
            Assert.Equal("-Row-Center", RevitProjectSettings.Instance.LineStyleCenterName);
        }

        // A document that has never been set up reads as such as it opens, and the settings go
        // back to the defaults from those of the document before.
        [Fact]
        public void ADocumentWithoutStorageHasNoVenuesSectionsRowsOrSettings()
        {
            SaveSettings(_doc, "Hall", '_', "IOQ", SeatNumberSchemeType.NumericalSequentialGroups, 501, "-Row-");

            // Opened from EngineRows.ModelFile, a model that holds no seating storage.
            Document fresh = AddInSession.Open(Engine.EngineRows.ModelFile);

            // Populate gives a single placeholder venue with id 0 rather than an empty list.
            Assert.Equal((0, "[Project Not Initialized]"), Assert.Single(RevitVenue.Populate(fresh).Select(v => (v.Id, v.Description))));
            Assert.Empty(RevitPlanArea.GetPlanAreasFromDocument(fresh));
            Assert.Empty(RowReference.GetRowReferences(fresh));
            // "-SeatRef-Center" and NumericalEvenOdd are the defaults, replacing the "-Row-Center"
            // and NumericalSequentialGroups saved in _doc.
            Assert.Equal(("-SeatRef-Center", SeatNumberSchemeType.NumericalEvenOdd),
                (RevitProjectSettings.Instance.LineStyleCenterName, ProjectSettings.Instance.SeatNumberSchemeType));
        }

        // The updater switches save the Revit project settings alone; a document holding one of the
        // two settings schemas has no saved settings to read.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ADocumentWithOnlyOneOfTheSettingsSchemasReadsAsUnsaved(bool revitProjectOnly)
        {
            // Both schemas are created first so that either branch can write its own settings
            // entity alone.
            ProjectSettingsSchema.CreateSchema(ProjectSettings.Instance);
            RevitProjectSettingsSchema.CreateSchema(RevitProjectSettings.Instance);
            RevitDocuments.Change(_doc, () => Assert.True(revitProjectOnly
                ? RevitProjectSettings.Instance.SetFamilyUpdater(true, _doc)
                : ProjectSettingsSchema.AddProjectSettingsToDocument(_doc, ProjectSettings.Instance)));

            // Whichever single entity was written, the read reports no saved settings.
            Assert.False(RevitProjectSettings.Instance.GetSettingsFromDocument(_doc));
        }

        // Settings stored under an older project settings schema (same name, other GUID, fewer
        // fields) are carried over on reading, where the document holds them; fields the old schema
        // lacks take the current values.
        [Fact]
        public void SettingsUnderAnOlderSchemaAreCarriedOverWhereStored()
        {
            // Opened before the old schema exists and never given its data. It holds only the
            // Revit project settings, so its read must fail.
            Document withoutOld = AddInSession.Open();
            // The current ProjectSettings schema is taken out of _doc, so only the old one will
            // hold project settings there.
            RevitDocuments.Change(_doc, () => Assert.True(ProjectSettingsSchema.RemoveSchema(_doc)));
            // Same schema name as the current one, but a new GUID and just two fields.
            var old = new RevitSchema(Guid.NewGuid(), "ProjectSettings");
            old.RegisterSimpleField("VenueName", typeof(string), "");
            old.RegisterSimpleField("SeatStartNumberGroupHL", typeof(int), "");
            old.Create();
            try
            {
                RevitDocuments.Change(_doc, () =>
                {
                    PBEntityStore store = PBEntityStore.Open(_doc, RevitSystemSettings.StorageOwner, old.Schema, true);
                    store.UpdateField("VenueName", "Old Hall");
                    store.UpdateField("SeatStartNumberGroupHL", 701);
                    // The Revit project settings are written as well, so _doc holds both kinds of
                    // settings, with the project ones under the old schema.
                    RevitProjectSettings.Instance.SetFamilyUpdater(true, _doc);
                });
                RevitDocuments.Change(withoutOld, () => RevitProjectSettings.Instance.SetFamilyUpdater(true, withoutOld));

                Assert.False(RevitProjectSettings.Instance.GetSettingsFromDocument(withoutOld));
                Assert.True(RevitProjectSettings.Instance.GetSettingsFromDocument(_doc));

                ProjectSettings project = ProjectSettings.Instance;
                // SeatNumberSchemeType is not in the old schema, so it keeps its current value,
                // NumericalEvenOdd, while the two stored fields come over.
                Assert.Equal(("Old Hall", 701, SeatNumberSchemeType.NumericalEvenOdd), (project.VenueName, project.SeatStartNumberGroupHL, project.SeatNumberSchemeType));
                // After the carry-over, looking up the name "ProjectSettings" resolves to the
                // current schema's GUID.
                Assert.Equal(ProjectSettingsSchema.GetSchema().GUID, RevitSchema.GetRevitSchema("ProjectSettings").Schema.GUID);
            }
            finally
            {
                // In finally, so the old schema is taken out of _doc even when an assertion fails.
                RevitDocuments.Change(_doc, () => ExtensibleStorageCommands.RemoveSchema(_doc, Schema.Lookup(old.Schema.GUID)));
            }
        }

        // Revit project settings stored under an older schema of the same name are valid: the check
        // carries them over to the current schema.
        [Fact]
        public void RevitProjectSettingsUnderAnOlderSchemaAreValidOnceCarriedOver()
        {
            // Only an entity under the old RevitProjectSettings schema will then be in _doc.
            RevitDocuments.Change(_doc, () => Assert.True(RevitProjectSettingsSchema.RemoveSchema(_doc)));
            var old = new RevitSchema(Guid.NewGuid(), "RevitProjectSettings");
            old.RegisterSimpleField("LineStylePrefix", typeof(string), "");
            old.Create();
            try
            {
                RevitDocuments.Change(_doc, () => PBEntityStore.Open(_doc, RevitSystemSettings.StorageOwner, old.Schema, true).UpdateField("LineStylePrefix", "-Old-"));

                // IsSchemaValid does the carry-over: afterwards "-Old-" is read from an entity
                // opened under the current schema.
                Assert.True(RevitProjectSettings.Instance.IsSchemaValid(_doc));
                Assert.Equal("-Old-", PBEntityStore.Open(_doc, RevitSystemSettings.StorageOwner, RevitProjectSettingsSchema.GetSchema()).GetField<string>("LineStylePrefix"));
            }
            finally
            {
                RevitDocuments.Change(_doc, () => ExtensibleStorageCommands.RemoveSchema(_doc, Schema.Lookup(old.Schema.GUID)));
            }
        }

        // The last venue is always in use; another is in use while a section, seat or focus point
        // refers to it.
        [Fact]
        public void AVenueIsUsedWhileASectionOrFocusPointRefersToIt()
        {
            Venue first = InitializeVenue();
            // Right after Initialize, the only venue counts as used even though nothing refers to
            // it.
            Assert.True(RevitVenue.IsUsed(_doc, first));
            FocusPoint focusPoint = PlaceFocusPoint(new XYZ(0, 30, 0));
            Venue second = null;
            RevitDocuments.Change(_doc, () =>
            {
                // Every valid seat family instance in the model is deleted, so seats already there
                // cannot make the new venue count as used.
                new FilteredElementCollector(_doc).OfClass(typeof(FamilyInstance)).Where(SeatFamily.IsValidSeatFamily).Select(e => e.Id).ToList().ForEach(id => _doc.Delete(id));
                second = RevitVenue.CreateNewVenue("Balcony", 2001, _doc);
            });
            // At this point no section, seat or focus point refers to the second venue, and it is
            // not the last one.
            Assert.False(RevitVenue.IsUsed(_doc, second));

            RevitDocuments.Change(_doc, () =>
            {
                RevitPlanArea.CreateNewPlanArea(second, _doc);
                // second gains a section, and the focus point is tied to first explicitly, so each
                // venue is used through its own reference.
                FocusPointSchema.AddVenueIdToFocusPoint(focusPoint, first);
            });

            Assert.True(RevitVenue.IsUsed(_doc, first));
            Assert.True(RevitVenue.IsUsed(_doc, second));
        }

        // A section is in use, and kept by the section dialog, once seats stand in it.
        [Fact]
        public void ASectionIsUsedOnceSeatsArePlacedInIt()
        {
            RowReference row = PrepareRow(true, new XYZ(-4, 20, 0), new XYZ(4, 20, 0), out PlanArea area);
            PlanArea other = null;
            RevitDocuments.Change(_doc, () =>
            {
                other = RevitPlanArea.CreateNewPlanArea(area.Venue, _doc);
                var revitRow = new RevitRow(row, RowParity.Even, Seats("Seat 22in"));
                revitRow.NumberSeats();
                revitRow.PlaceSeats();
            });

            IList<SeatFamilyElement> seats = SeatFamilyElement.GetSeatFamilyElementsFromDocument(_doc).Where(s => s.RowReference.UniqueId == row.UniqueId).ToList();
            // IsUsed is given the read-back seats of this row. other was created in the same
            // change but holds none of them, so it is not used.
            Assert.True(RevitPlanArea.IsUsed(_doc, area, seats));
            Assert.False(RevitPlanArea.IsUsed(_doc, other, seats));
        }

        [Theory]
        [InlineData("end", true)]
        [InlineData("other style", false)]
        [InlineData("seat", false)]
        public void OnlyModelLinesInAReferenceStyleAreRowReferences(string kind, bool valid)
        {
            FocusPoint focusPoint = PlaceFocusPoint(new XYZ(0, 30, 0));
            ModelCurve center = PlaceReference(true, new XYZ(-6, 20, 0), new XYZ(6, 20, 0));
            // kind picks the element to test. "end" places an end-style reference line, "other
            // style" draws a model line in a new "Aisle" line style, and "seat" takes the first
            // valid seat family instance in the model.
            Element element = kind switch
            {
                "end" => PlaceReference(false, new XYZ(-6, 17, 0), new XYZ(6, 17, 0)),
                "other style" => RevitDocuments.Change(_doc, () =>
                {
                    LineCommands.CreateLineCategory("Aisle", new Color(0, 0, 255), 1, GraphicsStyleType.Projection, _doc);
                    // Drawn on the center line's sketch plane, so the two curves differ only in
                    // line style.
                    ModelCurve curve = _doc.Create.NewModelCurve(Line.CreateBound(new XYZ(-6, 17, 0), new XYZ(6, 17, 0)), center.SketchPlane);
                    curve.LineStyle = LineCommands.GetLineStyleSubCategory("Aisle", _doc).GetGraphicsStyle(GraphicsStyleType.Projection);
                    return curve;
                }),
                _ => new FilteredElementCollector(_doc).OfClass(typeof(FamilyInstance)).First(SeatFamily.IsValidSeatFamily),
            };

            Assert.Equal(valid, RowReference.ValidateRowReference(element));
            Assert.Equal(valid, new RowReferenceSelectionFilter().AllowElement(element));
            AddInSession.UiDoc.Selection.SetElementIds(new List<ElementId> { element.Id, center.Id });
            IList<RowReference> selected = RevitDocuments.Change(_doc, () => RowReference.UserSelectRowReferences(AddInSession.UiDoc, focusPoint));
            // The center line is always valid, so two rows come back when the other element passes
            // and one when it does not.
            Assert.Equal(valid ? 2 : 1, selected.Count);
        }

        // Center rows take the centre scheme (sequential from 101, from house left) and sit in
        // the middle of their line; end rows sit against their aisle end, house left ones odd from
        // 1 and house right ones even from 2, numbered outward from the aisle.
        [Theory]
        [InlineData(true, -4, 4, RowOrientation.Center, "101@-2.75 102@-0.92 103@0.92 104@2.75")]
        [InlineData(false, -10, -2, RowOrientation.HouseLeft, "7@-8.5 5@-6.67 3@-4.83 1@-3")]
        [InlineData(false, 2, 10, RowOrientation.HouseRight, "2@3 4@4.83 6@6.67 8@8.5")]
        public void ARowIsLaidAlongItsLineAndNumberedByTheSchemeOfItsSide(bool center, double fromX, double toX, RowOrientation side, string seats)
        {
            // Each expected entry is a seat number at its X, rounded to 2 places and ordered by X.
            // Neighbours sit 1.83 ft apart, the 22 in of the seat type. The center case runs
            // -2.75, -0.92, 0.92, 2.75, symmetric about the line's midpoint 0. In the house-left
            // case, seat 1 is at -3, the end nearest -2, and numbers grow toward -10.
            RowReference row = PrepareRow(center, new XYZ(fromX, 20, 0), new XYZ(toX, 20, 0), out _);
            var revitRow = new RevitRow(row, RowParity.Even, Seats("Seat 22in"));

            revitRow.NumberSeats();

            Assert.Equal(side, row.Orientation);
            Assert.Equal(seats, string.Join(" ", revitRow.Seats.OrderBy(s => s.SeatGeometry.InsertionPoint.X)
                .Select(s => $"{s.SeatNumber.Description}@{Math.Round(s.SeatGeometry.InsertionPoint.X, 2)}")));
        }

        /// <summary>
        /// Assert.Single makes every caller expect exactly one venue after initializing.
        /// </summary>
        private Venue InitializeVenue()
        {
            RevitDocuments.Change(_doc, () => RevitVenue.Initialize(_doc));
            return Assert.Single(RevitVenue.GetVenuesFromDocument(_doc));
        }

        /// <summary>
        /// Builds the pieces of a row in order: a venue, a focus point at (0, 30, 0) and the
        /// reference line. Then, in one change, it makes a section and a row identifier and
        /// attaches both to a new RowReference on the line.
        /// </summary>
        private RowReference PrepareRow(bool center, XYZ start, XYZ end, out PlanArea area)
        {
            Venue venue = InitializeVenue();
            FocusPoint focusPoint = PlaceFocusPoint(new XYZ(0, 30, 0));
            ModelCurve line = PlaceReference(center, start, end);
            area = RevitDocuments.Change(_doc, () =>
            {
                PlanArea newArea = RevitPlanArea.CreateNewPlanArea(venue, _doc);
                var row = new RowReference(line, focusPoint);
                row.AddPlanArea(newArea);
                row.AddRowIdentifier(RevitRowIdentifier.CreateNewRowIdentifier(_doc));
                return newArea;
            });
            // The row returned is read back from the document, so callers see stored values.
            return RowReference.GetRowReferences(_doc).Single(r => r.UniqueId == line.UniqueId);
        }

        /// <summary>
        /// Every seat is of the given type in the family PB_Fixed_Seat_18 in _doc.
        /// </summary>
        private IList<Seat> Seats(params string[] types) => types.Select(type => (Seat)new RevitSeat("PB_Fixed_Seat_18", type, _doc, 0)).ToList();

        private static void SaveSettings(Document doc, string venueName, char separator, string excluded, SeatNumberSchemeType scheme, int startGroupHL, string linePrefix)
        {
            ProjectSettings project = ProjectSettings.Instance;
            project.VenueName = venueName;
            project.PlanAreaNameSeparator = separator;
            project.RowIdentifierExcludedCharacters = excluded.ToCharArray();
            project.SeatNumberSchemeType = scheme;
            project.SeatStartNumberGroupHL = startGroupHL;
            // All project values are set on the singleton before it is initialized, and they are
            // saved with the Revit project settings below.
            project.Initialize(true);
            // Values set on the Revit project settings count once they are the document's.
            RevitDocuments.Change(doc, () => Assert.True(RevitProjectSettings.Instance.SaveSettingsToDocument(doc)));
            RevitProjectSettings.Instance.LineStylePrefix = linePrefix;
            RevitDocuments.Change(doc, () => Assert.True(RevitProjectSettings.Instance.SaveSettingsToDocument(doc)));
        }

        /// <summary>
        /// The focus point is placed by clicking the command at the point. The last one found at
        /// that location is returned, since the model may already hold others.
        /// </summary>
        private FocusPoint PlaceFocusPoint(XYZ at)
        {
            Assert.Equal(Result.Succeeded, AddInSession.Click(new CreateBlueFocusPointCommand(), at));
            return FocusPoint.GetFocusPointsFromDocument(_doc).Last(fp => fp.Location.IsAlmostEqualTo(at));
        }

        /// <summary>
        /// center selects a center-style reference line; false places an end-style one, as the
        /// "end" case of the selection theory shows.
        /// </summary>
        private ModelCurve PlaceReference(bool center, XYZ start, XYZ end) => Engine.EngineRows.PlaceReference(_doc, start, end, center);
    }
}
