/*
 * Runs the Place Seats command end to end on the engine model. The constructor builds the seat
 * properties and seat types pages, opens the model, saves the main settings, refreshes the main
 * page and selects the single-seat family. Each test then uses Check to set which seat types are
 * checked, draws row references, preselects them and clicks the command. It reads the seats back
 * grouped by their row reference and checks their positions, types, seat numbers and the values
 * written to their parameters. Places turns seat positions into inches so they can be compared
 * exactly.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ELDALIA.PerformanceSeating.Revit.core;
using ELDALIA.PerformanceSeating.Seating;
using ELDALIA.PerformanceSeating.Seating.Revit;
using PerformanceSeating.Seating.Revit;
using Xunit;

namespace ELDALIA.Tests.Engine
{
    /// <summary>
    /// Place Seats clicked as the host clicks it, with the pane's pages made as MainPage makes
    /// them, on the engine model with its focus point at (0, 30) and its settings saved: the
    /// seat location page starts at row A, with the centre rows' sequential numbers from 101.
    /// </summary>
    public class PlaceSeatsTests
    {
        private readonly Document _doc;
        private readonly SeatTypePropertiesPageViewModel _seatTypes;

        public PlaceSeatsTests()
        {
            AddInSession.Start();
            new SeatPropertiesPageViewModel();
            _seatTypes = new SeatTypePropertiesPageViewModel();
            _doc = EngineRows.Open();
            // The OK command runs inside RevitDocuments.Change, so anything it writes to the model
            // is done within a transaction.
            RevitDocuments.Change(_doc, () => MainSettingsWindowViewModel.Instance.OkCommand.Execute(null));
            MainPageViewModel.Refresh(true);
            // The family is chosen by name; First throws if the model has no PB_Fixed_Seat family.
            SeatPropertiesPageViewModel.CurrentViewModel.SelectedSeatFamily = SeatPropertiesPageViewModel.CurrentViewModel.SeatFamilyItems.First(f => f.FamilyName == "PB_Fixed_Seat");
        }

        [Fact]
        public void EachSelectedRowGetsSeatsOfTheCheckedTypesAlongItsLineWithTheRowAndSeatNumbersOfThePages()
        {
            // Only the 18 and 20 in types stay checked; Check clears every other type.
            Check("Seat 18in", "Seat 20in");
            SeatPropertiesPageViewModel page = SeatPropertiesPageViewModel.CurrentViewModel;
            page.SelectedPlanCalc = page.PlanCalcItems.First(item => item.Calculation == PlanCalc.MaximumSeats);
            page.SelectedSortOrder = page.SortOrderItems.First(item => item.Order == SortOrder.SmallToLarge);
            // Near is 12.6 ft long at y = 20, 10 ft from the focus point at (0, 30); far is 12 ft
            // long at y = 15, 15 ft away.
            ModelCurve near = EngineRows.PlaceReference(_doc, new XYZ(-6.3, 20, 0), new XYZ(6.3, 20, 0));
            ModelCurve far = EngineRows.PlaceReference(_doc, new XYZ(-6, 15, 0), new XYZ(6, 15, 0));
            AddInSession.UiDoc.Selection.SetElementIds(new List<ElementId> { far.Id, near.Id });

            Assert.Equal(Result.Succeeded, AddInSession.Click(new PlaceSeatsCommand()));

            // Seats are keyed by their row reference's UniqueId; rows[line.UniqueId] throws if a
            // selected line got no seat.
            var rows = SeatFamilyElement.GetSeatFamilyElementsFromDocument(_doc).GroupBy(seat => seat.RowReference.UniqueId).ToDictionary(row => row.Key, row => row.ToList());
            Assert.Equal(new[] { "A", "B" }, new[] { near, far }.Select(line => RowReference.GetRowReference(_doc, line.UniqueId).RowIdentifier.Description));
            foreach (ModelCurve line in new[] { near, far })
            {
                var seats = rows[line.UniqueId];
                Assert.True(seats.Count > 4);
                XYZ start = line.GeometryCurve.GetEndPoint(0), end = line.GeometryCurve.GetEndPoint(1);
                // Every seat must lie on the line's y within 1e-6 ft and strictly between its
                // ends; both lines run from negative to positive x, so start.X is less than end.X.
                Assert.All(seats.Select(seat => ((LocationPoint)seat.FamilyInstance.Location).Point), point => Assert.True(Math.Abs(point.Y - start.Y) < 1e-6 && point.X > start.X && point.X < end.X));
                Assert.All(seats, seat => Assert.Contains(seat.FamilyInstance.Symbol.Name, new[] { "Seat 18in", "Seat 20in" }));
                // The numbers are sorted as strings, which matches numeric order while all are
                // three digits; seven seats must give exactly 101 to 107.
                Assert.Equal(Enumerable.Range(101, seats.Count).Select(number => number.ToString()), seats.Select(seat => seat.SeatNumber.Description).OrderBy(number => number));
                // The seat number and the row letter must also be written to each instance's
                // shared parameters, not just stored on the seat objects.
                Assert.All(seats, seat => Assert.Equal(seat.SeatNumber.Description, seat.FamilyInstance.get_Parameter(RevitSystemSettings.SeatNumberGuid).AsString()));
                Assert.All(seats, seat => Assert.Equal(seat.RowReference.RowIdentifier.Description, seat.FamilyInstance.get_Parameter(RevitSystemSettings.RowIdentifierGuid).AsString()));
            }
            // The most seats, from the smallest: the page's defaults lay six on this 12.6 ft row.
            Assert.Equal("18,18,18,18,18,18,20", EngineRows.Types(_doc, RowReference.GetRowReference(_doc, near.UniqueId)));

            // A third row, placed by a later click, gets C: lettering carries on from the rows
            // already in the document rather than starting again at A.
            ModelCurve next = EngineRows.PlaceReference(_doc, new XYZ(-6, 10, 0), new XYZ(6, 10, 0));
            AddInSession.UiDoc.Selection.SetElementIds(new List<ElementId> { next.Id });
            Assert.Equal(Result.Succeeded, AddInSession.Click(new PlaceSeatsCommand()));
            Assert.Equal("C", RowReference.GetRowReference(_doc, next.UniqueId).RowIdentifier.Description);
        }

        [Fact]
        public void ARowJustPlacedKeepsItsSeatsWhereTheyAreWhenUpdateRowRespacesIt()
        {
            Check("Seat 20in");
            // The line is 10 ft, or 120 in, long.
            ModelCurve line = EngineRows.PlaceReference(_doc, new XYZ(-5, 20, 0), new XYZ(5, 20, 0));
            AddInSession.UiDoc.Selection.SetElementIds(new List<ElementId> { line.Id });
            Assert.Equal(Result.Succeeded, AddInSession.Click(new PlaceSeatsCommand()));
            RowReference row = RowReference.GetRowReference(_doc, line.UniqueId);
            // Five 20 in seats with the page's 3 in gap each.
            Assert.Equal(new[] { -46.0, -23, 0, 23, 46 }, Places(row));

            // Preselecting one seat is enough to read the whole row; Respace builds the result
            // from the row's own seats, so placing it should reproduce their positions.
            ReplacementRowData rowData = EngineRows.Select(_doc, row, 0);
            Assert.True(EngineRows.Place(_doc, EngineRows.Respace(rowData), rowData));

            // The positions are unchanged after the row's seats are deleted and placed again.
            Assert.Equal(new[] { -46.0, -23, 0, 23, 46 }, Places(row));
        }

        [Fact]
        public void OnTheFloorThePageChoosesTheSeatsStandOnTheFloorUnderTheRow()
        {
            Check("Seat 20in");
            SeatPropertiesPageViewModel page = SeatPropertiesPageViewModel.CurrentViewModel;
            page.SelectedRowElevation = page.RowElevationItems.First(item => item.Alignment == RowElevation.Floor);
            // The host gives the model's stage its extent: its top is 1.5 ft above the line.
            new FilteredElementCollector(_doc).OfCategory(BuiltInCategory.OST_Floors).OfClass(typeof(FamilyInstance)).Single().BoundingBox =
                new BoundingBoxXYZ { Min = new XYZ(-10, 40, -1), Max = new XYZ(10, 50, 1.5) };
            // The line at y = 45 runs over the stage box, which spans x -10 to 10 and y 40 to 50.
            ModelCurve line = EngineRows.PlaceReference(_doc, new XYZ(-5, 45, 0), new XYZ(5, 45, 0));
            AddInSession.UiDoc.Selection.SetElementIds(new List<ElementId> { line.Id });

            Assert.Equal(Result.Succeeded, AddInSession.Click(new PlaceSeatsCommand()));

            // Each seat's z must equal the stage top of 1.5 ft to six decimal places.
            Assert.All(EngineRows.Seats(_doc, RowReference.GetRowReference(_doc, line.UniqueId)), seat => Assert.Equal(1.5, ((LocationPoint)seat.Location).Point.Z, 6));
        }

        // A line too short for a seat gets none: its row has none to number or place.
        [Fact]
        public void ARowTooShortForASeatHasNoSeatToNumberOrPlace()
        {
            // The line is 1 ft (12 in) long, shorter than one 20 in seat.
            ModelCurve line = EngineRows.PlaceReference(_doc, new XYZ(-0.5, 20, 0), new XYZ(0.5, 20, 0));
            // The row reference is made inside a transaction and, unlike EngineRows.PlaceRow, gets
            // no plan area or row identifier.
            RowReference row = RevitDocuments.Change(_doc, () => new RowReference(line, FocusPoint.GetFocusPointsFromDocument(_doc).First()));
            var revitRow = new RevitRow(row, RowParity.Even, [EngineRows.Seat(_doc, "20")]);

            // Numbering starts at 101 but has no seats to number.
            revitRow.NumberSeats(101);

            Assert.Empty(revitRow.Seats);
            // PlaceSeats reports false when the row has no seats.
            Assert.False(RevitDocuments.Change(_doc, () => revitRow.PlaceSeats()));
        }

        [Fact]
        public void ACancelledPickOrNoCheckedSeatTypeChangesNothing()
        {
            ModelCurve line = EngineRows.PlaceReference(_doc, new XYZ(-5, 20, 0), new XYZ(5, 20, 0));
            // The element count is taken after the line is drawn, so only the command's own
            // changes can alter it.
            int elements = new FilteredElementCollector(_doc).OfClass(typeof(Element)).Count();
            Check("Seat 18in");
            // With nothing preselected and no pick queued, the command's pick is cancelled.
            Assert.Equal(Result.Cancelled, AddInSession.Click(new PlaceSeatsCommand()));

            // Check with no arguments unchecks every seat type.
            Check();
            AddInSession.UiDoc.Selection.SetElementIds(new List<ElementId> { line.Id });
            string logFile = SupportFileSettings.GetLogFilePath();
            // The log's current length is recorded so that only the text this click appends is
            // searched.
            int logged = File.ReadAllText(logFile).Length;
            Assert.Equal(Result.Failed, AddInSession.Click(new PlaceSeatsCommand()));
            Assert.Contains("No Valid Seat Types", File.ReadAllText(logFile).Substring(logged));

            Assert.Equal(elements, new FilteredElementCollector(_doc).OfClass(typeof(Element)).Count());
            // The null-conditional covers a row reference that is missing as well as one without
            // an identifier.
            Assert.Null(RowReference.GetRowReference(_doc, line.UniqueId)?.RowIdentifier);
            // The section the run made went with it.
            Assert.False(SeatLocationPageViewModel.CurrentViewModel.SelectedPlanArea.IsValidPlanArea());
        }

        /// <summary>The x of each seat of the row, in inches, from its HL end.</summary>
        private IEnumerable<double> Places(RowReference row) =>
            EngineRows.Seats(_doc, row).Select(seat => Math.Round(((LocationPoint)seat.Location).Point.X * 12, 6));

        /// <summary>Checks those seat types on the seat types page, and only those.</summary>
        private void Check(params string[] types)
        {
            // Each type's IsSelected is set from whether its name is in the list, which clears the
            // types that are not named.
            foreach (SeatFamilyTypeData type in _seatTypes.SeatTypeItems)
            {
                type.IsSelected = types.Contains(type.TypeName);
            }
        }
    }
}
